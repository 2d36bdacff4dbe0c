/*
 * On start, the horse is placed at the world point under the screen position half the width across
 * and half the height below the bottom edge, with z set to 1.
 */
using UnityEngine;

public class Theme_Cowboy2 : Theme {
	[SerializeField]
	private GameObject horse;

	private SpriteRenderer horseSprite;
	private Vector3 horseStartPos;

	// Use this for initialization
	void Start () {
		horseSprite = horse.GetComponent<SpriteRenderer>();
		horseStartPos = new Vector3(Screen.width/2, 0-Screen.height/2, horse.transform.localPosition.z); 
		horse.transform.position = Camera.main.ScreenToWorldPoint(horseStartPos);
		horse.transform.position = new Vector3(horse.transform.position.x, horse.transform.position.y, 1);
	}
}
