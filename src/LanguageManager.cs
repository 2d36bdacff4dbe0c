using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Texts of one language from Resources/Languages/&lt;language&gt;.txt, one "key=value" a line.
/// </summary>
public static class LanguageManager {
	private static Dictionary<string, string> texts;

	/// <summary>
	/// Falls back to English when there is no file for the language.
	/// </summary>
	public static void LoadLanguageFile(SystemLanguage language) {
		TextAsset file = Resources.Load("Languages/" + language, typeof(TextAsset)) as TextAsset;
		if(file == null) {
			file = Resources.Load("Languages/English", typeof(TextAsset)) as TextAsset;
		}
		texts = new Dictionary<string, string>();
		foreach(string line in file.text.Split('\n')) {
			int separator = line.IndexOf('=');
			if(separator > 0) {
				texts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
			}
		}
	}

	/// <summary>
	/// The key itself when it has no text, or before any file is loaded.
	/// </summary>
	public static string GetText(string key) {
		string text;
		if(texts != null && texts.TryGetValue(key, out text)) {
			return text;
		}
		return key;
	}
}
