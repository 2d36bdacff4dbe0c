/*
 * On start, only a Cowboy1 theme runs a coroutine, and that coroutine just waits half a second and
 * ends.
 */
using UnityEngine;
using System.Collections;

public class Theme_Cowboy1 : Theme {
	[SerializeField]
	private Sprite background;
	
	// Use this for initialization
	void Start () {
		StartThemeAnims();
	}
	
	private void StartThemeAnims() {
		
		switch (themeType) {
		case ThemeType.Cowboy1: 
			StartCoroutine(Cowboy1(0.5f)); 
			break;
		}
	}
	
	private IEnumerator Cowboy1(float repeatDelay) {
		yield return new WaitForSeconds(repeatDelay);
	}
}
