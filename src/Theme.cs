/*
 * Controls one costume theme's wardrobe box. Awake builds a fixed list of sixty item names such as
 * hat_1 or upper_12, picks the box sprites for the theme pair, and places one wardrobe item per
 * name in a scrollable column. The wardrobe array and namesByGroup share the same order, which
 * both hide and refresh passes depend on as they compare the character's equipped clothes from
 * GameManager against each item. The Bottom button opens or closes the box with iTween, and a
 * short lockout keeps it from toggling again mid-animation. Background and ambient sound are
 * loaded from Resources by names built from the theme name without its last character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Theme : MonoBehaviour {
	[SerializeField]
	private tk2dSpriteCollectionData spriteThumbnails;
	[SerializeField]
	protected ThemeType themeType;
	[SerializeField]
	private tk2dUILayout prefabItem;
	[SerializeField]
	private tk2dUIScrollableArea manualScrollableArea;
	
	// box
	[SerializeField]
	private tk2dSprite bottomBoxPiece;
	[SerializeField]
	private tk2dSprite topBoxPiece;
	[SerializeField]
	private tk2dSprite backBoxPiece;
	private float closeBoxTopYPosCowboy = -7.09677f; //account for pixel offscreen
	private float closeBoxTopYPos = -7.027834f; //account for pixel offscreen
	/// <summary>
	/// The content container's local y while the box is closed; CreateWardrobe also starts the
	/// content here.
	/// </summary>
	private float closeContentYPos = -4.79f;
	private float openBoxTopYPos = 7.230989f;
	
	/// <summary>
	/// Entry i belongs to namesByGroup[i], because both are filled in the same loop.
	/// </summary>
	private ItemWardrobe[] wardrobe;
	private List<string> namesByGroup;
	/// <summary>
	/// The vertical distance between stacked items; it also sets the scrollable length.
	/// </summary>
	private float contentSize = 0.7f;
	
	/// <summary>
	/// This class never assigns it, so it keeps the float default of 0 and OpenBox moves the
	/// content to local y 0.
	/// </summary>
	private float openContentYPos;
	
	private bool boxClosed = true;
	/// <summary>
	/// Cleared for boxAnimateTime seconds by ToggleClickable whenever the box opens or closes.
	/// </summary>
	private bool boxClickable = true;
	private float boxAnimateTime = 0.8f;
	
	private string shelfSpriteName;

	/// <summary>
	/// Each theme has two numbered variants. Code that builds names drops the last character, so
	/// Pirate1 and Pirate2 both become Pirate.
	/// </summary>
	public enum ThemeType { Clown1, Clown2, Cowboy1, Cowboy2, Dancer1, Dancer2, Pirate1, Pirate2, Princess1, Princess2, Sports1, Sports2 };
	
	/// <summary>
	/// Set by GetBackground and then read by GetAmbientSound, so the sound follows the background
	/// picked last.
	/// </summary>
	private int currentBackgroundIndex;


	//////////////////////////////
	///// Unity 
	//////////////////////////////
	
	
	// Use this for initialization
	void Awake () {
		// initialize the wardrobe item names by group
		List<string> clothesNames = new List<string> () { 
			"hat", 
			"faceacc", 
			"neckacc", 
			"upper", 
			"waistacc", 
			"lower", 
			"footgear" 
		};
		// These counts line up with clothesNames by position. Their total of 60 is the number of
		// names and of wardrobe items created.
		List<int> clothesLength = new List<int> () { 
			6, 
			6, 
			6, 
			12, 
			6, 
			12,
			12
		};
		
		namesByGroup = new List<string>();
		int si = 0;
		foreach(string gName in clothesNames) {
			for(int ni=1; ni<=clothesLength[si]; ni++){
				namesByGroup.Add(gName + "_" + ni);
			}
			si++;
		}
		si = 0;
		
		// change box based on type
		switch (themeType) {
		// Both variants of a theme share the same shelf and box sprites. A value with no case
		// leaves the sprites as set in the scene and the shelf name null.
		case ThemeType.Clown1:
		case ThemeType.Clown2: 
			shelfSpriteName = "Clown2";
			bottomBoxPiece.SetSprite("Clown3");
			topBoxPiece.SetSprite("Clown4");
			backBoxPiece.SetSprite("Clown1");
			break;
		case ThemeType.Princess1:
		case ThemeType.Princess2:
			shelfSpriteName = "Princess2";
			bottomBoxPiece.SetSprite("Princess3");
			topBoxPiece.SetSprite("Princess4");
			backBoxPiece.SetSprite("Princess1");
			break;
		case ThemeType.Cowboy1:
		case ThemeType.Cowboy2:
			shelfSpriteName = "Cowboy2";
			bottomBoxPiece.SetSprite("Cowboy3");
			topBoxPiece.SetSprite("Cowboy4");
			backBoxPiece.SetSprite("Cowboy1");
			break;
		case ThemeType.Dancer1:
		case ThemeType.Dancer2:
			shelfSpriteName = "Dancer2";
			bottomBoxPiece.SetSprite("Dancer3");
			topBoxPiece.SetSprite("Dancer4");
			backBoxPiece.SetSprite("Dancer1");
			break;
		case ThemeType.Pirate1:
		case ThemeType.Pirate2:
			shelfSpriteName = "Pirate2";
			bottomBoxPiece.SetSprite("Pirate3");
			topBoxPiece.SetSprite("Pirate4");
			backBoxPiece.SetSprite("Pirate1");
			break;
		case ThemeType.Sports1:
		case ThemeType.Sports2:
			shelfSpriteName = "Sports2";
			bottomBoxPiece.SetSprite("Sports3");
			topBoxPiece.SetSprite("Sports4");
			backBoxPiece.SetSprite("Sports1");
			break;
		}

        //Cache wardrobe items.
        CreateWardrobe();
	}
	
	void Start () {
	
	}
	
	
	
	/// wardrobe ///
	
	private void CreateWardrobe() {
		float y = 0f;
		float height = contentSize;
		
		// The array has one slot per thumbnail sprite, but the loop fills one per name, so the
		// collection needs at least 60 sprites, or the store raises an index error.
		wardrobe = new ItemWardrobe[spriteThumbnails.Count];
		
		tk2dSpriteDefinition[] spriteDefinitions = spriteThumbnails.spriteDefinitions;
		
		int wardrobeIndex = 0;
		foreach (string name in namesByGroup)
		{
			// With no prefab, the loop stops at once; no items are created and the content length
			// becomes 0.
			if (prefabItem == null)
            {
                Debug.LogError("PrefabItem is null");
				break;
            }
			
			tk2dUILayout inst = GameObject.Instantiate(prefabItem) as tk2dUILayout;
			
			ItemWardrobe wardrobeItem = inst.gameObject.GetComponent<ItemWardrobe>();
			wardrobeItem.SetItem(name, ItemWearable.ItemType.Face, spriteThumbnails);
			wardrobeItem.SetShelfSprite(shelfSpriteName);
			wardrobe[wardrobeIndex++] = wardrobeItem;
			
			inst.transform.parent = manualScrollableArea.contentContainer.transform;
			// Items stack downward from y 0 in steps of contentSize: 0, -0.7, -1.4 and so on.
			inst.transform.localPosition = new Vector3(0f, y, 0f);
			// Update our y position
			y -= height;
		}
		
		// With 60 items, y ends at -42, so the scrollable length is 42.
		manualScrollableArea.ContentLength = Mathf.Abs(y);
		
		manualScrollableArea.contentContainer.transform.localPosition = new Vector3(0, closeContentYPos, -0.1f);
	}
	
	public void HideEquippedWardrobeItems() {
		int wardrobeIndex = 0;
		string currentThemeTypeString = themeType.ToString();
		// Drops the variant digit, for example Cowboy2 becomes Cowboy, to match equipped names
		// from either variant.
		currentThemeTypeString = currentThemeTypeString.Remove(currentThemeTypeString.Length-1);
		foreach (string name in namesByGroup)
		{
			ItemWardrobe wardrobeItem = wardrobe[wardrobeIndex++];
			bool foundSlot = false;
			
			// Cutting the last two characters gives hat from hat_3, but upper_ from upper_12,
			// because the number has two digits.
			string slotName = name.Remove(name.Length - 2);
			SpineCharacterClothes spineCharacterClothes = GameManager.Instance.spineCharacterClothes;	
			if (wardrobeItem.ItemIsVisible()) {
				foreach(string value in spineCharacterClothes.slotNameToClothes.Values) {
					// An item is hidden when some equipped value contains the slot text, starts
					// with this theme and ends with the item's own name.
					if(value.Contains(slotName) && value.StartsWith(currentThemeTypeString) && value.EndsWith(name)) {
						foundSlot = true;
						break;
					}
				}
				
				if(foundSlot) {
					wardrobeItem.HideItem();
				}
			}
		}
	}
	
	/// <summary>
	/// Only hidden items are checked. An item is reset when its slot on the character is empty, or
	/// when some equipped value for that slot comes from another theme or is a different item from
	/// this one.
	/// </summary>
	public void RefreshVisibleWardrobeItems() {
		int wardrobeIndex = 0;
		string currentThemeTypeString = themeType.ToString();
		currentThemeTypeString = currentThemeTypeString.Remove(currentThemeTypeString.Length-1);
		foreach (string name in namesByGroup)
		{
			ItemWardrobe wardrobeItem = wardrobe[wardrobeIndex++];
			bool foundSlot = false;
			
			// Cutting at the underscore gives the bare group name, for example upper from
			// upper_12, so the switch below can match it.
			string slotName = name.Remove(name.IndexOf("_"));
			SpineCharacterClothes spineCharacterClothes = GameManager.Instance.spineCharacterClothes;	
			if (!wardrobeItem.ItemIsVisible()) {
				Debug.Log("***NOT VISIBLE***" + slotName + ":" + currentThemeTypeString + "=" + name);
				
				
				switch(slotName) {
				case "hat": 
					if(spineCharacterClothes.head_gear.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "faceacc": 
					if(spineCharacterClothes.face_acc.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "neckacc": 
					if(spineCharacterClothes.neck_acc.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "upper": 
					if(spineCharacterClothes.upper_clothes.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "waistacc": 
					if(spineCharacterClothes.waist_acc.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "lower": 
					if(spineCharacterClothes.lower_clothes.Equals("<empty>")) {
						foundSlot = true;
					} 
					break;
				case "footgear":
					// Footgear counts as free when either shoe is empty.
					if(spineCharacterClothes.left_shoe.Equals("<empty>") || spineCharacterClothes.right_shoe.Equals("<empty>")) {
						foundSlot = true;
					}
					break;
				default:
					foundSlot = false;
					break;
				}
				
				if(!foundSlot) {
					foreach(string value in spineCharacterClothes.slotNameToClothes.Values) {
						if(value.Contains(slotName)) {
							if(value.StartsWith(currentThemeTypeString)) {
								Debug.Log("  Found slot:" + slotName + ":" + currentThemeTypeString);
								string matchingNamePiece = null;
								if(slotName.StartsWith("upper")) {
									matchingNamePiece = "upper_";
								} else if(slotName.StartsWith("lower")) {
									matchingNamePiece = "lower_";
								} else if(slotName.StartsWith("footgear")) {
									matchingNamePiece = "footgear_";
								}
								
								if(matchingNamePiece != null && name.StartsWith(matchingNamePiece)) {
									// For numbered clothing, numbers above 6 map to the male set.
									// For example, lower_9 gives gender MALE and number 3, so the
									// item is reset unless the equipped value contains that gender
									// and ends in 3. Convert.ToInt32 throws if the part after the
									// prefix is not a number.
									int active = System.Convert.ToInt32(name.Replace(matchingNamePiece, string.Empty));
									// The leading space keeps FEMALE values from matching the male
									// test, since inside FEMALE the letter before MALE is E, not a
									// space.
									string gender = active > 6 ? " MALE" : "FEMALE";
									active = active > 6 ? active-6 : active;
									if(!value.Contains(gender) || !value.EndsWith(active+"")) {
										Debug.Log("Make visible: " + value);
										foundSlot = true;
                                        break;
									}
								} else if(!value.EndsWith(name)) {
									Debug.Log("Make visible: " + value);
									foundSlot = true;
                                    break;
								}
							} else {
								Debug.Log("Make visible: " + value);
								foundSlot = true;
                                break;
							}
						}
					}
				}
				
				if(foundSlot) {
					wardrobeItem.ResetItem();
				}
			}
		}
	}
	
	//////////////////////////////
	///// box methods 
	//////////////////////////////
	
	public void ButtonPressed(string btnName) {
		if(btnName == "Bottom") {
			// Taps that end a swipe-scroll of the content are ignored, so scrolling does not also
			// toggle the box.
			if(tk2dUIScrollableArea.IsSwipeScrollingInProgress) {
				return;
			}
			
			if(boxClickable) {
				if(boxClosed) {
					MainScreenManager.Instance.AdjustScreenElements(true);
					OpenBox();
				} else { // open
					MainScreenManager.Instance.AdjustScreenElements(false);
					CloseBox();
				}
			}
		}
	}
	
	// toggled the clickability of the box after a certain delay
	private IEnumerator ToggleClickable(float waitTime) {
		// Blocks box toggles for waitTime seconds. With boxAnimateTime of 0.8, a second tap during
		// the open or close tween does nothing.
		boxClickable = false;
		yield return new WaitForSeconds(waitTime);
		boxClickable = true;
	}

	public void ChangeWardrobes() {
		StartCoroutine(ChangeWardrobes (boxAnimateTime));
	}

	/// <summary>
	/// The box is closed first, and the whole wardrobe slides off screen over 0.5 s only after the
	/// close tween's 0.8 s have passed.
	/// </summary>
	private IEnumerator ChangeWardrobes(float waitTime) {		
		CloseBox();

		yield return new WaitForSeconds(waitTime);

		// move older wardrobe off screen
		iTween.MoveTo(gameObject, iTween.Hash("x", MainScreenManager.Instance.OffScreenWardrobePos.x, "time", 0.5f));
	}
	
	public void OpenBox() {
		// OpenBox and CloseBox each start their own lockout, so a toggle is not possible until the
		// tween has finished.
		StartCoroutine(ToggleClickable (boxAnimateTime));

		// playsound
		SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxOpenBox);

		// change state
		boxClosed = false;

		// enable collider
		manualScrollableArea.collider.enabled = true;
		
		// move box top
		iTween.MoveTo (topBoxPiece.gameObject, iTween.Hash ("y", openBoxTopYPos, "islocal", true, "time", boxAnimateTime));
		
		// bring content out of box
		iTween.MoveTo (manualScrollableArea.contentContainer, iTween.Hash ("y", openContentYPos, "islocal", true, "time", boxAnimateTime));
	}
	
	private void CloseBox() {
		StartCoroutine(ToggleClickable (boxAnimateTime));

		// playsound
		SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxCloseBox);

		// change state
		boxClosed = true;

		// disable collider
		manualScrollableArea.collider.enabled = false;

		// move box top
		if(themeType == ThemeType.Cowboy1 || themeType == ThemeType.Cowboy2) {
			// Cowboy themes use their own closed height for the lid.
			iTween.MoveTo (topBoxPiece.gameObject, iTween.Hash ("y", closeBoxTopYPosCowboy, "islocal", true, "time", boxAnimateTime));
		} else {
			iTween.MoveTo (topBoxPiece.gameObject, iTween.Hash ("y", closeBoxTopYPos, "islocal", true, "time", boxAnimateTime));
		}
		
		// bring content into box
		iTween.MoveTo (manualScrollableArea.contentContainer, iTween.Hash ("y", closeContentYPos, "islocal", true, "time", boxAnimateTime));
	}
	
	
	
	/// get background ///
	public Object GetBackground(int index) {
		// "Background1"
		string currentString = themeType.ToString();
		// For example, Pirate1 with index 2 loads Backgrounds/Pirate_Background2. The index and
		// theme name are also saved on the character's clothes. Resources.Load returns null when
		// no such asset exists.
		currentString = currentString.Substring(0, currentString.Length-1);
		
		currentBackgroundIndex = index;
		GameManager.Instance.spineCharacterClothes.backgroundIndex = currentBackgroundIndex;
		GameManager.Instance.spineCharacterClothes.backgroundThemeType = currentString;
		
		string resourceString = currentString + "_Background" + currentBackgroundIndex;
		Object background = Resources.Load("Backgrounds/" + resourceString);
		return background;
	}

	
	/// ambient sounds ///
	public Object GetAmbientSound() {
		// For example, Pirate with background index 2 gives Sounds/PIRATEAMBIENCE_BG2; if
		// GetBackground has not run yet, the index is 0.
		string currentString = themeType.ToString();
		currentString = currentString.Substring(0, currentString.Length-1).ToUpper();
		
		string resourceString = "Sounds/" + currentString + "AMBIENCE_BG" + currentBackgroundIndex;
		Object sound = Resources.Load(resourceString);
		return sound;
	}
	
	/// accessors ///
	public ThemeType Type {
		get {return themeType;}
	}
}
