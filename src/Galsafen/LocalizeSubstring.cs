/*
 * Fills {KEY} placeholders in the attached UI Text with translations, on Start and on every
 * language change, keeping the first text as the template.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using GardeVik.Localization;

namespace Galsafen
{
	[RequireComponent(typeof(Text))]
	public class LocalizeSubstring : MonoBehaviour
	{
		private Text attachedText;
		public bool TranslateEnglish = true;
		[Multiline]
		public string TranslateText;
		private bool localized;


		private Text AttachedText
		{
			get
			{
				if (attachedText == null) attachedText = GetComponent<Text>();
				return attachedText;
			}
		}

		void Start()
		{
			Localization.OnLanguageChanged += ApplyLanguage;
			ApplyLanguage();
		}

		void OnDestroy()
		{
			Localization.OnLanguageChanged -= ApplyLanguage;
		}


		private void ApplyLanguage()
		{
			// English is left alone when TranslateEnglish is off, unless already localized, so
			// switching back to English still rewrites the placeholders.
			if (Localization.CurrentLanguage.SystemLanguage == SystemLanguage.English && !TranslateEnglish && !localized)
				return;

			if (string.IsNullOrEmpty(TranslateText))
				TranslateText = AttachedText.text;

			AttachedText.text = Regex.Replace(TranslateText.Trim(), @"\{[a-zA-Z_]*\}", delegate(Match match)
			{
				string key = match.Value.Trim();
				// Strips the braces: {SCORE_LABEL} becomes SCORE_LABEL.
				key = key.Substring(1, key.Length - 2);
				return Localization.Translate(key, string.Empty);
			});
			localized = true;
		}
	}
}
