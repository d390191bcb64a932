/*
 * A sine- or curve-shaped wave is drawn from Frequency and Phase, which the player drags.
 * Difference scores how far it is from another generator. AnimateToCorrect morphs it onto
 * CorrectState. The base Waveform redraws it when CheckNeedsRefresh sees either value change.
 * OnDisable puts back the Frequency and Phase captured in OnEnable.
 */
using System;
using GardeVik;
using UnityEngine;

namespace Galsafen
{
	public class WaveGenerator : Waveform
	{
		public WaveGenerator CorrectState;
		public WaveShape WaveShape;

		[Range(1, 25)]
		public float Frequency = 4f;
		[Range(0, 1)]
		public float Phase = 0f;

		public bool Animate = false;

		private float initialFrequency;
		private float initialPhase;

		/// <summary>
		/// Dragging is refused while a morph is running or the game manager reports busy, because
		/// OnDrag ends the drag when this is true.
		/// </summary>
		public bool IsBusy { get { return _AnimateToCorrectT != null || GalsafenGameManager.Instance.IsBusy; } }

		private void OnEnable()
		{
			initialFrequency = this.Frequency;
			initialPhase = this.Phase;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			this.Frequency = initialFrequency;
			this.Phase = initialPhase;
			Style = null;
			SetWaveDirty();
		}

		void Update()
		{
			if (Animate)
			{
				// Phase grows without bound here; sampling still works because WaveShape.Evaluate
				// wraps its input into one cycle.
				Phase = initialPhase + Time.timeSinceLevelLoad * GalsafenGameManager.Instance.AnimatedHiddenWaveSpeed * Frequency;
			}
		}

		public override float Difference(Waveform other, bool scaled)
		{
			WaveGenerator otherWaveGen = other as WaveGenerator;
			if (otherWaveGen != null)
			{
				float frequencyDelta = Mathf.Abs(Frequency - otherWaveGen.Frequency);
				// Phase is circular, so this is the wrapped distance scaled to 0..1: phases 0.1
				// and 0.9 give PingPong(0.8, 0.5) = 0.2, then 0.4.
				float phaseDelta = Mathf.PingPong(Mathf.Abs(Phase - otherWaveGen.Phase), .5f) * 2f;
				if (scaled)
				{
					phaseDelta /= Frequency;
				}

				float deficit = frequencyDelta + phaseDelta;

				if (this.WaveShape.SmoothAmount > 0)
				{
					if (Frequency < 3)
					{
						float quality;

						// Quality falls from 1 at Frequency 1 to 0 at Frequency 3. For example, at
						// Frequency 1 with SmoothAmount 1 the deficit is divided by 6, easing
						// matching on low, smooth waves.
						quality = 1 - (Frequency - 1) / 2f;

						deficit /= Mathf.Lerp(1, 6, quality * this.WaveShape.SmoothAmount);
					}
				}
				return deficit;
			}

			return base.Difference(other, scaled);
		}

		#region [rgba(0,0,0,0.3)] Animations [/rgba]
		#region [rgba(0,0,0,0.3)] Wave Morphing [/rgba]
		private TransitionInstance _AnimateToCorrectT;
		public void AnimateToCorrect(float duration, float delay = 0, bool useGreyscale = false)
		{
			if (_AnimateToCorrectT != null)
			{
				return;
			}
			if (CorrectState != null)
			{
				float fromFrequency = Frequency,
					fromPhase = Phase,
					toFrequency = CorrectState.Frequency,
					toPhase = CorrectState.Phase;

				// DeltaAngle takes the short way round. From 0.9 to 0.1 it gives +0.2, so Phase
				// runs 0.9 to 1.1 instead of going back 0.8.
				float phaseDelta = Mathf.DeltaAngle(fromPhase * 360, toPhase * 360) / 360f;

				Color fromColor = Style.Color;

				this.BeginTransition(_t =>
				{
					float easedProgress = GalsafenGameManager.Instance.CorrectWaveformCurve.Evaluate(Mathf.Clamp01((_t.Elapsed - delay) / duration));
					Frequency = Mathf.Lerp(fromFrequency, toFrequency, easedProgress);
					Phase = fromPhase + phaseDelta * easedProgress;
					if (useGreyscale)
					{
						LineStyle s = this.Style;
						float gs = s.Color.grayscale;
						Color greyscale = new Color(gs, gs, gs, s.Color.a);
						s.Color = Color.Lerp(fromColor, greyscale, easedProgress);
						this.Style = s;
						ApplyStyle();
					}
					SetWaveDirty();
					// The instance is kept only while the transition runs. This makes IsBusy true
					// and makes further AnimateToCorrect calls return early until it completes.
					_AnimateToCorrectT = _t.IsComplete ? null : _t;
				}, delay + duration);
			}
		}
		#endregion
		#endregion

		#region [rgba(0,0,0,0.3)] Wave Drawing [/rgba]
		private float lastFrequency;
		private float lastPhase;

		public override void CheckNeedsRefresh()
		{
			// A changed Frequency or Phase marks the wave dirty. The base check then handles rect
			// changes and tweens.
			if (lastFrequency != Frequency || lastPhase != Phase)
			{
				SetWaveDirty();
				lastFrequency = Frequency;
				lastPhase = Phase;
			}

			base.CheckNeedsRefresh();
		}

		public override void MultisampleWave(float startProgress, float endProgress, float[] buffer)
		{
			int pointCount = buffer.Length;

			if (this.WaveShape != null)
			{
				// Evaluate manually instead of using XYtoT on all samples - FASTER
				float dif = (endProgress - startProgress);

				// The step spans pointCount - 1 gaps, so both ends are sampled. With 0..1 and 5
				// points the samples fall at 0, .25, .5, .75 and 1; Evaluate's 0..1 output is
				// mapped to -1..1.
				float step = dif / (pointCount - 1);
				for (int i = pointCount - 1; i >= 0; i--)
				{
					float progress = startProgress + i * step;

					buffer[i] = (this.WaveShape.Evaluate(progress * Frequency + Phase) * 2f - 1f);                    
				}
			}
			else
			{
				ZeroBuffer(buffer);
			}
		}
		public override float SampleWave(float progress)
		{
			return this.WaveShape != null ? this.WaveShape.Evaluate(progress * Frequency + Phase) * 2f - 1f : 0f;
		}

		public override void OnDrag(Vector2 deltaScreen)
		{
			if (IsBusy)
			{
				EndDrag();
				return;
			}

			float position = GalsafenGameManager.IsPortrait ? (deltaScreen.x / RectTransform.rect.width) : deltaScreen.y / RectTransform.rect.height;
			// The drag fraction of the rect is multiplied by Frequency, so the curve follows the
			// finger. Dividing by scaleFactor converts screen pixels to canvas units. Portrait
			// reads the x drag; otherwise y.
			float phaseShift = (position * Frequency) / ParentCanvas.scaleFactor;

			Phase = Mathf.Repeat(Phase - phaseShift, 1);
		}
		#endregion
	}
}
