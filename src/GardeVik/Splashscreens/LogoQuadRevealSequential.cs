namespace GardeVik.Splashscreens
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Reveals every child MeshRenderer one after another, scaling each by RevealCurve. Quad i
    /// starts at i * StaggerDuration / count seconds, so 8 quads over 2 s start every 0.25 s.
    /// </summary>
    public class LogoQuadRevealSequential : MonoBehaviour
    {
        /// <summary>
        /// Random leaves the shuffled order unsorted. Every other value sorts by world position, so
        /// "in" and "out" are measured from the world origin, not from this object.
        /// </summary>
        public enum Directions
        {
            Random,
            Right,
            Left,
            Up,
            Down,
            OutX,
            InX,
            OutY,
            InY,
            OutRadial,
            InRadial,
            MAX
        }

        public enum RevealStyles
        {
            Zoom,
            ZoomX,
            ZoomY
        }

        /// <summary>
        /// Reveal style for the letters.
        /// </summary>
        public RevealStyles RevealStyle;

        /// <summary>
        /// Reveal direction for the quads.
        /// </summary>
        public Directions Direction;

        /// <summary>
        /// Apply the reveal position offset curves
        /// </summary>
        public bool UsePositionCurves;

        /// <summary>
        /// The audio source that triggers this logo, if any, so we can refrain from starting until it goes off
        /// or 2 seconds has passed.  This is to handle animations dropping frames while loading data and such.
        /// </summary>
        public AudioSource WaitForStinger;

        public UnityEvent OnComplete;

        private MeshRenderer[] Quads = null;
        private Vector3[] QuadPositions = null;

        private float startTime = 0;
        private bool animationStarted = false;
        private bool completed = false;

        /// <summary>
        /// Position offsets for each quad as they reveal horizontal movement.
        /// </summary>
        public AnimationCurve PositionCurveX = AnimationCurve.Linear(0, 0, 1, 0);

        /// <summary>
        /// Position offsets for each quad as they reveal vertical movement.
        /// </summary>
        public AnimationCurve positionCurveY = AnimationCurve.Linear(0, 0, 1, 0);

        /// <summary>
        /// Total animation duration.  Quads will reveal one after another over the
        /// period specified.
        /// </summary>
        [Range(0, 5)]
        public float StaggerDuration = 2;

        /// <summary>
        /// The amount of time each individual quad will take to flip, from 0 to 1 scale.
        /// </summary>
        [Range(0.1f, 1)]
        public float FlipDuration = 0.25f;

        /// <summary>
        /// After all quads are revealed, the amount of time to hold it open before telling the manager the animation is over.
        /// </summary>
        [Range(0, 3)]
        public float HoldDuration = 1;

        /// <summary>
        /// The logo reveal can apply one of a key set of effects to each quad to reveal it.
        /// </summary>
        public AnimationCurve RevealCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        /// <summary>
        /// Play automatically on start, otherwise wait for a manual trigger.
        /// </summary>
        public bool PlayOnAwake = true;

        /// <summary>
        /// Swaps two array slots in place. Only the shuffle uses it.
        /// </summary>
        private void Swizzle(ref MeshRenderer a, ref MeshRenderer b)
        {
            MeshRenderer temp = a;
            a = b;
            b = temp;
        }

        private void Start()
        {
            // Get all quads, not enabled at start.
            Quads = GetComponentsInChildren<MeshRenderer>();
            // The quads stay hidden until LateUpdate has scaled them, so none flashes at full size
            // first.
            foreach (var quad in Quads) quad.enabled = false;


            // If we have a sound to wait for, don't start animating yet.
            if (WaitForStinger != null) return;
            
            // Start the animations.
            if (PlayOnAwake) PlayAnimation();
        }

        /// <summary>
        /// Start the animation if not started already.
        /// </summary>
        public void PlayAnimation()
        {
            if (animationStarted) return;
            animationStarted = true;
            // Timing counts from level-load time. With a stinger, the start is moved back by the
            // clip's play position so the reveal stays in step with the audio.
            startTime = Time.timeSinceLevelLoad;

            // This time is used to track process, but if there's a stinger going off we wait for it to trigger and calculate animation from there.
            if (WaitForStinger != null) startTime -= WaitForStinger.time;

            // Scramble the order.
            int quadCount = Quads.Length;
            // The shuffle matters because Array.Sort is not stable. Quads sharing a sort key, such
            // as one column under Right, start in random order. For Random it is the whole
            // ordering.
            for (int i = 0; i < quadCount; ++i) Swizzle(ref Quads[UnityEngine.Random.Range(0, quadCount)], ref Quads[UnityEngine.Random.Range(0, quadCount)]);

            // Sort the order based on the reveal direction.
            switch (Direction)
            {
                case Directions.Right: Array.Sort(Quads, SortRight); break;
                case Directions.Left: Array.Sort(Quads, SortLeft); break;
                case Directions.Up: Array.Sort(Quads, SortUp); break;
                case Directions.Down: Array.Sort(Quads, SortDown); break;
                case Directions.OutX: Array.Sort(Quads, SortOutX); break;
                case Directions.InX: Array.Sort(Quads, SortInX); break;
                case Directions.OutY: Array.Sort(Quads, SortOutY); break;
                case Directions.InY: Array.Sort(Quads, SortInY); break;
                case Directions.OutRadial: Array.Sort(Quads, SortOutRadial); break;
                case Directions.InRadial: Array.Sort(Quads, SortInRadial); break;
            }

            // Initial positions
            QuadPositions = new Vector3[Quads.Length];
            // Positions are captured after sorting so index i matches Quads[i]. They are captured
            // before any curve offset, so offsets apply to the rest position instead of
            // accumulating.
            for (int i = 0; i < Quads.Length; i++) QuadPositions[i] = Quads[i].transform.position;
        }

        private void LateUpdate()
        {
            float elapsed = Time.timeSinceLevelLoad - startTime;

            // Need to wait until we've received a trigger to actually start the animation.
            if (!animationStarted)
            {
                if (WaitForStinger != null)
                {
                    // Before start, elapsed counts from level load. The reveal begins when the
                    // stinger starts playing or 2 s after load, whichever comes first.
                    if (WaitForStinger.time > 0 || elapsed > 2f) PlayAnimation();
                }
                return;
            }

            float increment = StaggerDuration / Quads.Length;
            float progress = 0;
            for (int i = 0; i < Quads.Length; ++i)
            {
                MeshRenderer quad = Quads[i];
                if (quad != null)
                {
                    // This is per-quad flip progress from 0 to 1. Example: increment 0.25 and
                    // FlipDuration 0.25 put quad 3 at (0.875 - 0.75) / 0.25 = 0.5 when elapsed is
                    // 0.875.
                    float progressClamped = Mathf.Clamp01((elapsed - progress) / FlipDuration);

                    switch (RevealStyle)
                    {
                        case RevealStyles.Zoom: quad.transform.localScale = Vector3.one * RevealCurve.Evaluate(progressClamped); break;
                        case RevealStyles.ZoomX: quad.transform.localScale = new Vector3(RevealCurve.Evaluate(progressClamped), 1, 1); break;
                        case RevealStyles.ZoomY: quad.transform.localScale = new Vector3(1, RevealCurve.Evaluate(progressClamped), 1); break;
                    }

                    if (UsePositionCurves)
                    {
                        Vector3 pos = QuadPositions[i];
                        // Offsets are added to the captured position, so a curve ending at 0
                        // leaves the quad where it was placed.
                        quad.transform.position = new Vector3(pos.x + PositionCurveX.Evaluate(progressClamped), pos.y + positionCurveY.Evaluate(progressClamped), pos.z);
                    }

                    // Progress only advances for non-null quads, so a destroyed quad leaves no gap
                    // in the timing.
                    progress += increment;

                    // The quad is enabled after its scale is set, so its first rendered frame
                    // already uses the curve.
                    if (!quad.enabled) quad.enabled = true;
                }
            }

            // The last quad starts by StaggerDuration, then flips, then holds. With the defaults
            // that is 2 + 0.25 + 1 = 3.25 s.
            if (elapsed > StaggerDuration + FlipDuration + HoldDuration) FireSplashComplete();
        }

        private void FireSplashComplete()
        {
            // The end condition stays true every frame afterwards, so this flag limits OnComplete
            // to one call.
            if (!completed)
            {
                if (OnComplete != null) OnComplete.Invoke();
                completed = true;
            }
        }

        #region sorting curves

        private int SortRight(MeshRenderer a, MeshRenderer b) { return a.transform.position.x.CompareTo(b.transform.position.x); }
        private int SortLeft(MeshRenderer a, MeshRenderer b) { return b.transform.position.x.CompareTo(a.transform.position.x); }
        private int SortUp(MeshRenderer a, MeshRenderer b) { return a.transform.position.y.CompareTo(b.transform.position.y); }
        private int SortDown(MeshRenderer a, MeshRenderer b) { return b.transform.position.y.CompareTo(a.transform.position.y); }
        private int SortOutX(MeshRenderer a, MeshRenderer b) { return Mathf.Abs(a.transform.position.x).CompareTo(Mathf.Abs(b.transform.position.x)); }
        private int SortInX(MeshRenderer a, MeshRenderer b) { return Mathf.Abs(b.transform.position.x).CompareTo(Mathf.Abs(a.transform.position.x)); }
        private int SortOutY(MeshRenderer a, MeshRenderer b) { return Mathf.Abs(a.transform.position.y).CompareTo(Mathf.Abs(b.transform.position.y)); }
        private int SortInY(MeshRenderer a, MeshRenderer b) { return Mathf.Abs(b.transform.position.y).CompareTo(Mathf.Abs(a.transform.position.y)); }
        private int SortOutRadial(MeshRenderer a, MeshRenderer b) { return a.transform.position.sqrMagnitude.CompareTo(b.transform.position.sqrMagnitude); }
        private int SortInRadial(MeshRenderer a, MeshRenderer b) { return b.transform.position.sqrMagnitude.CompareTo(a.transform.position.sqrMagnitude); }

        #endregion

    }
}
