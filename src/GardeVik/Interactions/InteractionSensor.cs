/*
 * Specializes the generic overlap sensor to collect Interaction components in range.
 */
using UnityEngine;

namespace GardeVik.Interactions
{
    public class InteractionSensor : Sensor<Interaction>
    {
    }
}
