/*
 * Invokes OnAfterFrames once, in the first LateUpdate that comes at least WaitFrames frames after
 * Start.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Splashscreens
{
	public class ExecuteAfterFrames : MonoBehaviour
	{
		public UnityEvent             OnAfterFrames;
			
		[Range(0, 60)]
		public int                    WaitFrames              = 5;
		
		int                           startFrame;
		
		bool                          wasFired;

		void Start()
		{
			startFrame = Time.frameCount;
		}

		void LateUpdate()
		{
			// Start at frame 100 with 5 wait frames fires at frame 105, while 0 wait frames fires
			// in the same frame as Start.
			if (wasFired == false && Time.frameCount - startFrame >= WaitFrames)
			{
				if (OnAfterFrames != null)
				{
					OnAfterFrames.Invoke();
				}

				wasFired = true;
			}
		}
	}
}
