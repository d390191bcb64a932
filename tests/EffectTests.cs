/*
 * Builds UI effect components, steps the host's simulated clock and then reads back the values
 * they write. The effects covered are a logo whose ring, bar, radii and column spacing scale with
 * a reference frame, a wobble, a global shader progress value, TextFX actions, self-removing magic
 * circles, a delayed camera zoom and looping credits. Every assertion is tied to the seconds
 * passed to Host.Run or Host.Step.
 */
using GardeVik.UI;
using TextFx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

namespace Tests
{
	public class EffectTests : World
	{
		[Fact]
		public void LogoEffectsAndTextActionsRun()
		{
			RectTransform frame = Ui.Root("Frame", 1024, 600);
			RectTransform logo = Ui.Root("Logo", 512, 512);
			// Everything is added while the logo is inactive, so activation computes from the
			// finished setup; the values read back differ from those assigned, e.g. a border of 3
			// reads 30.
			logo.gameObject.SetActive(false);
			var settings = logo.gameObject.AddComponent<LogoSettings>();
			settings.RelativeTo = frame;
			var ring = Ui.Child("Ring", logo, 0, 0, 1, 1).gameObject.AddComponent<ProceduralImage>();
			ring.BorderWidth = 3;
			ring.ModifierType = typeof(FreeModifier);
			ring.GetComponent<FreeModifier>().Radius = new Vector4(5, 0, 5, 0);
			RectTransform barRect = Ui.Child("Bar", logo, 0.5f, 0.5f, 0.5f, 0.5f);
			barRect.sizeDelta = new Vector2(100, 300);
			barRect.anchoredPosition = new Vector2(7, 7);
			var bar = barRect.gameObject.AddComponent<ProceduralImage>();
			bar.ModifierType = typeof(UniformModifier);
			var edge = logo.gameObject.AddComponent<OnlyOneEdgeModifier>();
			edge.Radius = 1;
			var column = Ui.Child("Column", logo, 0, 0, 1, 1).gameObject.AddComponent<VerticalLayoutGroup>();
			logo.gameObject.AddComponent<Wobble>().Angle = 10;
			logo.gameObject.AddComponent<LogoAnimator>().Duration = 1;
			logo.gameObject.SetActive(true);

			Assert.Equal(30f, ring.BorderWidth);
			Assert.Equal(new Vector4(20, 0, 20, 0), ring.GetComponent<FreeModifier>().Radius);
			Assert.Equal(0f, bar.GetComponent<UniformModifier>().Radius);
			Assert.Equal(20f, edge.Radius);
			Assert.Equal(-32f, column.spacing);
			Assert.Equal(new Vector2(42, 300), barRect.rect.size);
			Assert.Equal(Vector2.zero, barRect.anchoredPosition);

			// Halving the frame's width from 1024 to 512 halves the scaled values: border 30
			// becomes 15 and bar width 42 becomes 21.
			frame.sizeDelta = new Vector2(512, 600);
			Host.Run(2.5f);
			Assert.Equal(15f, ring.BorderWidth);
			Assert.Equal(21f, barRect.rect.width);
			Assert.InRange(Mathf.DeltaAngle(0, logo.localEulerAngles.z), 9.9f, 10f);
			Assert.Equal(2f, Shader.GetGlobalFloat("_AnimationProgress"));
			Host.Run(5f);
			Assert.InRange(Mathf.DeltaAngle(0, logo.localEulerAngles.z), -10f, -9.9f);

			logo.gameObject.SetActive(false);
			// Re-enabling restarts the shader progress, so it reads about 0.5 after half a second.
			logo.gameObject.SetActive(true);
			Host.Run(0.5f);
			Assert.InRange(Shader.GetGlobalFloat("_AnimationProgress"), 0.49f, 0.51f);
			frame.sizeDelta = Vector2.zero;
			Host.Step();
			Assert.Equal(15f, ring.BorderWidth);

			var title = new GameObject("Title").AddComponent<TextFxUGUI>();
			var actions = ScriptableObject.CreateInstance<TextFXActions>();
			actions.PlayAnimation(title);
			actions.ContinuePastBreak(title);
			actions.ContinuePastLoop(title);
			Assert.True(title.AnimationManager.Playing);
			Assert.Equal(1, title.AnimationManager.BreaksPassed);
			Assert.Equal(ContinueType.EndOfLoop, title.AnimationManager.LastContinue);
		}

		[Fact]
		public void MagicCirclesGrowFadeAndAreClearedOnDisable()
		{
			Random.seed = 3;
			RectTransform area = Ui.Root("Magic", 400, 400);
			var magic = area.gameObject.AddComponent<Magic>();
			// The first circle appears between 0.45 s and 0.55 s; the fixed seed above keeps its
			// random size inside the ranges below.
			Host.Run(0.45f);
			Assert.Equal(0, area.childCount);
			Host.Run(0.1f);
			var circle = area.GetChild(0).GetComponent<ProceduralImage>();
			Assert.Equal(Image.Type.Filled, circle.type);
			Assert.Equal(Image.FillMethod.Radial360, circle.fillMethod);
			Host.Run(1.5f);
			var rt = (RectTransform)circle.transform;
			Assert.InRange(rt.rect.width, 110f, 135f);
			Assert.InRange(circle.fillAmount, 0.55f, 0.75f);
			// The corner radius follows the circle's size: half the width minus 20, so a 120-wide
			// circle gets 40.
			Assert.Equal(rt.rect.width / 2 - 20, circle.GetComponent<FreeModifier>().Radius.x, 3);
			Assert.Equal(4, area.childCount);
			Host.Run(1.5f);
			Assert.InRange(circle.color.a, 0.4f, 0.6f);
			Assert.Equal(1f, circle.fillAmount);
			Host.Run(1.2f);
			// Unity's == reports a destroyed object as null, so this shows the circle removed
			// itself after fading.
			Assert.True(circle == null);

			// Disabling clears the spawned circles by the next step, and none appear while
			// disabled.
			magic.enabled = false;
			Host.Step();
			Assert.Equal(0, area.childCount);
			Host.Run(1f);
			Assert.Equal(0, area.childCount);
		}

		[Fact]
		public void CameraZoomieZoomsAfterItsDelayThenResetsAndASecondCallCompletesTheFirst()
		{
			Random.seed = 1;
			var cam = new GameObject("Camera").AddComponent<Camera>();
			var zoomie = cam.gameObject.AddComponent<CameraZoomie>();
			zoomie.ZoomAmount = 3;
			zoomie.ZoomDuration = 2;
			Matrix4x4 own = cam.projectionMatrix;

			zoomie.DoRandomZoomie();
			Host.Run(0.9f);
			Assert.Equal(own.m00, cam.projectionMatrix.m00, 5);
			Host.Run(1.1f);
			Matrix4x4 p = cam.projectionMatrix;
			// The zoom factor is the length of the m00 and m10 ratios to the original projection,
			// expected near 2 at the 2 s mark; at 0.9 s the projection was still unchanged.
			float zoom = new Vector2(p.m00 / own.m00, p.m10 / own.m11).magnitude;
			Assert.InRange(zoom, 1.95f, 2.05f);

			zoomie.DoRandomZoomie();
			Assert.Equal(own, cam.projectionMatrix);
			Host.Run(3.1f);
			// Once the second zoom is over, a size change shows in m11 as 1/10, so the matrix is
			// again derived from the camera.
			cam.orthographicSize = 10;
			Assert.Equal(0.1f, cam.projectionMatrix.m11);
		}

		[Fact]
		public void AutoScrollerScrollsThroughItsParentAndCompletesOncePerPass()
		{
			RectTransform parent = Ui.Root("Viewport", 500, 1000);
			RectTransform credits = Ui.Child("Credits", parent, 0.5f, 0.5f, 0.5f, 0.5f);
			// 2000-high credits centred in a 1000-high viewport make a pass run y from −1500 (500
			// + 1000) to +1500, so half way through the 2 s pass y is near 0; disabling puts it
			// back at −1500.
			credits.sizeDelta = new Vector2(300, 2000);
			var scroller = credits.gameObject.AddComponent<AutoScroller>();
			scroller.Duration = 2;
			int completed = 0;
			scroller.OnComplete.AddListener(() => completed++);

			Host.Run(1f);
			Assert.InRange(credits.anchoredPosition.y, -30f, 30f);
			Host.Run(1.05f);
			Assert.InRange(credits.anchoredPosition.y, 1500f, 1600f);
			Host.Run(1f);
			Assert.Equal(1, completed);
			scroller.enabled = false;
			Assert.Equal(-1500f, credits.anchoredPosition.y);
			scroller.enabled = true;
			Host.Run(2.05f);
			Assert.Equal(2, completed);
		}
	}
}
