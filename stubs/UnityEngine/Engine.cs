// Stand-in for Unity's engine services: Time, Screen, Input (fed by the host), Debug (to standard
// output), Application, PlayerPrefs (kept in a file), Resources (files beside the program) and
// SceneManager (scenes that the host registers). Plain own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float s_time;
		public static float time { get { return s_time; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			deltaTime = unscaledDeltaTime = dt;
			s_time += dt;
			// Advances by the fixed frame time, unlike Unity, where realtimeSinceStartup follows
			// the wall clock.
			realtimeSinceStartup += dt;
			timeSinceLevelLoad += dt;
		}
		internal static void LevelLoaded() { timeSinceLevelLoad = 0; }
		internal static void Reset() { s_time = 0; deltaTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0; frameCount = 0; }
	}

	public static class Screen
	{
		/// <summary>Set by the host, as the device reports them.</summary>
		public static int width = 1080, height = 1920;
		/// <summary>
		/// Width, height and dpi are settable fields with fixed starting values here, unlike Unity,
		/// whose Screen properties report the actual display and are read-only.
		/// </summary>
		public static float dpi = 420;
	}

	/// <summary>
	/// Only three key codes are defined, with Unity's numbers, while Unity's enum names every key.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27, M = 109 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	/// <summary>The host feeds touches and key presses before it steps a frame.</summary>
	public static class Input
	{
		static readonly List<Touch> s_touches = new List<Touch>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return s_touches.Count; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		/// <summary>The touches of the next frame.</summary>
		public static void SetTouches(params Touch[] touches) { s_touches.Clear(); s_touches.AddRange(touches); }
		/// <summary>The key is down in the next frame.</summary>
		public static void PressKey(KeyCode key) { s_keysDown.Add(key); }

		internal static void EndFrame() { s_keysDown.Clear(); }
		internal static void Reset() { s_touches.Clear(); s_keysDown.Clear(); }
	}

	/// <summary>Editor drawing: nothing is drawn.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform the player runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>Set by the host, as the player settings would.</summary>
		public static string productName = "Unity Game";
		public static int targetFrameRate = -1;

		/// <summary>From the process's culture, which follows LANG.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				switch (c.TwoLetterISOLanguageName)
				{
					case "af": return SystemLanguage.Afrikaans; case "ar": return SystemLanguage.Arabic; case "eu": return SystemLanguage.Basque;
					case "be": return SystemLanguage.Belarusian; case "bg": return SystemLanguage.Bulgarian; case "ca": return SystemLanguage.Catalan;
					case "cs": return SystemLanguage.Czech; case "da": return SystemLanguage.Danish; case "nl": return SystemLanguage.Dutch;
					case "en": return SystemLanguage.English; case "et": return SystemLanguage.Estonian; case "fo": return SystemLanguage.Faroese;
					case "fi": return SystemLanguage.Finnish; case "fr": return SystemLanguage.French; case "de": return SystemLanguage.German;
					case "el": return SystemLanguage.Greek; case "he": return SystemLanguage.Hebrew; case "hu": return SystemLanguage.Hungarian;
					case "is": return SystemLanguage.Icelandic; case "id": return SystemLanguage.Indonesian; case "it": return SystemLanguage.Italian;
					case "ja": return SystemLanguage.Japanese; case "ko": return SystemLanguage.Korean; case "lv": return SystemLanguage.Latvian;
					case "lt": return SystemLanguage.Lithuanian; case "nb": case "nn": case "no": return SystemLanguage.Norwegian;
					case "pl": return SystemLanguage.Polish; case "pt": return SystemLanguage.Portuguese; case "ro": return SystemLanguage.Romanian;
					case "ru": return SystemLanguage.Russian; case "sr": case "hr": return SystemLanguage.SerboCroatian; case "sk": return SystemLanguage.Slovak;
					case "sl": return SystemLanguage.Slovenian; case "es": return SystemLanguage.Spanish; case "sv": return SystemLanguage.Swedish;
					case "th": return SystemLanguage.Thai; case "tr": return SystemLanguage.Turkish; case "uk": return SystemLanguage.Ukrainian;
					case "vi": return SystemLanguage.Vietnamese;
					case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					// The invariant culture's two-letter name is "iv", so a process without a
					// culture reads as English here.
					case "iv": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		/// <summary>
		/// Only prints the address, whereas Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	/// <summary>
	/// Kept in a text file, a key, a type letter and a value a line: $PLAYERPREFS_PATH, or else
	/// PlayerPrefs.txt in the user's local application data folder under the product's name.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;

		static string FilePath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
				if (!string.IsNullOrEmpty(env)) return env;
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), Application.productName, "PlayerPrefs.txt");
			}
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 2) s_values[Unescape(parts[0])] = Unescape(parts[1]);
					}
				return s_values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		// In one pass, so that an escaped backslash before an n or t reads back as it was.
		static string Unescape(string s) { return System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "r" ? "\r" : m.Groups[1].Value); }

		static void Set(string key, string value)
		{
			Values[key] = value;
			// Every change rewrites the whole file at once, unlike Unity, which writes preferences
			// on PlayerPrefs.Save or when the application quits.
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		static void Save()
		{
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
		/// <summary>Forgets what was read, so the file is read again (for a new PLAYERPREFS_PATH).</summary>
		public static void Reload() { s_values = null; }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
		/// <summary>
		/// The text is encoded again as UTF-8, so these bytes can differ from the file's own, which
		/// Unity gives back unchanged.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	/// <summary>Assets under Resources/ beside the program (copied from src/Resources), looked up without their extension.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			// Any type other than TextAsset gives null here, unlike Unity, which loads every asset
			// type.
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.Combine(dir, Path.GetFileNameWithoutExtension(f)) == full);
			if (file == null) return null;
			return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>The scenes are registered by the host, as the build settings list them: each builds its objects.</summary>
	public static class SceneManager
	{
		static readonly List<Action> s_scenes = new List<Action>();
		static readonly List<KeyValuePair<int, AsyncOperation>> s_loading = new List<KeyValuePair<int, AsyncOperation>>();

		public static int sceneCountInBuildSettings { get { return s_scenes.Count; } }
		public static void AddToBuildSettings(Action build) { s_scenes.Add(build); }

		public static void LoadScene(int index)
		{
			// The old scene goes and the new one is built during the call, unlike Unity, where
			// LoadScene completes in the next frame.
			foreach (GameObject go in Host.AllObjects().ToArray())
				if (go.transform.parent == null && !go.m_dontDestroyOnLoad) Object.DestroyImmediate(go);
			Time.LevelLoaded();
			s_scenes[index]();
		}

		/// <summary>
		/// The mode is ignored, so an additive load also replaces the current scene here, unlike
		/// Unity.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			s_loading.Add(new KeyValuePair<int, AsyncOperation>(index, op));
			return op;
		}

		/// <summary>At the start of a frame, a loaded scene whose activation is allowed replaces the current one.</summary>
		internal static void ActivatePending()
		{
			foreach (var p in s_loading.ToArray())
				if (p.Value.allowSceneActivation)
				{
					s_loading.Remove(p);
					LoadScene(p.Key);
					p.Value.isDone = true;
				}
		}

		internal static void Reset() { s_loading.Clear(); s_scenes.Clear(); }
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool allowSceneActivation = true;
		public bool isDone { get; internal set; }
		/// <summary>
		/// Reads 0.9 from the start, whereas Unity's progress climbs from 0 toward 0.9 while the
		/// scene loads.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0.9f; } }
	}
}
