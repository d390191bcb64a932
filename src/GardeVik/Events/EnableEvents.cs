/*
 * Fires the inspector-assigned _OnEnable and _OnDisable UnityEvents whenever Unity enables or
 * disables this component or its GameObject, and skips an event left null.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Events
{
    public class EnableEvents : MonoBehaviour
    {
        public UnityEvent _OnEnable;
        public UnityEvent _OnDisable;

        void OnEnable()
        {
            if (_OnEnable != null)
            {
                _OnEnable.Invoke();
            }
        }

        void OnDisable()
        {
            if (_OnDisable != null)
            {
                _OnDisable.Invoke();
            }
        }
    }
}
