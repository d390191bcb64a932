/*
 * Runs one puzzle stage: slides its Waveform children in or out with staggered starts, plays the
 * solved animation, and each frame compares the current answer wave with the correct one. Every
 * animation method returns how long it takes, so a caller can wait for it. When the
 * tolerance-adjusted difference reaches zero the stage asks the game manager to advance, and it
 * always publishes the clamped raw difference for display.
 */
using GardeVik;
using UnityEngine;


namespace Galsafen
{
	// Controls animations and checks answers for a specific stage.
	public class Stage : MonoBehaviour
	{
		public int samples = 100;
		
		public int StageIndex;
		public StageStyle Style;
		public ColorPalette ColorPalette;
		
		public Waveform CurrentAnswer;
		public Waveform CorrectAnswer;
		
		float SlideAll( bool slideIn )
		{
			float slideTime = 2;
			float attackTime = GardeVik.Singleton<GalsafenGameManager>.Instance.DrawWaveformStaggerTime;
			
			bool left = false;
			int index = 0;
			var waveforms = GetComponentsInChildren<Waveform>(true);
			foreach( var waveform in waveforms)
			{
				// Directions alternate, so the first wave slides from one side, the second from
				// the other, and so on; wave n starts n·stagger seconds late.
				waveform.Slide(slideIn, left = !left, slideTime, index++ * attackTime) ;
			}
			
			// Total time, e.g. 3 waves with 0.2 s stagger give 0.2·3 + 2 = 2.6 s.
			return attackTime*waveforms.Length + slideTime;
		}
		
		public float AnimateReveal()
		{
			return SlideAll(true);
		}
		
		public float AnimateHide()
		{
			return SlideAll(false);
		}
		
		public float AnimateCorrectAnswer( float duration, float fadeDuration )
		{
			foreach( var waveform in GetComponentsInChildren<Waveform>(true) )
			{
				var gen = waveform as WaveGenerator;
				if( gen!=null )
				{
					// Generators move to their correct state over duration and then fade out,
					// whereas additive waves only fade after the same delay.
					gen.AnimateToCorrect( duration, 0, true );
					gen.FadeOut( fadeDuration, duration, true );
				}
				
				var add = waveform as AdditiveWave;
				if( add!=null )
				{
					add.FadeOut( fadeDuration, duration, false );
				}
			}
			
			return duration+fadeDuration;
		}
		
		float correctTimer;
		
		void LateUpdate()
		{
			if( CurrentAnswer==null || CorrectAnswer==null )
				return;
			
			// Check for solution
			float error = CurrentAnswer.Difference(CorrectAnswer, true);
			// Rescales so the tolerance maps to 0; with tolerance 0.1 a difference of 0.05 gives
			// (0.05−0.1)/0.9 < 0, which counts as solved.
			error = ( error - GardeVik.Singleton<GalsafenGameManager>.Instance.PuzzleErrorTollerance ) / ( 1 - GardeVik.Singleton<GalsafenGameManager>.Instance.PuzzleErrorTollerance );
			
			if( error<=0 )
			{
				bool fingerUp = Input.touchCount==0;
				// Advances as soon as no finger is on the screen, or after the answer has stayed
				// correct for AnswerHoldSeconds while a finger is still down.
				if( fingerUp || correctTimer>=GardeVik.Singleton<GalsafenGameManager>.Instance.AnswerHoldSeconds )
					GardeVik.Singleton<GalsafenGameManager>.Instance.NextStage();
				
				correctTimer += Time.deltaTime;
			}
			else
			{
				// Any frame outside tolerance restarts the hold timer.
				correctTimer = 0;
			}
			
			GardeVik.Singleton<GalsafenGameManager>.Instance.CurrentAnswerError = Mathf.Clamp01( CurrentAnswer.Difference(CorrectAnswer, false) );
		}
	}
}
