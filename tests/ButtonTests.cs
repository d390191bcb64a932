/*
 * Tests drive the UI on a simulated frame loop. They cover a multi-image button that tints every
 * graphic under its target by state, its refusal of other transitions, Escape handled by back
 * buttons and the splash, and touch events with a dead time. Time advances through Host.Step or
 * Host.Run, and key presses and touches come through Input.
 */
using System;
using GardeVik.Splashscreens;
using GardeVik.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ButtonTests : World
	{
		[Fact]
		public void MultiImageButtonTintsTheGraphicsUnderItsTargetPerState()
		{
			RectTransform root = Ui.Root("Button", 200, 100);
			// The button stays inactive until its target and colors are set, so enabling it sees
			// them, and the first check needs no frame.
			root.gameObject.SetActive(false);
			var button = root.gameObject.AddComponent<MultiImageButton>();
			var face = Ui.Child("Face", root, 0, 0, 1, 1).gameObject.AddComponent<Image>();
			var icon = Ui.Child("Icon", face.transform, 0, 0, 1, 1).gameObject.AddComponent<Image>();
			icon.color = Color.red;
			var shadow = Ui.Child("Shadow", root, 0, 0, 1, 1).gameObject.AddComponent<Image>();
			button.targetGraphic = face;
			var colors = ColorBlock.defaultColorBlock;
			colors.pressedColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
			colors.disabledColor = new Color(0.5f, 0, 0, 0.25f);
			colors.colorMultiplier = 2;
			button.colors = colors;
			root.gameObject.SetActive(true);

			// The normal tint is white times the multiplier 2, giving (2,2,2,2). The pressed tint
			// is (0.25,0.25,0.25,0.5) times 2, which is (0.5,0.5,0.5,1), and the red icon takes
			// its own color times that tint, (0.5,0,0,1).
			Assert.Equal(new Color(2, 2, 2, 2), face.canvasRenderColor);
			button.OnPointerDown();
			Host.Run(0.12f);
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), face.canvasRenderColor);
			Assert.Equal(new Color(0.5f, 0, 0, 1), icon.canvasRenderColor);
			button.OnPointerUp();
			Host.Run(0.12f);
			// Back at normal, red times (2,2,2,2) is (2,0,0,2). The disabled tint is
			// (0.5,0,0,0.25) times 2, which is (1,0,0,0.5). The shadow is not under the target, so
			// it stays white.
			Assert.Equal(new Color(2, 0, 0, 2), icon.canvasRenderColor);
			button.interactable = false;
			Host.Run(0.12f);
			Assert.Equal(new Color(1, 0, 0, 0.5f), icon.canvasRenderColor);
			Assert.Equal(Color.white, shadow.canvasRenderColor);
		}

		[Fact]
		public void MultiImageButtonRefusesOtherTransitionsOnlyWhileActive()
		{
			RectTransform root = Ui.Root("Button", 200, 100);
			var button = root.gameObject.AddComponent<MultiImageButton>();
			button.targetGraphic = root.gameObject.AddComponent<Image>();
			button.transition = Selectable.Transition.SpriteSwap;
			root.gameObject.SetActive(false);
			// Setting interactable while inactive must not throw; only the active button rejects
			// the SpriteSwap transition.
			button.interactable = false;
			root.gameObject.SetActive(true);
			Assert.Throws<NotSupportedException>(() => button.interactable = true);
		}

		[Fact]
		public void EscapeClicksBackButtonsOrElseMovesTheTaskBackAsTheSplashAlwaysDoes()
		{
			AndroidJavaObject.TaskMovedToBack = false;
			new GameObject("Handler").AddComponent<BackButtonHandler>();
			var buttonObject = new GameObject("Back");
			var button = buttonObject.AddComponent<Button>();
			var back = buttonObject.AddComponent<BackButton>();
			int clicks = 0, backs = 0;
			button.onClick.AddListener(() => clicks++);
			// backs adds clicks as they stand when OnBack runs, so backs equal to 1 shows that the
			// click came first.
			back.OnBack.AddListener(() => backs += clicks);
			Host.Step();
			Input.PressKey(KeyCode.Escape);
			Host.Step(2);
			Assert.Equal(1, clicks);
			Assert.Equal(1, backs);
			Assert.False(AndroidJavaObject.TaskMovedToBack);

			buttonObject.SetActive(false);
			Input.PressKey(KeyCode.Escape);
			Host.Step();
			Assert.True(AndroidJavaObject.TaskMovedToBack);

			// The splash passes Escape on despite a BackButton.
			AndroidJavaObject.TaskMovedToBack = false;
			buttonObject.SetActive(true);
			new GameObject("Splash").AddComponent<SplashscreenLoader>();
			Input.PressKey(KeyCode.Escape);
			Host.Step();
			Assert.True(AndroidJavaObject.TaskMovedToBack);
			// clicks reaching 2 shows that the BackButton still clicked while the splash moved the
			// task back.
			Assert.Equal(2, clicks);
		}

		[Fact]
		public void OnTouchEventFiresPerBeganTouchAfterDeadTimeNotInItsEnableFrame()
		{
			var first = new GameObject("First").AddComponent<OnTouchEvent>();
			first.DeadTime = 0.5f;
			var second = new GameObject("Second").AddComponent<OnTouchEvent>();
			int firstTouches = 0, secondTouches = 0;
			// first's listener enables second, and a touch in the frame that enables second must
			// not count for it.
			first.OnTouch.AddListener(() => { firstTouches++; second.gameObject.SetActive(true); });
			second.OnTouch.AddListener(() => secondTouches++);
			Touch began = new Touch { phase = TouchPhase.Began }, moved = new Touch { phase = TouchPhase.Moved };
			Host.Step();
			second.gameObject.SetActive(false);

			Input.SetTouches(began);
			Host.Step();
			Assert.Equal(0, firstTouches);
			Input.SetTouches();
			Host.Run(0.5f);
			Input.SetTouches(began, moved, began);
			Host.Step();
			// Two Began touches in one frame give two calls, and the Moved touch gives none.
			Assert.Equal(2, firstTouches);
			Assert.Equal(0, secondTouches);
			Input.SetTouches(moved, began);
			Host.Step();
			Assert.Equal(1, secondTouches);
		}
	}
}
