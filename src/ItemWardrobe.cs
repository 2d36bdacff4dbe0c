/*
 * Shows one clothing item on a shelf slot and lets the player either tap it or drag it onto the
 * left Spine character. A tap is a press on a visible item, followed by a click that has moved
 * less than 15 pixels on each axis with no drag in between; it applies the item through
 * MainScreenManager and hides the shelf sprite. A drag that starts roughly leftward calls
 * GetAttachment to build SpineItemHolder children under the item sprite, and those children then
 * follow the pointer. On release each child tweens either to its slot on the body, which leads to
 * ChangeAttachment, or back toward the shelf, which leads to CancelledDrop. The flags itemPressed,
 * dragging and wasDragging carry state from press through drag and release to ItemReleased.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Spine;

public class ItemWardrobe : MonoBehaviour {
	[SerializeField]
	private tk2dSprite itemSprite;

	[SerializeField]
	private tk2dSprite shelfSprite;

	ItemWearable itemWearable;
	/// <summary>
	/// Set in ItemPressed from the sprite's visibility, so an item already hidden as worn cannot
	/// start a tap or a drag.
	/// </summary>
	bool itemPressed;

	float timeStamp;
 	float longPressDuration = 0.7f;
 	bool longPressMade;

	/// <summary>
	/// Once true, OnMouseDrag skips the direction test, so a drag that has begun may continue in
	/// any direction until OnMouseUp.
	/// </summary>
	bool dragging;
	/// <summary>
	/// Unlike dragging, this stays true after OnMouseUp and is cleared only in ItemReleased, so
	/// OnItemClick can tell that the press was a drag.
	/// </summary>
	bool wasDragging;

	float threshold = 2.0f;
 
	Vector3 touchStartPos;
	/// <summary>
	/// Pointer position at press time; OnMouseDrag compares it with mouseCurrentPos to find the
	/// drag direction.
	/// </summary>
	Vector3 mouseStartPos;
	Vector3 mouseCurrentPos;
 
	Vector3 itemOffset;
	Vector3 screenPoint;

	/// <summary>
	/// Both are looked up by child name in Start. Face skeleton data supplies headgear and face
	/// accessories, body skeleton data supplies every other slot, and the body renderer's bounds
	/// decide whether a drop lands.
	/// </summary>
	SkeletonAnimation faceAnimation;
 	SkeletonAnimation bodyAnimation;

	// Use this for initialization
	void Start () {
		tk2dUIScrollableArea.CanScroll = true;
		GameObject go = GameManager.Instance.leftSpineCharacter;
		// FirstOrDefault leaves the field null when no child has this name.
		bodyAnimation = go.GetComponentsInChildren<SkeletonAnimation>().FirstOrDefault(t => t.name == "BodyAnimation");
		faceAnimation = go.GetComponentsInChildren<SkeletonAnimation>().FirstOrDefault(t => t.name == "FaceAnimation");
	}
	
	// Update is called once per frame
	void Update () {
		// Only updated while the left button is held, so after release it keeps the last held
		// position.
		if(Input.GetMouseButton(0))
		{
			mouseCurrentPos = Input.mousePosition;
		}
	}

	void OnMouseDrag() {
		// Holders are moved only once ItemPressed has accepted the press.
		if (itemPressed) {
			Vector3 diff = mouseCurrentPos - mouseStartPos;
			float angle = 0;
			if (!dragging) {
				// Screen angle of the drag measured from +x, shifted into 0–360. For example, diff
				// (-10, 2) gives about 169 degrees, which starts a drag; diff (0, -10) gives -90,
				// which becomes 270 and is rejected, so vertical motion never starts one.
				angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				if(angle < 0) {
					angle += 360;
				}
			}
			// && binds tighter than ||, so this reads dragging || (140 < angle < 220), a cone 40
			// degrees either side of straight left.
			if(dragging || angle > 140 && angle < 220) {
				// After the first frame of a drag every holder has dragging set, so this check
				// makes GetAttachment run once per drag instead of on every drag event.
				bool anyChildDragging = false;
 			 	foreach (Transform child in itemSprite.transform) {
					SpineItemHolder childSpineItem = child.GetComponent<SpineItemHolder>();
					if(childSpineItem != null && childSpineItem.dragging) {
						anyChildDragging = true;
						break;
					}
				}
				if(!anyChildDragging) {
					GetAttachment(itemSprite.GetCurrentSpriteDef().name);
					itemSprite.renderer.enabled = false;
				}
				dragging = true;
				wasDragging = true;
				// Shelf scrolling stays off until ItemReleased turns it back on.
				tk2dUIScrollableArea.CanScroll = false;
				foreach (Transform child in itemSprite.transform) {
					SpineItemHolder childSpineItem = child.GetComponent<SpineItemHolder>();
					if(childSpineItem != null && !childSpineItem.toRemove) {
						// The pointer is projected at depth screenPoint.z and each holder's offset
						// is added, so paired pieces such as sleeves or shoes keep their spacing
						// around the pointer; z comes from targetPosition.
						Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
						Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + childSpineItem.offset;
						child.position = new Vector3(curPosition.x, curPosition.y, childSpineItem.targetPosition.z);
						childSpineItem.dragging = true;
					}
				}
			}
		}
	}

	void OnMouseUp() {
		// Every holder's dragging flag is cleared, and only unresolved holders that count for
		// drops are then tweened.
		dragging = false;
		foreach (Transform child in itemSprite.transform) {
			SpineItemHolder childSpineItem = child.GetComponent<SpineItemHolder>();
			if(childSpineItem != null) {
				childSpineItem.dragging = false;

				if(childSpineItem.toRemove) {
					continue;
				}

				if(!childSpineItem.includeInDropCalculations) {
					continue;
				}
				
				// Marked before its tween starts, so later drag events and releases leave this
				// holder alone.
				childSpineItem.toRemove = true;

				Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
				Vector3 finalPos = Camera.main.ScreenToWorldPoint(curScreenPoint) + childSpineItem.offset;
			
				float renderMinX = bodyAnimation.renderer.bounds.min.x;
				float renderMaxX = bodyAnimation.renderer.bounds.max.x;

				// Only x is tested. With body bounds from x = -2 to 1, a drop at x = 0.5 is
				// accepted whatever its y.
				if(finalPos.x < renderMaxX && finalPos.x > renderMinX) {
					// Spring tween over 0.5 s to the slot position; ChangeAttachment receives this
					// holder's GameObject when it finishes.
					iTween.MoveTo(child.gameObject, iTween.Hash("position", childSpineItem.targetPosition,  "time", 0.5f, "oncompletetarget", this.gameObject, "oncomplete", "ChangeAttachment", "oncompleteparams", child.gameObject, "easetype", iTween.EaseType.spring));
					
					if(childSpineItem.imageRegion != null && childSpineItem.imageRegion.A < 1.0f) {
						childSpineItem.imageRegion.A = 1.0f;
					}

					// Partners in attached travel with this holder, and ChangeAttachment runs once
					// for each of them as well.
					if(childSpineItem.attached != null) {
						foreach(SpineItemHolder att in childSpineItem.attached) {
							iTween.MoveTo(att.gameObject, iTween.Hash("position", att.targetPosition,  "time", 0.5f, "oncompletetarget", this.gameObject, "oncomplete", "ChangeAttachment", "oncompleteparams", att.gameObject, "easetype", iTween.EaseType.spring));
						}
					}
				}
				else {
					// A holder with partners returns to its cancelPosition, which is laid out
					// around the shelf item; a lone holder returns to the shelf sprite position.
					iTween.MoveTo(child.gameObject, iTween.Hash("position", childSpineItem.attached != null ? childSpineItem.cancelPosition : shelfSprite.transform.position,  "time", 0.5f, "oncompletetarget", this.gameObject, "oncomplete", "CancelledDrop", "oncompleteparams", child.gameObject));
				
					if(childSpineItem.attached != null) {
						foreach(SpineItemHolder att in childSpineItem.attached) {
							iTween.MoveTo(att.gameObject, iTween.Hash("position", att.cancelPosition,  "time", 0.5f, "oncompletetarget", this.gameObject, "oncomplete", "CancelledDrop", "oncompleteparams", att.gameObject));
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Called when a cancel tween finishes: fades the holder out and shows the shelf sprite again.
	/// </summary>
	void CancelledDrop(object param)
	{
		FadeSprite(param);
		itemSprite.renderer.enabled = true;
	}

	/// <summary>
	/// Called when a drop tween finishes: destroys the holder, applies the item by sprite name and
	/// refreshes the character's clothes.
	/// </summary>
	void ChangeAttachment(object param)
	{
		RemoveSprite(param);
		MainScreenManager.Instance.ChangeItemAttachment(itemSprite.GetCurrentSpriteDef().name);
		GameManager.Instance.spineCharacterClothes.RefreshClothes();
	}
 
	void FadeSprite(object param)
	{
		GameObject go = (GameObject)param;
		// Fades to alpha 0 over 0.3 s, then RemoveSprite destroys the object.
		iTween.FadeTo(go, iTween.Hash("alpha", 0.0f, "time", 0.3f, "oncompletetarget", this.gameObject, "oncomplete", "RemoveSprite", "oncompleteparams", go, "easetype", iTween.EaseType.easeOutCubic));
	}

	void RemoveSprite(object param)
	{
		GameObject go = (GameObject)param;
		SpineItemHolder childSpineItem = go.GetComponent<SpineItemHolder>();
		// Only objects that carry a SpineItemHolder are destroyed.
		if (childSpineItem != null) {
			DestroyImmediate(go);
		}
	}

	/// <summary>
	/// Builds SpineItemHolder children under the item sprite from the default skins. The chosen
	/// branch depends on the first prefix found in the item name, in the same order as
	/// GetSlotNameForItemName.
	/// </summary>
	void GetAttachment(string itemName) {
		SkeletonData faceSkeletonData = faceAnimation.skeletonDataAsset.GetSkeletonData(false);
		SkeletonData bodySkeletonData = bodyAnimation.skeletonDataAsset.GetSkeletonData(false);

		Skin faceSkin = faceSkeletonData.FindSkin("default");
		Skin bodySkin = bodySkeletonData.FindSkin("default");

		string slotName = GetSlotNameForItemName(itemName);

		int index = -1;
		RegionAttachment spineAttachment = null;
		
		// Every "2" in the shelf sprite name is removed; for example "pink2" becomes "pink". The
		// result is the first path segment of the attachment name.
		string skinName = shelfSprite.GetCurrentSpriteDef().name.Replace("2", string.Empty);
		string skinGender = faceSkin.Name.Contains("Female") ? "FEMALE" : "MALE";
		
		
		if (itemName.Contains("hat_")) {
			string attachmentName = itemName.Replace("hat_", string.Empty);

			index = faceSkeletonData.FindSlotIndex(slotName);
			spineAttachment = faceSkin.GetAttachment(index, skinName + "/1.Headgear/hat_"+attachmentName) as RegionAttachment;

			SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, faceAnimation, spineAttachment, 0);
		}
		else if (itemName.Contains("neckacc_")) {
 			string attachmentName = itemName.Replace("neckacc_", string.Empty);

			index = bodySkeletonData.FindSlotIndex(slotName);
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/2.Neckacc/neckacc_"+attachmentName) as RegionAttachment;

			SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, bodyAnimation, spineAttachment, 0);
		}
		else if (itemName.Contains("faceacc_")) {
			string attachmentName = itemName.Replace("faceacc_", string.Empty);

			index = faceSkeletonData.FindSlotIndex(slotName);
			spineAttachment = faceSkin.GetAttachment(index, skinName + "/3.Faceacc/faceacc_"+attachmentName) as RegionAttachment;

			SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, faceAnimation, spineAttachment, 0);
		}
		else if (itemName.Contains("waistacc_")) {
			string attachmentName = itemName.Replace("waistacc_", string.Empty);

			index = bodySkeletonData.FindSlotIndex(slotName);
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/4.Waistacc/waistacc_"+attachmentName) as RegionAttachment;

			SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, bodyAnimation, spineAttachment, 0);
		}
		else if (itemName.Contains("upper_")) {
			// Convert.ToInt32 throws on a suffix that is not numeric. Values above 6 select the
			// male set, renumbered from 1: "upper_9" gives MALE and 3, while "upper_4" gives
			// FEMALE and 4.
			int attachmentIndex = System.Convert.ToInt32(itemName.Replace("upper_", string.Empty));
			skinGender = attachmentIndex > 6 ? "MALE" : "FEMALE";
			attachmentIndex = attachmentIndex > 6 ? attachmentIndex - 6 : attachmentIndex;

			index = bodySkeletonData.FindSlotIndex("left_sleeve");
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/6.Sleeves " + skinGender + "/sleeves_A_" + attachmentIndex) as RegionAttachment;
			SpineItemHolder spineItemLeftSleeve = SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, "left_sleeve", bodyAnimation, spineAttachment, -1);

			index = bodySkeletonData.FindSlotIndex("right_sleeve");
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/6.Sleeves " + skinGender + "/sleeves_A_" + attachmentIndex) as RegionAttachment;
			SpineItemHolder spineItemRightSleeve = SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, "right_sleeve", bodyAnimation, spineAttachment, -1);
			
			index = bodySkeletonData.FindSlotIndex(slotName);
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/5.Upper body " + skinGender + "/upper_" + attachmentIndex) as RegionAttachment;
			SpineItemHolder spineItem = SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, bodyAnimation, spineAttachment, 0);

			// The torso piece is the anchor with zero offset, and each sleeve keeps its
			// target-pose distance from it while being dragged.
			spineItemLeftSleeve.offset = (spineItemLeftSleeve.targetPosition - spineItem.targetPosition);
			spineItemRightSleeve.offset = (spineItemRightSleeve.targetPosition - spineItem.targetPosition);
			spineItem.offset = Vector3.zero;

			// Cancelled pieces return in the same arrangement, centred on the shelf item.
			spineItemLeftSleeve.cancelPosition = itemSprite.transform.position + spineItemLeftSleeve.offset;
			spineItemRightSleeve.cancelPosition = itemSprite.transform.position + spineItemRightSleeve.offset;
			spineItem.cancelPosition = itemSprite.transform.position + spineItem.offset;

			// Each piece lists the other two, so whichever one OnMouseUp handles first moves the
			// whole set.
			spineItem.attached = new List<SpineItemHolder>() { spineItemLeftSleeve, spineItemRightSleeve };
			spineItemLeftSleeve.attached = new List<SpineItemHolder>() { spineItem, spineItemRightSleeve };
			spineItemRightSleeve.attached = new List<SpineItemHolder>() { spineItemLeftSleeve, spineItem };
		}
		else if (itemName.Contains("lower_")) {
			int attachmentIndex = System.Convert.ToInt32(itemName.Replace("lower_", string.Empty));
			skinGender = attachmentIndex > 6 ? "MALE" : "FEMALE";
			attachmentIndex = attachmentIndex > 6 ? attachmentIndex - 6 : attachmentIndex;

			index = bodySkeletonData.FindSlotIndex(slotName);
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/7.Lower " + skinGender + "/lower_" + attachmentIndex) as RegionAttachment;

			SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, slotName, bodyAnimation, spineAttachment, 0);
		}
		else if (itemName.Contains("footgear_")) {
			int attachmentIndex = System.Convert.ToInt32(itemName.Replace("footgear_", string.Empty));
			skinGender = attachmentIndex > 6 ? "MALE" : "FEMALE";
			attachmentIndex = attachmentIndex > 6 ? attachmentIndex - 6 : attachmentIndex;

			index = bodySkeletonData.FindSlotIndex("left_shoe");
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/8.Footgear " + skinGender + "/footgear_" + attachmentIndex) as RegionAttachment;
			SpineItemHolder spineItemLeftShoe = SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, "left_shoe", bodyAnimation, spineAttachment, 0);

			index = bodySkeletonData.FindSlotIndex("right_shoe");
			spineAttachment = bodySkin.GetAttachment(index, skinName + "/8.Footgear " + skinGender + "/footgear_" + attachmentIndex) as RegionAttachment;
			SpineItemHolder spineItemRightShoe = SpineCharacterInteractions.CreateSpineItemHolder(itemSprite.transform, "right_shoe", bodyAnimation, spineAttachment, 0);

			// Each shoe is offset by half of their target separation, so the pointer sits at their
			// midpoint. For example, targets (-1,0) and (1,0) give offsets (-1,0) and (1,0).
			spineItemLeftShoe.offset = Vector3.zero + (spineItemLeftShoe.targetPosition - spineItemRightShoe.targetPosition)/2;
			spineItemRightShoe.offset = Vector3.zero - (spineItemLeftShoe.targetPosition - spineItemRightShoe.targetPosition)/2;

			spineItemLeftShoe.cancelPosition = itemSprite.transform.position + spineItemLeftShoe.offset;
			spineItemRightShoe.cancelPosition = itemSprite.transform.position + spineItemRightShoe.offset;

			spineItemLeftShoe.attached = new List<SpineItemHolder>() { spineItemRightShoe };
			spineItemRightShoe.attached = new List<SpineItemHolder>() { spineItemLeftShoe };
		}
	}

	/// <summary>
	/// Returns null when no prefix matches. The footgear branch of GetAttachment looks up both shoe
	/// slots by name and does not use this result.
	/// </summary>
	string GetSlotNameForItemName(string itemName) {
		string target = null;
		if (itemName.Contains("hat_")) {
			target = "head_gear";
		}
		else if (itemName.Contains("neckacc_")) {
			target = "neck_acc";
		}
		else if (itemName.Contains("faceacc_")) {
			target = "face_acc";
		}
		else if (itemName.Contains("waistacc_")) {
			target = "waist_acc";
		}
		else if (itemName.Contains("upper_")) {
			target = "upper_clothes";
		}
		else if (itemName.Contains("lower_")) {
 			target = "lower_clothes";
		}
		else if (itemName.Contains("footgear_")) {
			target = "left_shoe";
		}
		return target;
	}

	public void SetShelfSprite(string spriteName) {
		shelfSprite.SetSprite(spriteName);
	}

	public void SetItem(string spriteName, ItemWearable.ItemType itemType, tk2dSpriteCollectionData spriteCollection) {
		itemSprite.SetSprite(spriteCollection, spriteName);
	}

	/// <summary>
	/// Called on press: records the start point and whether the item can be used.
	/// </summary>
	public void ItemPressed() {
		Debug.Log("ItemPressed");

		timeStamp = 0.0f;
		itemPressed = itemSprite.renderer.enabled;

		mouseStartPos = Input.mousePosition;
		touchStartPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		itemOffset = itemSprite.transform.position - touchStartPos;
	}

	public void OnItemClick() {
		Vector3 deltaPosition = Input.mousePosition - mouseStartPos;
		Debug.Log("Mouse delta = " + deltaPosition);
		// A tap is a valid press, no drag since that press, and less than 15 pixels of movement on
		// each axis.
		if(itemPressed && !wasDragging && deltaPosition.y > -15 && deltaPosition.y < 15 && deltaPosition.x > -15 && deltaPosition.x < 15) {
			Debug.Log("OnItemClick");
			ItemChosen();
		}
	}

	public void ItemChosen() {
		tk2dUIScrollableArea.CanScroll = false;
		Debug.Log("Selected clothes = " + itemSprite.GetCurrentSpriteDef().name);
		MainScreenManager.Instance.ChangeItemAttachment(itemSprite.GetCurrentSpriteDef().name);
		// The hidden sprite makes ItemPressed reject later presses until ResetItem shows it again.
		HideItem();

		GameManager.Instance.spineCharacterClothes.RefreshClothes();
	}
 
	public void LongPress() {
		Debug.Log("Long pressed on clothes = " + itemSprite.GetCurrentSpriteDef().name);
		longPressMade = true;
	}

	/// <summary>
	/// Called on release: ends the press and turns scrolling back on.
	/// </summary>
	public void ItemReleased() {
		Debug.Log("ItemReleased");

		if(longPressMade) {
			longPressMade = false;
		}
 
		tk2dUIScrollableArea.CanScroll = true;
		itemPressed = false;
		wasDragging = false;
	}
 
	public void HideItem() {
		itemSprite.renderer.enabled = false;
	}
 
	public bool ItemIsVisible() {
		return itemSprite.renderer.enabled;
	}
 
	public void ResetItem() {
		itemSprite.renderer.enabled = true;
	}
}
