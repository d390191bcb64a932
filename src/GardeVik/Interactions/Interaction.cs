/*
 * Holds an OnInteract UnityEvent that Interact fires, and subclasses override Interact to gate or
 * extend it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace GardeVik.Interactions
{
    public class Interaction : MonoBehaviour
    {
        public UnityEvent OnInteract;

        public virtual void Interact()
        {
            if (OnInteract != null)
            {
                OnInteract.Invoke();
            }
        }
    }
}
