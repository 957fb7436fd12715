using System.Collections.Generic;
using UnityEngine;

// The game's texts by key, in the language the game runs in; they are read from Resources/Localization
// (one line a key: the key, the English text and the Russian text, separated by tabs).
public static class Localization
{
	public enum Language { English, Russian }

	public static Language Lang = Language.English;

	private static Dictionary<string, string[]> strings;

	public static string GetLocalizedString(string key)
	{
		// Loaded once on first use; all columns are kept, so changing Lang later still works.
		if (strings == null)
		{
			strings = new Dictionary<string, string[]>();
			TextAsset data = (TextAsset)Resources.Load("Localization", typeof(TextAsset));
			if (data != null)
			{
				foreach (string line in data.text.Split('\n'))
				{
					string[] columns = line.TrimEnd('\r').Split('\t');
					// Lines with no tab are skipped; a repeated key keeps its last line.
					if (columns.Length > 1) strings[columns[0]] = columns;
				}
			}
		}
		string[] texts;
		if (!strings.TryGetValue(key, out texts)) return key;
		int column = 1 + (int)Lang;
		// Missing or empty translations fall back to English, and an unknown key is returned as
		// is.
		return column < texts.Length && texts[column].Length > 0 ? texts[column] : texts[1];
	}
}
