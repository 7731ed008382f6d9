using UnityEngine;
using System.Collections.Generic;

public class TextManager {
	private static TextManager instance = null;
	private Dictionary<string, string> texts = new Dictionary<string, string>();

	public static TextManager GetInstance() {
		if (instance == null) {
			instance = new TextManager();
		}
		return instance;
	}

	// Reads Resources/Languages/<langCode>.txt, one "ID=text" line an entry.
	public void LoadLanguage(string langCode) {
		texts.Clear();
		TextAsset file = (TextAsset)Resources.Load("Languages/" + langCode, typeof(TextAsset));
		foreach (string line in file.text.Split('\n')) {
			int separator = line.IndexOf('=');
			if (separator > 0) {
				texts[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
			}
		}
	}

	// Returns null for an id the language doesn't hold.
	public string GetText(string id) {
		return texts.ContainsKey(id) ? texts[id] : null;
	}
}
