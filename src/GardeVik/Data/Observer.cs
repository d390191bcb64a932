/*
 * Binds MonoBehaviours to a DataSource so that OnChange runs when that source notifies
 * subscribers. Each observer subscribes in Awake and unsubscribes in OnDestroy, and both steps are
 * skipped when no source is assigned. Subclasses supply the source through the DataSource property
 * and react in OnChange, either by firing OnTrue or OnFalse for a bool or by firing the UnityEvent
 * at the int value's index.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Data
{
    public abstract class Observer<T> : MonoBehaviour
    {
        public abstract DataSource<T> DataSource { get; }

        void Awake()
        {
            if (DataSource != null)
            {
                DataSource.Subscribe(OnChange, true);
            }
        }

        void OnDestroy()
        {
            if (DataSource != null)
            {
                // Removing the same OnChange delegate that Awake added keeps the source from
                // calling back into a destroyed observer.
                DataSource.Unsubscribe(OnChange);
            }
        }

        public virtual void OnChange() { }
    }

    public class BasicBoolObserver : Observer<bool>
    {
        public BoolDataSource _DataSource;

        public override DataSource<bool> DataSource { get { return _DataSource; } }

        public UnityEvent OnFalse;
        public UnityEvent OnTrue;

        public override void OnChange()
        {
            if (DataSource.Value)
            {
                if (OnTrue != null)
                {
                    OnTrue.Invoke();
                }
            }
            else
            {
                if (OnFalse != null)
                {
                    OnFalse.Invoke();
                }
            }
        }
    }

    public class BoolObserver : Observer<bool>
    {
        /// <summary>
        /// Inherits the empty OnChange, so it subscribes to the source but reacts to nothing unless
        /// a subclass overrides OnChange.
        /// </summary>
        public BoolDataSource _DataSource;
        public override DataSource<bool> DataSource { get { return _DataSource; } }
    }

    public class IntObserver : Observer<int>
    {
        public IntDataSource _DataSource;
        public override DataSource<int> DataSource { get { return _DataSource; } }

        public UnityEvent[] OnValues;

        public override void OnChange()
        {
            int value = DataSource.Value;

            // Only values from 0 to OnValues.Length - 1 fire anything. With three events, a value
            // of 2 fires OnValues[2], while 3 or -1 fires nothing.
            if (value >= 0 && value < OnValues.Length && OnValues[value] != null)
            {
                OnValues[value].Invoke();
            }
        }
    }
}
