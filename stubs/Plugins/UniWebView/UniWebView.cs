// Stand-in for the UniWebView device web view: a plain stand-in that prints what the view would show.
using System;
using UnityEngine;

public class UniWebViewEdgeInsets
{
	public int top, left, bottom, right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top; this.left = left; this.bottom = bottom; this.right = right;
	}

	public override string ToString() { return "insets top " + top + " left " + left + " bottom " + bottom + " right " + right; }
}

public static class UniWebViewHelper
{
	public static bool RunningOnRetinaIOS() { return false; }
}

public class UniWebView : MonoBehaviour
{
	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

	public void Load() { Debug.Log("WebView load: " + url); }
	public void Show() { Debug.Log("WebView show: " + url + " " + insets); }
	public void Hide() { Debug.Log("WebView hide: " + url); }
}
