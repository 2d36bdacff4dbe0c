/*
 * Runs the dress-up main screen. Start creates every theme prefab off screen, shows one chosen at
 * random as the wardrobe, and prepares the shared Spine character, either from GameManager or
 * built here for testing. It then starts the character's idle animation coroutines and spawns the
 * background that matches the theme type. Button presses reach ButtonPressed by name and start
 * coroutines that cycle the wardrobes, slide in the next background or take a screenshot for the
 * photo frame. ChangeItemAttachment turns an item name and the current theme into a Spine
 * attachment path. Instance is set in Awake and stays null until then.
 */
using UnityEngine;
using System.Linq; 
using System.Collections;
using System.Collections.Generic;
using System;
using Spine;

public class MainScreenManager : MonoBehaviour
{
    public const float xPosThresh = 2f;
    /// <summary>
    /// How long a new background takes to slide in; ChangeBackground waits exactly this long before
    /// destroying the old background, so the old one stays visible underneath for the whole slide.
    /// </summary>
    private const float backgroundMoveTime = 0.7f;
    /// <summary>
    /// Used both as the character slide duration and as the delay before the wardrobe and
    /// background buttons reappear.
    /// </summary>
    public const float itemMoveTime = 0.7f;

    #region Inspector properties
    /// <summary>
    /// The instances made from these keep this order, and ChangeBackground indexes them by theme
    /// type / 2, so the order must follow the theme type order: types 0-1 first, 2-3 second, and so
    /// on.
    /// </summary>
    [SerializeField]
    private Theme[] themePrefabs;

    [SerializeField]
    private SpriteRenderer backgroundRenderer;
    [SerializeField]
    private GameObject character;
    [SerializeField]
    private GameObject wardrobeButton;
    [SerializeField]
    private GameObject backgroundButton;
    [SerializeField]
    private GameObject homeButtons;

    [SerializeField]
    private SkeletonAnimation characterFaceAnimation;
    [SerializeField]
    private SkeletonAnimation characterBodyAnimation;
    [SerializeField]
    private GameObject photo;

    [SerializeField]
    private GameObject logo;
    #endregion

    #region Fields
    #region Public fields

    /// <summary>
    /// The theme whose wardrobe is on screen; it also picks the outfit package in
    /// ChangeItemAttachment. Only ChangeWardrobes and Start assign it, so changing the background
    /// never changes it.
    /// </summary>
    public Theme currentTheme;    
    #endregion

    #region Private fields
    /// <summary>
    /// Theme type of the background on screen, from 0 to 11; ChangeBackground advances it
    /// independently of currentTheme.
    /// </summary>
    private int currentThemeTypeIndex;

    private Background currentBackground;  
    private Background nextBackground;    
    /// <summary>
    /// Holds the prefab returned by GetBackground, not the scene instance; the instance is tracked
    /// through currentBackground.
    /// </summary>
    private UnityEngine.Object currentBackgroundObject;
    private UnityEngine.Object nextBackgroundObject;

    [SerializeField]
    private ItemWearable itemWearablePrefab;

    private ItemWearable upperBasicClothes;
    private ItemWearable lowerBasicClothes;

    #endregion

    /// <summary>
    /// Scene instances of themePrefabs, in prefab order; ChangeWardrobes walks through them and
    /// ChangeBackground indexes them.
    /// </summary>
    private List<Theme> runningThemes;
    private List<ItemWearable> runningItems;

    /// <summary>
    /// The character rests at characterStartPos on the home screen and moves to
    /// characterWardrobePos.x while the wardrobe is open; idle themes wait at offScreenWardrobePos
    /// and the shown one sits at wardrobeDefaultPos; each new background starts at
    /// offScreenBackgroundPos and slides to x = 0.
    /// </summary>
    private Vector3 characterStartPos = new Vector3(0, -1.183448f, 1f);
    private Vector3 characterWardrobePos = new Vector3(-1.7f, 0, 1f);
    private Vector3 offScreenWardrobePos = new Vector3(14.99341f, 7.856159f, -0.1f);
    private Vector3 wardrobeDefaultPos = new Vector3(2.167388f, 7.856159f, -0.1f);
    private Vector3 offScreenBackgroundPos = new Vector3(16.0f, 0f, 0f);
    /// <summary>
    /// Assigned in Awake, so if several managers exist the last one to wake is returned.
    /// </summary>
    private static MainScreenManager mainScreenManager;
    #endregion

    #region Properties
    public Vector3 WardrobeDefaultPos
    {
        get { return wardrobeDefaultPos; }
    }

    public Vector3 OffScreenWardrobePos
    {
        get { return offScreenWardrobePos; }
    }

    public Vector3 CharacterWardrobePos
    {
        get { return characterWardrobePos; }
    }

    public static MainScreenManager Instance
    {
        get { return mainScreenManager; }
    }
    #endregion

    /// <summary>
    /// ChangeBackground clears this for the length of a slide, so presses during a slide are
    /// ignored instead of starting overlapping slides.
    /// </summary>
    bool backgroundButtonActive;
    /// <summary>
    /// Set to false before each save and back to true by either ScreenshotManager completion event.
    /// </summary>
    private bool screenshotSaved;

    /// <summary>
    /// Awake runs before any Start, so Instance and both lists exist before this or other scripts
    /// use them in Start.
    /// </summary>
    private void Awake()
    {
        mainScreenManager = this;
        runningThemes = new List<Theme>();
        runningItems = new List<ItemWearable>();
    }

    private void Start()
    {
        photo.SetActive(false);
        logo.SetActive(false);

        ScreenshotManager.ImageFinishedSaving += HandleImageFinishedSaving;
        ScreenshotManager.ScreenshotFinishedSaving += ScreenshotFinishedSaving;

        // Initilaise wardrobes
        for (int i = 0; i < themePrefabs.Length; i++)
        {
            // Every theme starts off screen; only the one chosen below is moved into view.
            Theme theme = Instantiate(themePrefabs[i]) as Theme;
            theme.transform.position = OffScreenWardrobePos;
            runningThemes.Add(theme);

            Debug.Log(theme.Type);
        }

        // Basic-clothes items stay hidden until a discarded upper or lower item brings them back.
        upperBasicClothes = Instantiate(itemWearablePrefab) as ItemWearable;
        upperBasicClothes.Type = ItemWearable.ItemType.Upper;
        upperBasicClothes.ItemSprite.renderer.enabled = false;
        lowerBasicClothes = Instantiate(itemWearablePrefab) as ItemWearable;
        lowerBasicClothes.Type = ItemWearable.ItemType.Lower;
        lowerBasicClothes.ItemSprite.renderer.enabled = false;
        
        // Select a random theme
        currentTheme = runningThemes[UnityEngine.Random.Range(0,runningThemes.Count)];
        // The integer Random.Range excludes its upper bound, so any running theme can be picked
        // and no index falls outside the list.
        currentTheme.transform.position = WardrobeDefaultPos;

        // Initialise character
        if (GameManager.Instance != null)
        {
            // Reuses the persistent left character from GameManager, resets its position and
            // scale, shows it and hides the right character, then finds the face and body
            // skeletons by child name.
            character = GameManager.Instance.leftSpineCharacter;
            character.transform.position = characterStartPos;
            // GetComponentInChildren<Transform>() returns the root's own transform, so Find
            // searches the character root's direct children.
            characterFaceAnimation = character.GetComponentInChildren<Transform>().Find ("FaceAnimation").gameObject.GetComponent<SkeletonAnimation> ();
            characterBodyAnimation = character.GetComponentInChildren<Transform>().Find("BodyAnimation").gameObject.GetComponent<SkeletonAnimation>();

            GameManager.Instance.leftSpineCharacter.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
            SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.leftSpineCharacter, true);
            SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.rightSpineCharacter, false);

            // The clothes component is created only the first time; on later visits the existing
            // one is kept, and its themeType is not updated to the newly picked theme.
            if (GameManager.Instance.spineCharacterClothes == null)
            {
                GameManager.Instance.spineCharacterClothes = character.AddComponent<SpineCharacterClothes>();
                GameManager.Instance.spineCharacterClothes.themeType = currentTheme.Type;
                GameManager.Instance.SelectedCharacter = GameManager.Instance.SelectedCharacter;
            }
            // Interaction components are added here and again by the Photo button, because
            // ScreenshotEncode destroys them.
            characterFaceAnimation.gameObject.AddComponent<SpineCharacterInteractions>();
            characterBodyAnimation.gameObject.AddComponent<SpineCharacterInteractions>();
        }
        else
        {
            // Create the character in this scene for testing - in case the user chose this character in another scene!
            SpineCharacters.CreateSpineCharacter(characterFaceAnimation, characterBodyAnimation, 0.01f);
        }

        // Runs in both branches, so the character always starts in basic clothes before the saved
        // outfit is refreshed below.
        SpineCharacters.BasicClothesCharacter(characterFaceAnimation, characterBodyAnimation);

        StartRandomAnimations();

        Debug.Log(currentTheme);

        // Set background
        currentThemeTypeIndex = (int)currentTheme.Type;
        // Theme types come in pairs per theme (0-11 over six themes), so index % 2 + 1 picks
        // background 1 or 2 within the theme; e.g. index 5 gives background 2, index 4 gives
        // background 1.
        currentBackgroundObject = currentTheme.GetBackground(currentThemeTypeIndex % 2 + 1); // Make sure to add one because num % 2 = 0 is an "even" theme
        // The instance, not the prefab, is what later gets moved to the back layer and destroyed
        // by ChangeBackground.
        GameObject go = Instantiate(currentBackgroundObject) as GameObject;
        currentBackground = go.GetComponent<Background>();

        // Start ambient sound
        SoundManager.Instance.PlayAmbientSound(currentTheme.GetAmbientSound());

        currentBackground.gameObject.SetActive(true);
      
        // Background changes are allowed only once a first background exists, since
        // ChangeBackground reads and destroys currentBackground.
        backgroundButtonActive = true;

        // Must run after the themes and the character's clothes component exist, since both calls
        // act on them.
        HideItemsInWardrobes();
        GameManager.Instance.spineCharacterClothes.RefreshClothes();
    }

    /// <summary>
    /// Track 1 loops breathing on both skeletons, and three coroutines keep feeding blinks on track
    /// 2 and random idles on track 0. Each track 0 gets an opening animation here, and its
    /// coroutine waits for that animation to finish before picking its own.
    /// </summary>
    private void StartRandomAnimations()
    {
        #region Face
        characterFaceAnimation.state.SetAnimation (1, "breathing", true);
		characterBodyAnimation.state.SetAnimation (1, "breathing", true);
		StartCoroutine (RandomAnimations(characterFaceAnimation, new string[]{"blinking"}, 8.0f, 2));

		characterFaceAnimation.state.SetAnimation (0, "smile", false);
		// "smile" appears twice, so it is picked with probability 2 in 5 on each cycle.
		StartCoroutine (RandomAnimations (characterFaceAnimation, new string[] {"eye move right", "idle3", "idle2", "smile", "smile"}, 5.0f));

		characterBodyAnimation.state.SetAnimation (0, "idle2", false);   	
		StartCoroutine (RandomAnimations (characterBodyAnimation, new string[] {"hand tilt right", "hand tilt left", "idle3", "idle2", "idle1"}, 8.0f));
		#endregion
	}

    /// <summary>
    /// Plays a random non-looping animation from the list on one track, forever. Track 1 carries
    /// the looping breathing, track 2 blinking; track 0 carries the idle and expression animations.
    /// </summary>
    private IEnumerator RandomAnimations(SkeletonAnimation skeletonAnimation, string[] animationNames, float initialDelayMax, int trackIndex = 0)
	{
        // A float delay between 0 and initialDelayMax staggers the coroutines so that blinks and
        // idles do not start together.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, initialDelayMax));

        // The delay is a bit of a hack, because our approach is not ideal.  We start looking at this point,
        // but the track will have zero delay when checking and the animations will overlap
        while (skeletonAnimation.state.GetCurrent(trackIndex) != null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Add the animation
        string animationName = animationNames[UnityEngine.Random.Range(0, animationNames.Length)];
        // The animation does not loop, so the track empties when it ends and the wait below can
        // exit.
        skeletonAnimation.state.SetAnimation(trackIndex, animationName, false);

        // Now let it complete
        while (skeletonAnimation.state.GetCurrent(trackIndex) != null)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // Each cycle starts a new coroutine instead of looping, so every cycle waits a fresh
        // random initial delay and the old coroutine ends.
        StartCoroutine(RandomAnimations(skeletonAnimation, animationNames, initialDelayMax, trackIndex));
    }

    /// <summary>
    /// Builds an attachment path "&lt;package&gt;/&lt;folder&gt;/&lt;item&gt;" from the item name's
    /// prefix and sets it on a face or body slot. Prefixes are tested in the order written, and
    /// "basic" is checked first, so basic item names never reach the numbered branches. The package
    /// comes from the current theme type, two types per package; for example, type 7 gives
    /// "Pirate".
    /// </summary>
    public void ChangeItemAttachment(string itemName)
    {
        int pId = (int)GameManager.Instance.SelectedCharacter;
        SoundManager.Instance.PlayRandomSoundEffect(SoundManager.Instance.sfxChooseItem);

        int bodySkinIndex = 0;
        int faceSkinIndex = 0;
        // The selected character index picks the face skin, whose name then decides the gender
        // string. Indices outside 0-5 fall back to the same skins as index 1.
        switch (pId)
        {
            case 0: //Level 1, MALE
                bodySkinIndex = 3;
                faceSkinIndex = 6;
                break;
            case 1:  //Level 1, FEMALE 
                bodySkinIndex = 3;
                faceSkinIndex = 5;
                break;
            case 2: //Level 2, MALE
                bodySkinIndex = 2;
                faceSkinIndex = 4;
                break;
            case 3: //Level 2, FEMALE
                bodySkinIndex = 2;
                faceSkinIndex = 3;
                break;
            case 4: //Level 3, MALE 
                bodySkinIndex = 1;
                faceSkinIndex = 2;
                break;
            case 5: //Level 3, FEMALE
                bodySkinIndex = 1;
                faceSkinIndex = 1;
                break;
            default:
                bodySkinIndex = 3;
                faceSkinIndex = 5;
                break;
        }

        // The face skin is picked by the switch above; only its name is read.
        Spine.SkeletonData skeletonData = characterFaceAnimation.skeletonDataAsset.GetSkeletonData(false);
        Spine.Skin selectedSkin = skeletonData.Skins[faceSkinIndex];

        int themeIndex = (int)currentTheme.Type;

        string packageName;
        // Any type outside 0-11 uses "Pirate", the same package as types 6 and 7.
        switch (themeIndex)
        {
            case 0:
            case 1:
                packageName = "Clown";
                break;
            case 2:
            case 3:
                packageName = "Cowboy";
                break;
            case 4:
            case 5:
                packageName = "Dancer";
                break;
            case 6:
            case 7:
                packageName = "Pirate";
                break;
            case 8:
            case 9:
                packageName = "Princess";
                break;
            case 10:
            case 11:
                packageName = "Sports";
                break;
            default:
                packageName = "Pirate";
                break;
        }

        string genderString = selectedSkin.Name.Contains("Female") ? "FEMALE" : "MALE";

        // Basic items set fixed unisex attachments whatever the theme; a basic name that ends in
        // none of the four suffixes sets nothing.
        if (itemName.Contains("basic"))
        {
            if (itemName.EndsWith("upper_unisex"))
            {
                characterBodyAnimation.skeleton.SetAttachment("upper_clothes", "basic clothes/upper_unisex");
            }
            else if (itemName.EndsWith("lower_unisex"))
            {
                characterBodyAnimation.skeleton.SetAttachment("lower_clothes", "basic clothes/lower_unisex");
            }
            else if (itemName.EndsWith("left_unisex"))
            {
                characterBodyAnimation.skeleton.SetAttachment("left_sleeve", "basic clothes/sleeves_left_unisex");
            }
            else if (itemName.EndsWith("right_unisex"))
            {
                characterBodyAnimation.skeleton.SetAttachment("right_sleeve", "basic clothes/sleeves_left_unisex");
            }
        }
        else if (itemName.Contains("hat_"))
        {
            // Replace removes the prefix, so for a pirate theme "hat_3" becomes "3" and the path
            // becomes "Pirate/1.Headgear/hat_3".
            string hatNumber = itemName.Replace("hat_", string.Empty);
            characterFaceAnimation.skeleton.SetAttachment("head_gear", packageName + "/1.Headgear/hat_" + hatNumber);
        }
        else if (itemName.Contains("neckacc_"))
        {
            string neckaccNumber = itemName.Replace("neckacc_", string.Empty);
            characterBodyAnimation.skeleton.SetAttachment("neck_acc", packageName + "/2.Neckacc/neckacc_" + neckaccNumber);
        }
        else if (itemName.Contains("faceacc_"))
        {
            string faceaccNumber = itemName.Replace("faceacc_", string.Empty);
            characterFaceAnimation.skeleton.SetAttachment("face_acc", packageName + "/3.Faceacc/faceacc_" + faceaccNumber);
        }
        else if (itemName.Contains("waistacc_"))
        {
            string waistaccNumber = itemName.Replace("waistacc_", string.Empty);
            characterBodyAnimation.skeleton.SetAttachment("waist_acc", packageName + "/4.Waistacc/waistacc_" + waistaccNumber);
        }
        else if (itemName.Contains("upper_"))
        {
            // Items 1-6 are FEMALE and items 7-12 are MALE, renumbered 1-6 within each folder;
            // "upper_9" gives MALE 3 and the path "<package>/5.Upper body MALE/upper_3". Any
            // number of 6 or less, including 0, counts as FEMALE. Convert.ToInt32 throws if
            // anything other than an integer remains after the prefix is removed.
            int upperNumber = Convert.ToInt32(itemName.Replace("upper_", string.Empty));
            genderString = upperNumber > 6 ? "MALE" : "FEMALE";
            upperNumber = upperNumber > 6 ? upperNumber - 6 : upperNumber;

            // An upper item also sets both sleeve slots to the matching "sleeves_A_" attachment.
            characterBodyAnimation.skeleton.SetAttachment("upper_clothes", packageName + "/5.Upper body " + genderString + "/upper_" + upperNumber);
            characterBodyAnimation.skeleton.SetAttachment("left_sleeve", packageName + "/6.Sleeves " + genderString + "/sleeves_A_" + upperNumber);
            characterBodyAnimation.skeleton.SetAttachment("right_sleeve", packageName + "/6.Sleeves " + genderString + "/sleeves_A_" + upperNumber);
        }
        else if (itemName.Contains("lower_"))
        {
            int lowerNumber = Convert.ToInt32(itemName.Replace("lower_", string.Empty));
            genderString = lowerNumber > 6 ? "MALE" : "FEMALE";
            lowerNumber = lowerNumber > 6 ? lowerNumber - 6 : lowerNumber;
            characterBodyAnimation.skeleton.SetAttachment("lower_clothes", packageName + "/7.Lower " + genderString + "/lower_" + lowerNumber);
        }
        else if (itemName.Contains("footgear_"))
        {
            int footgearNumber = Convert.ToInt32(itemName.Replace("footgear_", string.Empty));
            genderString = footgearNumber > 6 ? "MALE" : "FEMALE";
            footgearNumber = footgearNumber > 6 ? footgearNumber - 6 : footgearNumber;

            // Footgear uses the same 1-6 and 7-12 split, and both shoes get the same attachment.
            characterBodyAnimation.skeleton.SetAttachment("left_shoe", packageName + "/8.Footgear " + genderString + "/footgear_" + footgearNumber);
            characterBodyAnimation.skeleton.SetAttachment("right_shoe", packageName + "/8.Footgear " + genderString + "/footgear_" + footgearNumber);

            Debug.Log("left_shoe:" + packageName + "/8.Footgear " + genderString + "/footgear_" + footgearNumber);
            Debug.Log("right_shoe:" + packageName + "/8.Footgear " + genderString + "/footgear_" + footgearNumber);
        }

        // Basic clothes change silently; every other item makes the face play a random reaction.
        if (!itemName.Contains("basic"))
        {
            SpineCharacters.PlayRandomAnimation(new[] { "giggling", "aaah", "oooh", "sigh", "teehee", "uuuh" }, characterFaceAnimation);
        }
    }

    #region Buttons

    /// <summary>
    /// Dispatches on the button's name; an unknown name is only logged.
    /// </summary>
    public void ButtonPressed(string btnName)
    {
        Debug.Log("Pressed " + btnName);

        if (btnName == "ExitButton")
        {
            SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxPlayButton);
            Application.LoadLevel("SelectScreen");          
            SoundManager.Instance.PlayMusic(SoundManager.Instance.musicMain);
            // Unloads assets no longer referenced once the scene switch has been requested.
            Resources.UnloadUnusedAssets();
        }
        else if (btnName == "WardrobeButton")
        {
            // The button stays hidden during the switch; ChangeWardrobes shows it again through
            // ShowWardrobeButton.
            wardrobeButton.SetActive(false);
            StartCoroutine(ChangeWardrobes(itemMoveTime));
        }
        else if (btnName == "BackgroundButton")
        {
            if (backgroundButtonActive == true)
            {
                StartCoroutine(ChangeBackground());
            }
        }
        // Take photo
        else if (btnName == "CameraButton")
        {               
            // The coroutine hides the interface, captures the screen and shows the result in the
            // photo frame.
            StartCoroutine(ScreenshotEncode());
        }
        else if (btnName == "Photo")
        {
            // Dismisses the photo, restores the buttons and wardrobe that ScreenshotEncode hid,
            // and re-adds the interaction components it destroyed.
            photo.SetActive(false);

            homeButtons.SetActive(true);
            backgroundButton.SetActive(true);
            currentTheme.transform.position = WardrobeDefaultPos;
            
            // enable the animations after clicking the photo
            characterFaceAnimation.gameObject.AddComponent<SpineCharacterInteractions>();
            characterBodyAnimation.gameObject.AddComponent<SpineCharacterInteractions>();
            
        }
    }
    #endregion

	#region Screenshot
	/// <summary>
	/// Removes the character's colliders and interaction components, hides the buttons and
	/// wardrobe, and shows the logo. It then waits for the end of the frame, so ReadPixels copies
	/// the finished frame with those changes. The capture is shown in the photo's "snapshot"
	/// renderer, encoded to PNG and passed to ScreenshotManager.SaveExisting under a numbered file
	/// name.
	/// </summary>
	private IEnumerator ScreenshotEncode()
	{		
		// disable things in scene now
		characterFaceAnimation.gameObject.GetComponents<BoxCollider2D>()
            .ToList().ForEach(boxCollider => Destroy(boxCollider));
		characterFaceAnimation.gameObject.GetComponents<SpineCharacterInteractions>()
            .ToList().ForEach(spineInteractions => Destroy(spineInteractions));
		
		characterBodyAnimation.gameObject.GetComponents<BoxCollider2D>()
            .ToList().ForEach(boxCollider => Destroy(boxCollider));
		characterBodyAnimation.gameObject.GetComponents<SpineCharacterInteractions>()
            .ToList().ForEach(spineInteractions => Destroy(spineInteractions));
		
		homeButtons.SetActive(false);
        backgroundButton.SetActive(false);
        currentTheme.transform.position = offScreenWardrobePos;
		logo.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		
		// Full-screen RGB24 texture without mipmaps, matching the area that ReadPixels copies.
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		
		//Get Image from screen
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		
		// Waits one more frame before hiding the logo, so the logo is in the capture but does not
		// stay on screen.
		yield return 0;
		
		logo.SetActive(false);
		photo.SetActive(true);
		
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		// The property block overrides _MainTex on this renderer only, so the shared sprite
		// material stays unchanged.
		materialPropertyBlock.AddTexture("_MainTex", texture);
		SpriteRenderer photoScreenshotRenderer = photo.transform.FindChild("snapshot").GetComponent<SpriteRenderer>();
		photoScreenshotRenderer.SetPropertyBlock(materialPropertyBlock);
		
		// Tilts the photo by a random angle between -3 and 3 degrees.
		photo.transform.eulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-3f, 3f));
		byte[] screenshot = texture.EncodeToPNG();

		Debug.Log("Outputting screenshot...");
        screenshotSaved = false;

        string date = DateTime.Now.ToString("dd-MM-yy");
        ScreenshotManager.ScreenShotNumber++;
        // The name joins "CostumeParty_", the counter just incremented and the date as
        // day-month-two-digit-year, so the counter keeps names distinct within a day.
        string screenshotFilename = "CostumeParty_" + ScreenshotManager.ScreenShotNumber + "_" + date;
        StartCoroutine(ScreenshotManager.SaveExisting(screenshot, screenshotFilename, true));

        SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxCameraButton);
    }
    #endregion

    private void ScreenshotFinishedSaving()
    {
        screenshotSaved = true;
    }
    private void HandleImageFinishedSaving()
    {
    	screenshotSaved = true;
    }


    #region Background
    /// <summary>
    /// Advances the type index and wraps from 11 to 0, then takes the theme at index / 2 and its
    /// background at index % 2 + 1; from 11 it wraps to 0, which gives runningThemes[0] and
    /// background 1. The old background moves to the "WayBack" layer while the new one slides from
    /// x 16 to 0. The ambient sound follows the background's theme, not currentTheme.
    /// </summary>
    private IEnumerator ChangeBackground()
    {
        // Disable button for the duration to prevent queuing. 
        backgroundButtonActive = false;

        Theme backgroundTheme = null;
        currentThemeTypeIndex++;

        if (currentThemeTypeIndex > 11)
        {
            currentThemeTypeIndex = 0;
        }
        backgroundTheme = runningThemes[(int)(Math.Floor((double)currentThemeTypeIndex / 2))];

        // Throw oldBackground to high layer
        Background oldBackground = currentBackground;
        // Sends the old background to the back layer, so the incoming one draws over it while it
        // slides in.
        MoveToSortLayer(oldBackground.transform, "WayBack");

        currentBackgroundObject = backgroundTheme.GetBackground(currentThemeTypeIndex % 2 + 1);
        GameObject go = Instantiate(currentBackgroundObject) as GameObject;
        currentBackground = go.GetComponent<Background>();
        
        // iTween to x = 0, changing depth                                                                                                              
        go.transform.position = offScreenBackgroundPos;
        go.SetActive(true);
        // The instance has no parent, so local x equals world x here.
        iTween.MoveTo(go, iTween.Hash("x", 0, "time", backgroundMoveTime, "islocal", true));

        yield return new WaitForSeconds(backgroundMoveTime);
        
        // Destroyed only after the slide ends, so nothing is exposed behind the new background;
        // the unload then frees the old background's assets.
        Destroy(oldBackground.gameObject);
        Resources.UnloadUnusedAssets();

        backgroundButtonActive = true;

        // Make sound

        SoundManager.Instance.FadeRandomAudioSource();
        SoundManager.Instance.PlayAmbientSound(backgroundTheme.GetAmbientSound());
    }

    /// <summary>
    /// Recursively sets the sorting layer on the renderer of root and of every descendant; an
    /// object without a renderer is skipped, but its children are still visited.
    /// </summary>
    private void MoveToSortLayer(Transform root, string sortingLayerName)
    {
        if (root.gameObject.renderer != null)
        {
            root.gameObject.renderer.sortingLayerName = sortingLayerName;
        }

        foreach (Transform child in root)
        {
            MoveToSortLayer(child, sortingLayerName);
        }
    }
    #endregion

    #region Wardrobes
    /// <summary>
    /// Calls the current theme's ChangeWardrobes and waits waitTime, then makes the next running
    /// theme current, wrapping from the last to the first (with three themes, index 2 goes to 0).
    /// It moves the new theme to wardrobeDefaultPos over 0.5 s, queues the buttons to reappear and
    /// opens its box.
    /// </summary>
    private IEnumerator ChangeWardrobes(float waitTime)
    {
        currentTheme.ChangeWardrobes();
        yield return new WaitForSeconds (waitTime);

        for (int i = 0; i < runningThemes.Count; i++)
        {
            Theme theme = runningThemes[i];
            // Themes are matched by Type rather than by reference, so two running themes
            // with the same type would make this stop at the first one.
            if (theme.Type == currentTheme.Type)
            {
                // This is our current theme, get the next, or wrap around to the beginning
                if (i == runningThemes.Count - 1)
                {
                    currentTheme = runningThemes[0]; 
                }
                else
                {
                    currentTheme = runningThemes[i + 1]; 
                }

                break;
            }
        }

        // Only x and y are tweened, so the theme keeps its z.
        iTween.MoveTo(currentTheme.gameObject, iTween.Hash("x", wardrobeDefaultPos.x, "y", wardrobeDefaultPos.y, "time", 0.5f));
        yield return new WaitForSeconds (0.5f);

        // ShowWardrobeButton waits another itemMoveTime, so the buttons come back after the box
        // has opened.
        StartCoroutine (ShowWardrobeButton(itemMoveTime));
        currentTheme.OpenBox();
    }

    /// <summary>
    /// Applies to every running theme, not only the one on screen.
    /// </summary>
    public void HideItemsInWardrobes()
    {
        foreach (Theme theme in runningThemes)
        {
            theme.HideEquippedWardrobeItems();
        }
    }

    public void RefreshWardrobes()
    {
        foreach (Theme theme in runningThemes)
        {
            theme.RefreshVisibleWardrobeItems();
        }
    }
    #endregion

    /// <summary>
    /// Slides the character horizontally over itemMoveTime. When the wardrobe opens, the character
    /// goes to x -1.7 and the home and background buttons hide, while the wardrobe and background
    /// buttons return after itemMoveTime. When it closes, the character goes to x 0, the wardrobe
    /// button hides and the other buttons show at once.
    /// </summary>
    public void AdjustScreenElements(bool openingWardrobe)
    {
        float endPosX = 0f;
        if (openingWardrobe)
        {
            endPosX = characterWardrobePos.x;
            StartCoroutine(ShowWardrobeButton(itemMoveTime));

            homeButtons.SetActive(false);
            backgroundButton.SetActive(false);
        }
        else
        {
            endPosX = characterStartPos.x;
            
            wardrobeButton.SetActive(false);
            backgroundButton.SetActive(true);
            homeButtons.SetActive(true);
        }
        iTween.MoveTo(character, iTween.Hash("x", endPosX, "time", itemMoveTime));
    }

    /// <summary>
    /// Shows both buttons together once waitTime has passed.
    /// </summary>
    private IEnumerator ShowWardrobeButton(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        wardrobeButton.SetActive(true);
        backgroundButton.SetActive(true);
    }

    /// <summary>
    /// These only re-enable the sprites of the basic-clothes items hidden in Start.
    /// </summary>
    public void EnableLowerBasicClothes()
    {
        lowerBasicClothes.ItemSprite.renderer.enabled = true;
    }

    public void EnableUpperBasicClothes()
    {
        upperBasicClothes.ItemSprite.renderer.enabled = true;
    }
}
