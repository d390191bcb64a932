/*
 * Keeps typed key-value data in memory and converts it to and from a tab-separated text form. Each
 * type has its own dictionary, so one key can hold a bool, an int, a float and a string at once.
 * Deserialize parses into a fresh State and replaces the dictionaries only when every line is
 * valid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GardeVik
{
	public class PersistenceManager : Singleton<PersistenceManager>
	{
		[System.Serializable]
		public class DataEntryBool 
		{ 
			public bool Value; 
		}

		[System.Serializable]
		public class DataEntryInt 
		{ 
			public int Value; 
		}

		[System.Serializable]
		public class DataEntryFloat 
		{ 
			public float Value; 
		}

		[System.Serializable]
		public class DataEntryString 
		{ 
			public string Value; 
		}

		[System.NonSerialized]
		public State CurrentState = new State();

		[System.Serializable]
		public class State
		{
			private Dictionary<string, DataEntryBool> Bools = new Dictionary<string, DataEntryBool>();
			private Dictionary<string, DataEntryInt> Ints = new Dictionary<string, DataEntryInt>();
			private Dictionary<string, DataEntryFloat> Floats = new Dictionary<string, DataEntryFloat>();
			private Dictionary<string, DataEntryString> Strings = new Dictionary<string, DataEntryString>();

			public bool HasKey(string key)
			{
				return
					HasBool(key) ||
					HasInt(key) ||
					HasFloat(key) ||
					HasString(key);
			}

			public bool HasBool(string key)
			{
				return Bools.ContainsKey(key);
			}

			public bool GetBool(string key, bool defaultValue = false)
			{
				return HasBool(key) ? Bools[key].Value : defaultValue;
			}

			public void SetBool(string key, bool value)
			{
				// Setting a missing key creates its entry; an existing entry is overwritten in
				// place.
				if (!Bools.ContainsKey(key))
					Bools.Add(key, new DataEntryBool());

				Bools[key].Value = value;
			}
			
			public bool HasInt(string key)
			{
				return Ints.ContainsKey(key);
			}
			
			public int GetInt(string key, int defaultValue = 0)
			{
				return HasInt(key) ? Ints[key].Value : defaultValue;
			}
			
			public void SetInt(string key, int value)
			{
				if (!Ints.ContainsKey(key))
					Ints.Add(key, new DataEntryInt());
				
				Ints[key].Value = value;
			}
			
			public bool HasFloat(string key)
			{
				return Floats.ContainsKey(key);
			}
			
			public float GetFloat(string key, float defaultValue = 0f)
			{
				return HasFloat(key) ? Floats[key].Value : defaultValue;
			}
			
			public void SetFloat(string key, float value)
			{
				if (!Floats.ContainsKey(key))
					Floats.Add(key, new DataEntryFloat());
				
				Floats[key].Value = value;
			}
			
			public bool HasString(string key)
			{
				return Strings.ContainsKey(key);
			}
			
			public string GetString(string key, string defaultValue = "")
			{
				return HasString(key) ? Strings[key].Value : defaultValue;
			}
			
			public void SetString(string key, string value)
			{
				if (!Strings.ContainsKey(key))
					Strings.Add(key, new DataEntryString());
				
				Strings[key].Value = value;
			}

			// A line per entry: a type letter (b, i, f, s), the key and the value, split by tabs.
			public string Serialize()
			{
				var text = new System.Text.StringBuilder();
				foreach (var e in Bools) text.Append("b\t" + Escape(e.Key) + "\t" + (e.Value.Value ? "1" : "0") + "\n");
				foreach (var e in Ints) text.Append("i\t" + Escape(e.Key) + "\t" + e.Value.Value.ToString(CultureInfo.InvariantCulture) + "\n");
				// The R format writes a float that parses back to the same value. The invariant
				// culture keeps the decimal point a dot whatever the device locale.
				foreach (var e in Floats) text.Append("f\t" + Escape(e.Key) + "\t" + e.Value.Value.ToString("R", CultureInfo.InvariantCulture) + "\n");
				foreach (var e in Strings) text.Append("s\t" + Escape(e.Key) + "\t" + Escape(e.Value.Value) + "\n");
				return text.ToString();
			}

			public bool Deserialize(string data)
			{
				if (data == null)
					return false;

				// Parsing into a separate State leaves the current data untouched when any line
				// fails. Empty text has no lines, so it succeeds and clears every dictionary.
				var read = new State();
				foreach (string line in data.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					string[] part = line.Split('\t');
					int i;
					float f;
					// Key and value have their tabs escaped, so a valid line splits into exactly
					// three parts.
					if (part.Length != 3)
						return false;
					// A known type letter with an unparsable value falls through to the final else
					// and fails the whole read. A key repeated within one type keeps its last
					// value.
					if (part[0] == "b" && (part[2] == "0" || part[2] == "1"))
						read.SetBool(Unescape(part[1]), part[2] == "1");
					else if (part[0] == "i" && int.TryParse(part[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
						read.SetInt(Unescape(part[1]), i);
					else if (part[0] == "f" && float.TryParse(part[2], NumberStyles.Float, CultureInfo.InvariantCulture, out f))
						read.SetFloat(Unescape(part[1]), f);
					else if (part[0] == "s")
						read.SetString(Unescape(part[1]), Unescape(part[2]));
					else
						return false;
				}

				Bools = read.Bools;
				Ints = read.Ints;
				Floats = read.Floats;
				Strings = read.Strings;
				return true;
			}

			static string Escape(string s)
			{
				// Backslashes are doubled first so the backslashes added by the later replacements
				// are not escaped again. A key made of a, a tab and b is written as a, backslash,
				// t, b.
				return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
			}

			static string Unescape(string s)
			{
				// Each backslash and the character after it become a tab, newline or carriage
				// return for t, n or r, and otherwise that character itself, so a doubled
				// backslash turns back into one.
				return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value);
			}
		}
	}
}
