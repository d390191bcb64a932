/*
 * Clears every position and rotation lock on the Rigidbody that RequireComponent keeps on the
 * object.
 */
using UnityEngine;

namespace GardeVik.Actions
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyActions : MonoBehaviour
    {
        public void RemoveConstraints()
        {
            Rigidbody self = GetComponent<Rigidbody>();
            self.constraints = RigidbodyConstraints.None;
        }
    }
}
