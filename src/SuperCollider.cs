/*
 * Geometry helpers for box, sphere and capsule colliders: the world centre, the nearest surface
 * point, and a point kept inside the collider. Each shape is worked in its local space and
 * converted back through the transform. ClosestPointInCollider compares the point and its surface
 * point against the centre to decide whether the point is already inside.
 */
using UnityEngine;

public static class SuperCollider
{
    public static Vector3 CenterWorld(this Collider collider)
    {
        Vector3 center = Vector3.zero;

        // Get local space
        if (collider is BoxCollider)
        {
            center = ((BoxCollider)collider).center;
        }
        else if (collider is SphereCollider)
        {
            center = ((SphereCollider)collider).center;
        }
        else if (collider is CapsuleCollider)
        {
            center = ((CapsuleCollider)collider).center;
        }
        else
        {
            // Other collider types have no centre offset to read, so their transform position is
            // used.
            return collider.transform.position;
        }

        // A zero offset would transform to the position anyway, so this branch only skips the
        // TransformPoint call.
        if (center != Vector3.zero)
        {
            // We need to convert to world space
            return collider.transform.TransformPoint(center);
        }
        else
        {
            return collider.transform.position;
        }
    }

    public static Vector3 ClosestPointOnSurface(this Collider collider, Vector3 to)
    {
        // Collider types other than box, sphere and capsule get Vector3.zero, the world origin.
        if (collider is BoxCollider)
        {
            return ClosestPointOnSurface((BoxCollider)collider, to);
        }
        else if (collider is SphereCollider)
        {
            return ClosestPointOnSurface((SphereCollider)collider, to);
        }
        else if (collider is CapsuleCollider)
        {
            return ClosestPointOnSurface((CapsuleCollider)collider, to);
        }
        else return Vector3.zero;
    }

    public static Vector3 ClosestPointOnSurface(this SphereCollider collider, Vector3 to)
    {
        Vector3 pos;

        // Get Center in global space
        Vector3 origin = collider.center;
        if (origin != Vector3.zero)
        {
            origin = collider.transform.TransformPoint(origin);
        }
        else
        {
            origin = collider.transform.position;
        }

        // Goes from the world centre toward the point, out to the radius times the local x scale;
        // e.g. centre at the origin, radius 0.5, x scale 2 and point (3,4,0) give (0.6,0.8,0). A
        // point exactly at the centre normalizes to zero and returns the centre.
        pos = to - origin;
        pos.Normalize();
        pos *= collider.radius * collider.transform.localScale.x;
        pos += origin;

        return pos;
    }

    public static Vector3 ClosestPointOnSurface(this BoxCollider collider, Vector3 to)
    {
        Transform tr = collider.transform;
        Vector3 pos;

        // The point is taken into the box's local frame relative to its centre, where the faces
        // lie at ±half on each axis.
        pos = tr.InverseTransformPoint(to);
        pos -= collider.center;
        Vector3 half = collider.size * 0.5f;
        Vector3 clamped = new Vector3(Mathf.Clamp(pos.x, -half.x, half.x), Mathf.Clamp(pos.y, -half.y, half.y), Mathf.Clamp(pos.z, -half.z, half.z));
        // Measures the distance to the nearer face on each axis; e.g. half (1,1,1) and point
        // (0.8,0.2,0) give 0.2, 0.8 and 1, so x snaps to 1, giving (1,0.2,0).
        float distx = Mathf.Min(Mathf.Abs(half.x - clamped.x), Mathf.Abs(-half.x - clamped.x));
        float disty = Mathf.Min(Mathf.Abs(half.y - clamped.y), Mathf.Abs(-half.y - clamped.y));
        float distz = Mathf.Min(Mathf.Abs(half.z - clamped.z), Mathf.Abs(-half.z - clamped.z));
        // Only a strictly smallest distance moves an axis, so ties move nothing; a point clamped
        // in from outside is already on a face. Mathf.Sign returns 1 for zero, so a centred
        // coordinate snaps to the positive face.
        if (distx < disty && distx < distz)
        {
            clamped.x = Mathf.Sign(clamped.x) * half.x;
        }
        else if (disty < distx && disty < distz)
        {
            clamped.y = Mathf.Sign(clamped.y) * half.y;
        }
        else if (distz < distx && distz < disty)
        {
            clamped.z = Mathf.Sign(clamped.z) * half.z;
        }

        clamped += collider.center;

        return tr.TransformPoint(clamped);
    }

    public static Vector3 ClosestPointOnSurface(this CapsuleCollider collider, Vector3 to)
    {
        Transform tr = collider.transform;

        // Clamp Capsule to a radius limit, this will give us a line to test against
        float length = collider.height - collider.radius * 2;
        // The straight segment between the hemisphere centres is height minus two radii long; e.g.
        // height 2 and radius 0.5 put the caps at ±0.5. Direction 0 maps to X, 2 to Z and any
        // other value to Y.
        Vector3 dir = collider.direction == 0 ? Vector3.right : collider.direction == 2 ? Vector3.forward : Vector3.up;
        Vector3 capsuleTop = dir * length * 0.5f + collider.center; //Line Cap 1
        Vector3 capsuleBot = -dir * length * 0.5f + collider.center;//Line Cap 2

        Vector3 localised = tr.InverseTransformPoint(to);
        float along = Vector3.Dot(localised - collider.center, dir); // measured from the capsule's centre
        Vector3 nearPoint = Vector3.zero;
        Vector3 checkPoint = Vector3.zero;
        // The projection is clamped to the segment; with the caps above, point (0,2,0) uses
        // (0,0.5,0) and returns (0,1,0), while point (1,0,0) uses (0,0,0) and returns (0.5,0,0).
        if (along < length * 0.5f && along > -length * 0.5f)
        {
            checkPoint = (dir * along + collider.center);
        }
        else if (along > length * 0.5f)
        {
            checkPoint = capsuleTop;
        }
        else if (along < -length * 0.5f)
        {
            checkPoint = capsuleBot;
        }
        nearPoint = localised - checkPoint;
        nearPoint.Normalize();
        // The radius is added in local space, so TransformPoint scales it together with the
        // object.
        nearPoint = nearPoint * collider.radius + checkPoint;

        return tr.TransformPoint(nearPoint);
    }

    public static Vector3 ClosestPointInCollider(this Collider collider, Vector3 to)
    {
        Vector3 center = collider.CenterWorld();
        Vector3 surface = collider.ClosestPointOnSurface(to);

        // Squared distances avoid square roots. A point nearer the centre than its surface point
        // counts as inside and is returned unchanged; e.g. unit sphere and (0.5,0,0) give 0.25 <
        // 1.
        return (to - center).sqrMagnitude < (surface - center).sqrMagnitude ? to : surface;
    }


}
