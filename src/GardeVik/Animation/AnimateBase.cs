/*
 * Drives a curve-shaped value over time for subclasses, which apply it by overriding
 * OnAnimateValue. StartAnimation begins one transition that spans PreDelay, any stagger delay,
 * Duration and PostDelay. On each tick, the time past the delays becomes a clamped progress, which
 * is evaluated through CurveAsset when one is assigned and through Curve otherwise.
 * transitionInstance holds the running transition so that a restart can complete it first, and
 * OnComplete fires when the transition ends. The static StartChildAnimationsWithTag starts every
 * matching animation under a transform with growing delays.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Animation
{
    public class AnimateBase : MonoBehaviour
    {
        public AnimationCurve Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        public CurveAsset CurveAsset;
        [Range(0.1f, 60f)]
        public float Duration = 1;
        /// <summary>
        /// When above zero, the delay is this index times the caller's staggerTime instead of the
        /// running counter, which is then not advanced; e.g. index 3 with staggerTime 0.2 gives
        /// 0.6.
        /// </summary>
        public float OverrideStaggerIndex = 0;

        [Header("Delay")]
        public bool AllowStagger = true;
        [Range(0f, 10f)]
        public float PreDelay;
        [Range(0f, 10f)]
        public float PostDelay;

        public UnityEvent OnComplete;

        TransitionInstance transitionInstance;

        #region Public Methods

        virtual protected void OnAnimateValue(float value)
        {
        }

        /// <summary>
        /// The search includes inactive objects and the root's own components, and an empty tag
        /// matches all. With staggerTime 0.2 and three unflagged animations, the delays are 0, 0.2
        /// and 0.4; one with AllowStagger off starts at 0 and leaves the counter unchanged.
        /// </summary>
        public static void StartChildAnimationsWithTag(Transform transform, string tag, float staggerTime)
        {
            float staggerDelay = 0.0f;

            bool tagIsEmpty = string.IsNullOrEmpty(tag);

            var animations = transform.GetComponentsInChildren<AnimateBase>(true);
            foreach (var animation in animations)
            {
                if (tagIsEmpty || animation.CompareTag(tag)) // if there is no tag or the tag matches
                {
                    if (animation.OverrideStaggerIndex > 0)
                    {
                        animation.StartAnimation(animation.OverrideStaggerIndex * staggerTime);
                    }
                    else
                    {
                        animation.StartAnimation(staggerDelay);
                        if (animation.AllowStagger)
                            staggerDelay += staggerTime;
                    }
                }
            }
        }

        public void StartAnimation()
        {
            StartAnimation(0);
        }

        public void StartAnimation(float staggerDelay)
        {
            // An animation that opts out ignores any passed delay, including one from
            // OverrideStaggerIndex, so only PreDelay remains.
            if (!AllowStagger)
                staggerDelay = 0f;

            float totalPreDelay = PreDelay + staggerDelay;

            // Any earlier transition still recorded is told to complete now before the new one
            // starts.
            if (transitionInstance != null)
            {
                transitionInstance.CompleteNow();
            }

            // The transition lasts totalPreDelay + Duration + PostDelay.
            this.BeginTransition(t =>
            {
                // Progress stays 0 through the delays and 1 through PostDelay; e.g. PreDelay 0.5,
                // stagger 0.2 and Duration 1 give 0.5 at Elapsed 1.2.
                float progress = Mathf.Clamp01((t.Elapsed - totalPreDelay) / Duration);
                float value = CurveAsset != null ? CurveAsset.Evaluate(progress) : Curve.Evaluate(progress);

                OnAnimateValue(value);

                // The field is cleared on completion, so a later StartAnimation does not try to
                // complete a finished transition.
                transitionInstance = t.IsComplete ? null : t;

                if (t.IsComplete)
                {
                    if (OnComplete != null)
                    {
                        OnComplete.Invoke();
                    }
                }

            }, totalPreDelay + Duration + PostDelay);
        }
        #endregion
    }
}
