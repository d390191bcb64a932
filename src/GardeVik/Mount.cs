/*
 * Links a Mount and a Mountable in both directions, keeping both references consistent whichever
 * side is assigned. Setting Holding releases the old mountable, detaches the new one from any
 * other mount, and fires OnRelease and OnHold around the change.
 */
using UnityEngine;

namespace GardeVik
{
    [AddComponentMenu("GardeVik/Locations/Mount")]
    public class Mount : MonoBehaviour
    {
        public delegate void MountableCallback(Mountable mountable);
        
        public MountableCallback OnHold;
        public MountableCallback OnRelease;

        private Mountable holding = null;

        public bool IsHolding
        { get { return holding != null; } }

        public Mountable Holding
        {
            get { return holding; }
            set
            {
                if (value == holding)
                    return;

                if (holding != null)
                {
                    Mountable oldHolding = holding;
                    if (OnRelease != null)
                        OnRelease(holding);

                    // holding is cleared before the mountable is told. When its MountedTo setter
                    // calls back into Holding with null, that call sees no change and returns.
                    holding = null;
                    oldHolding.MountedTo = null;
                }

                holding = value;

                if (holding != null && holding.MountedTo != this)
                {
                    // Taking a mountable held elsewhere empties that other mount first, which
                    // fires its OnRelease.
                    if (holding.MountedTo != null)
                        holding.MountedTo.Holding = null;

                    holding.MountedTo = this;
                }

                if (holding != null && OnHold != null)
                    OnHold(holding);
            }
        }

        public T HoldingAs<T>() where T : Mountable
        {
            return (holding as T);
        }

        public bool HoldingIs<T>() where T : Mountable
        {
            return (holding is T);
        }

        public void Start()
        {
            // GetComponentInChildren also searches this GameObject, so a Mountable on the mount
            // itself is picked up.
            Holding = GetComponentInChildren<Mountable>();
        }

        public void Swap(Mount otherMount)
        {
            if (otherMount == null)
                return;

            // store the mountables held by both mounts
            Mountable myMountable = Holding;
            Mountable otherMountable = otherMount.Holding;

            // assign them crosswise to swap the values
            Holding = otherMountable;
            otherMount.Holding = myMountable;
        }
    }
}
