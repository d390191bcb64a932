/*
 * Animates a float, Vector2, Vector3 or Quaternion from a start to a target over Duration seconds,
 * shaped by an AnimationCurve. Time advances only when Value is read: the getter calls Update,
 * which adds the frame's delta time at most once per frame. It then interpolates between from and
 * target by the curve-shaped progress. Setting Value to a new target restarts from the last value
 * read; Transition restarts between two given endpoints.
 */
using UnityEngine;

namespace GardeVik
{
	[System.Serializable]
	public class SmoothBase
	{
		public float Duration = 1f;
		public AnimationCurve Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

		public SmoothBase(float duration, AnimationCurve curve, CallbackHandler onComplete)
		{
			Duration = duration;
			Curve = curve;
			this.onComplete = onComplete;
			if (curve == null) Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		}

		private bool isAnimating = false;
		private float timer;
		private bool isRealtime;
		private int lastFrame;
		private float animationProgress;
		private CallbackHandler onComplete;

		public bool IsAnimating { get { return isAnimating; } }

		protected void RestartAnimation()
		{
			isAnimating = true;
			timer = 0f;
			animationProgress = 0f;
			// Recording the current frame means the first time step is added on the next frame, so
			// progress reads 0 in the frame the animation starts.
			lastFrame = Time.frameCount;
		}

		public void SkipAnimation()
		{
			isAnimating = false;
			// Jumps to the end without calling onComplete.
			timer = Duration;
			animationProgress = 1f;
		}

		public void SetDuration(float duration)
		{
			// The timer is scaled so the completed fraction is kept: at 1 of 2 seconds, a new
			// duration of 4 moves the timer to 2, still halfway. Very short old durations skip the
			// scaling.
			if (Duration > 0.01f)
			{
				float durationMultiplyer = duration / Duration;
				timer = timer * durationMultiplyer;
			}

			Duration = duration;
		}

		protected void Update()
		{
			if (!isAnimating)
				return;

			int currentFrame = Time.frameCount;
			// Reading Value several times in one frame advances the timer only once.
			if (currentFrame != lastFrame)
			{
				timer += isRealtime ? Time.unscaledDeltaTime : Time.deltaTime;
				animationProgress = Mathf.Clamp01(timer / Duration);

				lastFrame = currentFrame;

				// onComplete runs from whichever Value read first sees progress reach 1; later
				// reads return early because isAnimating is false.
				if (animationProgress >= 1f)
				{
					isAnimating = false;
					if (onComplete != null)
						onComplete();
				}
			}
		}

		protected float Progress
		{
			get { return Curve != null ? Curve.Evaluate(animationProgress) : animationProgress; }
		}
	}

	[System.Serializable]
	public class SmoothFloat : SmoothBase
	{
		public SmoothFloat(float duration = 1f, AnimationCurve curve = null, CallbackHandler onComplete = null) :
		base(duration, curve, onComplete)
		{
		}

		private float current;
		private float from;
		private float target;

		public float Value
		{
			get { Update();
				current = Mathf.Lerp(from, target, Progress);
				return current;
			}
			set {
				if (value != target)
				{
					// Starts from current, the value the getter last returned rather than a
					// freshly updated one, so a retarget continues from where the animation was
					// last read. An unchanged target does not restart.
					from = current;
					target = value;
					RestartAnimation();
				}
			}
		}

		public void Transition(float a, float b)
		{
			from = a;
			target = b;
			RestartAnimation();
		}
	}

	[System.Serializable]
	public class SmoothVector2 : SmoothBase
	{
		public SmoothVector2(float duration = 1f, AnimationCurve curve = null, CallbackHandler onComplete = null) :
		base(duration, curve, onComplete)
		{
		}
		
		private Vector2 current = Vector2.zero;
		private Vector2 from = Vector2.zero;
		private Vector2 target = Vector2.zero;
		
		public Vector2 Value
		{
			get { Update();
				current = Vector2.Lerp(from, target, Progress);
				return current;
			}
			set {
				if (value != target)
				{
					from = current;
					target = value;
					RestartAnimation();
				}
			}
		}

		public void Transition(Vector2 a, Vector2 b)
		{
			from = a;
			target = b;
			RestartAnimation();
		}
	}

	[System.Serializable]
	public class SmoothVector3 : SmoothBase
	{
		public SmoothVector3(float duration = 1f, AnimationCurve curve = null, CallbackHandler onComplete = null) :
		base(duration, curve, onComplete)
		{
		}
		
		private Vector3 current = Vector3.zero;
		private Vector3 from = Vector3.zero;
		private Vector3 target = Vector3.zero;
		
		public Vector3 Value
		{
			get { Update();
				current = Vector3.Lerp(from, target, Progress);
				return current;
			}
			set {
				if (value != target)
				{
					from = current;
					target = value;
					RestartAnimation();
				}
			}
		}

		public void Transition(Vector3 a, Vector3 b)
		{
			from = a;
			target = b;
			RestartAnimation();
		}
	}

	[System.Serializable]
	public class SmoothQuaternion : SmoothBase
	{
		public SmoothQuaternion(float duration = 1f, AnimationCurve curve = null, CallbackHandler onComplete = null) :
		base(duration, curve, onComplete)
		{
		}

		private Quaternion current = Quaternion.identity;
		private Quaternion from = Quaternion.identity;
		private Quaternion target = Quaternion.identity;
		
		public Quaternion Value
		{
			get { Update();
				current = Quaternion.Slerp(from, target, Progress);
				return current;
			}
			set {
				if (!value.ActuallyEquals(target))
				{
					from = current;
					target = value;
					RestartAnimation();
				}
			}
		}

		public void Transition(Quaternion a, Quaternion b)
		{
			from = a;
			target = b;
			RestartAnimation();
		}
	}
}
