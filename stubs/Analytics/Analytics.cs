// Stand-in for Unity Analytics: each custom event is recorded and printed on one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>The events sent so far, with their parameters (empty when none were given).</summary>
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static void CustomEvent(string customEventName) { CustomEvent(customEventName, null); }
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			eventData = eventData ?? new Dictionary<string, object>();
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			Console.WriteLine("Analytics: " + customEventName + string.Concat(eventData.Select(p => " " + p.Key + "=" + p.Value)));
		}
	}
}

namespace UnityEngine
{
	public static partial class Host
	{
		static partial void ResetAnalytics() { Analytics.Analytics.Sent.Clear(); }
	}
}
