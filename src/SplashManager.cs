/*
 * Plays the splash sound at start. When track 0 finishes or the mouse is clicked, iTween fades the
 * skeleton's alpha from 1 to 0 over one second, then loads StartScreen.
 */
using UnityEngine;
using Spine;

public class SplashManager : MonoBehaviour
{
	[SerializeField]
	private GameObject SplashAnimation;
	private SkeletonAnimation skeletonAnimation;

	private AsyncOperation asyncLevelLoader; 

	private bool runningFade, mouseWasPressed;

	private Vector3 originalPosition;

	private void Start()
	{
		skeletonAnimation = SplashAnimation.GetComponent<SkeletonAnimation>();
		SoundManager.Instance.PlaySoundEffect (SoundManager.Instance.sfxSplashSound);
	}

	private void Update()
	{
		// Latches the click, so a single press still counts on later frames.
		if (!mouseWasPressed) mouseWasPressed = Input.GetMouseButtonDown(0);

		if (skeletonAnimation.state.GetCurrent(0) == null || mouseWasPressed)
		{
			// runningFade keeps the tween from being restarted on every following frame.
			if (!runningFade)
			{
				runningFade = true;

				Debug.Log("Game object = " + gameObject);
				iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "easetype", "linear", "onupdate", "FadeAnimation", "onupdatetarget", gameObject, "oncomplete", "FadeComplete", "oncompletetarget", gameObject));
			}
		}
	}

	private void FadeAnimation(float newAlpha)
	{
		skeletonAnimation.skeleton.A = newAlpha;
	}

	private void FadeComplete()
	{
		LevelManager.Load("StartScreen");
	}
}
