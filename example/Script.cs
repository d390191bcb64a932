// The input script: one command a line, each played on the frame loop as the device would feed it.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Galsafen;
using GardeVik.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Splits each line into a command and its arguments. It turns the command into touches, an
	/// Escape press, a button press, a screen change or a status report, calling Host between
	/// inputs. Unknown commands return false so Main can report them.
	/// </summary>
	public static class Script
	{
		/// <summary>
		/// Invariant culture, so 0.5 parses the same under any system locale.
		/// </summary>
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		/// <summary>
		/// Prints up to three decimals with no trailing zeros: 2.0 gives 2 and 0.12345 gives 0.123.
		/// </summary>
		static string N(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }

		/// <summary>Runs one command; false for one it does not know.</summary>
		public static bool Execute(string line, TextWriter output)
		{
			// A null separator splits on any whitespace, and RemoveEmptyEntries drops the runs, so
			// drag  1 2 yields three parts.
			string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # count as handled, so Main prints nothing for
			// them.
			if (a.Length == 0 || a[0].StartsWith("#")) return true;
			switch (a[0])
			{
				case "wait": Host.Run(F(a[1])); return true;
				case "drag": Drag(new Vector2(F(a[1]), F(a[2])), new Vector2(F(a[3]), F(a[4])), F(a[5])); return true;
				case "press": Press(a[1], output); return true;
				case "key":
					// Only escape is known. Any other key name returns false, and Main reports the
					// line as unknown.
					if (a[1] != "escape") return false;
					Input.PressKey(KeyCode.Escape);
					Host.Step();
					return true;
				case "screen":
					Screen.width = int.Parse(a[1]);
					Screen.height = int.Parse(a[2]);
					Screen.dpi = F(a[3]);
					Host.Step();
					return true;
				case "status": Status(output); return true;
			}
			return false;
		}

		/// <summary>A finger goes down at a, moves to b over the seconds, and lifts.</summary>
		public static void Drag(Vector2 a, Vector2 b, float seconds)
		{
			// Frames for the move are seconds ÷ frame time, rounded up, and at least 2. The 1e-3
			// keeps an exact multiple from rounding up on float error: 0.5 s at 1/60 s gives 30,
			// not 31.
			int frames = Mathf.Max(2, Mathf.CeilToInt(seconds / Host.FrameTime - 1e-3f));
			// Began at a, then one Moved per frame carrying the delta from the previous point,
			// then Ended at b, each followed by Host.Step. At i = frames the lerp already reaches
			// b.
			Input.SetTouches(new Touch { fingerId = 0, position = a, phase = TouchPhase.Began });
			Host.Step();
			Vector2 last = a;
			for (int i = 1; i <= frames; i++)
			{
				Vector2 p = Vector2.Lerp(a, b, i / (float)frames);
				Input.SetTouches(new Touch { fingerId = 0, position = p, deltaPosition = p - last, deltaTime = Host.FrameTime, phase = TouchPhase.Moved });
				Host.Step();
				last = p;
			}
			Input.SetTouches(new Touch { fingerId = 0, position = b, phase = TouchPhase.Ended });
			Host.Step();
			Input.SetTouches();
		}

		/// <summary>Presses and releases the active button of that name.</summary>
		public static void Press(string name, TextWriter output)
		{
			// FindObjectsOfType returns only active objects, so a button on a hidden panel is not
			// found. If several buttons share the name, the first one returned is used.
			Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
			if (button == null) { output.WriteLine("press: no active button " + name); return; }
			button.Press();
			Host.Step();
		}

		/// <summary>
		/// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
		/// give the lower-left and upper-right points.
		/// </summary>
		static string ScreenRect(RectTransform rt)
		{
			var c = new Vector3[4];
			rt.GetWorldCorners(c);
			return "(" + N(c[0].x) + ", " + N(c[0].y) + ") - (" + N(c[2].x) + ", " + N(c[2].y) + ")";
		}

		/// <summary>What the screen shows, and what is saved.</summary>
		public static void Status(TextWriter o)
		{
			o.WriteLine("== status at " + N(Time.time) + " s, screen " + Screen.width + "x" + Screen.height + " at " + N(Screen.dpi) + " dpi");
			GameScene game = Scenes.Game;
			// Before the game scene exists, only the splash is described: enabled quads, the
			// colour reveal and the main camera size, each 0 when missing.
			if (game == null || game.Root == null)
			{
				o.WriteLine("splash: quads shown " + (Scenes.Splash != null ? Scenes.Splash.Quads.Count(q => q.enabled) : 0) + ", colour reveal " + N(Scenes.Splash != null ? Scenes.Splash.RevealAmount : 0)
					+ ", camera size " + N(Camera.main != null ? Camera.main.orthographicSize : 0));
				return;
			}
			GalsafenGameManager gm = game.Manager;
			Stage stage = GalsafenGameManager.CurrentStage;
			o.WriteLine("language: " + Polyglot.Localization.Instance.SelectedLanguage + "; title \"" + game.GameTitle.text + "\", \"" + game.PlayLabel.text + "\", \"" + game.LevelLabel.text + "\"");
			if (stage == null) o.WriteLine("stage: none yet" + (game.TitleRoot.activeInHierarchy ? "" : " (title screen)"));
			else
			{
				o.WriteLine("stage: \"" + game.StageTitle.text + "\" index " + gm.CurrentStageIndex + (stage.gameObject.activeInHierarchy ? "" : " (not shown yet)") + (gm.IsTransitioning ? ", transitioning" : ""));
				int i = 0;
				foreach (WaveGenerator w in game.InputWaves)
					o.WriteLine("  input wave " + i++ + ": screen rect " + ScreenRect(w.RectTransform) + ", frequency " + N(w.Frequency) + ", phase " + N(w.Phase)
						+ (w.CorrectState != null ? " (solution phase " + N(w.CorrectState.Phase) + ")" : ""));
				// The answer line is printed only when both the current and the correct answer are
				// set.
				if (stage.CurrentAnswer != null && stage.CorrectAnswer != null)
					o.WriteLine("  answer error " + N(gm.CurrentAnswerError) + ", match " + N(stage.CurrentAnswer.Difference(stage.CorrectAnswer, true)) + " (tolerance " + N(gm.PuzzleErrorTollerance) + ")");
			}
			o.WriteLine("panels: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<TransitionPanel>().Select(p => p.name)));
			// Prices are listed only while the first price label, and so the purchase panel, is
			// active.
			if (game.PriceLabels[0].gameObject.activeInHierarchy)
				o.WriteLine("  prices: " + string.Join(", ", game.PriceLabels.Select(l => l.transform.parent.name + " " + l.text)));
			o.WriteLine("playing: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying)
				.Select(s => s.name + " (" + s.clip.name + " at " + N(s.time) + " s, volume " + N(s.volume) + ")")));
			o.WriteLine("mixer: MusicLowpassCutoff " + N(game.Audio.MusicLowpassCutoff) + ", MusicVolume " + N(game.Audio.MusicVolume) + ", SoundEffectVolume " + N(game.Audio.SoundEffectVolume));
			// The next start plays the stage after the saved one, so a saved 3 plays stage 4. The
			// song index shows −1 when none is saved.
			o.WriteLine("saved: stage " + PlayerPrefs.GetInt("Stage", 0) + " (plays stage " + (PlayerPrefs.GetInt("Stage", 0) + 1) + " next start), last song " + PlayerPrefs.GetInt("LastSongIndex", -1)
				+ ", game completed " + game.Settings.GameCompleted.Value + ", mute music " + game.Settings.MuteMusic.Value + ", mute sound " + game.Settings.MuteSoundEffects.Value);
		}
	}
}
