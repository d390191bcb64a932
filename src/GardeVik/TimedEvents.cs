/*
 * FireEvents invokes every configured UnityEvent, firing those with a positive Delay through
 * RunDelayed after that many seconds and the rest at once. Null events are skipped. OnEnable
 * triggers it when RunOnEnable is set.
 */
using UnityEngine;
using UnityEngine.Events;
using GardeVik;

namespace GardeVik
{
	public class TimedEvents : MonoBehaviour
	{
		[System.Serializable]
		public class TimedEvent
		{
			public UnityEvent Event;
			[Range(0, 60)]
			public float Delay = 1f;
		}
		public TimedEvent[] Events;
		public bool RunOnEnable = true;

		private void OnEnable()
		{
			if (RunOnEnable)
			{
				FireEvents();
			}
		}

		public void FireEvents()
		{
			for (int i = 0; i < Events.Length; i++)
			{
				var e = Events[i];
				if (e.Delay > 0)
				{
					this.RunDelayed(() =>
					{
						if (e.Event != null) e.Event.Invoke();
					}, e.Delay);
				}
				else if (e.Event != null)
				{
					e.Event.Invoke();
				}
			}
		}
	}
}
