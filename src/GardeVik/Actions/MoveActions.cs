/*
 * Moves the object by Offset over Duration, shaping the motion with Curve and passing UpdateMode
 * to the transition.
 */
using UnityEngine;

namespace GardeVik.Actions
{
    public class MoveActions : MonoBehaviour
    {
        public UpdateModes UpdateMode;
        public Vector3 Offset = Vector3.zero;
        [Range(0.1f, 30)]
        public float Duration = 1;
        public AnimationCurve Curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public void TriggerMove()
        {
            // The start is captured once per trigger, so each call moves a further Offset from
            // wherever the object is at that moment.
            Vector3 startPosition = transform.position;

            this.BeginTransition(t =>
            {
                transform.position = startPosition + Offset * Curve.Evaluate(t.Progress);
            }, Duration, UpdateMode);
        }
    }
}
