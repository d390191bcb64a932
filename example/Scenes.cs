// The game's two scenes as Unity's scene files would hold them, built by code: scene 0 the
// splash, scene 1 the game. Each builds its objects under an inactive root, sets their fields,
// then activates the root, so that every Awake finds its references.
using System;
using Galsafen;
using GardeVik;
using GardeVik.Data;
using GardeVik.Platform;
using GardeVik.Splashscreens;
using GardeVik.UI;
using TextFx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Registers the two scene builders and keeps the latest instance of each. It also holds the
	/// helpers both scenes use to make nodes, UI widgets, in-memory assets and audio sources in
	/// code.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Set by the first factory when scene 0 is built. It stays null after Register until that
		/// factory is called.
		/// </summary>
		public static SplashScene Splash { get; private set; }
		/// <summary>
		/// Status treats a null Game, or one with a null Root, as still being on the splash.
		/// </summary>
		public static GameScene Game { get; private set; }

		/// <summary>Lists the two scenes, as the build settings do.</summary>
		public static void Register()
		{
			// Both are cleared first, so a repeated Register keeps no instance from earlier. Each
			// one is set again only when its factory lambda runs.
			Splash = null;
			Game = null;
			// The order of these calls sets the build indices. This factory is index 0, the scene
			// Program.Main loads first, and its lambda builds the splash and records it in Splash.
			SceneManager.AddToBuildSettings(() => Splash = new SplashScene());
			// Added second, so the game scene is index 1.
			SceneManager.AddToBuildSettings(() => Game = new GameScene());
		}

		//==========================================================================================
		// Building blocks
		//==========================================================================================

		internal static GameObject Node(Transform parent, string name, bool rect = true)
		{
			// With rect true the object has a RectTransform from creation, which Stretch relies
			// on. Pass false for non-UI objects such as cameras, logo quads and audio.
			var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			// With worldPositionStays false the local position, rotation and scale stay as set. A
			// null parent leaves the object at the hierarchy root.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>
		/// Anchors the rect to fractions of its parent and zeroes both offsets, so it fills exactly
		/// that area. For example, 0.05, 0.1, 0.95, 0.9 covers the middle 90% of the width and 80%
		/// of the height. The cast needs a node made with rect true.
		/// </summary>
		internal static RectTransform Stretch(GameObject go, float xMin = 0, float yMin = 0, float xMax = 1, float yMax = 1)
		{
			var rt = (RectTransform)go.transform;
			rt.anchorMin = new Vector2(xMin, yMin);
			rt.anchorMax = new Vector2(xMax, yMax);
			rt.offsetMin = Vector2.zero;
			rt.offsetMax = Vector2.zero;
			return rt;
		}

		/// <summary>
		/// An Image becomes the button's target graphic. A null onClick leaves the button with no
		/// listener.
		/// </summary>
		internal static Button MakeButton(Transform parent, string name, UnityAction onClick)
		{
			GameObject go = Node(parent, name);
			var image = go.AddComponent<Image>();
			var button = go.AddComponent<Button>();
			button.targetGraphic = image;
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		internal static Text MakeText(Transform parent, string name, string text)
		{
			var t = Node(parent, name).AddComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>
		/// Builds a full-size panel tagged Panel that starts inactive. Its show and hide
		/// transitions share one style, the fade flag and a 0.5 s duration.
		/// </summary>
		internal static TransitionPanel MakePanel(Transform parent, string name, TransitionPanel.TransitionStyles style, bool fade)
		{
			GameObject go = Node(parent, name);
			Stretch(go);
			// Deactivated before the TransitionPanel is added, so the panel starts hidden even
			// after its scene root is activated.
			go.SetActive(false);
			go.tag = "Panel";
			var panel = go.AddComponent<TransitionPanel>();
			// The chained assignments give the show and hide transitions identical values.
			panel.ShowTransition.Style = panel.HideTransition.Style = style;
			panel.ShowTransition.FadeAlpha = panel.HideTransition.FadeAlpha = fade;
			panel.ShowTransition.Duration = panel.HideTransition.Duration = 0.5f;
			return panel;
		}

		/// <summary>
		/// Creates a ScriptableObject in memory and gives it a name, which log lines and Status
		/// print.
		/// </summary>
		internal static T Asset<T>(string name) where T : ScriptableObject
		{
			var asset = ScriptableObject.CreateInstance<T>();
			asset.name = name;
			return asset;
		}

		/// <summary>
		/// A unit quad centred on the origin, with corners at ±0.5, split into the triangles 0-1-2
		/// and 0-2-3 on submesh 0.
		/// </summary>
		internal static Mesh QuadMesh()
		{
			var mesh = new Mesh { name = "Quad" };
			mesh.vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, -0.5f) };
			mesh.SetIndices(new[] { 0, 1, 2, 0, 2, 3 }, MeshTopology.Triangles, 0);
			return mesh;
		}

		/// <summary>
		/// A non-UI node with an AudioSource routed to the given mixer group. Its clip is created
		/// without sample data, stereo, at seconds × 44100 samples per channel. For example, 1.5 s
		/// gives 66150 samples, and the int cast drops any fraction.
		/// </summary>
		internal static AudioSource Source(Transform parent, string name, float seconds, AudioMixerGroup group)
		{
			var source = Node(parent, name, false).AddComponent<AudioSource>();
			source.clip = AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
			source.outputAudioMixerGroup = group;
			return source;
		}
	}

	/// <summary>Scene 0: the studio logo's quads reveal, then the game's scene, preloaded, is activated.</summary>
	public class SplashScene
	{
		public readonly GameObject Root;
		public readonly Camera Camera;
		public readonly SplashCameraScale CameraScale;
		public readonly CircleColorize Colorize;
		public readonly LogoQuadRevealSequential Logo;
		public readonly MeshRenderer[] Quads;
		public readonly ExecuteAfterFrames AfterFrames;
		public readonly SplashscreenLoader Loader;
		/// <summary>How often the logo's OnComplete fired.</summary>
		public int Completions;

		/// <summary>
		/// Builds the camera, logo quads, start trigger and loader under an inactive root. The
		/// reveal is wired to start from AfterFrames, and its completion is wired to the loader.
		/// The root is activated only at the end.
		/// </summary>
		public SplashScene()
		{
			Root = new GameObject("Splash");
			// Inactive while building, so no component wakes before its fields are set.
			Root.SetActive(false);

			// Tagged MainCamera so Camera.main finds it, which Status reads for the camera size.
			// At z -10 it sits behind the quads at z 0.
			GameObject cam = Scenes.Node(Root.transform, "Main Camera", false);
			cam.tag = "MainCamera";
			cam.transform.localPosition = new Vector3(0, 0, -10);
			Camera = cam.AddComponent<Camera>();
			Camera.orthographic = true;
			// The orthographic size is half the view height, so the view is 10 world units tall at
			// this value.
			Camera.orthographicSize = 5;
			Camera.backgroundColor = Color.black;
			CameraScale = cam.AddComponent<SplashCameraScale>();
			CameraScale.mainCamera = Camera;
			Colorize = cam.AddComponent<CircleColorize>();
			Colorize.Shader = new Shader { name = "GardeVik/CircleColorize" };
			Colorize.ForegroundColor = Color.white;
			Colorize.BackgroundColor = new Color(0.1f, 0.1f, 0.2f);

			// The logo: a row of blank quads, one a letter, revealed left to right.
			GameObject logo = Scenes.Node(Root.transform, "Logo", false);
			Logo = logo.AddComponent<LogoQuadRevealSequential>();
			Logo.Direction = LogoQuadRevealSequential.Directions.Right;
			// Off, so the reveal waits for AfterFrames instead of starting when the root
			// activates.
			Logo.PlayOnAwake = false;
			string letters = "GALSAFEN";
			Mesh quad = Scenes.QuadMesh();
			Quads = new MeshRenderer[letters.Length];
			for (int i = 0; i < letters.Length; i++)
			{
				GameObject q = Scenes.Node(logo.transform, letters[i].ToString(), false);
				// Spaces the quads 3 units apart, centred on the logo. With 8 letters the x is (i
				// − 3.5) × 3, from −10.5 for the first to 10.5 for the last. At scale 2.5 each
				// pair has a 0.5 unit gap.
				q.transform.localPosition = new Vector3((i - (letters.Length - 1) / 2f) * 3, 0, 0);
				q.transform.localScale = new Vector3(2.5f, 2.5f, 1);
				// All quads share the one mesh, but each gets its own Material instance.
				q.AddComponent<MeshFilter>().sharedMesh = quad;
				Quads[i] = q.AddComponent<MeshRenderer>();
				Quads[i].sharedMaterial = new Material(new Shader { name = "Unlit/Texture" });
			}

			// A few frames in, once loading has settled, the reveal starts.
			AfterFrames = Scenes.Node(Root.transform, "Start Logo", false).AddComponent<ExecuteAfterFrames>();
			// PlayAnimation is added as a listener, so the reveal begins when OnAfterFrames fires.
			AfterFrames.OnAfterFrames.AddListener(Logo.PlayAnimation);

			Loader = Scenes.Node(Root.transform, "Splashscreen Loader", false).AddComponent<SplashscreenLoader>();
			// This listener is added before NextScene, so the count and the log line come first on
			// completion.
			Logo.OnComplete.AddListener(() =>
			{
				// Counts every completion, so a repeated reveal shows up as 2 or more.
				Completions++;
				Debug.Log("Splash: logo revealed");
			});
			// When the reveal finishes, the loader's NextScene runs.
			Logo.OnComplete.AddListener(Loader.NextScene);

			Root.SetActive(true);
		}

		/// <summary>
		/// Reads CircleColorize's non-public instance field named material by reflection and
		/// returns that material's RevealAmount float. It returns 0 while the field is null.
		/// </summary>
		public float RevealAmount
		{
			get
			{
				var material = (Material)typeof(CircleColorize).GetField("material", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Colorize);
				return material != null ? material.GetFloat("RevealAmount") : 0;
			}
		}
	}

	/// <summary>Scene 1: the game, its menus, sound, store and sign-in.</summary>
	public class GameScene
	{
		/// <summary>
		/// The number of stages generated at the end of the constructor, as GenerateStages(1,
		/// StageCount).
		/// </summary>
		public const int StageCount = 12;

		public readonly GameObject Root;
		public readonly Camera Camera;
		public readonly Canvas Canvas;
		public readonly GalsafenGameManager Manager;
		public readonly GameGenerator Generator;
		public readonly GameObject[] StagePrefabs;
		public readonly GameObject TitleRoot;
		public readonly TextFxUGUI StageTitle;
		public readonly WaveGenerator TitleWave;
		public readonly TransitionPanel TitlePanel, HUDPanel, CompletedPanel, PurchasePanel, ReviewPanel, ThanksPanel;
		public readonly GalsafenAudioManager Audio;
		public readonly AudioMixer Mixer;
		public readonly SquelchSettingsManager Settings;
		public readonly GameStore Store;
		public readonly PayWhatYouWantUI PayUI;
		public readonly ProductAsset FreeProduct;
		public readonly ProductGroupAsset SupporterProducts;
		public readonly PlatformManager Platform;
		public readonly AchievementAsset[] Achievements;
		public readonly AppAsset App;
		public readonly DeveloperAsset Developer;
		public readonly Text GameTitle, PlayLabel, LevelLabel;
		public readonly Dropdown LanguageDropdown;
		/// <summary>
		/// One label per store product, in ProductAssets order: index 0 is the free product and 1
		/// to 3 are the tiers.
		/// </summary>
		public readonly Text[] PriceLabels = new Text[4];
		/// <summary>
		/// Incremented by a listener on the manager's OnStageComplete. It lives only in this
		/// instance and is never saved.
		/// </summary>
		public int StagesCompleted;

		/// <summary>
		/// Sets up audio, saved settings, the store, achievements and the app assets first. Next
		/// come the canvas with the stage generator, title and panels, then the manager, the pay
		/// screens and the HUD buttons. All of it is built under the inactive root. The root is
		/// activated before stages are generated, so generation happens on awake components.
		/// </summary>
		public GameScene()
		{
			Root = new GameObject("Game");
			Root.SetActive(false);
			Transform root = Root.transform;

			GameObject cam = Scenes.Node(root, "Main Camera", false);
			cam.tag = "MainCamera";
			cam.transform.localPosition = new Vector3(0, 0, -10);
			Camera = cam.AddComponent<Camera>();
			Camera.orthographic = true;

			// Sound first: the settings apply their saved values to it as they wake.
			Mixer = new AudioMixer { name = "Galsafen Mixer" };
			// Both groups belong to the one mixer. The audio manager takes one group for music and
			// one for effects, and every effect source outputs to effects.
			var music = new AudioMixerGroup { name = "Music", audioMixer = Mixer };
			var effects = new AudioMixerGroup { name = "Sound Effects", audioMixer = Mixer };
			GameObject audio = Scenes.Node(root, "Audio Manager", false);
			Audio = audio.AddComponent<GalsafenAudioManager>();
			Audio.MusicMixerGroup = music;
			Audio.SoundEffectMixerGroup = effects;
			// Two songs, 20 and 25 seconds long, each at volume 0.8 from Song.
			Audio.Songs = new[] { Song("Tide", 20), Song("Undertow", 25) };
			// The three effect sources are children of the audio manager.
			Audio.IntroAudio = Scenes.Source(audio.transform, "Intro", 2, effects);
			Audio.NewStageAudio = Scenes.Source(audio.transform, "New Stage", 1, effects);
			Audio.StageCompleteAudio = Scenes.Source(audio.transform, "Stage Complete", 1.5f, effects);

			GameObject settings = Scenes.Node(root, "Settings", false);
			Settings = settings.AddComponent<SquelchSettingsManager>();
			// Each setting is a BoolDataSource on its own child, named after its PlayerPrefs key.
			Settings.MuteSoundEffects = SavedBool(settings.transform, "MuteSoundEffects");
			Settings.MuteMusic = SavedBool(settings.transform, "MuteMusic");
			Settings.GameCompleted = SavedBool(settings.transform, "GameCompleted");

			// The store, its products and the sign-in service.
			FreeProduct = Product("supporter.free");
			SupporterProducts = Scenes.Asset<ProductGroupAsset>("Supporter");
			SupporterProducts.Tiers = new[] { Product("supporter.tier1"), Product("supporter.tier2"), Product("supporter.tier3") };
			Store = Scenes.Node(root, "Game Store", false).AddComponent<GameStore>();
			// This order pairs with the price loop below: PriceLabels[i] shows ProductAssets[i],
			// and the button holding it calls PurchaseLevel(i).
			Store.ProductAssets = new[] { FreeProduct, SupporterProducts.Tiers[0], SupporterProducts.Tiers[1], SupporterProducts.Tiers[2] };

			GameObject platform = Scenes.Node(root, "Platform Manager", false);
			Platform = platform.AddComponent<PlatformManager>();
			// LastUnlockedAchievement is read when the event fires, not when the listener is
			// added.
			Platform.OnAchievementUnlocked.AddListener(() => Debug.Log("Achievement unlocked: " + Platform.LastUnlockedAchievement.name));
			Platform.OnSignedIn.AddListener(() => Debug.Log("Signed in"));
			Platform.OnSignedOut.AddListener(() => Debug.Log("Signed out"));
			// Seven achievements. Indices 0 to 4 are tied to stage counts below, 5 unlocks before
			// the completed panel shows, and 6 unlocks on a successful purchase of any paid tier.
			Achievements = new[]
			{
				Achievement("Completed 5 Waves", GPGSConstantIds.achievement_completed_5_waves),
				Achievement("Completed 10 Waves", GPGSConstantIds.achievement_completed_10_waves),
				Achievement("Completed 25 Waves", GPGSConstantIds.achievement_completed_25_waves),
				Achievement("Completed 50 Waves", GPGSConstantIds.achievement_completed_50_waves),
				Achievement("Completed 75 Waves", GPGSConstantIds.achievement_completed_75_waves),
				Achievement("Completed All Waves", GPGSConstantIds.achievement_completed_all_waves),
				Achievement("Supporter", GPGSConstantIds.achievement_supporter),
			};
			// Paired by index with the first five achievements. For example, i = 2 gives the
			// 25-wave achievement StageIndex 25.
			int[] achievementStages = { 5, 10, 25, 50, 75 };
			for (int i = 0; i < achievementStages.Length; i++)
			{
				// Each unlocker sits on its own child of the platform node, named after its
				// achievement.
				var unlock = Scenes.Node(platform.transform, Achievements[i].name, false).AddComponent<StageCompleteAchievement>();
				unlock.Achievement = Achievements[i];
				unlock.StageIndex = achievementStages[i];
			}
			// Only the three paid tiers get this listener. The free product never unlocks
			// Supporter.
			foreach (ProductAsset tier in SupporterProducts.Tiers)
				tier.OnPurchaseSuccess.AddListener(Achievements[6].Unlock);

			// The developer and app assets hold store names and IDs, and App.Developer links the
			// two. HUD buttons call their Show methods.
			Developer = Scenes.Asset<DeveloperAsset>("GardeVik");
			Developer.AppleName = Developer.GoogleName = "Garde Vik";
			Developer.AppleID = "1300000000";
			Developer.GoogleID = "6000000000000000000";
			App = Scenes.Asset<AppAsset>("Galsafen");
			App.AppleName = App.GoogleName = "Galsafen";
			App.AppleID = "1300000001";
			App.GoogleID = "com.gardevik.galsafen";
			App.Developer = Developer;

			// The canvas, the size of the screen.
			GameObject canvas = Scenes.Node(root, "Canvas");
			Canvas = canvas.AddComponent<Canvas>();
			var canvasRect = (RectTransform)canvas.transform;
			// Anchored at the parent's bottom-left, sized to the screen and moved to its centre.
			// For example, 1280×720 gives a 1280×720 rect centred at (640, 360). The size is taken
			// once, when the scene is built.
			canvasRect.anchorMin = canvasRect.anchorMax = Vector2.zero;
			canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
			canvasRect.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);

			// The stages' root and its generator's assets.
			GameObject stages = Scenes.Node(canvas.transform, "Stages");
			// The stages fill the middle 90% of the width and 80% of the height.
			Scenes.Stretch(stages, 0.05f, 0.1f, 0.95f, 0.9f);
			Generator = stages.AddComponent<GameGenerator>();
			Generator.FirstStageName = "";
			Generator.StageNameTemplate = "Wave {0}";
			var sine = Scenes.Asset<WaveShape>("Sine");
			sine.Shape = WaveShape.Shapes.Sine;
			sine.SmoothAmount = 1;
			// A custom curve rising from 0 to 1 at 0.5 and back to 0 at 1, with MinimumStage set
			// to 5.
			var triangle = Scenes.Asset<WaveShape>("Tooth");
			triangle.Shape = WaveShape.Shapes.Custom;
			triangle.MinimumStage = 5;
			triangle.Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			Generator.WaveShapes = Scenes.Asset<WaveShapeCollection>("Wave Shapes");
			Generator.WaveShapes.Shapes = new[] { sine, triangle };
			// Each palette gets its own background and input colours. The remaining colours are
			// the shared values set in Palette.
			Generator.ColorPalettes = new[]
			{
				Palette("Ocean", new Color(0.05f, 0.1f, 0.2f), new Color(0.3f, 0.8f, 1f), new Color(1f, 0.6f, 0.3f)),
				Palette("Dusk", new Color(0.2f, 0.08f, 0.15f), new Color(1f, 0.5f, 0.6f), new Color(0.6f, 0.5f, 1f)),
				Palette("Moss", new Color(0.08f, 0.15f, 0.08f), new Color(0.6f, 1f, 0.5f), new Color(1f, 1f, 0.5f)),
			};
			// The template holder is not parented under Root and stays inactive, so the templates'
			// components do not wake.
			GameObject prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			StagePrefabs = new[]
			{
				StagePrefab(prefabs.transform, "Stage Lines", StageStyle.Visualizations.Lines),
				StagePrefab(prefabs.transform, "Stage Blobs", StageStyle.Visualizations.Blobs),
			};
			// The generator gets both templates, one per visualization.
			Generator.StageGeneratorPrefabs = StagePrefabs;

			// The title: its wave and the stage's name.
			TitleRoot = Scenes.Node(canvas.transform, "Title");
			Scenes.Stretch(TitleRoot);
			// Starts hidden. When there is no current stage, Status reports an inactive title root
			// as the title screen.
			TitleRoot.SetActive(false);
			GameObject titleWave = Scenes.Node(TitleRoot.transform, "Title Wave");
			Scenes.Stretch(titleWave, 0.05f, 0.4f, 0.95f, 0.6f);
			TitleWave = titleWave.AddComponent<WaveGenerator>();
			TitleWave.StyleType = StageStyle.LineTypes.Loading;
			TitleWave.WaveShape = sine;
			TitleWave.Frequency = 3;
			// The title wave is a 3-frequency sine in Loading style, and WaveCycler drives it at
			// phase speed 0.5.
			titleWave.AddComponent<WaveCycler>().PhaseSpeed = 0.5f;
			GameObject stageTitle = Scenes.Node(TitleRoot.transform, "Stage Title");
			Scenes.Stretch(stageTitle, 0, 0.65f, 1, 0.75f);
			StageTitle = stageTitle.AddComponent<TextFxUGUI>();

			// The panels.
			TitlePanel = Scenes.MakePanel(canvas.transform, "Title Panel", TransitionPanel.TransitionStyles.JustFade, true);
			// Each of the three labels is localized by a different component: a keyed
			// LocalizedText, AutoLocalize writing through its event, and LocalizeSubstring.
			GameTitle = Scenes.MakeText(TitlePanel.transform, "Game Title", "Galsafen");
			var localized = GameTitle.gameObject.AddComponent<Polyglot.LocalizedText>();
			localized.Reset();
			localized.Key = "GAME_TITLE";
			PlayLabel = Scenes.MakeText(TitlePanel.transform, "Play Label", "Play");
			var autoLocalize = PlayLabel.gameObject.AddComponent<AutoLocalize>();
			autoLocalize.Key = "MENU_LABEL_PLAY";
			Text playLabel = PlayLabel;
			// Each localized string from OnLocalize replaces the Play label's text.
			autoLocalize.OnLocalize.AddListener(s => playLabel.text = s);
			LevelLabel = Scenes.MakeText(TitlePanel.transform, "Level Label", "{MENU_LABEL_LEVEL} 1");
			LevelLabel.gameObject.AddComponent<LocalizeSubstring>();

			// Fade is on for the HUD and completed panels and off for the purchase, review and
			// thanks panels. Only the title panel uses JustFade.
			HUDPanel = Scenes.MakePanel(canvas.transform, "HUD Panel", TransitionPanel.TransitionStyles.Down, true);
			CompletedPanel = Scenes.MakePanel(canvas.transform, "Game Completed Panel", TransitionPanel.TransitionStyles.Up, true);
			PurchasePanel = Scenes.MakePanel(canvas.transform, "Purchase Panel", TransitionPanel.TransitionStyles.Up, false);
			ReviewPanel = Scenes.MakePanel(canvas.transform, "Review Panel", TransitionPanel.TransitionStyles.Up, false);
			ThanksPanel = Scenes.MakePanel(canvas.transform, "Thanks Panel", TransitionPanel.TransitionStyles.Up, false);

			// The game manager.
			GameObject manager = Scenes.Node(root, "Game Manager", false);
			Manager = manager.AddComponent<GalsafenGameManager>();
			Manager.WaveSpacing = 10;
			Manager.StagesRoot = stages.transform;
			Manager.TitleRoot = TitleRoot.transform;
			Manager.StageTitle = StageTitle;
			Manager.StageTitleWaveform = TitleWave;
			Manager.TitlePanel = TitlePanel;
			Manager.GameHUDPanel = HUDPanel;
			Manager.GameCompletedPanel = CompletedPanel;
			// The four overlay panels are listed here. The title and HUD panels are not.
			Manager.BusyIfVisible = new[] { (RectTransform)CompletedPanel.transform, (RectTransform)PurchasePanel.transform, (RectTransform)ReviewPanel.transform, (RectTransform)ThanksPanel.transform };
			Manager.OnStageComplete.AddListener(() => StagesCompleted++);
			manager.AddComponent<BackButtonHandler>();

			// Pay what you want.
			GameObject pay = Scenes.Node(root, "Pay What You Want", false);
			PayUI = pay.AddComponent<PayWhatYouWantUI>();
			PayUI.FreeSupporterProduct = FreeProduct;
			PayUI.PaySupporterProduct = SupporterProducts;
			PayUI.LeftReview = SavedBool(pay.transform, "LeftReview");
			PayUI.PurchasePanel = PurchasePanel;
			PayUI.ReviewPanel = ReviewPanel;
			PayUI.ThanksPanel = ThanksPanel;
			PayWhatYouWantUI payUI = PayUI;
			for (int i = 0; i < 4; i++)
			{
				// Copied per iteration so each button keeps its own index. Capturing the shared
				// loop variable i would give every button 4 once the loop ends.
				int level = i;
				Button tier = Scenes.MakeButton(PurchasePanel.transform, "Tier" + i, () => payUI.PurchaseLevel(level));
				PriceLabels[i] = Scenes.MakeText(tier.transform, "Price" + i, "");
				var price = PriceLabels[i].gameObject.AddComponent<BindTextToProductPrice>();
				price.Product = Store.ProductAssets[i];
				// A per-iteration copy, so each price event writes to its own label.
				Text label = PriceLabels[i];
				price.OnChange.AddListener(s => label.text = s);
			}
			Scenes.MakeButton(PurchasePanel.transform, "Restore", payUI.RestoreTransactions);
			CloseButton(PurchasePanel, "ClosePurchase");
			AppAsset app = App;
			BoolDataSource leftReview = PayUI.LeftReview;
			TransitionPanel reviewPanel = ReviewPanel;
			// Opens the user reviews, records LeftReview as true, then hides the review panel.
			Scenes.MakeButton(ReviewPanel.transform, "Review", () =>
			{
				app.ShowUserReviews();
				leftReview.Value = true;
				reviewPanel.HidePanel();
			});
			CloseButton(ReviewPanel, "CloseReview");
			Scenes.MakeText(ThanksPanel.transform, "Thanks", "Thank you!");
			CloseButton(ThanksPanel, "CloseThanks");

			GalsafenGameManager gm = Manager;
			TransitionPanel completed = CompletedPanel;
			Scenes.MakeText(CompletedPanel.transform, "Completed", "All waves completed");
			CloseButton(CompletedPanel, "Continue");
			// Hides the completed panel, then calls ResetGameProgress with 1.
			Scenes.MakeButton(CompletedPanel.transform, "Restart", () => { completed.HidePanel(); gm.ResetGameProgress(1); });
			AchievementAsset all = Achievements[5];
			// Unlock runs before the panel shows, each time it is shown.
			CompletedPanel.OnBeforeShow.AddListener(all.Unlock);

			// The HUD's buttons.
			Transform hud = HUDPanel.transform;
			// The Support and Purchase buttons both open the purchase screen, but PayUI keeps them
			// in separate lists.
			PayUI.ObtrusivePurchaseButtons = new[] { Scenes.MakeButton(hud, "Support", payUI.PurchaseScreen) };
			PayUI.PuchaseButtons = new[] { Scenes.MakeButton(hud, "Purchase", payUI.PurchaseScreen) };
			PayUI.ThankYouButtons = new[] { Scenes.MakeButton(hud, "ThankYou", payUI.ThanksScreen) };
			SquelchSettingsManager s = Settings;
			// The mute buttons call Toggle directly on the saved settings.
			Scenes.MakeButton(hud, "MuteMusic", s.MuteMusic.Toggle);
			Scenes.MakeButton(hud, "MuteSound", s.MuteSoundEffects.Toggle);
			PlatformManager pm = Platform;
			Button signIn = Scenes.MakeButton(hud, "SignIn", pm.AuthenticateUser);
			Button signOut = Scenes.MakeButton(hud, "SignOut", pm.SignOut);
			// The sign-in events swap which of the two buttons is active. Until either event
			// fires, both stay active.
			Platform.WhenSignedIn.AddListener(() => { signIn.gameObject.SetActive(false); signOut.gameObject.SetActive(true); });
			Platform.WhenSignedOut.AddListener(() => { signIn.gameObject.SetActive(true); signOut.gameObject.SetActive(false); });
			Scenes.MakeButton(hud, "Achievements", pm.ShowAchievementsUI);
			Scenes.MakeButton(hud, "Leaderboards", pm.ShowLeaderboardUI);
			Scenes.MakeButton(hud, "Details", app.ShowDetails);
			Scenes.MakeButton(hud, "Reviews", app.ShowUserReviews);
			Scenes.MakeButton(hud, "Profile", Developer.ShowProfile);
			Scenes.MakeButton(hud, "Apps", Developer.ShowApps);
			GameObject dropdown = Scenes.Node(hud, "Language");
			LanguageDropdown = dropdown.AddComponent<Dropdown>();
			dropdown.AddComponent<Polyglot.LanguageDropdown>().Reset();

			// The root is activated before GenerateStages, so the generator and everything it
			// references have gone through Awake when the stages are made.
			Root.SetActive(true);

			// The stages, generated as the editor did, children of the generator.
			Generator.GenerateStages(1, StageCount);
		}

		/// <summary>
		/// Samples per channel are seconds × 44100, so 20 s gives 882000. The clip is stereo and
		/// not streamed.
		/// </summary>
		static AudioClipAsset Song(string name, float seconds)
		{
			var song = Scenes.Asset<AudioClipAsset>(name);
			song.AudioClip = AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
			song.Volume = 0.8f;
			return song;
		}

		/// <summary>
		/// Puts a BoolPersistentPlayerPrefs with the key and a BoolDataSource on one child named
		/// after the key. The data source is returned for callers to read and toggle.
		/// </summary>
		static BoolDataSource SavedBool(Transform parent, string key)
		{
			GameObject go = Scenes.Node(parent, key, false);
			go.AddComponent<BoolPersistentPlayerPrefs>().Key = key;
			return go.AddComponent<BoolDataSource>();
		}

		/// <summary>
		/// The id is both the asset name and the ProductID. These logging listeners are added
		/// before any added later, such as the Supporter unlock, so they run first.
		/// </summary>
		static ProductAsset Product(string id)
		{
			var product = Scenes.Asset<ProductAsset>(id);
			product.ProductID = id;
			product.OnPurchaseSuccess.AddListener(() => Debug.Log("Purchased: " + id));
			product.OnPurchaseFail.AddListener(() => Debug.Log("Purchase refused: " + id));
			product.OnPurchaseDeferred.AddListener(() => Debug.Log("Purchase deferred: " + id));
			return product;
		}

		/// <summary>
		/// The id is stored only as AndroidID. The name becomes the asset name and the name of its
		/// unlocker node.
		/// </summary>
		static AchievementAsset Achievement(string name, string id)
		{
			var a = Scenes.Asset<AchievementAsset>(name);
			a.AndroidID = id;
			return a;
		}

		/// <summary>
		/// The params colours become InputColors, three per palette here. The other colours are the
		/// same for every palette.
		/// </summary>
		static ColorPalette Palette(string name, Color background, params Color[] inputs)
		{
			var p = Scenes.Asset<ColorPalette>(name);
			p.BackgroundColor = background;
			p.TextColor = Color.white;
			p.LoadingColor = new Color(0.6f, 0.6f, 0.6f);
			p.OutputColor = Color.white;
			p.OutputColorTranslucent = new Color(1, 1, 1, 0.5f);
			p.AnswerColor = new Color(1, 1, 1, 0.3f);
			p.InputColors = inputs;
			return p;
		}

		/// <summary>
		/// Each template is an inactive, full-size rect with its own StageStyle, a line width of 6
		/// and a material whose shader is named Galsafen/ plus the visualization, such as
		/// Galsafen/Lines.
		/// </summary>
		static GameObject StagePrefab(Transform prefabs, string name, StageStyle.Visualizations visualization)
		{
			GameObject go = Scenes.Node(prefabs, name);
			go.SetActive(false);
			Scenes.Stretch(go);
			var style = Scenes.Asset<StageStyle>(name + " Style");
			style.Visualization = visualization;
			style.LineWidth = 6;
			style.Material = new Material(new Shader { name = "Galsafen/" + visualization });
			go.AddComponent<Stage>().Style = style;
			go.AddComponent<StageGenerator>();
			go.AddComponent<StageLayout>();
			return go;
		}

		/// <summary>
		/// A button that hides its panel when clicked, with a BackButton component added to it.
		/// </summary>
		static void CloseButton(TransitionPanel panel, string name)
		{
			Button close = Scenes.MakeButton(panel.transform, name, panel.HidePanel);
			close.gameObject.AddComponent<BackButton>();
		}

		/// <summary>The current stage's waves that the player drags.</summary>
		public WaveGenerator[] InputWaves
		{
			get
			{
				// With no current stage this returns an empty array, not null.
				// GetComponentsInChildren with no arguments skips inactive objects, so only active
				// waves with Editable set are returned.
				Stage stage = GalsafenGameManager.CurrentStage;
				if (stage == null) return new WaveGenerator[0];
				return Array.FindAll(stage.GetComponentsInChildren<WaveGenerator>(), w => w.Editable);
			}
		}
	}
}
