/*
 * Checks that each TimedEvents entry fires after its own delay once the object is enabled, that a
 * component with RunOnEnable off fires only when FireEvents is called, and that EnableEvents
 * reports enable and disable.
 */
using System.Collections.Generic;
using GardeVik;
using GardeVik.Events;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
	public class EventTests : World
	{
		[Fact]
		public void TimedAndEnableEventsFireFromTheirObject()
		{
			var log = new List<string>();
			var go = new GameObject("Events");
			go.SetActive(false);
			var timed = go.AddComponent<TimedEvents>();
			timed.Events = new TimedEvents.TimedEvent[3];
			float[] delays = { 0.5f, 0, 1 };
			for (int i = 0; i < 3; i++)
			{
				// Declared inside the loop, so each listener captures its own label rather than
				// the last one.
				string name = "after " + delays[i];
				timed.Events[i] = new TimedEvents.TimedEvent { Delay = delays[i], Event = new UnityEvent() };
				timed.Events[i].Event.AddListener(() => log.Add(name));
			}
			var manual = go.AddComponent<TimedEvents>();
			manual.RunOnEnable = false;
			manual.Events = new[] { new TimedEvents.TimedEvent { Delay = 0, Event = new UnityEvent() } };
			manual.Events[0].Event.AddListener(() => log.Add("manual"));
			var enable = go.AddComponent<EnableEvents>();
			enable._OnEnable.AddListener(() => log.Add("enabled"));
			enable._OnDisable.AddListener(() => log.Add("disabled"));

			go.SetActive(true);
			// A delay of 0 fires during activation itself, ahead of the EnableEvents callback
			// added after it.
			Assert.Equal(new[] { "after 0", "enabled" }, log);
			Host.Run(0.45f);
			Assert.Equal(2, log.Count);
			Host.Run(0.1f);
			Assert.Equal("after 0.5", log[2]);
			Host.Run(0.5f);
			Assert.Equal("after 1", log[3]);
			manual.FireEvents();
			enable.enabled = false;
			Assert.Equal(new[] { "manual", "disabled" }, log.GetRange(4, 2));
		}
	}
}
