// Stand-in for the 2D Toolkit scrollable area: a small working replacement (vertical drags scroll the content).
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public static bool CanScroll = true;
	public static bool IsSwipeScrollingInProgress;

	public GameObject contentContainer;
	public float ContentLength { get; set; }

	bool dragging;
	float pointerStart, contentStart;

	// Polled rather than OnMouseDown: the items in front of the area have colliders of their own.
	void Update()
	{
		// Only vertical drags scroll here, whereas 2D Toolkit's scrollable area can be set to
		// scroll along the horizontal axis instead.
		if (Input.GetMouseButtonDown(0) && PointerOnArea())
		{
			dragging = true;
			pointerStart = Input.mousePosition.y;
			contentStart = contentContainer.transform.localPosition.y;
		}
		else if (dragging && Input.GetMouseButton(0))
		{
			if (!CanScroll) return;
			float dy = Input.mousePosition.y - pointerStart;
			if (Mathf.Abs(dy) > 5) IsSwipeScrollingInProgress = true;
			if (!IsSwipeScrollingInProgress) return;
			Transform content = contentContainer.transform;
			Vector3 a = ToLocal(pointerStart), b = ToLocal(Input.mousePosition.y);
			Vector3 p = content.localPosition;
			content.localPosition = new Vector3(p.x, Mathf.Clamp(contentStart + b.y - a.y, 0, ContentLength), p.z);
		}
		else if (dragging)
		{
			dragging = false;
			IsSwipeScrollingInProgress = false;
		}
	}

	Vector3 World(float screenY)
	{
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, screenY, 10));
	}

	Vector3 ToLocal(float screenY)
	{
		Transform parent = contentContainer.transform.parent;
		return parent != null ? parent.InverseTransformPoint(World(screenY)) : World(screenY);
	}

	bool PointerOnArea()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null || !box.enabled) return false;
		Vector3 w = World(Input.mousePosition.y);
		Vector3 p = transform.InverseTransformPoint(new Vector3(w.x, w.y, transform.position.z)) - box.center;
		return Mathf.Abs(p.x) <= box.size.x / 2 && Mathf.Abs(p.y) <= box.size.y / 2;
	}
}
