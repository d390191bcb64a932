/*
 * Provides callback delegate types and cached yield instructions that coroutines reuse. The two
 * helpers must be run with StartCoroutine: one calls back after the next physics step plus one
 * frame, the other at the end of the current frame.
 */
using UnityEngine;
using System.Collections;

namespace GardeVik
{
    public delegate void CallbackHandler();
    public delegate void DelayedCallback();
    public delegate void TransitionCallback(TransitionInstance transition);

    public static class Delegates
    {
        public static readonly WaitForFixedUpdate WaitForFixedUpdate = new WaitForFixedUpdate();
        public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForSeconds WaitForNextFrame = null;

		public static
        IEnumerator WaitForPhysicsUpdateThen(CallbackHandler callback)
        {
            yield return WaitForFixedUpdate;
            // Yielding null makes the coroutine wait one frame.
            yield return WaitForNextFrame;
            callback();
        }

        public static
        IEnumerator WaitForEndOfFrameThen(CallbackHandler callback)
        {
            yield return WaitForEndOfFrame;
            callback();
        }
    }
}
