// Stand-in for TextFx (TextFxUGUI and its AnimationManager): a UI Text whose animation state is
// kept; the text effects themselves are a renderer's work and are not rebuilt.
namespace TextFx
{
	public enum ContinueType { EndOfLoop }

	public class TextFxAnimationManager
	{
		public bool Playing { get; private set; }
		public int BreaksPassed { get; private set; }
		/// <summary>How the animation last went on past a loop, if it did.</summary>
		public ContinueType? LastContinue { get; private set; }

		public void ResetAnimation() { Playing = false; BreaksPassed = 0; LastContinue = null; }
		public void PlayAnimation(float delay, int animationIndex) { Playing = true; }
		public void ContinuePastBreak() { BreaksPassed++; }
		public void ContinuePastLoop(ContinueType type) { LastContinue = type; }
	}

	public class TextFxUGUI : UnityEngine.UI.Text
	{
		public readonly TextFxAnimationManager AnimationManager = new TextFxAnimationManager();
	}
}
