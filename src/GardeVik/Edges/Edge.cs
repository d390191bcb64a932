using UnityEngine;

namespace GardeVik.Edges
{
    public class Edge : MonoBehaviour
    {
        // Cache local references
        BoxCollider attachedCollider;

        // Class Properties
        public bool Climbable { get { return !Grindable; } }

        /// <summary>
        /// Grindable when the up axis is within about 26 degrees of vertical (cos 26° ≈ 0.9); every
        /// other edge counts as climbable.
        /// </summary>
        public bool Grindable { get { return transform.up.y > 0.9f; } }

        public BoxCollider Collider
        {
            get
            {
                if (attachedCollider == null)
                {
                    attachedCollider = GetComponent<BoxCollider>();
                }
                return attachedCollider;
            }
        }

        public Vector3 GetClosestPoint(Vector3 point)
        {
            BoxCollider collider = Collider;
            Vector3 extents = collider.size;
            Vector3 closestPoint = Vector3.zero;
            // Special 'line' collider
            if (extents.y == 0f && extents.z == 0f)
            {
                // Half the length: a size.x of 4 clamps local X to center.x - 2..center.x + 2.
                float hSize = extents.x / 2f;
                Vector3 center = collider.center;
                // Find closest X point in colliders local space
                Vector3 localSpacePoint = collider.transform.InverseTransformPoint(point);
                // Snapping Y and Z to the center keeps the result on the line.
                localSpacePoint.y = center.y;
                localSpacePoint.z = center.z;
                localSpacePoint.x = Mathf.Clamp(localSpacePoint.x, center.x - hSize, center.x + hSize);
                // Transform back to world space
                closestPoint = collider.transform.TransformPoint(localSpacePoint);
            }
            else
            {
                // Find a surface, and closest point on the surface
                closestPoint = SuperCollider.ClosestPointOnSurface(Collider, point);
            }
            Debug.DrawLine(closestPoint, closestPoint + Vector3.up, new Color(.5f, .5f, .5f, .5f));
            return closestPoint;
        }
    }
}
