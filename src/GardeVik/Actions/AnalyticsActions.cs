/*
 * Sends an analytics custom event with the given name and no parameters, and does nothing when the
 * name is null or empty.
 */
using UnityEngine;
using UnityEngine.Analytics;

namespace GardeVik.Actions
{
    [CreateAssetMenu]
    public class AnalyticsActions : ScriptableObject
    {
        public void CustomEvent(string customEventName)
        {
            if (!string.IsNullOrEmpty(customEventName))
            {
                Analytics.CustomEvent(customEventName, null);
            }
        }
    }
}
