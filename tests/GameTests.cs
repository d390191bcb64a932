/*
 * Plays the example game on the simulated host through its splash, title, stage slide-in, drag
 * input, stage completion with progress kept in PlayerPrefs, stage generation, wave drawing and
 * music. GameWorld loads the game scene and gives helpers that turn a phase shift into a screen
 * drag and find the mesh a waveform's line drew in the last frame.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using Galsafen;
using GardeVik.Splashscreens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The game as the example starts it: its scenes, its frame loop, touches fed by the host.</summary>
	public abstract class GameWorld : World
	{
		protected GameScene Game;
		protected GalsafenGameManager Gm { get { return Game.Manager; } }

		protected void StartGame(int savedStage = 0)
		{
			// Only a positive stage is written, so a call with 0 writes nothing.
			if (savedStage > 0) PlayerPrefs.SetInt("Stage", savedStage);
			Scenes.Register();
			// Build index 1 is the game scene; index 0 is the splash.
			SceneManager.LoadScene(1);
			Game = Scenes.Game;
		}

		/// <summary>Title, then the saved stage slides in and is ready for play.</summary>
		protected void PlayFirstStage(int savedStage = 0)
		{
			StartGame(savedStage);
			Host.Run(10);
		}

		protected static Rect ScreenRect(Waveform w)
		{
			var c = new Vector3[4];
			// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
			// and 2 are the minimum and maximum.
			w.RectTransform.GetWorldCorners(c);
			return Rect.MinMaxRect(c[0].x, c[0].y, c[2].x, c[2].y);
		}

		/// <summary>The shortest drag across the wave (portrait) that shifts its phase by the amount.</summary>
		protected static void DragPhase(WaveGenerator w, float shift, float seconds = 0.3f)
		{
			Rect r = ScreenRect(w);
			// A leftward drag raises the phase by its share of the width times the frequency,
			// hence the minus sign; width 800, frequency 2 and shift 0.25 give dx −100.
			float dx = -shift * r.width / w.Frequency;
			Script.Drag(r.center, r.center + new Vector2(dx, 0), seconds);
		}

		protected static float ToSolution(WaveGenerator w)
		{
			// Signed shortest phase change to the correct state, in [−0.5, 0.5): correct 0.9 and
			// current 0.1 give Repeat(1.3, 1) − 0.5 = −0.2, a step back across the wrap rather
			// than +0.8.
			return Mathf.Repeat(w.CorrectState.Phase - w.Phase + 0.5f, 1) - 0.5f;
		}

		protected static Mesh DrawnMesh(Waveform w)
		{
			var line = w.GetComponent<SquelchLine>();
			var buffers = (Mesh[])typeof(SquelchLine).GetField("buffers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line);
			var index = (int)typeof(SquelchLine).GetField("bufferIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line);
			Mesh m = buffers[index];
			// Yields null unless the current buffer was among the meshes drawn last frame, so
			// callers also prove it was rendered.
			return Graphics.LastFrame.Any(d => d.mesh == m) ? m : null;
		}
	}

	public class GameTests : GameWorld
	{
		[Fact]
		public void SplashRevealsTheLogoThenActivatesTheGameScene()
		{
			Scenes.Register();
			SceneManager.LoadScene(0);
			SplashScene splash = Scenes.Splash;
			Camera cam = splash.Camera;
			// Orthographic size times min(1, aspect) is 15, so the narrower screen side shows 15
			// units.
			Assert.Equal(15, cam.orthographicSize * Mathf.Min(1, cam.aspect), 2);

			Host.Run(0.5f);
			Assert.Equal(0, splash.RevealAmount);
			Host.Run(0.6f);
			// Revealed left to right: each quad is as far along as any to its right.
			float[] scales = splash.Quads.Select(q => q.transform.localScale.x).ToArray();
			Assert.True(scales[0] > 0.99f && scales[7] == 0, string.Join(" ", scales));
			for (int i = 1; i < scales.Length; i++) Assert.True(scales[i] <= scales[i - 1]);
			Assert.True(splash.RevealAmount > 0 && splash.RevealAmount < 1);

			while (splash.Completions == 0 && Time.time < 5) Host.Step();
			// 2 s of stagger, a 0.25 s flip and a 1 s hold, from the frames' start.
			Assert.InRange(Time.time, 3.35f, 3.4f);
			Assert.Equal(1, splash.RevealAmount);
			// The game scene does not load on the completion frame; the next step destroys the
			// splash root and brings it in, its camera becoming Camera.main.
			Assert.Null(Scenes.Game);
			Host.Step();
			Assert.True(splash.Root == null);
			Assert.NotNull(Scenes.Game);
			Assert.Same(Scenes.Game.Camera, Camera.main);
			Host.Run(1);
			Assert.Equal(1, splash.Completions);
		}

		[Fact]
		public void TitleThenTheSavedStageSlidesIn()
		{
			// A saved stage of 2 resumes at stage 3: the title ends in " 3" and CurrentStageIndex
			// becomes 3.
			StartGame(savedStage: 2);
			Host.Step();
			Assert.True(Game.TitlePanel.gameObject.activeSelf);
			Assert.True(Game.Audio.IntroAudio.isPlaying);
			Assert.False(Game.TitleRoot.activeSelf);

			Host.Run(Gm.TitleDuration);
			Assert.True(Game.TitleRoot.activeSelf);
			Assert.EndsWith(" 3", Game.StageTitle.text);
			Assert.True(Game.StageTitle.AnimationManager.Playing);
			// GetStage takes a zero-based position, while StageIndex counts from 1.
			Assert.Equal(Enumerable.Range(1, GameScene.StageCount), Enumerable.Range(0, GameScene.StageCount).Select(i => Gm.GetStage(i).StageIndex));
			Stage stage = Gm.GetStage(2);
			Assert.False(stage.gameObject.activeSelf);

			// About three seconds after the title, the stage object activates and the new-stage
			// sound starts.
			Host.Run(3.1f);
			Assert.True(stage.gameObject.activeSelf);
			Assert.True(Game.Audio.NewStageAudio.isPlaying);
			// The waves slide in: the first one's line covers part of its chart, then all of it.
			WaveGenerator w = Game.InputWaves[0];
			float width = ScreenRect(w).width;
			Func<float> drawnWidth = () => { Vector3[] v = DrawnMesh(w).vertices; return v.Max(p => p.x) - v.Min(p => p.x); };
			Host.Run(0.5f);
			Assert.InRange(drawnWidth(), 0.1f * width, 0.9f * width);
			Assert.False(Game.HUDPanel.gameObject.activeSelf);
			Host.Run(3);
			Assert.InRange(drawnWidth(), 0.99f * width, 1.01f * width);
			Assert.True(Game.HUDPanel.gameObject.activeSelf);
			Assert.Equal(3, Gm.CurrentStageIndex);
		}

		[Fact]
		public void DragsSolveTheStageAndTheNextOneComes()
		{
			PlayFirstStage();
			WaveGenerator w = Game.InputWaves.Single();
			Rect r = ScreenRect(w);
			Host.Run(2);
			float e = Gm.CurrentAnswerError;
			Assert.True(e > 0.5f);
			// The lowpass cutoff eases from the correct toward the wrong frequency by 1 − (1 −
			// e)²; an error of 0.6 gives 0.84 of the way.
			Assert.Equal(Mathf.Lerp(Gm.CorrectFrequency, Gm.WrongFrequency, 1 - (1 - e) * (1 - e)), Game.Audio.MusicLowpassCutoff, 0);

			// The phase moves by the drag's share of the rect times the frequency.
			Script.Drag(r.center, r.center + new Vector2(-40, 0), 0.3f);
			Assert.Equal(Mathf.Repeat(40 / r.width * w.Frequency, 1), w.Phase, 3);
			// Just outside the tolerance: not solved.
			float tolerance = Gm.PuzzleErrorTollerance;
			DragPhase(w, ToSolution(w) - 0.6f * tolerance * w.Frequency);
			Assert.Equal(0, Game.StagesCompleted);
			Assert.False(Game.Audio.StageCompleteAudio.isPlaying);

			DragPhase(w, ToSolution(w));
			Assert.Equal(1, Game.StagesCompleted);
			Assert.True(Game.Audio.StageCompleteAudio.isPlaying);
			// The stored "Stage" counts completed stages, so finishing stage 1 saves 1, and 7.5 s
			// later stage 2 arrives with two input waves.
			Assert.Equal(1, PlayerPrefs.GetInt("Stage"));
			Assert.True(Game.Audio.MusicLowpassCutoff > 4000);
			Host.Run(7.5f);
			Assert.Equal(2, Gm.CurrentStageIndex);
			Assert.EndsWith(" 2", Game.StageTitle.text);
			Assert.Equal(2, Game.InputWaves.Length);
		}

		[Fact]
		public void DragsOutsideAWaveOrDuringATransitionChangeNothing()
		{
			StartGame();
			// At TitleDuration + 3.2 s the stage is still sliding in, so IsTransitioning holds and
			// the drag below is ignored.
			Host.Run(Gm.TitleDuration + 3.2f);
			Assert.True(Gm.IsTransitioning);
			WaveGenerator w = Game.InputWaves.Single();
			Rect r = ScreenRect(w);
			Script.Drag(r.center, r.center + new Vector2(-40, 0), 0.3f);
			Assert.Equal(0, w.Phase);

			Host.Run(3);
			// A drag 5 px above the chart's top edge misses the wave, while the same drag across
			// its centre changes the phase.
			Script.Drag(new Vector2(r.center.x, r.yMax + 5), new Vector2(r.center.x - 40, r.yMax + 5), 0.3f);
			Assert.Equal(0, w.Phase);
			Script.Drag(r.center, r.center + new Vector2(-40, 0), 0.3f);
			Assert.NotEqual(0, w.Phase);
		}

		[Fact]
		public void PuzzleToleranceFollowsTheDeviceSize()
		{
			StartGame();
			// A 2048×1536 screen at 200 dpi counts as a large device, 480×800 at 240 dpi as a
			// small one.
			Screen.width = 2048; Screen.height = 1536; Screen.dpi = 200;
			Assert.Equal(Gm.ErrorTolleranceLargeDevice, Gm.PuzzleErrorTollerance, 4);
			Host.Reset();
			StartGame();
			Screen.width = 480; Screen.height = 800; Screen.dpi = 240;
			Assert.Equal(Gm.ErrorTolleranceSmallDevice, Gm.PuzzleErrorTollerance, 4);
			// Puts back the 1080×1920 portrait size that the layout test below also returns to.
			Screen.width = 1080; Screen.height = 1920; Screen.dpi = 420;
		}

		[Fact]
		public void StagesFollowTheirIndexAndSeed()
		{
			StartGame();
			Host.Step();
			GameGenerator gen = Game.Generator;
			Stage[] stages = Game.Generator.GetComponentsInChildren<Stage>(true);
			Assert.Equal(Enumerable.Range(1, GameScene.StageCount).Select(i => "Wave " + i), stages.Select(s => s.name));
			// Input waves are counted by the "Input" tag on a stage's children, inactive ones
			// included.
			Func<Stage, int> waves = s => s.GetComponentsInChildren<Transform>(true).Count(t => t.CompareTag("Input"));
			Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 3 }, stages.Select(waves));
			Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 0, 0, 0 }, stages.Select(s => Array.IndexOf(Game.StagePrefabs.Select(p => p.GetComponent<Stage>().Style).ToArray(), s.Style)));
			Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 1, 2, 2, 2 }, stages.Select(s => Array.IndexOf(gen.ColorPalettes, s.ColorPalette)));
			// Custom shapes join from stage 5 on.
			Assert.All(stages.Take(4).SelectMany(s => s.GetComponent<StageGenerator>().Waveforms), shape => Assert.Equal(WaveShape.Shapes.Sine, shape.Shape));

			Func<Stage, string> content = s => string.Join(" ", s.GetComponentsInChildren<WaveGenerator>(true).Select(g => g.Frequency + "/" + g.Phase + "/" + g.WaveShape.name));
			// Generating index 3 from position 2's prefab and palette with 2 as the last argument
			// reproduces stage 3's frequencies, phases and shapes.
			Stage again = gen.GenerateStage(3, gen.StagePrefab(2), gen.StageColorPalette(2), 2);
			Assert.Equal(content(stages[2]), content(again));

			// Past the last stage, stages are generated.
			Stage infinite = Gm.GetStage(12);
			Assert.Equal(13, infinite.StageIndex);
			Assert.Equal("Wave 13", infinite.name);
			// A second GetStage(12) returns the same object, so a generated stage is kept rather
			// than rebuilt.
			Assert.Same(infinite, Gm.GetStage(12));

			// Hidden waves: solved already, animated, and left out of the layout.
			Gm.AllowHiddenWaves = true;
			Stage hidden = gen.GenerateStage(20, gen.StagePrefab(19), gen.StageColorPalette(19), 4);
			WaveGenerator[] hiddenWaves = hidden.GetComponentsInChildren<WaveGenerator>(true).Where(g => g.Animate).ToArray();
			Assert.Single(hiddenWaves);
			// The one animated wave sits under a parent tagged "Invisible", and its phase moves
			// each step once the stage is active.
			Assert.Equal("Invisible", hiddenWaves[0].transform.parent.tag);
			hidden.gameObject.SetActive(true);
			float phase = hiddenWaves[0].Phase;
			Host.Step();
			Assert.NotEqual(phase, hiddenWaves[0].Phase);

			// Regenerating a range rebuilds each stage in it, the first one too; a prefab without a Stage builds none.
			gen.GenerateStages(3, 5);
			Assert.Equal(Enumerable.Range(1, GameScene.StageCount).Select(i => "Wave " + i), gen.GetComponentsInChildren<Stage>(true).Where(s => s.StageIndex <= GameScene.StageCount).Select(s => s.name));
			Assert.Null(gen.GenerateStage(21, new GameObject("Plain"), gen.StageColorPalette(20)));
		}

		[Fact]
		public void EachVisibleWaveDrawsItsValues()
		{
			// Saved stage 1 plays stage 2, which has four waveforms not styled Hidden.
			PlayFirstStage(savedStage: 1);
			Stage stage = GalsafenGameManager.CurrentStage;
			Waveform[] visible = stage.GetComponentsInChildren<Waveform>().Where(w => w.StyleType != StageStyle.LineTypes.Hidden).ToArray();
			Assert.Equal(4, visible.Length);
			Host.Step();
			Assert.All(visible, w => Assert.NotNull(DrawnMesh(w)));

			// Lines: the middle of each segment's quad is the wave's value across the chart's height.
			WaveGenerator input = Game.InputWaves[0];
			Vector3[] v = DrawnMesh(input).vertices;
			Rect rect = input.RectTransform.rect;
			for (int i = 100; i < 500; i += 100)
			{
				// Each segment has four vertices and samples span 600 points, so sample i sits at
				// progress i/599; the first two vertices of its quad bracket the line.
				float progress = i / 599f;
				Vector3 mid = (v[4 * i] + v[4 * i + 1]) / 2;
				Assert.Equal(rect.xMin + rect.width * progress, mid.x, 1);
				// Values in [−1, 1] map onto the chart height: a value of 0.2 lands 0.6 of the
				// height above yMin.
				Assert.Equal(rect.yMin + rect.height * (input.SampleWave(progress) * 0.5f + 0.5f), mid.y, 1);
			}
			// Portrait: the result group on top, the charts below; landscape: results on the right.
			Waveform result = stage.CurrentAnswer;
			Assert.True(ScreenRect(result).yMin > Game.InputWaves.Max(w => ScreenRect(w).yMax));
			Screen.width = 1920; Screen.height = 1080;
			Host.Step(2);
			Assert.True(ScreenRect(result).xMin > Game.InputWaves.Max(w => ScreenRect(w).xMax));
			v = DrawnMesh(input).vertices;
			Assert.InRange(v.Max(p => p.y) - v.Min(p => p.y), 0.99f * input.RectTransform.rect.height, 1.01f * input.RectTransform.rect.height);
			Screen.width = 1080; Screen.height = 1920;

			// Blobs: a band across the chart, as wide as the wave's value.
			Gm.SetStageImmediately(5);
			Host.Step(2);
			input = Game.InputWaves[0];
			Assert.Equal(StageStyle.Visualizations.Blobs, input.Style.Visualization);
			v = DrawnMesh(input).vertices;
			rect = input.RectTransform.rect;
			float value = input.SampleWave(300 / 599f);
			// For blobs, vertices 1 and 0 of a sample's quad are the band's top and bottom, so
			// their gap is the scaled value.
			Assert.Equal(rect.height * (value * 0.5f + 0.5f), v[4 * 300 + 1].y - v[4 * 300].y, 1);

			// The Miter technique: two vertices a point, two triangles a segment.
			var line = new GameObject("Miter").AddComponent<SquelchLine>();
			line.SetWidth(4, 4);
			line.SetPositions(new[] { Vector3.zero, new Vector3(10, 0), new Vector3(20, 10) }, SquelchLine.Techniques.Miter);
			Host.Step();
			Mesh miter = Graphics.LastFrame.Select(d => d.mesh).Last();
			// Three points give six vertices; two segments of two triangles give 12 indices, and
			// the first pair lies the width of 4 apart.
			Assert.Equal(6, miter.vertexCount);
			Assert.Equal(12, miter.GetIndices(0).Length);
			Assert.Equal(4, (miter.vertices[1] - miter.vertices[0]).magnitude, 3);
		}

		static void SolveDirectly(GameScene game)
		{
			// One step after setting each input to its correct phase lets the game register the
			// solution.
			foreach (WaveGenerator w in game.InputWaves) w.Phase = w.CorrectState.Phase;
			Host.Step();
		}

		[Fact]
		public void TheLastStageCompletesTheGameAndInfiniteStagesFollow()
		{
			PlayFirstStage(savedStage: 11);
			Assert.Equal(12, Gm.CurrentStageIndex);
			SolveDirectly(Game);
			Assert.True(Game.CompletedPanel.gameObject.activeSelf);
			Assert.True(Game.Settings.GameCompleted.Value);
			Assert.Equal(1, PlayerPrefs.GetInt("GameCompleted"));
			Host.Run(8);
			Assert.Equal(13, Gm.CurrentStageIndex);
			Assert.EndsWith(" 13", Game.StageTitle.text);
			// In infinite mode play goes on to generated stage 13 while the saved progress stays
			// 12.
			Assert.Equal(12, Gm.SavedProgress);

			Script.Press("Continue", Console.Out);
			Gm.ResetGameProgress(3);
			// ResetGameProgress(3) saves 2, the stages before the chosen one, and play returns to
			// stage 3 after the transition.
			Assert.Equal(2, Gm.SavedProgress);
			Host.Run(8);
			Assert.Equal(3, Gm.CurrentStageIndex);
		}

		[Fact]
		public void WithoutInfiniteModeTheLastStageLeadsBackToTheFirst()
		{
			PlayFirstStage(savedStage: 11);
			Gm.InfiniteModeAfterCompletion = false;
			SolveDirectly(Game);
			Assert.True(Game.CompletedPanel.gameObject.activeSelf);
			// With infinite mode off, finishing the last stage resets saved progress to 0 and play
			// returns to stage 1.
			Assert.Equal(0, Gm.SavedProgress);
			Host.Run(8);
			Assert.Equal(1, Gm.CurrentStageIndex);
		}

		[Fact]
		public void SongsCrossFadeAndTheMuteTogglesDriveTheMixer()
		{
			StartGame();
			Host.Run(2.5f);
			AudioSource first = Game.Audio.GetComponentsInChildren<AudioSource>().Single(s => s.name == "Music");
			Assert.Equal("Tide", first.clip.name);
			Assert.Equal(0.4f, first.volume, 1);
			Assert.Same(Game.Audio.MusicMixerGroup, first.outputAudioMixerGroup);
			Host.Run(13.5f);
			AudioSource[] music = Game.Audio.GetComponentsInChildren<AudioSource>().Where(s => s.name == "Music").ToArray();
			Assert.Equal(new[] { "Tide", "Undertow" }, music.Select(s => s.clip.name));
			// By 16 s a second song has come in while the first fades, and song index 1 is saved
			// for the next start.
			Assert.True(music[1].volume > 0 && music[0].volume < 0.8f);
			Assert.Equal(1, PlayerPrefs.GetInt("LastSongIndex"));

			// Muted effects stay silent, and the mute is kept for the next start.
			Assert.Equal(0, Game.Audio.SoundEffectVolume);
			Game.Settings.MuteSoundEffects.Toggle();
			Assert.Equal(-100, Game.Audio.SoundEffectVolume);
			Game.Settings.MuteMusic.Toggle();
			Assert.Equal(-100, Game.Audio.MusicVolume);
			Game.Settings.MuteMusic.Toggle();
			Assert.Equal(0, Game.Audio.MusicVolume);

			// Reloading the game scene keeps effects muted, so neither the intro nor the
			// stage-complete sound plays, and the music starts from the first song again.
			SceneManager.LoadScene(1);
			Game = Scenes.Game;
			Assert.Equal(-100, Game.Audio.SoundEffectVolume);
			Host.Step();
			Assert.False(Game.Audio.IntroAudio.isPlaying);
			Assert.Equal("Tide", Game.Audio.GetComponentsInChildren<AudioSource>().Single(s => s.name == "Music").clip.name);
			Host.Run(12);
			SolveDirectly(Game);
			Assert.Equal(1, Game.StagesCompleted);
			Assert.False(Game.Audio.StageCompleteAudio.isPlaying);
		}
	}
}
