/*
 * Picks the Polyglot language that matches Unity's reported system language; the game manager
 * applies it in Awake. Any language missing from the table falls back to English.
 */
using System.Collections.Generic;
using UnityEngine;
using Polyglot;

namespace Galsafen
{
	public static class LocalizationHelper
	{
		/// <summary>
		/// Both Chinese and ChineseSimplified map to Simplified_Chinese, while ChineseTraditional
		/// maps to Traditional_Chinese.
		/// </summary>
		public static readonly Dictionary<SystemLanguage, Language> LanguageMap = new Dictionary<SystemLanguage, Language>()
		{
			{ SystemLanguage.Arabic, Language.Arabic },
			{ SystemLanguage.Bulgarian, Language.Bulgarian },
			{ SystemLanguage.Czech, Language.Czech },
			{ SystemLanguage.Danish, Language.Danish },
			{ SystemLanguage.Dutch, Language.Dutch },
			{ SystemLanguage.English, Language.English },
			{ SystemLanguage.Finnish, Language.Finnish },
			{ SystemLanguage.French, Language.French },
			{ SystemLanguage.German, Language.German },
			{ SystemLanguage.Greek, Language.Greek },
			{ SystemLanguage.Hebrew, Language.Hebrew },
			{ SystemLanguage.Hungarian, Language.Hungarian },
			{ SystemLanguage.Indonesian, Language.Indonesian },
			{ SystemLanguage.Italian, Language.Italian },
			{ SystemLanguage.Japanese, Language.Japanese },
			{ SystemLanguage.Korean, Language.Korean },
			{ SystemLanguage.Norwegian, Language.Norwegian },
			{ SystemLanguage.Polish, Language.Polish },
			{ SystemLanguage.Portuguese, Language.Portuguese },
			{ SystemLanguage.Romanian, Language.Romanian },
			{ SystemLanguage.Russian, Language.Russian },
			{ SystemLanguage.Chinese, Language.Simplified_Chinese },
			{ SystemLanguage.ChineseSimplified, Language.Simplified_Chinese },
			{ SystemLanguage.Spanish, Language.Spanish },
			{ SystemLanguage.Swedish, Language.Swedish },
			{ SystemLanguage.Thai, Language.Thai },
			{ SystemLanguage.ChineseTraditional, Language.Traditional_Chinese },
			{ SystemLanguage.Turkish, Language.Turkish },
		};
		
		public static Language DetectedSystemLanguage
		{
			get
			{
				// Read on each access, so the result follows the current OS setting; e.g.
				// Portuguese maps directly, while Vietnamese, absent from the table, gives
				// English.
				SystemLanguage systemLang = Application.systemLanguage;
				if (LanguageMap.ContainsKey(systemLang))
					return LanguageMap[systemLang];

				return Language.English;
			}
		}
	}
}
