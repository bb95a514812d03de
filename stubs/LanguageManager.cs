// Stand-in for SmartLocalization's LanguageManager: looks a key up in the language data file
// Resources/Localization/en.json (a JSON object of key → text). Own code.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		static LanguageManager instance;
		readonly Dictionary<string, string> texts;

		public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

		LanguageManager()
		{
			TextAsset file = Resources.Load<TextAsset>("Localization/en");
			texts = file != null ? JsonSerializer.Deserialize<Dictionary<string, string>>(file.text) : new Dictionary<string, string>();
		}

		/// <summary>The text of the key in the loaded language, or null when the key is missing.</summary>
		public string GetTextValue(string key)
		{
			string text;
			return texts.TryGetValue(key, out text) ? text : null;
		}
	}
}
