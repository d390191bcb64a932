/*
 * Writes localScale from the curve value on the axes chosen by ScaleMask, replacing any scale set
 * before.
 */
using UnityEngine;

namespace GardeVik.Animation
{
    public class AnimateScale : AnimateBase
    {
        public Vector3 ScaleMask = Vector3.one;

        TransitionInstance transitionInstance;

        #region Public Methods

        override protected void OnAnimateValue(float value)
        {
            // Masked axes take the value and unmasked ones stay 1; e.g. mask (1,0,1) with value
            // 0.5 gives (0.5, 1, 0.5).
            transform.localScale = new Vector3(1f - ScaleMask.x + ScaleMask.x * value, 1f - ScaleMask.y + ScaleMask.y * value, 1f - ScaleMask.z + ScaleMask.z * value);
        }
        #endregion
    }
}
