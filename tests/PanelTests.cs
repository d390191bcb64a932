/*
 * Tests TransitionPanel show and hide transitions, and AnimateActions staggering. Each test drives
 * frames through Host and reads anchors, CanvasGroup state and animated values. Every panel comes
 * from Panel, which records its four show/hide events into the shared log so tests can assert
 * their order. Positions are compared with At, which allows a small tolerance because slides are
 * interpolated.
 */
using System.Collections.Generic;
using GardeVik;
using GardeVik.Animation;
using GardeVik.UI;
using UnityEngine;
using Xunit;
using Styles = GardeVik.UI.TransitionPanel.TransitionStyles;

namespace Tests
{
	public class PanelTests : World
	{
		/// <summary>
		/// Events from every panel made by Panel are appended here in the order they fire.
		/// </summary>
		readonly List<string> log = new List<string>();

		// A 400 x 200 panel in a 1000 x 500 parent: hidden, it sits 0.4 of the parent away.
		TransitionPanel Panel(Transform parent, string tag, bool shown)
		{
			// Anchors 0.3 to 0.7 by 0.2 to 0.6 give 400 x 200 in the 1000 x 500 parent. A slide
			// shifts anchors by 0.4: Up starts the panel at 0.6 to 1.0 vertically, and DownLeft
			// ends it at -0.1 to 0.3 by -0.2 to 0.2.
			RectTransform rt = Ui.Child("Panel", parent, 0.3f, 0.2f, 0.7f, 0.6f);
			rt.gameObject.SetActive(shown);
			var panel = Ui.Add<TransitionPanel>(rt, tag);
			panel.OnBeforeShow.AddListener(() => log.Add(tag + " +show"));
			panel.OnAfterShow.AddListener(() => log.Add(tag + " show."));
			panel.OnBeforeHide.AddListener(() => log.Add(tag + " +hide"));
			panel.OnAfterHide.AddListener(() => log.Add(tag + " hide."));
			return panel;
		}

		static bool At(RectTransform rt, float xMin, float yMin, float xMax, float yMax)
		{
			// Passes when the two anchor corners are within a combined distance of 0.01 of the
			// expected ones, which absorbs float error from interpolation.
			return (rt.anchorMin - new Vector2(xMin, yMin)).magnitude + (rt.anchorMax - new Vector2(xMax, yMax)).magnitude < 0.01f;
		}

		[Fact]
		public void PanelSlidesInAndOutStartingTaggedChildAnimations()
		{
			RectTransform canvas = Ui.Root("Canvas", 1000, 500);
			// The canvas stays inactive until styles, tags and child animations are all set.
			canvas.gameObject.SetActive(false);
			TransitionPanel panel = Panel(canvas, "Screen", false);
			panel.ShowTransition.Style = Styles.Up;
			panel.HideTransition.Style = Styles.DownLeft;
			panel.ShowAnimationTag = "In";
			// With a 0.25 stagger, the second In pop starts later than the first, so at 0.4 s its
			// scale trails the first by at least 0.3.
			panel.StaggerAnimations = 0.25f;
			var pops = new List<AnimateScale>();
			foreach (string tag in new[] { "In", "In", "Out" })
			{
				var pop = Ui.Add<AnimateScale>(Ui.Child("Pop", panel.transform, 0, 0, 1, 1), tag);
				pop.Duration = 0.5f;
				pop.transform.localScale = Vector3.zero;
				pops.Add(pop);
			}
			canvas.gameObject.SetActive(true);
			RectTransform rt = (RectTransform)panel.transform;

			panel.ShowPanel();
			Host.Step();
			// Just after ShowPanel, the panel sits at its Up offset, and a CanvasGroup added for
			// the transition blocks interaction.
			Assert.True(At(rt, 0.3f, 0.6f, 0.7f, 1f));
			Assert.False(panel.GetComponent<CanvasGroup>().interactable);
			Host.Run(0.4f);
			Assert.InRange(pops[1].transform.localScale.x, 0.01f, pops[0].transform.localScale.x - 0.3f);
			Host.Run(0.7f);
			Assert.True(At(rt, 0.3f, 0.2f, 0.7f, 0.6f));
			// When the show completes, the added CanvasGroup is removed and only the In pops reach
			// scale 1. The Out pop stays at 0.
			Assert.Null(panel.GetComponent<CanvasGroup>());
			Assert.Equal(new[] { 1f, 1f, 0f }, pops.ConvertAll(p => p.transform.localScale.y));

			panel.HidePanel();
			Host.Run(1.1f);
			Assert.False(panel.gameObject.activeSelf);
			// DownLeft moves the panel 0.4 to the left and 0.4 down, then the object is
			// deactivated.
			Assert.True(At(rt, -0.1f, -0.2f, 0.3f, 0.2f));
			Assert.Equal(new[] { "Screen +show", "Screen show.", "Screen +hide", "Screen hide." }, log);
		}

		[Fact]
		public void PanelRequestsAreIgnoredRepeatedOrCompletedWhenReversed()
		{
			RectTransform canvas = Ui.Root("Canvas", 1000, 500);
			TransitionPanel panel = Panel(canvas, "A", true);
			// Showing a panel that is already shown does nothing, and fires none of its events.
			panel.ShowPanel();
			Host.Run(0.5f);
			Assert.Empty(log);

			panel.HidePanel();
			Host.Run(0.3f);
			// A second HidePanel during the hide is ignored. The ShowPanel that follows finishes
			// the hide at once, so "hide." fires before "+show".
			panel.HidePanel();
			CanvasGroup group = panel.GetComponent<CanvasGroup>();
			panel.ShowPanel();
			Assert.Equal(new[] { "A +hide", "A hide.", "A +show" }, log);
			Host.Step();
			Assert.True(panel.gameObject.activeSelf);
			// The reversed show reuses the CanvasGroup left by the interrupted hide instead of
			// adding another.
			Assert.Same(group, panel.GetComponent<CanvasGroup>());
			Assert.False(group.interactable);
			Host.Run(1f);
			Assert.Null(panel.GetComponent<CanvasGroup>());
			Assert.Equal("A show.", log[log.Count - 1]);
		}

		[Fact]
		public void ShowPanelAndHideOthersHidesOnlyActivePanelsWithItsTag()
		{
			RectTransform canvas = Ui.Root("Canvas", 1000, 500);
			TransitionPanel a = Panel(canvas, "Screen", false), b = Panel(canvas, "Screen", true), c = Panel(canvas, "Popup", true);
			// Only b, which is active and shares a's tag, hides, while c with another tag stays.
			// a's "+show" comes before b's "+hide", and each completion adds one more entry, for
			// four in total.
			a.ShowPanelAndHideOthers();
			Host.Run(1.1f);
			Assert.True(a.gameObject.activeSelf);
			Assert.False(b.gameObject.activeSelf);
			Assert.True(c.gameObject.activeSelf);
			Assert.Equal(new[] { "Screen +show", "Screen +hide" }, log.GetRange(0, 2));
			Assert.Equal(4, log.Count);
		}

		[Fact]
		public void FadesDriveCanvasGroupAlpha()
		{
			RectTransform canvas = Ui.Root("Canvas", 1000, 500);
			TransitionPanel fade = Panel(canvas, "Fade", false), slide = Panel(canvas, "Slide", true);
			// JustFade keeps the anchors in place and drives alpha, which is between 0.3 and 0.7
			// halfway through.
			fade.ShowTransition.Style = Styles.JustFade;
			// Even without interaction blocking, a CanvasGroup is added for alpha and removed once
			// the fade ends.
			fade.PreventInteractions = false;
			fade.ShowPanel();
			Host.Run(0.5f);
			Assert.InRange(fade.GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);
			Assert.True(At((RectTransform)fade.transform, 0.3f, 0.2f, 0.7f, 0.6f));
			Host.Run(0.6f);
			Assert.Null(fade.GetComponent<CanvasGroup>());

			// A CanvasGroup the panel did not add is kept after the hide, left at alpha 0 and
			// still interactable.
			var own = slide.gameObject.AddComponent<CanvasGroup>();
			slide.HideTransition.FadeAlpha = true;
			slide.HidePanel();
			Host.Run(0.5f);
			Assert.InRange(own.alpha, 0.3f, 0.7f);
			Host.Run(0.6f);
			Assert.Same(own, slide.GetComponent<CanvasGroup>());
			Assert.Equal(0f, own.alpha);
			Assert.True(own.interactable);
		}

		[Fact]
		public void AnimateActionsStaggersTaggedAnimationsThatWaitFollowTheirCurveAndComplete()
		{
			// Only children tagged T respond: other, tagged U, keeps scale one throughout.
			var actions = new GameObject("Actions").AddComponent<AnimateActions>();
			actions.TriggerTag = "T";
			actions.StaggerTime = 0.5f;
			var values = new List<float>();
			var fade = Ui.Add<AnimateFloat>(Ui.Child("Fade", actions.transform, 0, 0, 1, 1), "T");
			fade.MinValue = 10;
			fade.MaxValue = 20;
			// Trace of fade with a one-second run: at 0.75 s it is 0.55 s past the 0.2 pre-delay,
			// so the linear curve gives 10 + 10 * 0.55 = 15.5. It reaches 20 by 1.45 s and
			// completes after the 0.3 post-delay, by 1.65 s.
			fade.PreDelay = 0.2f;
			fade.PostDelay = 0.3f;
			fade.CurveAsset = ScriptableObject.CreateInstance<CurveAsset>();
			fade.CurveAsset.Curve = AnimationCurve.Linear(0, 0, 1, 1);
			fade.OnUpdate.AddListener(values.Add);
			fade.OnComplete.AddListener(() => values.Add(-1));
			var late = Ui.Add<AnimateScale>(Ui.Child("Late", actions.transform, 0, 0, 1, 1), "T");
			// Stagger index 3 times 0.5 s delays late to 1.5 s, so it is still at 0 at 1.45 s and
			// at 1 by 2.65 s.
			late.OverrideStaggerIndex = 3;
			// Only x is animated, so at the start late reads (0, 1, 1).
			late.ScaleMask = new Vector3(1, 0, 0);
			var now = Ui.Add<AnimateScale>(Ui.Child("Now", actions.transform, 0, 0, 1, 1), "T");
			// With stagger off, now starts at once and is already partly grown at 0.15 s.
			now.AllowStagger = false;
			var other = Ui.Add<AnimateScale>(Ui.Child("Other", actions.transform, 0, 0, 1, 1), "U");

			actions.TriggerChildAnimations();
			Host.Run(0.15f);
			Assert.Equal(10f, values[values.Count - 1]);
			Assert.Equal(new Vector3(0, 1, 1), late.transform.localScale);
			Assert.InRange(now.transform.localScale.x, 0.01f, 0.2f);
			Host.Run(0.6f);
			Assert.InRange(values[values.Count - 1], 15.4f, 15.6f);
			Host.Run(0.7f);
			Assert.Equal(20f, values[values.Count - 1]);
			Assert.Equal(1f, now.transform.localScale.x);
			Assert.Equal(0f, late.transform.localScale.x);
			Host.Run(0.2f);
			Assert.Equal(-1f, values[values.Count - 1]);
			Host.Run(1f);
			Assert.Equal(1f, late.transform.localScale.x);
			Assert.Equal(Vector3.one, other.transform.localScale);
		}
	}
}
