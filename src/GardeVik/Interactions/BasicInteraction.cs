/*
 * Extends Interaction so that, when SingleInteraction is set, only the first Interact call fires
 * OnInteract and later calls return early.
 */
using UnityEngine;

namespace GardeVik.Interactions
{
    public class BasicInteraction : Interaction
    {
        public bool SingleInteraction;

        bool hasInteracted;

        public override void Interact()
        {
            if (SingleInteraction && hasInteracted)
            {
                return;
            }

            base.Interact();

            hasInteracted = true;
        }
    }
}
