/*
 * Reports whether a value differs from the one passed on the previous call. The generic, bool and
 * float trackers share the same logic. The first call only records its value and returns false.
 */
using UnityEngine;

namespace GardeVik
{
    public class ChangeTracker<T> where T : struct
    {
        T currentValue;
        bool wasSet = false;

        public ChangeTracker()
        {

        }

        public bool Changed(T newValue)
        {
            // e.g. Changed(3) returns false, Changed(3) false again, then Changed(5) true.
            bool changed = !newValue.Equals(currentValue) && wasSet;
            currentValue = newValue;
            wasSet = true;
            return changed;
        }
    }

    public class ChangeTrackerBool
    {
        bool currentValue;
        bool wasSet = false;

        public ChangeTrackerBool()
        {

        }

        public bool Changed(bool newValue)
        {
            bool changed = newValue != currentValue && wasSet;
            currentValue = newValue;
            wasSet = true;
            return changed;
        }
    }

    public class ChangeTrackerFloat
    {
        float currentValue;
        bool wasSet = false;

        public ChangeTrackerFloat()
        {

        }

        public bool Changed(float newValue)
        {
            // Float != treats NaN as changed on every call, whereas in the generic tracker
            // NaN.Equals(NaN) is true.
            bool changed = newValue != currentValue && wasSet;
            currentValue = newValue;
            wasSet = true;
            return changed;
        }
    }
}
