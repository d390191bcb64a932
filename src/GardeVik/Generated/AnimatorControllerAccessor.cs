/*
 * Caches the Animator on this object at first access; a missing or destroyed Animator reads as
 * null, so the lookup runs again next time.
 */
using UnityEngine;

namespace GardeVik.Generated
{
	public class AnimatorControllerAccessor : MonoBehaviour
	{
		Animator attachedAnimator = null;
		public Animator AttachedAnimator
		{
			get
			{
				if (attachedAnimator == null)
				{
					attachedAnimator = GetComponent<Animator>();
				}

				return attachedAnimator;
			}
		}
	}
}
