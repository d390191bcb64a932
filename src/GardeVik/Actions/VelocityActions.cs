/*
 * Sets the Rigidbody's spin to turn only about Y at the given rate.
 */
using UnityEngine;

namespace GardeVik.Actions
{
    [RequireComponent(typeof(Rigidbody))]
    public class VelocityActions : MonoBehaviour
    {
        public void SetAngularVelocityY(float angularVelocityY)
        {
            Rigidbody self = GetComponent<Rigidbody>();
            // The change added is the target (0, y, 0) minus the current spin; e.g. current
            // (1,2,0) and y 5 give (-1,3,0).
            Vector3 velocity = new Vector3(0, angularVelocityY, 0) - self.angularVelocity;

            self.AddTorque(velocity, ForceMode.VelocityChange);
        }
    }
}
