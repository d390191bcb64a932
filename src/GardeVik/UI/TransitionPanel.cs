namespace GardeVik.UI
{
    using System;
    using GardeVik.Animation;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Slides a panel in or out by moving its anchors by its own size relative to the parent. It
    /// can optionally fade through a CanvasGroup.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class TransitionPanel : MonoBehaviour
    {
        public enum TransitionStyles
        {
            UpLeft,
            Up,
            UpRight,
            Left,
            Right,
            DownLeft,
            Down,
            DownRight,
            JustFade
        };

        [Serializable]
        public class TransitionData
        {
            public TransitionStyles Style;
            public bool FadeAlpha;
            public AnimationCurve Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            [Range(0.1f, 3.0f)]
            public float Duration = 1;
        }

        public TransitionData ShowTransition;
        public TransitionData HideTransition;
        private RectTransform rectTransform;
        [Range(0f, 1.0f)]
        public float StaggerAnimations;

        public bool PreventInteractions = true;

        [Header("Child Animations")]
        public string ShowAnimationTag = string.Empty;
        public string HideAnimationTag = string.Empty;

        public TransitionData GetTransition(bool show)
        {
            return show ? ShowTransition : HideTransition;
        }

        private RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
                return rectTransform;
            }
        }

        private RectTransform ParentTransform
        {
            get
            {
                return RectTransform.parent as RectTransform;
            }
        }

        /// <summary>
        /// Returns true if this transition requires a canvas group component (for dimming or blocking raycasts)
        /// </summary>
        /// <param name="transition"></param>
        /// <returns></returns>
        public bool RequiresCanvasGroup(TransitionData transition)
        {
            // PreventInteractions alone requires a group, so code that disables interaction can
            // rely on a CanvasGroup existing.
            return (PreventInteractions || transition.FadeAlpha || transition.Style == TransitionStyles.JustFade);
        }

        public UnityEvent OnBeforeShow;
        public UnityEvent OnAfterShow;
        public UnityEvent OnBeforeHide;
        public UnityEvent OnAfterHide;

        public void ShowPanel()
        {
            RunTransition(true, false);
        }

        /// <summary>
        /// Show this transition and hide all others that share the same tag, 
        /// such as screen panels.
        /// </summary>
        public void ShowPanelAndHideOthers()
        {
            RunTransition(true, false);

            string tag = this.tag;
            // FindObjectsOfType returns active objects only. Inactive panels are already hidden.
            var all = FindObjectsOfType<TransitionPanel>();
            foreach(var other in all)
            {
                if (other != this && other.CompareTag(tag)) other.HidePanel();
            }
        }

        public void HidePanel()
        {
            RunTransition(false, false);
        }

        Vector2 showMin = Vector2.zero;
        Vector2 showMax = Vector2.zero;
        bool autoConfigured = false;
        TransitionInstance transitionInstance = null;
        bool transitionShowing = false;

        bool IsTransitioning
        {
            get { return transitionInstance != null; }
        }

        void ForceComplete()
        {
            if (transitionInstance != null)
            {
                transitionInstance.CompleteNow();
            }
        }

        CanvasGroup tempCanvasGroup = null;

        bool skipCanvasGroupDestruction = false;

        void RunTransition(bool show, bool force = false)
        {
            string animationTag = show ? ShowAnimationTag : HideAnimationTag;
            // Child animations start before the early returns below, so they play even when the
            // panel's state does not change.
            if (!string.IsNullOrEmpty(animationTag)) AnimateBase.StartChildAnimationsWithTag(transform, animationTag, StaggerAnimations);

            // Check for transitions in progress or active state.
            if (IsTransitioning)
            {
                // If we're already transitioning.
                if (show == transitionShowing)
                {
                    // A request in the same direction as the running transition is ignored.
                    return;
                }
            }
            else
            {
                // We're okay to just run the transition as long as it's not the same show state as we already are.
                if (show == gameObject.activeSelf && !force)
                {
                    // The panel is idle and already in the requested active state, so there is
                    // nothing to do unless forced.
                    return;
                }
            }

            // Get the final style we're choosing.
            TransitionData transition = GetTransition(show);

            // Get the offsets it'll animate in-between.
            Vector2 hideMin, hideMax;
            // The first call records the current anchors as the shown layout. The panel must
            // therefore be in its shown layout at its first transition.
            GetOffsets(transition, out hideMin, out hideMax);


            // Abort in-progress transition, you can't do two transitions at once.
            // Instead force it to complete first so we can have a new start-fresh transition.
            skipCanvasGroupDestruction = true;
            // Finishing the old transition runs its completion, which may deactivate the panel.
            // The flag keeps its temporary CanvasGroup so this transition reuses it.
            ForceComplete();
            skipCanvasGroupDestruction = false;

            CanvasGroup canvasGroup = null;

            // If we need to add a canvas group to the panel for fading or interaction control, do so.
            if (RequiresCanvasGroup(transition))
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    tempCanvasGroup = canvasGroup;
                }
            }

            // canvasGroup is non-null here because RequiresCanvasGroup is true whenever
            // PreventInteractions is set.
            if (PreventInteractions) canvasGroup.interactable = false;

            if (transition.Style == TransitionStyles.JustFade)
            {
                // A fade does not move the panel, so it is snapped to its shown anchors.
                RectTransform.anchorMin = showMin;
                RectTransform.anchorMax = showMax;
            }

            // The panel is activated first so a hide is visible while it runs. Completion
            // deactivates it again.
            gameObject.SetActive(true);

            if (show && OnBeforeShow != null) OnBeforeShow.Invoke();
            if (!show && OnBeforeHide != null) OnBeforeHide.Invoke();

            this.BeginTransition(new TransitionCallback(t =>
            {
                // Mark our state
                transitionShowing = show;

                // Cleanup this transition instance if we're done animating.
                transitionInstance = t.IsComplete ? null : t;

                // We're always trying to bring the top-left item towards the top-left 
                // corner or reverse.  We use anchorMin and anchorMax to see the panel
                // can still react to changes in the parent transform size.
                float ratio = transition.Curve.Evaluate(t.Progress);

                if (transition.Style != TransitionStyles.JustFade)
                {
                    // Show moves from the hide anchors to the shown ones, and hide moves the
                    // reverse way.
                    RectTransform.anchorMin = Vector2.Lerp(show ? hideMin : showMin, show ? showMin : hideMin, ratio);
                    RectTransform.anchorMax = Vector2.Lerp(show ? hideMax : showMax, show ? showMax : hideMax, ratio);
                }

                // Fade as required
                if (transition.FadeAlpha || transition.Style == TransitionStyles.JustFade)
                {
                    if (canvasGroup != null)
                        canvasGroup.alpha = Mathf.Lerp(show ? 0 : 1, show ? 1 : 0, ratio);
                }

                if (t.IsComplete)
                {
                    if (PreventInteractions)
                    {
                        canvasGroup.interactable = true;
                    }

                    // If we added a temp canvas group, destroy it to restore state.
                    if (tempCanvasGroup != null && !skipCanvasGroupDestruction)
                    {
                        Destroy(tempCanvasGroup);
                    }

                    // Hidden panels end inactive, which is what the idle check in RunTransition
                    // compares against.
                    if (!show) gameObject.SetActive(false);

                    if (show && OnAfterShow != null) OnAfterShow.Invoke();
                    if (!show && OnAfterHide != null) OnAfterHide.Invoke();

                }
            }), transition.Duration);
        }

        private void AutoConfigure()
        {
            // Runs once only, so later anchor edits are not picked up as the shown layout.
            if (autoConfigured) return;

            // Set the show state to our expected layout.
            showMin = RectTransform.anchorMin;
            showMax = RectTransform.anchorMax;

            autoConfigured = true;
        }

        /// <summary>
        /// Hide anchors are the shown anchors shifted by the panel's size as a fraction of the
        /// parent. Example: a 400-wide panel in a 1000-wide parent gives 0.4, and Left shifts both
        /// anchors by -0.4, exactly one panel width. JustFade keeps a zero offset.
        /// </summary>
        private void GetOffsets(TransitionData transition, out Vector2 hideMin, out Vector2 hideMax)
        {
            AutoConfigure();

            // The size of our panel relative to the parent.
            Vector2 sizeRatio = RectTransform.rect.size;
            sizeRatio.x /= ParentTransform.rect.size.x;
            sizeRatio.y /= ParentTransform.rect.size.y;

            // The relative direction we should move this panel from to oppose the show state..
            Vector2 direction = Vector2.zero;

            switch (transition.Style)
            {
                case TransitionStyles.UpLeft: direction = new Vector2(-sizeRatio.x, sizeRatio.y); break;
                case TransitionStyles.Up: direction = new Vector2(0, sizeRatio.y); break;
                case TransitionStyles.UpRight: direction = new Vector2(sizeRatio.x, sizeRatio.y); break;
                case TransitionStyles.Left: direction = new Vector2(-sizeRatio.x, 0); break;
                case TransitionStyles.Right: direction = new Vector2(sizeRatio.x, 0); break;
                case TransitionStyles.DownLeft: direction = new Vector2(-sizeRatio.x, -sizeRatio.y); break;
                case TransitionStyles.Down: direction = new Vector2(0, -sizeRatio.y); break;
                case TransitionStyles.DownRight: direction = new Vector2(sizeRatio.x, -sizeRatio.y); break;
            }

            hideMin = showMin + direction;
            hideMax = showMax + direction;
        }

    }
}
