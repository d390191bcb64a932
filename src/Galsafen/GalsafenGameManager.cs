/*
 * Runs the stage sequence. After a title panel and TitleDuration seconds, it gathers the Stage
 * children of StagesRoot, sorts them by StageIndex and resumes at the stage saved in PlayerPrefs.
 * SetStage and NextStage refuse while a change is in progress; otherwise they start
 * TransitionToStage, which plays the finished stage's answer animation, shows the next stage's
 * title, then fades to the stage and slides in its waveforms. Indices past the authored stages are
 * generated on demand. Update maps CurrentAnswerError onto the music lowpass cutoff.
 */
using UnityEngine;
using System.Collections;
using GardeVik;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GardeVik.Platform;
using UnityEngine.Events;
using TextFx;
using UnityEngine.Analytics;

using Polyglot;
using Galsafen;
using GardeVik.UI;

namespace Galsafen
{
	[Singleton("Galsafen Game Manager", SingletonFlags.AvailableInEditMode)]
	public class GalsafenGameManager : Singleton<GalsafenGameManager>
	{
		[Range(0.0f, 50.0f)]
		public float WaveSpacing;
		public bool AllowHiddenWaves;

		public Transform StagesRoot;

		public Transform TitleRoot;
		public TextFxUGUI StageTitle;
		public Waveform StageTitleWaveform;
		
		public RectTransform[] BusyIfVisible;
		/// <summary>
		/// Filled in Awake's delayed callback and sorted by StageIndex; list position is the
		/// 0-based index, while GetStage treats StageIndex as index + 1.
		/// </summary>
		private List<Stage> Stages = new List<Stage>();
		/// <summary>
		/// Replaced by the authored stage count once Awake's callback runs; SetStage compares
		/// indices against it to show the completion panel.
		/// </summary>
		private int StageBaseCount = 99;

		/// <summary>
		/// Keeps the previous generated stage so GetStage can reuse either of the two newest; an
		/// older one is destroyed when another is generated.
		/// </summary>
		private Stage lastInfiniteStage;
		private Stage infiniteStage;

		[Range(0.0f, 3.0f)]
		public float MinimumFrequencyDifference = 1;
		[Range(0.0f, 4.0f)]
		public int HiddenWaveMinCount = 4;
		[Range(0.0f, 1.0f)]
		public float AnimatedHiddenWaveSpeed = 0.25f;

		public AnimationCurve DrawWaveformCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		[Range(0.0f, 1.0f)]
		public float DrawWaveformStaggerTime = 0.333f;

		public AnimationCurve CorrectWaveformCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		[Range(0.0f, 2.0f)]
		public float CorrectWaveTime = 1;
		[Range(0.0f, 2.0f)]
		public float CorrectWaveFadeTime = 1;
		[Range(0.0f, 2.0f)]
		public float NextLevelFadeOutTime = 1;

		public bool InfiniteModeAfterCompletion = true;
		[Range(2.0f, 10000.0f)]
		public int LineVertices = 600;

		[Range(0.1f, 3.0f)]
		public float TransitionDuration = 1.0f;

		[Range(10f, 500f)]
		public float WrongFrequency = 100f;
		[Range(100f, 10000f)]
		public float CorrectFrequency = 5000f;
		public AnimationCurve WaveformFadeCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		[NonSerialized]
		public float CurrentAnswerError = 0f;

		[Range(0.01f, 0.1f)] 
		public float ErrorTolleranceLargeDevice = 0.03f;
		[Range(0.01f, 0.1f)]
		public float ErrorTolleranceSmallDevice = 0.05f;

		[Range(0.0f, 0.5f)] 
		public float AnswerHoldSeconds = 0.25f;

		public float SmallDeviceSize = 4.0f;
		public float LargeDeviceSize = 9.0f;
		/// <summary>
		/// Cleared on the first read of PuzzleErrorTollerance and never set again in this class, so
		/// the tolerance is computed once.
		/// </summary>
		private bool deviceErrorTolleranceDirty = true;
		private float deviceErrorTollerance = 0.025f;

		public static bool IsLandscape { get { return Screen.width  > Screen.height; } }
		public static bool IsPortrait  { get { return          !  IsLandscape;        } }

		// This is the first stage where you must purchase the game
		public int PurchaseStage = 10;

		public bool IsTransitioning { get; private set; }
		/// <summary>
		/// True during a stage transition or while any BusyIfVisible object has its own active flag
		/// set; Update then stops answer error from muffling the music.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				if (IsTransitioning) return true;
				for (int i = BusyIfVisible.Length - 1; i >= 0; i--)
					if (BusyIfVisible[i].gameObject.activeSelf) return true;
				return false;
			}
		}

		public float DevicePhysicalSize
		{
			// Pixel diagonal divided by dpi gives inches, clamped to the small/large sizes; e.g.
			// 1080x1920 at 440 dpi gives about 5.0. A dpi of 0 gives infinity, which clamps to
			// LargeDeviceSize.
			get { return Mathf.Clamp(new Vector2(Screen.width, Screen.height).magnitude / Screen.dpi, SmallDeviceSize, LargeDeviceSize); }
		}

		public float PuzzleErrorTollerance
		{
			get
			{
				if (deviceErrorTolleranceDirty)
				{
					deviceErrorTolleranceDirty = false;
					// InverseLerp runs from large to small, so 0 means large; at 5.0 inches with
					// defaults, smallness is 0.8 and the tolerance 0.046.
					float deviceSmallness = Mathf.InverseLerp(LargeDeviceSize, SmallDeviceSize, DevicePhysicalSize);
					deviceErrorTollerance = Mathf.Lerp(ErrorTolleranceLargeDevice, ErrorTolleranceSmallDevice, Mathf.Clamp01(deviceSmallness));
					Debug.Log($"Device Smallness: {deviceSmallness}, Error Tollerance: {deviceErrorTollerance}");
				}

				return deviceErrorTollerance;
			}
		}

		private int currentStageIndex = -1;
		public int CurrentStageIndex { get { return currentStageIndex + 1; } }

		public void ResetGameProgress(int stage = 0)
		{
			// Takes a 1-based stage number: 0 and 1 both save progress 0, and the stage only
			// changes in play mode.
			stage = Mathf.Max(0, stage - 1);
			SavedProgress = stage;
			if (Application.isPlaying) SetStage(stage);
		}

		#region Stage List/Index Management

		/// <summary>
		/// Past the authored stages, with infinite mode on, it returns a generated stage numbered
		/// index + 1, reusing the current or previous one if its number matches. Negative indices,
		/// including -1, give null.
		/// </summary>
		public Stage GetStage(int index)
		{
			if (index >=0 && index < Stages.Count)
				return Stages[index];

			if (InfiniteModeAfterCompletion && index >= Stages.Count)
			{
				if (infiniteStage != null)
				{
					if (infiniteStage.StageIndex == (index + 1))
						return infiniteStage;
					else if (lastInfiniteStage != null)
					{
						if (lastInfiniteStage.StageIndex == (index + 1))
							return lastInfiniteStage;
						else
							Destroy(lastInfiniteStage.gameObject);
					}

					lastInfiniteStage = infiniteStage;
				}

				var gen = GameObject.FindObjectOfType<GameGenerator>();
				infiniteStage = gen.GenerateStage(index + 1, gen.StagePrefab(index), gen.StageColorPalette(index));
				return infiniteStage;
			}

			return null;
		}

		public static Stage CurrentStage { get; private set; }

		#endregion

		#region Style Presets

		private static StageStyle errorStyle;
		/// <summary>
		/// Built once on first use so CurrentStyle has a style before any stage is set: line width
		/// 5 and a new, unconfigured palette.
		/// </summary>
		private static StageStyle ErrorStyle
		{
			get
			{

				if (errorStyle == null)
				{
					errorStyle = ScriptableObject.CreateInstance<StageStyle>();
					errorStyle.name = "ERROR STYLE";

					errorStyle.LineWidth = 5;

					errorStyle.Palette = ScriptableObject.CreateInstance<ColorPalette>();
					errorStyle.Palette.name = "ERROR PALETTE";
				}

				return errorStyle;
			}
		}

		public static StageStyle CurrentStyle
		{
			get { return CurrentStage != null ? CurrentStage.Style : ErrorStyle; }
		}

		#endregion

		#region Stage Transitions

		/// <summary>
		/// Each waveform slides from alternating sides, starting DrawWaveformStaggerTime after the
		/// previous; the return is stagger × count + 2 s, e.g. 3 waveforms: about 3.0 s.
		/// </summary>
		private float SlideAll(Stage stage, bool slideIn)
		{
			float slideDuration = 2f;
			bool whichSide = false;
			int i = 0;

			var waveforms = stage.GetComponentsInChildren<Waveform>();
			foreach (Waveform w in waveforms) w.Slide(slideIn, whichSide = !whichSide, slideDuration, i++ * DrawWaveformStaggerTime);
			return DrawWaveformStaggerTime * waveforms.Length + slideDuration;
		}

		[Range(1f, 5f)]
		public float TitleDuration = 3.0f;

		private SmoothFloat audioTweakingAllowed = new SmoothFloat(2, AnimationCurve.Linear(0.0f, 0.0f, 1, 1));
		/// <summary>
		/// Set from the start of TransitionToStage until its transitions are scheduled, which
		/// includes the wait for the answer animation.
		/// </summary>
		private bool isSettingStage = false;
		private bool autoPromptedUser = false;
		private bool CanChangeStage
		{
			get { return !isSettingStage && !IsTransitioning; }
		}
		
		private void SetupCurrentStage(Stage stage, bool activate = false)
		{
			CurrentStage = stage;
			stage.Style.Palette = stage.ColorPalette;
			stage.enabled = true;
			Camera.main.backgroundColor = stage.Style.Palette.BackgroundColor;
			if (activate) stage.gameObject.SetActive(true);
		}

		public TransitionPanel TitlePanel;
		public TransitionPanel GameCompletedPanel;

		private IEnumerator TransitionToStage(int index)
		{
			if (!CanChangeStage) yield break;
			
			IsTransitioning = true;
			isSettingStage = true;

			GameHUDPanel.HidePanel();
			
			// Progress only rises here, so replaying an earlier stage keeps the furthest stage
			// reached.
			if (index > SavedProgress)
				SavedProgress = index;
			
			// On the first call currentStageIndex is -1, so there is no previous stage, no
			// completion effects and no fade-out time.
			Stage previousStage = GetStage(currentStageIndex);
			Stage nextStage = GetStage(index);
			if (previousStage != null)
			{
				Analytics.CustomEvent("StageComplete", new Dictionary<string, object>() { { "stage", previousStage.StageIndex } });

				if (!Singleton<SquelchSettingsManager>.Instance.MuteSoundEffects.Value)
					Singleton<GalsafenAudioManager>.Instance.StageCompleteAudio.Play();
				float timeRequired = previousStage.AnimateCorrectAnswer(CorrectWaveTime, CorrectWaveFadeTime);
				yield return new WaitForSeconds(timeRequired);
			}

			if (nextStage != null)
			{
				Analytics.CustomEvent("StageLoaded", new Dictionary<string, object>() { { "stage", nextStage.StageIndex } });
				// Captured before SetupCurrentStage overwrites the camera colour, so the 2-second
				// blend starts from the old background.
				Color startColor = Camera.main.backgroundColor;
				SetupCurrentStage(nextStage, false);
				StageTitleWaveform.Style = nextStage.Style.GetLineStyle(StageStyle.LineTypes.Loading);
				StageTitle.color = nextStage.Style.Palette.TextColor;

				string stageTitle = nextStage.gameObject.name;
				// Non-English titles swap the substring Wave in the stage object's name for the
				// localized level label.
				if (Localization.Instance.SelectedLanguage != Language.English)
					stageTitle = stageTitle.Replace("Wave", Localization.Get("MENU_LABEL_LEVEL"));

				StageTitle.text = stageTitle;
				StageTitle.AnimationManager.ResetAnimation();
				StageTitle.AnimationManager.PlayAnimation(0f, 0);

				this.BeginTransition(delegate (TransitionInstance t) {
					Camera.main.backgroundColor = Color.Lerp(startColor, nextStage.Style.Palette.BackgroundColor, t.Progress);
				}, 2f);
			}

			// Timeline: fade-out, 3 s of title, then a 1 s fade-in. With NextLevelFadeOutTime 1 it
			// lasts 5 s: the previous stage hides at 1 s, the next activates at 4 s, and the HUD
			// returns at 5 s.
			float fadeOutTime = previousStage != null ? NextLevelFadeOutTime : 0f;
			float stageTitleTime = 3f;
			float fadeInTime = 1f;

			this.RunDelayed(() => {
				GameHUDPanel.ShowPanel();
			}, fadeOutTime + stageTitleTime + fadeInTime);

			StageTitleWaveform.SlideIn(false, 1, 0);
			this.BeginTransition(delegate (TransitionInstance t)
			{
				// Stays true until the timeline completes, so CanChangeStage remains false after
				// isSettingStage is cleared.
				IsTransitioning = !t.IsComplete;

				float fadeOutProgress = fadeOutTime > 0.0f ? Mathf.InverseLerp(0.0f, fadeOutTime, t.Elapsed) : 1.0f;
				float fadeInProgress = Mathf.InverseLerp(t.Duration - fadeInTime, t.Duration, t.Elapsed);

				// The title root shows between fade-out and fade-in; the stages root stays
				// inactive until the last fadeInTime seconds.
				TitleRoot.gameObject.SetActive((fadeOutProgress - fadeInProgress) > 0.01f);
				StagesRoot.gameObject.SetActive((fadeInProgress) > 0.01f);

				if (previousStage != null)
				{
					if (t.JustCrossed(fadeOutTime / t.Duration))
					{
						previousStage.gameObject.SetActive(false);
					}
				}
				if (nextStage != null)
				{
					if (t.JustCrossed((fadeOutTime + stageTitleTime) / t.Duration))
					{
						// index is 0-based, so index + 1 is the stage number compared with
						// PurchaseStage.
						bool allowObstrustivePurchase = (index + 1) >= PurchaseStage;
						Singleton<PayWhatYouWantUI>.Instance.AllowObtrusiveButtons = allowObstrustivePurchase;
						if (allowObstrustivePurchase && !autoPromptedUser)
						{
							Singleton<PayWhatYouWantUI>.Instance.AutoPurchaseScreen();
							autoPromptedUser = true;
						}
						TitleRoot.GetComponentInChildren<Waveform>(true).SlideOut(false);
						nextStage.gameObject.SetActive(true);

						SlideAll(nextStage, true);
						if (!Singleton<SquelchSettingsManager>.Instance.MuteSoundEffects.Value) Singleton<GalsafenAudioManager>.Instance.NewStageAudio.Play();
					}
				}
			}, fadeOutTime + stageTitleTime + fadeInTime);

			currentStageIndex = index;

			this.isSettingStage = false;
		}

		public int SavedProgress
		{
			get { return PlayerPrefs.GetInt("Stage", 0); }
			set { PlayerPrefs.SetInt("Stage", value); }
		}

		public void SetStage(int index)
		{
			Debug.Log($"SetStage({index})");
			
			if (!CanChangeStage) return;

			// With infinite mode the panel shows only at the first index past the authored stages.
			// Without it, the panel shows at any such index; GetStage then returns null and
			// progress restarts from the first stage.
			if ((InfiniteModeAfterCompletion && index == StageBaseCount) || (!InfiniteModeAfterCompletion && index >= StageBaseCount))
			{
				GameCompletedPanel.ShowPanel();
				Singleton<SquelchSettingsManager>.Instance.GameCompleted.Value = true;
			}

			if (GetStage(index) == null)
			{
				ResetGameProgress(0);
			}
			else
				StartCoroutine(TransitionToStage(index));
		}

		public void SetStageImmediately(int index)
		{
			// Switches stage with no animation, analytics or save, and leaves currentStageIndex
			// unchanged.
			if (CurrentStage != null) CurrentStage.gameObject.SetActive(false);
			Stage nextStage = GetStage(index);
			if (nextStage != null)
			{
				SetupCurrentStage(nextStage, true);
			}
		}

		public void NextStage()
		{
			if (!CanChangeStage) return;

			// Does nothing until a stage has been set; OnStageComplete fires before the next
			// stage's transition starts.
			if (currentStageIndex >= 0)
			{
				if (OnStageComplete != null) OnStageComplete.Invoke();
				SetStage(currentStageIndex + 1);
			}
		}

		#endregion

		#region Unity Methods

		public UnityEvent OnStageComplete;

		void Awake()
		{
			// Autodetect the language
			Localization.Instance.SelectedLanguage = LocalizationHelper.DetectedSystemLanguage;

			TitlePanel.gameObject.SetActive(true);
			this.RunDelayed(() =>
			{
				TitlePanel.HidePanel();
				TitleRoot.gameObject.SetActive(true);
				// Only direct children are checked; those without a Stage are skipped, and each
				// stage stays inactive until its transition turns it on.
				foreach (Transform stage in StagesRoot) {
					Stage stageObj = stage.GetComponent<Stage>();
					if (stageObj != null)
					{
						stageObj.gameObject.SetActive(false);
						Stages.Add(stageObj);
					}
				}
				StageBaseCount = Stages.Count;
				Stages.Sort((a, b) => a.StageIndex.CompareTo(b.StageIndex));
				SetStage(SavedProgress);
			}, TitleDuration);
		}

		public void TransitionIn() { }
		public void TransitionOut() { }

		void Start()
		{
			if (!Singleton<SquelchSettingsManager>.Instance.MuteSoundEffects.Value) Singleton<GalsafenAudioManager>.Instance.IntroAudio.Play();
			TransitionIn();
		}

		void Update()
		{
			// Ease-out of the error: 0.5 becomes 0.75, so with full allowance the cutoff is 5000 −
			// 4900 × 0.75 = 1325 Hz at the defaults.
			float easedErr = 1 - ((1 - CurrentAnswerError) * (1 - CurrentAnswerError));
			audioTweakingAllowed.Value = IsBusy ? 0 : 1;
			Singleton<GalsafenAudioManager>.Instance.MusicLowpassCutoff = Mathf.Lerp(CorrectFrequency, WrongFrequency, easedErr * audioTweakingAllowed.Value);
		}

		#endregion


		public TransitionPanel GameHUDPanel;
	}
}
