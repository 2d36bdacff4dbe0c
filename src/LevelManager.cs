/*
 * Switches scenes through the "Loading" scene. Load creates a persistent object whose coroutine
 * waits for GameManager's materials and preloads the target scene without showing it. It then
 * fades out the loading Spine animation, activates the scene and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelManager : MonoBehaviour 
{
	GameObject loadingSkeletonAnimation;

	public static void Load(string name)
	{
		GameObject levelManager = new GameObject("LevelManager");
		LevelManager lm = levelManager.AddComponent<LevelManager>();
		
		lm.StartCoroutine(lm.InnerLoad(name));
	}
 
	IEnumerator InnerLoad(string name)
	{
		// Keeps this object, and the coroutine running on it, alive across the change to the
		// Loading scene.
		DontDestroyOnLoad(gameObject);
		Application.LoadLevelAsync("Loading");
		
		while (!GameManager.Instance.materialsAreLoaded)
		{
			yield return 0;
		}
		
		AsyncOperation asyncLevelLoader = Application.LoadLevelAsync(name);
		// While activation is off, loading progress stops at 0.9, so the next loop waits for 0.9
		// rather than isDone.
		asyncLevelLoader.allowSceneActivation = false;
 
		while (asyncLevelLoader.progress < 0.9f || !GameManager.Instance.materialsAreLoaded)
		{
			yield return 0;
		}

		loadingSkeletonAnimation = GameObject.FindObjectsOfType<GameObject>().Where(g => g.name.Equals("LoadingSkeletonAnimation")).FirstOrDefault();

		if(loadingSkeletonAnimation != null) {
			iTween.ValueTo(loadingSkeletonAnimation, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.7f, "easetype", "linear", "onupdate", "FadeAnimation", "onupdatetarget", this.gameObject, "oncomplete", "FadeComplete", "oncompletetarget", this.gameObject));
			// 0.8 s outlasts the 0.7 s fade, so FadeComplete has run before the scene activates.
			yield return new WaitForSeconds(0.8f);
		}
 
		asyncLevelLoader.allowSceneActivation = true;
		while (!asyncLevelLoader.isDone)
		{
			yield return 0;
		}
 
		Destroy(gameObject);
		yield return asyncLevelLoader;
	}

	/// <summary>
	/// Called on each tween update with an alpha going from 1 to 0, which is applied to the whole
	/// skeleton.
	/// </summary>
	void FadeAnimation(float newAlpha) {
		SkeletonAnimation loaderAnimation = loadingSkeletonAnimation.GetComponent<SkeletonAnimation>();
		loaderAnimation.skeleton.A = newAlpha;
	}

	void FadeComplete() {
		DestroyImmediate(loadingSkeletonAnimation);
	}
}
