using UnityEngine;
using System.Collections.Generic;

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

			public string Serialize()
			{
				return string.Empty;
			}

			public bool Deserialize(string data)
			{
				return false;
			}
		}
	}
}
