// A plain replacement of the third-party I2 Localization manager: it reads the term table
// Assets/Resources/Localization/Terms (tab-separated: a header "Term<TAB>Language...", then one
// term a line with a column per language; "\n" in a text stands for a line break) and answers
// the terms in the current language. A term the table lacks comes back as the term itself.
// Setting the current language raises OnLocalizeEvent, which the Localize components answer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string TermTablePath = "Localization/Terms";

		static string[] _languages;
		static Dictionary<string, string[]> _terms;
		static int _languageIndex;

		public static event Action OnLocalizeEvent;

		public static string CurrentLanguage
		{
			get
			{
				LoadTerms();
				return _languages.Length > 0 ? _languages[_languageIndex] : string.Empty;
			}
			set
			{
				int index = FindLanguage(value, true);
				if (index >= 0)
				{
					_languageIndex = index;
					if (OnLocalizeEvent != null)
						OnLocalizeEvent();
				}
			}
		}

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
		{
			return FindLanguage(Language, AllowDiscartingRegion) >= 0;
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
		{
			LoadTerms();
			string[] texts;
			if (Term == null || _terms == null || !_terms.TryGetValue(Term, out texts))
				return Term;

			// A text missing in the current language falls back to the first language.
			string text = _languageIndex < texts.Length ? texts[_languageIndex] : string.Empty;
			if (string.IsNullOrEmpty(text) && texts.Length > 0)
				text = texts[0];
			return string.IsNullOrEmpty(text) ? Term : text;
		}

		static int FindLanguage(string language, bool allowDiscardingRegion)
		{
			LoadTerms();
			if (string.IsNullOrEmpty(language))
				return -1;

			for (int i = 0; i < _languages.Length; i++)
			{
				if (string.Equals(_languages[i], language, StringComparison.OrdinalIgnoreCase))
					return i;
			}

			// "English (Canada)" matches "English" when the region may be dropped.
			if (allowDiscardingRegion)
			{
				string name = WithoutRegion(language);
				for (int i = 0; i < _languages.Length; i++)
				{
					if (string.Equals(WithoutRegion(_languages[i]), name, StringComparison.OrdinalIgnoreCase))
						return i;
				}
			}
			return -1;
		}

		static string WithoutRegion(string language)
		{
			int bracket = language.IndexOf('(');
			return (bracket >= 0 ? language.Substring(0, bracket) : language).Trim();
		}

		static void LoadTerms()
		{
			if (_terms != null)
				return;

			TextAsset table = Resources.Load<TextAsset>(TermTablePath);
			if (table == null)
			{
				// Nothing to read yet: terms come back as they are, and the table is looked for
				// again on the next call.
				_languages = new string[0];
				_languageIndex = 0;
				Debug.LogWarning("LocalizationManager: no term table at " + TermTablePath);
				return;
			}

			var terms = new Dictionary<string, string[]>();
			string[] lines = table.text.Replace("\r", string.Empty).Split('\n');
			string[] header = lines[0].Split('\t');
			_languages = new string[header.Length - 1];
			Array.Copy(header, 1, _languages, 0, _languages.Length);

			for (int l = 1; l < lines.Length; l++)
			{
				if (lines[l].Length == 0)
					continue;

				string[] cells = lines[l].Split('\t');
				string[] texts = new string[_languages.Length];
				for (int i = 0; i < texts.Length; i++)
					texts[i] = i + 1 < cells.Length ? cells[i + 1].Replace("\\n", "\n") : string.Empty;
				terms[cells[0]] = texts;
			}
			_terms = terms;
			_languageIndex = Math.Min(_languageIndex, Math.Max(_languages.Length - 1, 0));
		}
	}
}
