/*
 * Clothing piece linked to its ItemWardrobe shelf slot. While ItemHeldDown is in effect, Update
 * moves it to follow the pointer each frame. On ItemRelease it tweens back to the character's
 * wardrobe x when left of MainScreenManager.xPosThresh; otherwise it brings back the basic upper
 * or lower clothes and destroys itself, making its shelf sprite visible again.
 */
using UnityEngine;
using System;

public class ItemWearable : MonoBehaviour {
	public enum ItemType
	{
		Headgear,
		Neck,
		Face,
		Waist,
		Upper,
		SleeveLeft,
		SleeveRight,
		Lower,
		Feet,
	};
 
	ItemType type;
	bool itemHeld;
	ItemWardrobe itemWardrobe;

	[SerializeField]
	private tk2dSprite itemSprite;

	// Use this for initialization
	void Start () {
		BoxCollider col = gameObject.GetComponent<BoxCollider>();
		if(col != null) {
			// The collider matches the sprite's bounds, so presses hit the visible art.
			col.size = itemSprite.GetBounds().size;
			col.center = itemSprite.GetBounds().center;
		}
	}

	void Update() {
		if(itemHeld) {
			itemSprite.enabled = true;
			Vector3 targetPos = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 1);        
			// The y shift is the full 3D distance between the centres of the trimmed and untrimmed
			// bounds. Its direction depends on which side of y = 0 the trimmed centre lies: a
			// centre at or below 0 moves the item up, and one above 0 moves it down.
			float distance = Vector3.Distance(itemSprite.GetBounds().center, itemSprite.GetUntrimmedBounds().center);
			if(itemSprite.GetBounds().center.y <= 0) {
				targetPos.y += distance;
			}
			else {
				targetPos.y -= distance;
			}
			gameObject.transform.position = targetPos;
		}
	}
	
	public ItemType Type {
		get {
			return type;
		}
 		set {
			type = value;
 		}
	}

	public void SetWardrobeItem(ItemWardrobe item) {
		itemWardrobe = item;
	}

	public void AssignItemByClick() {
		gameObject.transform.position = new Vector3(MainScreenManager.Instance.CharacterWardrobePos.x, 0, 1);
	}

	public ItemWardrobe ItemWardrobe {
		get {
			return itemWardrobe;
		}
	}

	public void ItemHeldDown() {
		itemHeld = true;
	}

	public void ItemRelease() {
		itemHeld = false;

		if(gameObject.transform.position.x < MainScreenManager.xPosThresh) {
			iTween.MoveTo(gameObject, iTween.Hash("x", MainScreenManager.Instance.CharacterWardrobePos.x, "y", 0, "time", MainScreenManager.itemMoveTime));
		}
		else {
			if(this.type == ItemType.Lower) {
				MainScreenManager.Instance.EnableLowerBasicClothes();
			}
			else if(this.type == ItemType.Upper) {
				MainScreenManager.Instance.EnableUpperBasicClothes();
			}
			DestroyItem();
		}
	}

	public void DestroyItem() {
		if(itemWardrobe != null) {
			// Shows the shelf sprite again before this object is destroyed.
			itemWardrobe.ResetItem();
		}
		Destroy(gameObject);
	}

	public bool ItemHeld {
		get {
			return itemHeld;
		}
		set {
			itemHeld = value;
		}
	}

	public tk2dSprite ItemSprite {
		get {
			return itemSprite;
		}
		set {
			itemSprite = value;
		}
	}
}
