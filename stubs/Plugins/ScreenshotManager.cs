// Stand-in for the ScreenshotManager photo-gallery plug-in: a plain stand-in that saves into the data folder.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves bytes as a PNG in persistent data, then optionally raises ImageFinishedSaving a frame
/// later.
/// </summary>
public static class ScreenshotManager
{
	public static int ScreenShotNumber;
#pragma warning disable 67 // raised by the plug-in's own screen capture, which the scripts do not use
	public static event Action ScreenshotFinishedSaving;
#pragma warning restore 67
	public static event Action ImageFinishedSaving;

	public static IEnumerator SaveExisting(byte[] bytes, string fileName, bool callback)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
		File.WriteAllBytes(path, bytes);
		Debug.Log("Photo saved: " + path);
		yield return null;
		if (callback && ImageFinishedSaving != null) ImageFinishedSaving();
	}
}
