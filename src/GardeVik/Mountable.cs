/*
 * The mountable side of the two-way link with Mount; setting MountedTo updates the mount's Holding
 * and runs the subclass hooks.
 */
using UnityEngine;

namespace GardeVik
{
    public class Mountable : MonoBehaviour
    {
        private Mount mountedTo = null;
        private bool isMounted = false;

        public Mount MountedTo
        {
            get { return mountedTo; }
            set
            {
                if (value == mountedTo)
                    return;

                if (mountedTo != null)
                {
                    Mount oldTo = mountedTo;
                    // The field is cleared before the old mount is updated, so the mount's
                    // reentrant MountedTo = null call finds no change and returns.
                    mountedTo = null;
                    oldTo.Holding = null;
                }

                mountedTo = value;

                if (mountedTo != null)
                {
                    mountedTo.Holding = this;
                }

                IsMounted = mountedTo != null;
                OnMountTo(mountedTo);
            }
        }

        public bool IsMounted
        {
            get { return isMounted; }
            set
            {
                if (value != isMounted)
                {
                    isMounted = value;
                    OnToggleMounted(isMounted);
                }
            }
        }

        protected virtual void OnMountTo(Mount mount)
        {
        }

        protected virtual void OnToggleMounted(bool attached)
        {
        }

        public void Unmount()
        {
            MountedTo = null;
            // IsMounted has a public setter and can be true with no mount, in which case the
            // assignment above returns early; clearing the flag here covers that case.
            IsMounted = false;
        }
    }
}
