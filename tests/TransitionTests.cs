/*
 * Drives owner-bound transitions and frame-delayed callbacks through stepped frames, checking
 * where each fires within a frame, what progress it sees and when it stops. Probe logs its own
 * FixedUpdate and LateUpdate, so the other entries can be placed between them.
 */
using System.Collections.Generic;
using GardeVik;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class TransitionTests : World
	{
		/// <summary>An owner that notes its own FixedUpdate and LateUpdate, to place callbacks in the frame.</summary>
		class Probe : MonoBehaviour
		{
			public List<string> Log = new List<string>();
			void FixedUpdate() { Log.Add("fixed"); }
			void LateUpdate() { Log.Add("late"); }
		}

		[Fact]
		public void TransitionsRunInTheirModeToCompletionAndDelegatesCallBack()
		{
			var probe = new GameObject("Owner").AddComponent<Probe>();
			var log = probe.Log;
			Host.Step();

			var progress = new List<float>();
			int crossed = 0;
			// Progress starts at 0 at the begin call. Each step then adds 5/12, so for 0.04 s a
			// frame is 1/60 s.
			TransitionInstance update = probe.BeginTransition(t => { progress.Add(t.Progress); if (t.JustCrossed(0.5f)) crossed++; }, 0.04f);
			probe.BeginTransition(t => log.Add("F" + (t.IsComplete ? "!" : "")), 0.04f, UpdateModes.FixedUpdate, true);
			TransitionInstance late = probe.BeginTransition(t => log.Add("L"), 0.04f, UpdateModes.LateUpdate);
			probe.RunNextFrame(() => log.Add("next"));
			probe.RunAfterFrames(() => log.Add("after3"), 3);
			probe.StartCoroutine(Delegates.WaitForPhysicsUpdateThen(() => log.Add("physics")));
			probe.StartCoroutine(Delegates.WaitForEndOfFrameThen(() => log.Add("end")));
			log.Clear();

			Host.Step();
			Assert.Equal(new[] { "fixed", "F", "next", "late", "L", "end" }, log);
			Assert.Equal(Host.FrameTime, update.Elapsed, 5);
			Host.Step(2);
			Assert.Equal(new[] { 0, 0.4167f, 0.8333f, 1 }, progress.ConvertAll(p => (float)System.Math.Round(p, 4)));
			// Only the step from 0.4167 to 0.8333 passes 0.5, so JustCrossed fires once.
			Assert.Equal(1, crossed);
			Assert.Equal(new[] { "fixed", "F!", "after3", "late", "L" }, log.GetRange(log.Count - 5, 5));
			Assert.InRange(log.IndexOf("physics"), 2, log.IndexOf("after3"));
			Host.Step();
			Assert.Equal(4, progress.Count);

			var completed = new List<float>();
			TransitionInstance complete = probe.BeginTransition(t => completed.Add(t.IsComplete ? t.Progress : -1), 5);
			TransitionInstance killed = probe.BeginTransition(t => completed.Add(99), 5);
			// The finished instance is handed out again, so an old reference can point at a new
			// transition.
			Assert.Same(late, complete);
			complete.CompleteNow();
			// -1 and 99 come from the two begin calls. CompleteNow adds one last call at progress
			// 1, and nothing follows it.
			Assert.Equal(new[] { -1f, 99, 1 }, completed);
			killed.Kill();
			Host.Step(3);
			Assert.Equal(3, completed.Count);
		}

		[Fact]
		public void TransitionsStopWithTheirOwnerAndRunAfterFramesNeverRunsAtOnce()
		{
			var owner = new GameObject("Owner").AddComponent<Probe>();
			int calls = 0, after = 0;
			owner.BeginTransition(t => calls++, 1);
			owner.RunAfterFrames(() => after++, 1);
			Assert.Equal(0, after);
			Host.Step();
			Assert.Equal(new[] { 2, 1 }, new[] { calls, after });

			Object.Destroy(owner.gameObject);
			Host.Step(2);
			// Destroy takes effect later, so one more call lands before the owner is gone; after
			// that the count stays at 3.
			Assert.Equal(3, calls);
		}
	}
}
