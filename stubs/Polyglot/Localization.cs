// Stand-in for Polyglot's core: the selected language, the components that follow it, and the
// texts of each key, read from Resources/Polyglot (a CSV: the key, then a column a language in the
// Language enum's order, below a header row).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Polyglot
{
	public enum Language
	{
		English, Arabic, Bulgarian, Czech, Danish, Dutch, Finnish, French, German, Greek, Hebrew, Hungarian, Indonesian,
		Italian, Japanese, Korean, Norwegian, Polish, Portuguese, Romanian, Russian, Simplified_Chinese, Spanish, Swedish,
		Thai, Traditional_Chinese, Turkish
	}

	public enum LanguageDirection { LeftToRight, RightToLeft }

	public interface ILocalize
	{
		void OnLocalize();
	}

	public class Localization
	{
		internal static Localization s_instance;
		public static Localization Instance { get { return s_instance ?? (s_instance = new Localization()); } }

		readonly List<ILocalize> m_localize = new List<ILocalize>();
		Dictionary<string, string[]> m_texts;
		Language m_selected = Language.English;

		public Language SelectedLanguage
		{
			get { return m_selected; }
			set
			{
				m_selected = value;
				foreach (ILocalize l in m_localize.ToArray())
				{
					if (l is Object && (Object)l == null) m_localize.Remove(l);
					else l.OnLocalize();
				}
			}
		}

		public int SelectedLanguageIndex { get { return (int)m_selected; } }

		public LanguageDirection SelectedLanguageDirection
		{
			get { return m_selected == Language.Arabic || m_selected == Language.Hebrew ? LanguageDirection.RightToLeft : LanguageDirection.LeftToRight; }
		}

		public List<string> EnglishLanguageNames { get { return System.Enum.GetNames(typeof(Language)).Select(n => n.Replace('_', ' ')).ToList(); } }

		public void SelectLanguage(int index) { SelectedLanguage = (Language)index; }

		public void AddOnLocalizeEvent(ILocalize localize)
		{
			m_localize.Remove(localize);
			m_localize.Add(localize);
			localize.OnLocalize();
		}

		static Dictionary<string, string[]> Texts
		{
			get
			{
				Localization l = Instance;
				if (l.m_texts != null) return l.m_texts;
				l.m_texts = new Dictionary<string, string[]>();
				TextAsset csv = Resources.Load<TextAsset>("Polyglot");
				if (csv != null)
					foreach (List<string> row in ParseCsv(csv.text).Skip(1))
						if (row.Count > 0 && row[0].Length > 0) l.m_texts[row[0]] = row.Skip(1).ToArray();
				return l.m_texts;
			}
		}

		/// <summary>The selected language's text, else the English one; empty for an unknown key.</summary>
		public static string Get(string key)
		{
			string[] texts;
			if (key == null || !Texts.TryGetValue(key, out texts)) return "";
			int i = Instance.SelectedLanguageIndex;
			if (i < texts.Length && texts[i].Length > 0) return texts[i];
			return texts.Length > 0 ? texts[0] : "";
		}

		public static string GetFormat(string key, params object[] arguments) { return string.Format(Get(key), arguments); }

		public static bool KeyExist(string key) { return key != null && Texts.ContainsKey(key); }

		/// <summary>Rows of comma-separated cells; a quoted cell may hold commas, line breaks and doubled quotes.</summary>
		static IEnumerable<List<string>> ParseCsv(string text)
		{
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
					else if (c == '"') quoted = false;
					else cell.Append(c);
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
				else if (c == '\n')
				{
					row.Add(cell.ToString().TrimEnd('\r')); cell.Clear();
					yield return row;
					row = new List<string>();
				}
				else cell.Append(c);
			}
			if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); yield return row; }
		}
	}
}

namespace UnityEngine
{
	public static partial class Host
	{
		/// <summary>A fresh Polyglot: English selected, no component registered.</summary>
		static partial void ResetPolyglot() { Polyglot.Localization.s_instance = null; }
	}
}
