/*
 * Starts every AnimateBase under this object whose tag equals TriggerTag, or all of them when it
 * is empty, spacing their starts by StaggerTime.
 */
using System;
using UnityEngine;
using GardeVik.Animation;

namespace GardeVik.Animation
{
    public class AnimateActions : MonoBehaviour
    {
        [Range(0.0f, 1f)]
        public float StaggerTime;
        public string TriggerTag = string.Empty;

        public void TriggerChildAnimations()
        {
            AnimateBase.StartChildAnimationsWithTag(transform, TriggerTag, StaggerTime);
        }
    }
}
