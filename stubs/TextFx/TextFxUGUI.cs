// Stand-in for TextFx (TextFxUGUI and its AnimationManager): a UI Text whose animation state is
// kept; the text effects themselves are a renderer's work and are not rebuilt.
namespace TextFx
{
	public enum ContinueType { None, Instant, EndOfLoop }

	public class TextFxAnimationManager
	{
		public bool Playing { get; private set; }
		public float PlayDelay { get; private set; }
		public int PlayedAnimationIndex { get; private set; }
		public int BreaksPassed { get; private set; }
		public int LoopsPassed { get; private set; }
		public ContinueType LastContinue { get; private set; }

		public void ResetAnimation() { Playing = false; BreaksPassed = 0; LoopsPassed = 0; }
		public void PlayAnimation(float delay, int animationIndex) { Playing = true; PlayDelay = delay; PlayedAnimationIndex = animationIndex; }
		public void ContinuePastBreak() { BreaksPassed++; }
		public void ContinuePastLoop(ContinueType type) { LoopsPassed++; LastContinue = type; }
	}

	public class TextFxUGUI : UnityEngine.UI.Text
	{
		public readonly TextFxAnimationManager AnimationManager = new TextFxAnimationManager();
	}
}
