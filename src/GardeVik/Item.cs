using UnityEngine;
using UnityEngine.Events;

namespace GardeVik
{
    [AddComponentMenu("GardeVik/Items/Item")]
    public class Item : Mountable
	{
        public float HandleThickness = 0.5f;

		// Folks starting out might hook into this in the inspector, but we should
		// strongly rather for users to use the custom events defined in sub-classes
		// of the Mountable object.

		public UnityEvent OnMounted;
		public UnityEvent OnUnmounted;

		#region Fields and Properties

		public Handle Handle
		{
			get;
			private set;
		}
		#endregion

		#region Protected Methods

		protected override void OnToggleMounted(bool attached)
		{
			if (attached)
			{
				if (OnMounted != null)
				{
					OnMounted.Invoke();
				}
			}
			else
			{
				if (OnUnmounted != null)
				{
					OnUnmounted.Invoke();
				}
			}
		}

		protected override void OnMountTo(Mount mount)
		{
			if (mount == null)
			{
				transform.parent = null;
				return;
			}

			Handle handle = Handle;

			transform.parent = mount.transform;
			transform.localPosition = handle.transform.InverseTransformPoint(transform.position);
			transform.localRotation = Quaternion.Inverse(handle.transform.localRotation);
		}
		#endregion

		#region Runtime Methods

		void Awake()
		{
			Handle = GetComponentInChildren<Handle>();
		}
		#endregion
    }
}
