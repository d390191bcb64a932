/*
 * Each physics step, FixedUpdate clears Touching and refills it with the distinct BaseClass
 * components found on colliders inside a sphere of Radius around Origin, filtered by LayerMask.
 * The FindClosest overloads then scan Touching for the component, optionally of a narrower
 * subtype, whose transform position is nearest a point that defaults to the sphere's world-space
 * centre. Results therefore reflect the last FixedUpdate, and GetBaseClassInstance can be
 * overridden to map colliders to components differently.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Interactions
{
    public class Sensor<BaseClass> : MonoBehaviour
            where BaseClass : MonoBehaviour
    {
        // Check for gameobjects that this 'layer'
        public LayerMask LayerMask = unchecked((int)0xffffffff);
        // Position of Origin (offset from transform in local space)
        public Vector3 Origin = Vector3.zero;
        // How large is the overlap sphere
        public float Radius = 1f;

        // List of all 'BaseClass' that are currently overlap
        [System.NonSerialized] public List<BaseClass> Touching = new List<BaseClass>();

        // Local cache
        Collider[] overalappedColliders = new Collider[32];

        // Find closest class of any type implementing BaseClass
        public BaseClass FindClosest()
        {
            return FindClosest<BaseClass>(transform.TransformPoint(Origin));
        }

        public BaseClass FindClosest(Vector3 position)
        {
            return FindClosest<BaseClass>(position);
        }

        // Find closest class of SubClass
        public SubClass FindClosest<SubClass>()
            where SubClass : BaseClass
        {
            return FindClosest<SubClass>(transform.TransformPoint(Origin));
        }

        public SubClass FindClosest<SubClass>(Vector3 position)
             where SubClass : BaseClass
        {
            // Starting at a squared distance of 99999 means touching objects farther than about
            // 316 units from the position are never returned, and with nothing in range the result
            // is null.
            float closestDistSqr = 99999f;
            SubClass closest = null;
            // Find closest sensor
            for (int i = Touching.Count - 1; i >= 0; --i)
            {
                BaseClass sensor = Touching[i];
                // Entries of other subtypes fail the cast and are skipped.
                SubClass ss = sensor as SubClass;
                if (ss != null)
                {
                    Vector3 closestPosition = sensor.transform.position;
                    float checkDistSqr = (closestPosition - position).sqrMagnitude;
                    if (checkDistSqr < closestDistSqr)
                    {
                        closestDistSqr = checkDistSqr;
                        closest = ss;
                    }
                    continue;
                }
            }
            return closest;
        }

        public Vector3 OriginWorld { get { return transform.TransformPoint(Origin); } }

        public virtual BaseClass GetBaseClassInstance(Collider collider)
        {
            return collider.GetComponent<BaseClass>();
        }

        void FixedUpdate()
        {
            Touching.Clear();

            // OverlapSphereNonAlloc fills the 32-slot buffer and returns the count, so colliders
            // beyond the first 32 are dropped. The loop walks the filled slots from back to front.
            for (int i = Physics.OverlapSphereNonAlloc(OriginWorld, Radius, overalappedColliders, LayerMask) - 1; i >= 0; --i)
            {
                BaseClass sensor = GetBaseClassInstance(overalappedColliders[i]);
                if (sensor != null)
                {
                    // Several colliders on one object can map to the same component, and the
                    // Contains check keeps each component once.
                    if (!Touching.Contains(sensor))
                    {
                        Touching.Add(sensor);
                    }
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
			Gizmos.DrawWireSphere(OriginWorld, Radius);
        }
    }
}
