/*
 * Runs per-frame callbacks that track timed progress, for animations and delayed actions.
 * Transition is an auto-created singleton holding the active TransitionInstance list and a stack
 * of reset instances for reuse. Begin initialises an instance, runs its first step at once, and
 * lists it only if it is not yet done. Update, FixedUpdate and LateUpdate each step the instances
 * of their mode and return finished ones to the pool. An instance whose owner is null or destroyed
 * ends without calling its callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GardeVik
{
	public enum UpdateModes { Update, FixedUpdate, LateUpdate }

	[Singleton("Transition Manager", SingletonFlags.AutoGenerate)]
	public class Transition : Singleton<Transition>
	{
		List<TransitionInstance> Transitions = new List<TransitionInstance>();
		Stack<TransitionInstance> TransitionPool = new Stack<TransitionInstance>();

		public static TransitionInstance GetInstance()
		{
			return Instance._GetInstance();
		}

		TransitionInstance _GetInstance()
		{
			if (TransitionPool.Count > 0)
				return TransitionPool.Pop();
			return new TransitionInstance();
		}

		static void FreeInstance(TransitionInstance t)
		{
			Instance._FreeInstance(t);
		}

		void _FreeInstance(TransitionInstance t)
		{
			t._InternalReset();
			int index = Transitions.IndexOf(t);
			if (index >= 0)
				Transitions.RemoveAtFast(index);

			// The pool check keeps an instance that is freed twice from being pushed twice and
			// handed out to two users.
			if (!TransitionPool.Contains(t))
				TransitionPool.Push(t);
		}

		public void DebugStats()
		{
			Debug.Log(string.Format("Transition Size: {0}\nTransition Pool Size: {1}", Transitions.Count, TransitionPool.Count));
		}

		void _AddAndStart(TransitionInstance instance)
		{
			// The first step runs immediately, so a transition that is already complete never
			// enters the list.
			if (!instance._InternalUpdate())
				Transitions.Add(instance);
		}

		//==============================================================================================
		// Delayed Callback
		//==============================================================================================

		public static void BeginDelayed(Component owner, DelayedCallback callback, float duration, UpdateModes updateMode, bool realtime)
		{
			Instance._Begin(owner, t => { if (t.IsComplete) callback(); }, duration, updateMode, realtime);
		}

		public static void RunNextFrame(Component owner, DelayedCallback callback)
		{
			// With a 0.001 second duration, the immediate first step sits at progress 0, and the
			// next step with any time passed completes it.
			BeginDelayed(owner, callback, 0.001f, UpdateModes.Update, true);
		}

		public static void RunAfterFrames(Component owner, DelayedCallback callback, int afterFrameCount)
		{
			// counter counts every step, including the immediate one at begin, and forces
			// completion once it exceeds afterFrameCount: with 2, the callback runs on the third
			// step. The 60 second duration is only an upper limit, and reaching it also runs the
			// callback.
			int counter = 0;
			Instance._Begin(owner, t => {
				counter++;
				if (t.IsComplete)
				{
					callback();
				}
				else if (counter > afterFrameCount)
				{
					// _InternalCompleteNow re-enters _InternalUpdate, which calls this lambda
					// again with IsComplete set. The callback runs there, and the outer step then
					// reports completion.
					t._InternalCompleteNow();
				}
			},
			60, UpdateModes.Update, true);
		}

		//==============================================================================================
		// Generic callback
		//==============================================================================================
		
		public static TransitionInstance Begin(Component owner, TransitionCallback callback, float duration, UpdateModes updateMode, bool realtime)
		{
			return Instance._Begin(owner, callback, duration, updateMode, realtime);
		}

		public TransitionInstance _Begin(Component owner, TransitionCallback callback, float duration, UpdateModes updateMode, bool realtime)
		{
			TransitionInstance t = GetInstance();
			t._InternalInitialize(owner, callback, duration, updateMode, realtime);

			_AddAndStart(t);
			return t;
		}

		public static void Kill(TransitionInstance t)
		{
			Instance._Kill(t);
		}

		public void _Kill(TransitionInstance t)
		{
			if (t == null)
				return;

			// Frees without a final callback, unlike _CompleteNow.
			FreeInstance(t);
		}

		public static void CompleteNow(TransitionInstance t)
		{
			Instance._CompleteNow(t);
		}

		public void _CompleteNow(TransitionInstance t)
		{
			if (t == null)
				return;

			t._InternalCompleteNow();
			FreeInstance(t);
		}

		void Update()
		{
			for (int i = Transitions.Count - 1; i >= 0; i--)
			{
				TransitionInstance t = Transitions[i];
				if (t.UpdateMode != UpdateModes.Update)
					continue;

				if (t._InternalUpdate())
					FreeInstance(t);
			}
		}

		void FixedUpdate()
		{
			for (int i = Transitions.Count - 1; i >= 0; i--)
			{
				TransitionInstance t = Transitions[i];
				if (t.UpdateMode != UpdateModes.FixedUpdate)
					continue;
				
				if (t._InternalUpdate())
					FreeInstance(t);
			}
		}

		void LateUpdate()
		{
			for (int i = Transitions.Count - 1; i >= 0; i--)
			{
				TransitionInstance t = Transitions[i];
				if (t.UpdateMode != UpdateModes.LateUpdate)
					continue;
				
				if (t._InternalUpdate())
					FreeInstance(t);
			}
		}

		void OnApplicationQuit()
		{
			for (int i = Transitions.Count - 1; i >= 0; i--)
				Transitions[i].CompleteNow();
		}
	}

	public static class TransitionExtension
	{
		public static TransitionInstance BeginTransition(this Component self, TransitionCallback callback, float duration = 1f, UpdateModes updateMode = UpdateModes.Update, bool realtime = false)
		{
			return Transition.Begin(self, callback, duration, updateMode, realtime);
		}

		public static void RunDelayed(this Component self, DelayedCallback callback, float delay = 1f, UpdateModes updateMode = UpdateModes.Update, bool realtime = false)
		{
			Transition.BeginDelayed(self, callback, delay, updateMode, realtime);
		}

		public static void RunNextFrame(this Component self, DelayedCallback callback)
		{
			Transition.RunNextFrame(self, callback);
		}

		public static void RunAfterFrames(this Component self, DelayedCallback callback, int afterFrameCount)
		{
			Transition.RunAfterFrames(self, callback, afterFrameCount);
		}
	}

	public class TransitionInstance
	{
		/// <summary>
		/// Counts how many times this pooled object has been initialised; _InternalReset leaves it
		/// untouched.
		/// </summary>
		public int initCount;
		public Component Owner;
		public TransitionCallback Callback;
		public float Duration = 1f;
		public UpdateModes UpdateMode;
		public bool Realtime;
		
		public float Elapsed;
		public float PreviousElapsed;
		public bool IsComplete;		

		public float Progress { get { return Mathf.Clamp01(Elapsed / Duration); } }
		public float PreviousProgress { get { return Mathf.Clamp01(PreviousElapsed / Duration); } }

		float deltaTime
		{
			// Each step adds at most 0.1 seconds, so a long frame cannot jump a transition far
			// ahead.
			get { return Mathf.Min(0.1f, (Realtime ? Time.unscaledDeltaTime : Time.deltaTime)); }
		}

		public bool JustCrossed(float progress)
		{
			// True on the step where progress passes the given point: a step from 0.4 to 0.6
			// crosses 0.5.
			return PreviousProgress <= progress && Progress > progress;
		}

		public void CompleteNow()
		{
			Transition.CompleteNow(this);
		}

		public void Kill()
		{
			Transition.Kill(this);
		}

		public void _InternalInitialize(Component Owner, TransitionCallback Callback, float Duration, UpdateModes UpdateMode, bool Realtime)
		{
			initCount++;

			this.Owner = Owner;
			this.Callback = Callback;
			this.Duration = Mathf.Max(0.001f, Duration);
			this.UpdateMode = UpdateMode;
			this.Realtime = Realtime;

			// Starting one delta below zero makes the immediate first step land at elapsed 0 and
			// progress 0: with a 0.016 delta, -0.016 plus 0.016 gives 0.
			this.Elapsed = -deltaTime;
		}

		public bool _InternalUpdate()
		{
			if (Owner == null)
				return true;

			Elapsed += deltaTime;

			IsComplete = Progress >= 1;

			Callback(this);

			// PreviousElapsed is recorded after the callback, so during the callback it still
			// holds the previous step's time.
			PreviousElapsed = Elapsed;

			return IsComplete;
		}

		public void _InternalReset()
		{
			Owner = null;
			Callback = null;
			Duration = 1f;
			Realtime = false;

			Elapsed = 0f;
			PreviousElapsed = 0f;
			IsComplete = false;
		}

		public void _InternalCompleteNow()
		{
			if (Callback != null && !IsComplete)
			{
				// Setting both times to Duration makes the forced step report progress 1, and
				// JustCrossed reports no crossing below 1 on it.
				Elapsed = PreviousElapsed = Duration;
				_InternalUpdate();
			}
		}
	}
}
