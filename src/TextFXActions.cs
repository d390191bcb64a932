/*
 * TextFx animation commands are exposed as asset methods that take the text component, so
 * UnityEvents can play an animation or continue past a break or loop.
 */
using UnityEngine;
using TextFx;

[CreateAssetMenu]
public class TextFXActions : ScriptableObject
{
	public void PlayAnimation(TextFx.TextFxUGUI text)
	{
		text.AnimationManager.PlayAnimation(0, 0);
	}

	public void ContinuePastBreak(TextFx.TextFxUGUI text)
	{
		text.AnimationManager.ContinuePastBreak();
	}
	public void ContinuePastLoop(TextFx.TextFxUGUI text)
	{
		text.AnimationManager.ContinuePastLoop(ContinueType.EndOfLoop);
	}
}
