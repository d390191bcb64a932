/*
 * Finds a collider's surface normal near a world point by casting from 0.1 units behind the point
 * toward the bounds centre; a miss leaves a zero normal.
 */
using UnityEngine;
using GardeVik;

namespace GardeVik
{
	public static class ColliderNormals
	{
		public static Vector3 NormalOfSurfacePoint( this Collider collider, Vector3 worldPoint )
		{
			Vector3 center = collider.bounds.center;
			Ray ray = new Ray( worldPoint, center - worldPoint );
			ray.origin -= ray.direction * 0.1f;

			RaycastHit	hit = default( RaycastHit );
			collider.Raycast( ray, out hit, float.PositiveInfinity );

            return hit.normal;
		}
	}
}
