/*
 * Tests the game scene's purchase flow, store links, analytics events, sign-in and achievements.
 * StartGame builds the scene inactive, wires every field, activates it from a saved stage and runs
 * it for 8 seconds. CompleteStage advances one stage and runs 7 more seconds. The scene objects
 * live in fields for the test that built them; a test that builds a second scene calls Host.Reset
 * first. Output captures console text from stores and social calls. PlayPaidPurchase feeds a paid
 * purchase through UnityPurchasing with a local listener.
 */
using System;
using System.IO;
using System.Linq;
using Galsafen;
using GardeVik.Actions;
using GardeVik.Data;
using GardeVik.Platform;
using GardeVik.UI;
using TextFx;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Purchases, store links, analytics, sign-in and achievements in the game scene.</summary>
	public class PlatformTests : World
	{
		/// <summary>
		/// Set by StartGame, or by a test that builds its own scene, and read by the helpers below.
		/// </summary>
		GameObject root;
		GalsafenGameManager game;
		GameStore store;
		PayWhatYouWantUI pay;
		PlatformManager platform;
		ProductAsset free, tier1, tier2;
		AchievementAsset fiveWaves;

		[Fact]
		public void PurchaseScreenTiersUnpaidPaidAndRestore()
		{
			// Saved stage 8 loads stage 9, and CompleteStage then reaches 10. Until stage 10, the
			// prompt and the obtrusive buttons stay hidden.
			StartGame(8);
			Assert.True(store.StoreInitialized);
			Assert.Equal(ProductStatus.Available, pay.PaySupporterProduct.Status);
			Assert.False(pay.ObtrusivePurchaseButtons[0].gameObject.activeSelf);
			Assert.False(pay.PurchasePanel.gameObject.activeSelf);

			CompleteStage();
			Assert.Equal(10, game.CurrentStageIndex);
			Assert.True(pay.ObtrusivePurchaseButtons[0].gameObject.activeSelf);
			Assert.True(pay.PurchasePanel.gameObject.activeSelf);
			// tier1's label reads 99¢, while tier2's label shows the store's localized price
			// string unchanged.
			Assert.Equal("99¢", PriceLabel(tier1));
			Assert.Equal(tier2.Metadata.localizedPriceString, PriceLabel(tier2));
			Assert.Contains("2.99", tier2.Metadata.localizedPriceString);

			int failed = 0;
			tier2.OnPurchaseFail.AddListener(() => failed++);
			Button tierButton = pay.PuchaseButtons[0];
			// PurchaseLevel(2) picks tier2, whose purchase fails here. The output says it did not
			// happen, OnPurchaseFail fires once, and tier2 stays available.
			tierButton.onClick.AddListener(() => pay.PurchaseLevel(2));
			Assert.Contains("did not happen", Output(tierButton.Press));
			Assert.Equal(1, failed);
			Assert.Equal(ProductStatus.Available, tier2.Status);
			// Level 0 is the free tier: the purchase panel gives way to the review panel, and the
			// free product stays available.
			pay.PurchaseLevel(0);
			Host.Run(2);
			Assert.False(pay.PurchasePanel.gameObject.activeSelf);
			Assert.True(pay.ReviewPanel.gameObject.activeSelf);
			Assert.Equal(ProductStatus.Available, free.Status);

			pay.PurchaseScreen();
			Host.Run(2);
			// A paid tier2 purchase makes the group owned and replaces the purchase panel with the
			// thanks panel. Tier buttons hide and thank-you buttons show; obtrusive buttons stay
			// until a review is recorded.
			PlayPaidPurchase("supporter.tier2");
			Host.Run(2);
			Assert.Equal(ProductStatus.Owned, pay.PaySupporterProduct.Status);
			Assert.False(pay.PurchasePanel.gameObject.activeSelf);
			Assert.True(pay.ThanksPanel.gameObject.activeSelf);
			Assert.False(tierButton.gameObject.activeSelf);
			Assert.True(pay.ThankYouButtons[0].gameObject.activeSelf);
			Assert.True(pay.ObtrusivePurchaseButtons[0].gameObject.activeSelf);
			pay.LeftReview.Value = true;
			Host.Step();
			Assert.False(pay.ObtrusivePurchaseButtons[0].gameObject.activeSelf);

			bool? restored = null;
			// Restoring reports its message and calls back with true.
			Assert.Contains("Transactions restored", Output(() => store.RestoreTransactions(r => restored = r)));
			Assert.True(restored);
		}

		[Fact]
		public void PromptedOnceOnlyWhileBothProductsAreAvailable()
		{
			StartGame(9);
			Assert.True(pay.PurchasePanel.gameObject.activeSelf);
			// Hiding the prompt by hand counts as shown, so reaching the next stage does not bring
			// it back.
			pay.PurchasePanel.HidePanel();
			CompleteStage();
			Assert.False(pay.PurchasePanel.gameObject.activeSelf);

			Host.Reset();
			StartGame(8);
			// With tier1 already paid before stage 10, the obtrusive buttons show but the prompt
			// does not. PurchaseScreen leads to review until LeftReview is set; after that,
			// ThanksScreen shows thanks.
			PlayPaidPurchase("supporter.tier1");
			CompleteStage();
			Assert.True(pay.ObtrusivePurchaseButtons[0].gameObject.activeSelf);
			Assert.False(pay.PurchasePanel.gameObject.activeSelf);
			pay.PurchaseScreen();
			Host.Run(2);
			Assert.True(pay.ReviewPanel.gameObject.activeSelf);
			pay.LeftReview.Value = true;
			pay.ThanksScreen();
			Host.Run(2);
			Assert.True(pay.ThanksPanel.gameObject.activeSelf);
		}

		[Fact]
		public void WithoutAStoreReviewIsAskedAndRestoreNeverAnswers()
		{
			var unlisted = Asset<ProductAsset>(p => p.ProductID = "supporter.unlisted");
			// The extra product is added to the store's list, yet it ends Unavailable with an
			// empty price label.
			StartGame(0, unlisted);
			Assert.Equal(ProductStatus.Unavailable, unlisted.Status);
			Assert.Equal("", PriceLabel(unlisted));
			Assert.Equal(free.Metadata.localizedPriceString, PriceLabel(free));
			Assert.Contains("0.00", free.Metadata.localizedPriceString);

			Host.Reset();
			// This scene has a GameStore with no ProductAssets. It never initializes,
			// RestoreTransactions never calls back, and PurchaseScreen goes to the review panel.
			root = new GameObject("Scene", typeof(RectTransform));
			root.SetActive(false);
			store = root.AddComponent<GameStore>();
			pay = root.AddComponent<PayWhatYouWantUI>();
			pay.FreeSupporterProduct = free = Asset<ProductAsset>(p => p.ProductID = "supporter.free");
			pay.PaySupporterProduct = Asset<ProductGroupAsset>(g => g.Tiers = new[] { free });
			pay.LeftReview = root.AddComponent<BoolDataSource>();
			pay.ReviewPanel = Panel(root.transform, false);
			root.SetActive(true);
			Host.Step();
			Assert.False(store.StoreInitialized);
			bool? restored = null;
			store.RestoreTransactions(r => restored = r);
			Assert.Null(restored);
			pay.PurchaseScreen();
			Host.Run(2);
			Assert.True(pay.ReviewPanel.gameObject.activeSelf);
		}

		[Fact]
		public void StoreLinksOpenEachStoresAddress()
		{
			var app = Asset<AppAsset>(a => { a.AppleName = "Gal Safen"; a.AppleID = "123"; a.GoogleID = "com.gardevik.galsafen"; });
			var dev = Asset<DeveloperAsset>(d => { d.AppleName = "Garde Vik"; d.GoogleName = "Garde Vik"; d.GoogleID = "555"; });
			string auto = Output(() => { app.ShowDetails(); app.ShowUserReviews(); dev.ShowProfile(); dev.ShowApps(); });
			Assert.Equal(new[] {
				"OpenURL: market://details?id=com.gardevik.galsafen",
				"OpenURL: market://details?id=com.gardevik.galsafen",
				"OpenURL: market://search?q=pub:Garde+Vik&c=apps",
				"OpenURL: market://search?q=pub:Garde+Vik&c=apps" },
				auto.Split('\n').Where(l => l.StartsWith("OpenURL")).ToArray());

			string each = Output(() =>
			{
				// For the App Store forms, names are lower-cased with the space removed. The Play
				// editor form gives dev?id for the profile and developer?id for the apps. The
				// Amazon forms open only the app, so the expected list has 3 + 3 + 3 + 1 + 1 = 11
				// addresses.
				foreach (Stores s in new[] { Stores.AppStore, Stores.AppStoreEditor, Stores.PlayStoreEditor, Stores.AmazonStore, Stores.AmazonStoreEditor })
				{
					app.ShowDetails(s);
					dev.ShowProfile(s);
					dev.ShowApps(s);
				}
			});
			Assert.Equal(new[] {
				"itms-apps://itunes.com/app/galsafen/id123", "itms-apps://itunes.com/apps/gardevik", "itms-apps://itunes.com/apps/gardevik",
				"https://itunes.com/app/galsafen/id123", "https://itunes.com/apps/gardevik", "https://itunes.com/apps/gardevik",
				"https://play.google.com/store/apps/details?id=com.gardevik.galsafen", "https://play.google.com/store/apps/dev?id=555",
				"https://play.google.com/store/apps/developer?id=Garde+Vik",
				"amzn://apps/android?p=com.gardevik.galsafen", "http://www.amazon.com/gp/mas/dl/android?p=com.gardevik.galsafen" },
				each.Split('\n').Where(l => l.StartsWith("OpenURL: ")).Select(l => l.Substring(9).Trim()).ToArray());
		}

		[Fact]
		public void GameEventsReachAnalytics()
		{
			StartGame(9);
			CompleteStage();
			pay.PurchaseLevel(3);
			var app = Asset<AppAsset>(a => a.name = "Galsafen");
			var dev = ScriptableObject.CreateInstance<DeveloperAsset>();
			app.ShowDetails();
			app.ShowUserReviews();
			dev.ShowProfile();
			dev.ShowApps();
			var actions = ScriptableObject.CreateInstance<AnalyticsActions>();
			actions.CustomEvent("");
			actions.CustomEvent("OpenedSettings");

			// The empty custom event name sends nothing. Events without parameters show only their
			// name, and saved stage 9 starts at stage 10.
			Assert.Equal(new[] { "StageLoaded 10", "StageComplete 10", "StageLoaded 11", "PurchaseAtTier 3", "ShowAppDetails Galsafen",
				"ShowAppUserReviews Galsafen", "ShowDeveloperProfile", "ShowDeveloperApps", "OpenedSettings" },
				Analytics.Sent.Select(e => string.Join(" ", new[] { e.Key }.Concat(e.Value.Values.Select(v => v.ToString())))).ToArray());
		}

		[Fact]
		public void SignInAchievementAfterStageFiveAndSignOut()
		{
			int signedIn = 0, whenIn = 0, whenOut = 0, unlocked = 0;
			StartGame(4);
			// Listeners are added after StartGame, so the sign-in during startup is not counted.
			// The single counts at the end come from the sign-in after ShowAchievementsUI.
			platform.OnSignedIn.AddListener(() => signedIn++);
			platform.WhenSignedIn.AddListener(() => whenIn++);
			platform.WhenSignedOut.AddListener(() => whenOut++);
			platform.OnAchievementUnlocked.AddListener(() => unlocked++);
			Assert.True(PlatformManager.IsAuthenticated);

			CompleteStage();
			// Saved stage 4 loads stage 5, and finishing it reports progress 100 for the linked
			// achievement. OnAchievementUnlocked fires once, and unlocking again does not raise
			// it.
			Assert.Equal(100, Social.Progress[GPGSConstantIds.achievement_completed_5_waves]);
			Assert.Equal(1, unlocked);
			Assert.Same(fiveWaves, platform.LastUnlockedAchievement);
			fiveWaves.Unlock();
			Assert.Equal(1, unlocked);

			platform.SignOut();
			Host.Step();
			Assert.False(PlatformManager.IsAuthenticated);
			// Signing out also turns off automatic sign-in, which signing back in restores.
			Assert.False(platform.AutomaticSignIn.Value);
			Assert.Equal(1, whenOut);
			Assert.Contains("Social: achievements of Local Player: [" + GPGSConstantIds.achievement_completed_5_waves + ", 100]",
				Output(platform.ShowAchievementsUI));
			Host.Step();
			Assert.Equal(1, signedIn);
			Assert.Equal(1, whenIn);
			Assert.True(platform.AutomaticSignIn.Value);
		}

		[Fact]
		public void UnlockWaitsForSignInAndNeedsAnId()
		{
			// Automatic sign-in is turned off through its PlayerPrefs key, so the manager starts
			// signed out.
			PlayerPrefs.SetInt("PlatformAutomaticSignIn", 0);
			root = new GameObject("Platform");
			platform = root.AddComponent<PlatformManager>();
			Host.Step();
			Assert.False(PlatformManager.IsAuthenticated);

			var waves = Asset<AchievementAsset>(a => a.AndroidID = GPGSConstantIds.achievement_completed_10_waves);
			var noId = ScriptableObject.CreateInstance<AchievementAsset>();
			bool? reported = null;
			// While signed out, unlocks wait: no callback and no progress. The asset without an id
			// never reports at all.
			waves.Unlock(ok => reported = ok);
			noId.Unlock();
			Assert.Null(reported);
			Assert.Empty(Social.Progress);

			// Opening the leaderboards signs in, which delivers the waiting unlock for the asset
			// with an id.
			Assert.Contains("leaderboards", Output(platform.ShowLeaderboardUI));
			Assert.True(reported);
			Assert.Equal(new[] { GPGSConstantIds.achievement_completed_10_waves }, Social.Progress.Keys.ToArray());
			Assert.Same(waves, platform.LastUnlockedAchievement);
		}

		static T Make<T>(Transform parent) where T : Component
		{
			// Creates a UI object under parent without keeping its world position. It reuses a T
			// already on the object, which is how Make<RectTransform> returns the created
			// RectTransform.
			var go = new GameObject(typeof(T).Name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		static T Asset<T>(Action<T> set) where T : ScriptableObject
		{
			var a = ScriptableObject.CreateInstance<T>();
			set(a);
			return a;
		}

		static TransitionPanel Panel(Transform parent, bool shown)
		{
			// The panel's shown state is set through activeSelf only.
			var p = Make<TransitionPanel>(parent);
			p.gameObject.SetActive(shown);
			return p;
		}

		static string Output(Action action)
		{
			TextWriter old = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { action(); }
			finally { Console.SetOut(old); }
			return log.ToString();
		}

		/// <summary>The game scene's objects that these tests use, started from a saved stage.</summary>
		void StartGame(int savedStage, params ProductAsset[] extraProducts)
		{
			// The saved stage is written before anything in the scene runs.
			PlayerPrefs.SetInt("Stage", savedStage);
			root = new GameObject("Scene", typeof(RectTransform));
			// The scene stays inactive until every reference below is assigned.
			root.SetActive(false);
			Transform t = root.transform;
			Make<Camera>(t).tag = "MainCamera";

			var audio = Make<GalsafenAudioManager>(t);
			audio.MusicMixerGroup = audio.SoundEffectMixerGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
			// 441000 samples at 44100 Hz is a 10-second stereo clip, used as the only song.
			audio.Songs = new[] { Asset<AudioClipAsset>(s => s.AudioClip = AudioClip.Create("Song", 441000, 2, 44100, false)) };
			audio.IntroAudio = audio.NewStageAudio = audio.StageCompleteAudio = Make<AudioSource>(t);
			var settings = Make<SquelchSettingsManager>(t);
			settings.MuteSoundEffects = Make<BoolDataSource>(t);
			settings.MuteMusic = Make<BoolDataSource>(t);
			settings.GameCompleted = Make<BoolDataSource>(t);

			free = Asset<ProductAsset>(p => p.ProductID = "supporter.free");
			tier1 = Asset<ProductAsset>(p => p.ProductID = "supporter.tier1");
			tier2 = Asset<ProductAsset>(p => p.ProductID = "supporter.tier2");
			var tier3 = Asset<ProductAsset>(p => p.ProductID = "supporter.tier3");
			store = Make<GameStore>(t);
			// Extra products join the four supporter products given to the store.
			store.ProductAssets = new[] { free, tier1, tier2, tier3 }.Concat(extraProducts).ToArray();

			pay = Make<PayWhatYouWantUI>(t);
			pay.FreeSupporterProduct = free;
			pay.PaySupporterProduct = Asset<ProductGroupAsset>(g => g.Tiers = new[] { tier1, tier2, tier3 });
			pay.PuchaseButtons = new[] { Make<Button>(t) };
			pay.ObtrusivePurchaseButtons = new[] { Make<Button>(t) };
			pay.ThankYouButtons = new[] { Make<Button>(t) };
			pay.LeftReview = Make<BoolDataSource>(t);
			pay.LeftReview.gameObject.AddComponent<BoolPersistentPlayerPrefs>().Key = "LeftReview";
			pay.PurchasePanel = Panel(t, false);
			pay.ReviewPanel = Panel(t, false);
			pay.ThanksPanel = Panel(t, false);

			game = Make<GalsafenGameManager>(t);
			game.TitlePanel = Panel(t, false);
			game.GameHUDPanel = Panel(t, false);
			game.GameCompletedPanel = Panel(t, false);
			game.TitleRoot = Make<RectTransform>(t);
			Make<Waveform>(game.TitleRoot);
			game.StageTitle = Make<TextFxUGUI>(t);
			game.StageTitleWaveform = Make<Waveform>(t);
			game.StagesRoot = Make<RectTransform>(t);
			// Twelve stages with indices 1 to 12, each with blank style and palette assets.
			for (int i = 1; i <= 12; i++)
			{
				var stage = Make<Stage>(game.StagesRoot);
				stage.name = "Wave " + i;
				stage.StageIndex = i;
				stage.Style = ScriptableObject.CreateInstance<StageStyle>();
				stage.ColorPalette = ScriptableObject.CreateInstance<ColorPalette>();
			}

			platform = Make<PlatformManager>(t);
			fiveWaves = Asset<AchievementAsset>(a => a.AndroidID = GPGSConstantIds.achievement_completed_5_waves);
			var unlock = Make<StageCompleteAchievement>(t);
			unlock.Achievement = fiveWaves;
			// The achievement unlocks when stage 5 is completed, as the sign-in test checks.
			unlock.StageIndex = 5;

			root.SetActive(true);
			// The scene runs for 8 seconds before tests inspect it.
			Host.Run(8);
		}

		/// <summary>What the stage's answer check does on a match, then the transition to the next stage.</summary>
		void CompleteStage()
		{
			game.NextStage();
			Host.Run(7);
		}

		/// <summary>
		/// Keeps only the controller passed to OnInitialized, which is used to find the product by
		/// id.
		/// </summary>
		class StoreSide : IStoreListener
		{
			public IStoreController Controller;
			public void OnInitializeFailed(InitializationFailureReason error) { }
			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) { return PurchaseProcessingResult.Complete; }
			public void OnPurchaseFailed(Product i, PurchaseFailureReason p) { }
			public void OnInitialized(IStoreController controller, IExtensionProvider extensions) { Controller = controller; }
		}

		/// <summary>Plays a paid purchase as the store would report it: only a test can do this.</summary>
		void PlayPaidPurchase(string id)
		{
			var side = new StoreSide();
			// Controller is read on the next line, so initialization must call OnInitialized
			// before Initialize returns.
			UnityPurchasing.Initialize(side, ConfigurationBuilder.Instance(StandardPurchasingModule.Instance()).AddProduct(id, ProductType.NonConsumable, null));
			store.ProcessPurchase(new PurchaseEventArgs(side.Controller.products.WithID(id)));
		}

		/// <summary>
		/// Adds a BindTextToProductPrice under root, steps once, and returns the last text it
		/// raised, or null if it raised none.
		/// </summary>
		string PriceLabel(ProductAsset product)
		{
			string shown = null;
			var price = Make<BindTextToProductPrice>(root.transform);
			price.Product = product;
			price.OnChange.AddListener(s => shown = s);
			Host.Step();
			return shown;
		}
	}
}
