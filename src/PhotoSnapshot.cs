/*
 * Scales the photo frame's background and snapshot to the screen's aspect ratio, then places the
 * close button at a corner of the background's on-screen rect. All the work happens once in Start.
 */
using UnityEngine;

public class PhotoSnapshot : MonoBehaviour 
{
	[SerializeField]
	private GameObject overlay;

	[SerializeField]
	private GameObject closeButton;

	[SerializeField]
	private GameObject background;

	[SerializeField]
	private GameObject snapshot;

	// Use this for initialization
	void Start () 
	{
		// scale and position the close button
		Rect backgroundRect = Layout.GUIRectWithObject (background);
		Debug.Log ("Screen = " + Screen.height + "x" + Screen.width);
		// Height over width; a portrait 1536 × 2048 screen gives 1.333, so the background's y
		// scale becomes 2 × 1.333 / 1.5 ≈ 1.78.
		float scaleY = (float)Screen.height / Screen.width;
		Debug.Log ("Scale y = " + scaleY);
		background.transform.localScale = new Vector3 (2.0f, 2.0f * scaleY / 1.5f, 1.0f);
		snapshot.transform.localScale = new Vector3 (1.87f, 1.9f * scaleY / 1.5f, 1.0f);			
		
		Vector2 pixelsFromEdge = Vector2.zero;
		// The rect is read again after rescaling, so the button position follows the new size.
		backgroundRect = Layout.GUIRectWithObject(background);
		Debug.Log ("Background rect = " + backgroundRect);
		pixelsFromEdge.x += backgroundRect.width / 2.0f;
		pixelsFromEdge.y += backgroundRect.height / 2.0f;
		
		pixelsFromEdge.x = backgroundRect.x;
		pixelsFromEdge.y = (backgroundRect.y + backgroundRect.height);
		
		Rect closeButtonRect = Layout.GUIRectWithObject(closeButton);
		Vector3 targetPos = Vector3.zero;
		// Distance from camera to button along z, so ScreenToWorldPoint keeps the button's own z
		// when the camera is not rotated.
		float zValue = -Camera.main.transform.position.z + closeButton.transform.position.z;
		
		Debug.Log ("Pixels from edge = " + pixelsFromEdge);
		targetPos = Camera.main.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, zValue));
		closeButton.transform.position = targetPos;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
