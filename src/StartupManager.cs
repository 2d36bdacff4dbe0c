/*
 * Runs the title screen. On start it picks fonts for the screen resolution, loads the language
 * file, builds or reuses the two persistent Spine characters, dresses them at random, and starts
 * their idle animation loops and the screen's iTween animations. Button presses arrive as names in
 * ButtonPressed. The parents, logo and store buttons first pass a two-finger swipe check built
 * from TouchKit recognizers; their callbacks share the swipe-point fields and re-enable the four
 * button colliders when the check fails or is tapped away. Play loads the selection scene after a
 * short delay.
 */
using UnityEngine;
using System.Collections;
using System;

public class StartupManager : MonoBehaviour {
	/// <summary>
	/// Both font arrays are indexed by the integer value of the resolution type, so each needs an
	/// entry for every value that DisplayMetricsUtil.GetResolutionType can return.
	/// </summary>
	[SerializeField]
	private Font[] guiFontsTitle;
	[SerializeField]
	private Font[] guiFontsBodyText;

	// parents dialog
	[SerializeField]
	private GameObject parentsDialog;
	[SerializeField]
	private GUIText titleText;
	[SerializeField]
	private GUIText bodyText;
	private string originalText;

	[SerializeField]
	private GameObject gameLogo;
	[SerializeField]
	private GameObject playButton;

	// web browser
	[SerializeField]
	private GameObject webBrowser;

	// buttons
	[SerializeField]
	private GameObject forParents;
	[SerializeField]
	private GameObject companyLogo;

	// moving image
	[SerializeField]
	private GameObject galnovikSkateboard;
	[SerializeField]
	private GameObject galnovikWing;

	// background
	[SerializeField]
	private GameObject gardenFarmButton;

	// characters
	[SerializeField]
	private SkeletonAnimation leftCharacterFaceAnimation;
	[SerializeField]
	private SkeletonAnimation leftCharacterBodyAnimation;
	[SerializeField]
	private SkeletonAnimation rightCharacterFaceAnimation;
	[SerializeField]
	private SkeletonAnimation rightCharacterBodyAnimation;

	/// <summary>
	/// These two positions are applied only when the characters are reused from an earlier visit;
	/// newly built characters keep the placement they were created with.
	/// </summary>
	private Vector3 leftCharacterPosition = new Vector3(-3.54f, -2.10152f, 0f);

	private Vector3 rightCharacterPosition = new Vector3(3.54f, -3.13f, 0f);

	/// <summary>
	/// Only the y value is used, as the drop target of the logo tween in Start.
	/// </summary>
	private Vector3 gameLogoPosition = new Vector3(0.098f, 5.72f, 0f);

	/// <summary>
	/// Vector2.zero means no swipe point has been recorded yet, so a first touch at exactly (0,0)
	/// is treated as unset and the next point replaces it.
	/// </summary>
	private Vector2 originalSwipePoint = Vector2.zero;
	private Vector2 latestSwipePoint = Vector2.zero;

	/// <summary>
	/// The order matters because ShowParentsDialog casts a random int from 0 to 3 straight to this
	/// enum.
	/// </summary>
	private enum SwipeDirection { Left, Right, Up, Down };
	
	void Start () {
        //Seed Random.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		
		// The flag is cleared on every visit to this screen, whether or not the characters are
		// rebuilt below.
		if (GameManager.Instance != null) {
			GameManager.Instance.hasCharacterBeenSelected = false;
		}
		
		titleText.font = guiFontsTitle[(int)DisplayMetricsUtil.GetResolutionType()];
		bodyText.font = guiFontsBodyText[(int)DisplayMetricsUtil.GetResolutionType()];
		// This keeps the body text as it was in the scene before the swipe dialog overwrites
		// bodyText.
		originalText = bodyText.text;
		
		// The language file has to be loaded before ShowParentsDialog calls
		// LanguageManager.GetText for the dialog strings.
		LanguageManager.LoadLanguageFile (Application.systemLanguage);

		// Characters are built only when no GameManager exists or it holds no left character.
		// Otherwise the ones kept from an earlier scene are reused, and the serialized animation
		// fields are repointed at their children.
		if (GameManager.Instance == null || GameManager.Instance.leftSpineCharacter == null) {
			// Started without the persistent GameManager, the screen makes it: the characters take its
			// materials and are kept on it.
			if (GameManager.Instance == null) {
				// The lines that follow rely on GameManager.Instance being set as soon as this
				// component is added.
				new GameObject("GameManager").AddComponent<GameManager>();
			}
			SpineCharacters.CreateSpineCharacter (leftCharacterFaceAnimation, leftCharacterBodyAnimation, .01f);	
			SpineCharacters.CreateSpineCharacter(rightCharacterFaceAnimation, rightCharacterBodyAnimation, .01f);

			// The parent of the face animation is taken as the character root; this root is what
			// gets stored, scaled and kept alive.
			GameManager.Instance.leftSpineCharacter = leftCharacterFaceAnimation.transform.parent.gameObject;
			GameManager.Instance.rightSpineCharacter = rightCharacterFaceAnimation.transform.parent.gameObject;
			
			GameManager.Instance.leftSpineCharacter.transform.localScale = new Vector3(0.62f, 0.62f, 1f);
			GameManager.Instance.rightSpineCharacter.transform.localScale = new Vector3(0.62f, 0.62f, 1f);

			// Keeping the roots across scene loads is what makes later visits to this screen take
			// the reuse branch below.
			DontDestroyOnLoad(GameManager.Instance.leftSpineCharacter);
			DontDestroyOnLoad(GameManager.Instance.rightSpineCharacter);
		} else {
			// GetComponentInChildren<Transform> returns the root's own transform, so Find looks
			// for direct children named FaceAnimation and BodyAnimation. If either is missing, a
			// null reference stops Start here.
			leftCharacterFaceAnimation = GameManager.Instance.leftSpineCharacter.GetComponentInChildren<Transform>().Find("FaceAnimation").gameObject.GetComponent<SkeletonAnimation>();
			leftCharacterBodyAnimation = GameManager.Instance.leftSpineCharacter.GetComponentInChildren<Transform>().Find("BodyAnimation").gameObject.GetComponent<SkeletonAnimation>();
			rightCharacterFaceAnimation = GameManager.Instance.rightSpineCharacter.GetComponentInChildren<Transform>().Find("FaceAnimation").gameObject.GetComponent<SkeletonAnimation>();
			rightCharacterBodyAnimation = GameManager.Instance.rightSpineCharacter.GetComponentInChildren<Transform>().Find("BodyAnimation").gameObject.GetComponent<SkeletonAnimation>();

			// Only the left root is rescaled here; both roots get their renderers turned back on,
			// since other screens may have hidden them.
			GameManager.Instance.leftSpineCharacter.transform.localScale = new Vector3(0.62f, 0.62f, 1f);
			GameManager.Instance.leftSpineCharacter.transform.position = leftCharacterPosition;
			SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.leftSpineCharacter, true);

			GameManager.Instance.rightSpineCharacter.transform.position = rightCharacterPosition;
			SpineCharacters.EnableRenderersForCharacter(GameManager.Instance.rightSpineCharacter, true);
		}

		// randomize character outfits on startup
		try {
			// Each character is randomized in its own try block, so a failure on one is logged and
			// the other character, the animations and the music still start.
			SpineCharacters.RandomizeCharacter(leftCharacterFaceAnimation, leftCharacterBodyAnimation, -1);
		} catch (Exception e) {
			Debug.LogException(e);
		}

		try {
			SpineCharacters.RandomizeCharacter(rightCharacterFaceAnimation, rightCharacterBodyAnimation, -1);
		} catch (Exception e) {
			Debug.LogException(e);
		}

		StartRandomAnimations();
		
		// animate play button and logo
		iTween.MoveTo (gameLogo, iTween.Hash ("y", gameLogoPosition.y, "delay", .3f, "time", .6f, "easetype", iTween.EaseType.easeOutBounce));
		// With pingPong, the play button grows by 15% and shrinks back without end, giving a
		// steady pulse.
		iTween.ScaleBy (playButton, iTween.Hash ("amount", new Vector3 (1.15f, 1.15f, 1f), "time", .7f, "easetype", iTween.EaseType.linear, "loopType", iTween.LoopType.pingPong));
		
		// animate the skateboard character
		iTween.MoveTo (galnovikSkateboard, iTween.Hash ("x", -3, "delay", 1f, "time", 1.8f, "easetype", iTween.EaseType.easeOutCubic));
		// The wing wobble starts together with the skateboard slide, after 1 s, and repeats for as
		// long as the object exists.
		iTween.PunchRotation (galnovikWing, iTween.Hash ("z", 50f, "delay", 1f, "time", 1.5f, "easetype", iTween.EaseType.easeInBounce, "loopType", iTween.LoopType.pingPong));

		// animate background buttons
		iTween.ScaleBy (gardenFarmButton, iTween.Hash ("amount", new Vector3 (1.07f, 1.07f, 1f), "time", .7f, "easetype", iTween.EaseType.spring, "loopType", iTween.LoopType.pingPong));
		
		// bounce logo
		iTween.PunchScale (gameLogo, iTween.Hash ("amount", new Vector3 (-0.01f, -0.95f, 0f), "delay", 0.45f, "time", 0.9f));
		
		// play sounds for this screen
		if (!SoundManager.MusicHasPlayedOnce) {
			// MusicHasPlayedOnce is read through the type and stays set after the first play, so
			// coming back to this screen does not restart the main music.
			SoundManager.Instance.PlayMusic(SoundManager.Instance.musicMain);
			SoundManager.MusicHasPlayedOnce = true;
		}
	}
	
	
	
	/// animation ///
	// continually plays a series of animations
	private void StartRandomAnimations() {
		// Breathing loops on track 1 under the one-shot animations on track 0, so both play at
		// once.
		leftCharacterFaceAnimation.state.SetAnimation(1, "breathing", true);
		leftCharacterBodyAnimation.state.SetAnimation(1, "breathing", true);
		
		// Blinking runs on track 2, beside the breathing that loops on track 1.
		StartCoroutine (RandomAnimations (rightCharacterFaceAnimation, new string[] { "blinking" } , 7, 2));
		// The blink loops on the two faces use different delay maxima, 7 and 8 seconds, so the
		// characters seldom blink together.
		StartCoroutine (RandomAnimations (leftCharacterFaceAnimation, new string[] { "blinking" } , 8, 2));

		// face
		leftCharacterFaceAnimation.state.SetAnimation (0, "smile", false);
		// Names may repeat to weight the choice: smile appears twice in five, so it is picked with
		// a chance of 2 in 5, or 40%.
		StartCoroutine(RandomAnimations(leftCharacterFaceAnimation, new string[]{"eye move right", "idle3", "idle2", "smile", "smile"}, 5));
		
		// body
		leftCharacterBodyAnimation.state.SetAnimation(0, "idle2", false);
		StartCoroutine(RandomAnimations(leftCharacterBodyAnimation, new string[]{"hand tilt right", "hand tilt left", "idle3", "idle2", "idle1"}, 8));

		// face
		rightCharacterFaceAnimation.state.SetAnimation (0, "blinking", false);
		StartCoroutine(RandomAnimations(rightCharacterFaceAnimation, new string[]{"eye move right", "idle3", "idle2", "smile", "smile"}, 5));
		
		// body
		rightCharacterBodyAnimation.state.SetAnimation(0, "idle3", false);
		StartCoroutine(RandomAnimations(rightCharacterBodyAnimation, new string[]{"hand tilt right", "hand tilt left", "idle3", "idle2", "idle1"}, 8));
		
		rightCharacterFaceAnimation.state.SetAnimation(1, "breathing", true);
		rightCharacterBodyAnimation.state.SetAnimation(1, "breathing", true);		
	}

	/// <summary>
	/// Waits a random time between 0 and initialDelayMax seconds, then polls every half second
	/// until the track is free. It plays one random name without looping, waits for that to finish,
	/// and then starts a fresh copy of itself, so each loop runs for the life of this object.
	/// </summary>
	private IEnumerator RandomAnimations(SkeletonAnimation skeletonAnimation, string[] animationNames, float initialDelayMax, int trackIndex = 0) {
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, initialDelayMax));

		while (skeletonAnimation.state.GetCurrent(trackIndex) != null) {
			yield return new WaitForSeconds(.5f);
		}
		// The int overload of Random.Range excludes its upper bound, so any index from 0 to Length
		// - 1 can be picked.
		string animationName = animationNames[UnityEngine.Random.Range(0, animationNames.Length)];
		skeletonAnimation.state.SetAnimation (trackIndex, animationName, false);
		
		while (skeletonAnimation.state.GetCurrent(trackIndex) != null) {
			yield return new WaitForSeconds(.5f);
		}

		StartCoroutine(RandomAnimations(skeletonAnimation, animationNames, initialDelayMax, trackIndex));
	}
	
	/// button pressed ///
	//button events for forparents
	public void ButtonPressed(string btnName) {		
		// Button names arrive as strings. A name that matches none of the branches does nothing.
		if(btnName == "CompanyLogo") {	
			// The web browser opens only after a correct swipe. The button colliders then stay
			// disabled until backButton turns them back on.
			ShowParentsDialog(() => {
				ShowWebBrowserForURL("http://company.example/");
			});
					
		}else if(btnName == "ForParents") {
			ShowParentsDialog(() => {
				ShowWebBrowserForURL("http://apps.company.example/for-parents-costume-party/");
			});
		}else if(btnName == "Play") {
			SoundManager.Instance.PlaySoundEffect(SoundManager.Instance.sfxPlayButton);
			iTween.RotateBy(playButton, iTween.Hash("z", 250f));
			// The spin-and-shrink tween lasts 1 s, but the scene loads after 0.6 s, so the new
			// scene replaces the button before the tween ends.
			iTween.ScaleTo(playButton, iTween.Hash("x", 0, "y", 0, "time", 1f));

			StartCoroutine(LoadLevelDelay (.6f));
		}else if(btnName == "GardenFarm") {
			Debug.Log("GardenFarm pressed");
			// Unlike the browser branches, this callback re-enables the button colliders itself,
			// because after the store link opens nothing on this screen goes back.
			ShowParentsDialog(() => {
				Application.OpenURL("market://details?id=com.company.gardenfarm");
				forParents.collider.enabled = true;
				companyLogo.collider.enabled = true;
				playButton.collider.enabled = true;
				gardenFarmButton.collider.enabled = true;
			});
		}else if(btnName == "backButton") {
			// get webview
			UniWebView webview = gameObject.GetComponent<UniWebView>();
			Debug.Log("Web browser = " + webview);

			// destroy webview
			if(webview != null) {
				webBrowser.SetActive(false);
				webview.Hide();
				Destroy(webview);
				webview = null;
			}

			// The colliders are re-enabled even when no web view was found, so this branch also
			// returns the screen to normal.
			forParents.collider.enabled = true;
			companyLogo.collider.enabled = true;
			playButton.collider.enabled = true;
			gardenFarmButton.collider.enabled = true;
		}
	}
	
	/// show parent swipe dialog ///
	private void ShowParentsDialog(Action runIfSwipedCorrectly) {
		// Disabling the four button colliders keeps the buttons from reacting while the dialog is
		// shown; each way of closing the dialog decides when they come back.
		forParents.collider.enabled = false;
		companyLogo.collider.enabled = false;
		playButton.collider.enabled = false;
		gardenFarmButton.collider.enabled = false;
		
		titleText.text = LanguageManager.GetText("Hi there!");

		// The int overload of Random.Range returns 0 to 3, which covers the four SwipeDirection
		// values in declaration order.
		SwipeDirection swipeDirection = (SwipeDirection)UnityEngine.Random.Range(0, 4);
		switch(swipeDirection)
		{
		case SwipeDirection.Left:
			String markupSwipeLeft = LanguageManager.GetText("left");
			String markupFingersLeft = LanguageManager.GetText("2");
			String dialog = LanguageManager.GetText ("Swipe left with 2 fingers to continue.");			
			// String.Replace wraps every occurrence of the direction word and of the translated 2
			// in a color tag, so any other match in the sentence is colored too.
			dialog = dialog.Replace(markupSwipeLeft, "<color=#00a700>" + markupSwipeLeft + "</color>");
			dialog = dialog.Replace(markupFingersLeft, "<color=#00a700>" + markupFingersLeft + "</color>");	
			bodyText.text = dialog;
			break;
		case SwipeDirection.Right:
			String markupSwipeRight = LanguageManager.GetText("right");
			String markupFingersRight = LanguageManager.GetText("2");
			String dialogRight = LanguageManager.GetText ("Swipe right with 2 fingers to continue.");
			dialogRight = dialogRight.Replace(markupSwipeRight, "<color=#00a700>" + markupSwipeRight + "</color>");
			dialogRight = dialogRight.Replace(markupFingersRight, "<color=#00a700>" + markupFingersRight + "</color>");
			bodyText.text = dialogRight;
			break;
		case SwipeDirection.Up:
			String markupSwipeUp = LanguageManager.GetText("up");
			String markupFingersUp = LanguageManager.GetText("2");
			String dialogUp = LanguageManager.GetText ("Swipe up with 2 fingers to continue.");
			dialogUp = dialogUp.Replace(markupSwipeUp, "<color=#00a700>" + markupSwipeUp + "</color>");
			dialogUp = dialogUp.Replace(markupFingersUp, "<color=#00a700>" + markupFingersUp + "</color>");
			bodyText.text = dialogUp;
			break;
		case SwipeDirection.Down:
			String markupSwipeDown = LanguageManager.GetText("down");
			String markupFingersDown = LanguageManager.GetText("2");
			String dialogDown = LanguageManager.GetText ("Swipe down with 2 fingers to continue.");
			dialogDown = dialogDown.Replace(markupSwipeDown, "<color=#00a700>" + markupSwipeDown + "</color>");
			dialogDown = dialogDown.Replace(markupFingersDown, "<color=#00a700>" + markupFingersDown + "</color>");
			bodyText.text = dialogDown;
			break;
		}

		// open parents dialog
		parentsDialog.SetActive(true);
		
		TKPanRecognizer recognizer = new TKPanRecognizer();
		recognizer.minimumNumberOfTouches = 2;
		// While the pan is still being recognized, the first point is stored once and the latest
		// point is overwritten on each callback. The complete handler then compares only these two
		// points.
		recognizer.gestureRecognizedEvent += (TKPanRecognizer r) =>
		{
			Vector2 gesturePoint = r.touchLocation();
			
			if(r.state == TKGestureRecognizerState.RecognizedAndStillRecognizing)
			{
				if(originalSwipePoint == Vector2.zero) {
					originalSwipePoint = gesturePoint;
				}
				latestSwipePoint = gesturePoint;
			}
		};
		
		
		recognizer.gestureCompleteEvent += (TKPanRecognizer r) =>
		{
			// The minimum distance is 150 pixels, doubled on retina iOS. For example, a left swipe
			// from x 500 to x 320 gives 180, which passes at scale 1 but fails the 300 needed at
			// scale 2.
			int scale = UniWebViewHelper.RunningOnRetinaIOS() ? 2 : 1;
			
			float swipeDist = 0;
			bool validSwipe = false;
			
			switch(swipeDirection) {
			case SwipeDirection.Left:
				swipeDist = (originalSwipePoint.x - latestSwipePoint.x);
				validSwipe = (swipeDist > (150 * scale));
				break;
			case SwipeDirection.Right:
				swipeDist = (latestSwipePoint.x - originalSwipePoint.x);
				validSwipe = (swipeDist > (150 * scale));
				break;
			case SwipeDirection.Up:
				swipeDist = (latestSwipePoint.y - originalSwipePoint.y);
				validSwipe = (swipeDist > (150 * scale));
				break;
			case SwipeDirection.Down:
				swipeDist = (originalSwipePoint.y - latestSwipePoint.y);
				validSwipe = (swipeDist > (150 * scale));
				break;
			}
			
			if(validSwipe)
			{
				parentsDialog.SetActive(false);
				// removeAllGestureRecognizers clears both the pan and the tap recognizer, so the
				// dialog does not react to further input after it closes.
				TouchKit.removeAllGestureRecognizers();
				runIfSwipedCorrectly();
			}
			else
			{
				parentsDialog.SetActive(false);
				TouchKit.removeAllGestureRecognizers();
				forParents.collider.enabled = true;
				companyLogo.collider.enabled = true;
				playButton.collider.enabled = true;
				gardenFarmButton.collider.enabled = true;
			}
			
			// The points are reset so that the next dialog starts with no recorded swipe.
			originalSwipePoint = Vector2.zero;
			latestSwipePoint = Vector2.zero;
		};
		
		// add the gesture recognizer
		TouchKit.addGestureRecognizer(recognizer);
		
		// Any tap while the dialog is open closes it without running the callback. It restores the
		// buttons and clears the swipe points, the same as a failed swipe.
		TKTapRecognizer tapGestureRecognizer = new TKTapRecognizer();
		tapGestureRecognizer.gestureRecognizedEvent += (TKTapRecognizer obj) => {
			parentsDialog.SetActive(false);
			TouchKit.removeAllGestureRecognizers();
			forParents.collider.enabled = true;
			companyLogo.collider.enabled = true;
			playButton.collider.enabled = true;
			gardenFarmButton.collider.enabled = true;
			originalSwipePoint = Vector2.zero;
			latestSwipePoint = Vector2.zero;
		};
		
		TouchKit.addGestureRecognizer (tapGestureRecognizer);
	}

	private void ShowWebBrowserForURL(string url) {
		webBrowser.SetActive(true);
		
		// An existing web view component is reused, so opening the browser twice does not stack
		// components.
		UniWebView webview = gameObject.GetComponent<UniWebView>();
		if (webview == null) {
			webview = gameObject.AddComponent<UniWebView>();
		}
		
		// The top inset is the on-screen height of the browser's top object, divided by 2 on
		// retina iOS. For example, a rect 176 high gives an inset of 88 there, which keeps the web
		// view below that object.
		GameObject top = webBrowser.GetComponentInChildren<Transform>().Find("top").gameObject;
		int scale = UniWebViewHelper.RunningOnRetinaIOS() ? 2 : 1;
		Rect nguiRect = Layout.GUIRectWithObject(top);
		webview.insets = new UniWebViewEdgeInsets((int)(nguiRect.height/scale), 0,0,0);
		
		webview.url = url;
		
		// Load it.
		webview.Load();
		
		// Finally, show it.
		webview.Show();
	}
	
	/// <summary>
	/// Waits the given number of seconds before loading the scene by name, so the button animation
	/// can be seen first.
	/// </summary>
	private IEnumerator LoadLevelDelay(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		
		// load level
		Application.LoadLevel("SelectScreen");
	}
}
