/*
 * Turns the curve value into a float between MinValue and MaxValue and passes it to OnUpdate
 * listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Animation
{
    public class AnimateFloat : AnimateBase
    {

        [Serializable]
        public class UnityEventFloat : UnityEvent<float> { }

        public float MinValue;
        public float MaxValue = 1.0f;
        public UnityEventFloat OnUpdate;

        #region Public Methods

        override protected void OnAnimateValue(float value)
        {
            if (OnUpdate != null)
            {
                // Mathf.Lerp clamps the curve value to 0..1; e.g. Min 10, Max 20 and value 0.25
                // invoke with 12.5.
                OnUpdate.Invoke(Mathf.Lerp(MinValue, MaxValue, value));
            }
        }
        #endregion
    }
}
