/*
 * Checks that the static GV localization (current language plus OnLanguageChanged event) and
 * Polyglot's Localization singleton stay in step. It covers detecting the language from the OS
 * culture, the fallback order in Translate, UI components that retranslate on each change, the
 * warning path for a language with no file, and a template file that loads back. xUnit builds a
 * new instance per test, so the constructor resets that static state before each test. Console
 * output is captured so tests can check warning text.
 */
using System;
using System.Globalization;
using System.IO;
using Galsafen;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GV = GardeVik.Localization.Localization;

namespace Tests
{
	public class LocalizationTests : World
	{
		public LocalizationTests()
		{
			// GardeVik's language and its subscribers are static: start each test in English with none.
			GV.OnLanguageChanged = null;
			// Subscribers are cleared first, so switching to English notifies no component left
			// over from an earlier test.
			GV.SetLanguage(SystemLanguage.English);
		}

		/// <summary>
		/// Creates a child GameObject named after T under parent and returns the added component,
		/// so deactivating or destroying parent covers it too.
		/// </summary>
		static T Add<T>(GameObject parent) where T : Component
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.SetParent(parent.transform);
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Returns everything written to Console during action. The finally puts the old writer
		/// back even if action throws, so later tests still write to the real console.
		/// </summary>
		static string Warnings(Action action)
		{
			var output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			try { action(); } finally { Console.SetOut(old); }
			return output.ToString();
		}

		[Fact]
		public void FrenchSystemLanguageLocalizesTheMenuAndTheDropdownAndSavedPreferenceChangeIt()
		{
			// Both cultures are saved, then set to fr-FR so system-language detection sees French.
			// The finally restores them so the culture does not carry into later tests.
			CultureInfo ui = CultureInfo.CurrentUICulture, culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
			try
			{
				var root = new GameObject("Menu");
				// The menu is built inactive so keys, listeners and texts are all set before any
				// of its components first runs.
				root.SetActive(false);
				Dropdown dropdown = Add<Dropdown>(root);
				// Reset is called by hand, as the editor would call it when the component is
				// added.
				dropdown.gameObject.AddComponent<LanguageDropdown>().Reset();
				Text title = Add<Text>(root);
				var localized = title.gameObject.AddComponent<LocalizedText>();
				localized.Reset();
				localized.Key = "GAME_TITLE";
				Text play = Add<Text>(root);
				var auto = play.gameObject.AddComponent<AutoLocalize>();
				auto.Key = "MENU_LABEL_PLAY";
				auto.OnLocalize.AddListener(s => play.text = s);
				Text level = Add<Text>(root);
				// A braced key inside the text is replaced in place, so in French this becomes
				// Niveau 3, as asserted below.
				level.text = "{MENU_LABEL_LEVEL} 3";
				level.gameObject.AddComponent<LocalizeSubstring>();

				Assert.Equal(Language.French, LocalizationHelper.DetectedSystemLanguage);
				// Asking for the default language logs that no french file loads, yet Polyglot's
				// selection still comes out French.
				string log = Warnings(() => GV.SetLanguage(GV.DefaultLanguage));
				root.SetActive(true);
				Host.Step();

				Assert.Contains("Couldn't Load Language: Localization/french", log);
				Assert.Equal(Language.French, Localization.Instance.SelectedLanguage);
				Assert.Equal("French", dropdown.options[dropdown.value].text);
				Assert.Equal("Galsafen - Puzzles d'ondes", title.text);
				Assert.Equal("Jouer", play.text);
				Assert.Equal("Niveau 3", level.text);

				// The dropdown index is the Language enum value cast to int. Setting the value
				// alone switches Polyglot's language and retranslates the title.
				dropdown.value = (int)Language.German;
				Assert.Equal(Language.German, Localization.Instance.SelectedLanguage);
				Assert.Equal("Galsafen - Wellenrätsel", title.text);

				// The preference is saved before SaveLanguagePreference exists. After one step,
				// that component has applied Spanish to both the dropdown and the title.
				PlayerPrefs.SetInt("Polyglot.SelectedLanguage", (int)Language.Spanish);
				Add<SaveLanguagePreference>(root);
				Host.Step();
				Assert.Equal((int)Language.Spanish, dropdown.value);
				Assert.Equal("Galsafen - Puzles de ondas", title.text);

				// A later dropdown change is written back under the same PlayerPrefs key.
				dropdown.value = (int)Language.French;
				Assert.Equal((int)Language.French, PlayerPrefs.GetInt("Polyglot.SelectedLanguage"));
				Assert.Equal("Galsafen - Puzzles d'ondes", title.text);
			}
			finally
			{
				CultureInfo.CurrentUICulture = ui;
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void TranslateTakesTheXmlTextThenPolyglotsThenTheDefaultAndJoinsContinuationLines()
		{
			// Even with French chosen, HOW_TO_PLAY comes back in English with its _Line2
			// continuation joined by a newline. Asking for HOW_TO_PLAY_Line2 directly yields the
			// given default.
			GV.SetLanguage(SystemLanguage.French);
			Assert.Equal("Drag the waves sideways\nuntil their sum matches the target wave.", GV.Translate("HOW_TO_PLAY"));
			Assert.Equal("-", GV.Translate("HOW_TO_PLAY_Line2", "-"));

			// Trace of this language: the empty GAME_TITLE entry falls through to Polyglot's
			// French, and an unknown key falls through to the default argument. A joins only
			// A_Line2, because numbering stops at the missing A_Line3, so A_Line4 is reached only
			// by its own key.
			GV.CurrentLanguage = new GV.Language(new[] {
				new GV.Entry("MENU_LABEL_PLAY", "Go"), new GV.Entry("GAME_TITLE", ""),
				new GV.Entry("A", "1"), new GV.Entry("A_Line2", "2"), new GV.Entry("A_Line4", "4") });
			Assert.Equal("Go", GV.Translate("MENU_LABEL_PLAY"));
			Assert.Equal("Galsafen - Puzzles d'ondes", GV.Translate("GAME_TITLE"));
			Assert.Equal("fallback", GV.Translate("NO_SUCH_KEY", "fallback"));
			Assert.Equal("1\n2", GV.Translate("A"));
			Assert.Equal("4", GV.Translate("A_Line4"));
		}

		[Fact]
		public void AutoLocalizeAndLocalizeSubstringFollowSetLanguageAndSkipEnglishWhenAsked()
		{
			var root = new GameObject("Menu");
			root.SetActive(false);
			Text authored = Add<Text>(root);
			authored.text = "Authored";
			var keep = authored.gameObject.AddComponent<AutoLocalize>();
			keep.Key = "MENU_LABEL_PLAY";
			// With TranslateEnglish false, the authored text stays untouched while English is
			// current.
			keep.TranslateEnglish = false;
			keep.OnLocalize.AddListener(s => authored.text = s);
			Text play = Add<Text>(root);
			var auto = play.gameObject.AddComponent<AutoLocalize>();
			auto.Key = "MENU_LABEL_PLAY";
			auto.OnLocalize.AddListener(s => play.text = s);
			Text line = Add<Text>(root);
			// Per the assertion, surrounding whitespace is trimmed and an unknown key becomes
			// empty, giving "Play: Galsafen - Wave Puzzles ()".
			line.text = "  {MENU_LABEL_PLAY}: {GAME_TITLE} ({UNKNOWN})\n";
			line.gameObject.AddComponent<LocalizeSubstring>();
			root.SetActive(true);
			Host.Step();

			Assert.Equal("Authored", authored.text);
			Assert.Equal("Play", play.text);
			Assert.Equal("Play: Galsafen - Wave Puzzles ()", line.text);

			GV.SetLanguage(SystemLanguage.Spanish);
			Assert.Equal("Jugar", play.text);
			Assert.Equal("Jugar: Galsafen - Puzles de ondas ()", line.text);

			// Back in English from a language with its own file, the text left untranslated in English is English again.
			GV.CurrentLanguage = new GV.Language(new[] { new GV.Entry("MENU_LABEL_PLAY", "Go") }) { SystemLanguage = SystemLanguage.French };
			// Invoking the event directly notifies subscribers without going through SetLanguage.
			GV.OnLanguageChanged();
			Assert.Equal("Go", authored.text);
			GV.SetLanguage(SystemLanguage.English);
			Assert.Equal("Play", authored.text);

			// Destroyed components no longer follow the language.
			UnityEngine.Object.Destroy(root);
			Host.Step();
			GV.SetLanguage(SystemLanguage.Spanish);
			// Both texts keep their last English values: the Spanish switch after destruction
			// reaches neither component.
			Assert.Equal("Play", play.text);
			Assert.Equal("Play: Galsafen - Wave Puzzles ()", line.text);
		}

		[Fact]
		public void AMissingLanguageWithoutPolyglotColumnFallsBackToEnglishWithAWarning()
		{
			// Polyglot is set to French first, so the test can show that the failed load resets it
			// to English as well.
			Localization.Instance.SelectedLanguage = Language.French;
			string log = Warnings(() => GV.SetLanguage(SystemLanguage.Icelandic));

			Assert.Contains("Warning: Couldn't Load Language: Localization/icelandic", log);
			Assert.Equal(SystemLanguage.English, GV.CurrentLanguage.SystemLanguage);
			Assert.Equal("English", GV.Translate("LanguageName"));
			Assert.Equal(Language.English, Localization.Instance.SelectedLanguage);
		}

		[Fact]
		public void CreateTemplateLanguageWritesAFileThatLanguageLoads()
		{
			// The template is written relative to the current directory, so the working directory
			// moves to a fresh temp folder. The result is then copied beside the test binaries
			// under the name looked up for Vietnamese.
			string cwd = Directory.GetCurrentDirectory();
			string dir = Path.Combine(Path.GetTempPath(), "template-" + Guid.NewGuid());
			string installed = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "vietnamese.xml");
			Directory.CreateDirectory(dir);
			Directory.SetCurrentDirectory(dir);
			try
			{
				GV.CreateTemplateLanguage();
				string template = Path.Combine(dir, "Assets", "[" + Application.productName + "]", "Resources", "Localization", "[Template].xml");
				File.Copy(template, installed);
				GV.Language language = GV.Language.FromSystemLanguage(SystemLanguage.Vietnamese);
				Assert.Equal("English", language.Translate("LanguageName"));
				Assert.Equal("Some words", language.Translate("Key1"));
				Assert.Equal("More words", language.Translate("Key2"));
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
				// The copied file is removed as well, so a Vietnamese lookup in a later run finds
				// nothing.
				File.Delete(installed);
				Directory.Delete(dir, true);
			}
		}
	}
}
