using UnityEngine;
using System.Collections.Generic;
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
                Analytics.CustomEvent(customEventName, (IDictionary<string, object>)null);
            }
        }
    }
}
