using UnityEngine;
using System.Collections;

public class LoadingScreen : MonoBehaviour {
	public string levelToLoad;
	public GameObject animation;

	int loadProgress;

	// Use this for initialization
	void Start () 
	{
		animation.SetActive(false);
	}

	// Update is called once per frame
	void Update () 
	{
		// The loading animation shows once a load has started, so later clicks start no other.
		if(Input.GetMouseButtonDown(0) && !animation.activeSelf)
		{
			StartCoroutine(DisplayLoadingScreen(levelToLoad));
		}
	}

	IEnumerator DisplayLoadingScreen(string level)
	{
		animation.SetActive(true);
		AsyncOperation async = Application.LoadLevelAsync(level);
		while(!async.isDone)
		{
			// Logs 0..100; LoadLevelAsync reports progress as 0..1.
			Debug.Log((int)(async.progress * 100) + "%");
			yield return null;
		}
	}
}
