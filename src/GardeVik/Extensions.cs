/*
 * Small helpers for layer masks, rotations, vectors, Unity object references, screen units and
 * touch input.
 */
using System;
using UnityEngine;

namespace GardeVik
{
	public static class Extensions
	{
		public static bool ContainsLayer( this LayerMask layerMask, int layer )
		{
			// Tests bit number layer, e.g. layer 3 checks mask value 8; C# masks the shift count,
			// so layer 32 tests bit 0.
			return ( layerMask.value & ( 1 << layer ) ) != 0;
		}

		public static Quaternion TransformRotation( this Transform transform, Quaternion rotation )
		{
			return transform.rotation * rotation;
		}

		public static Vector3 Multiply( this Vector3 self, Vector3 scalar )
		{
			self.x *= scalar.x;
			self.y *= scalar.y;
			self.z *= scalar.z;
			return self;
		}

		public static Transform GetTransform( this UnityEngine.Object self )
		{
			GameObject asGameObject = self as GameObject;
			if ( asGameObject != null )
			{
				return asGameObject.transform;
			}

			Component asComponent = self as Component;
			if ( asComponent != null )
			{
				return asComponent.transform;
			}

			return null;
		}

		public static bool ActuallyEquals( this Quaternion self, Quaternion other )
		{
			// Matches components exactly, unlike Quaternion ==, which tolerates small differences;
			// q and -q differ here although they describe the same rotation.
			return self.x == other.x &&
				self.y == other.y &&
				self.z == other.z &&
				self.w == other.w;
		}

		public static bool WasDestroyed( this UnityEngine.Object self )
		{
			// Unity's overloaded == reports destroyed objects as null, so this is true for both
			// destroyed and null references.
			return self == null;
		}

		public static Vector2 PixelsToMilimeters( this Vector2 self )
		{
			float referenceDPI = Screen.dpi;
			if ( referenceDPI <= 0.0f )
			{
				referenceDPI = 216.0f;
			}

			// There are 25.4 mm per inch; e.g. 254 DPI gives 10 px/mm, so 100 px becomes 10 mm.
			float pixelsPerMillimeter = ( referenceDPI / 25.4f );
			return self / pixelsPerMillimeter;
		}

		public static Vector2 CorrectDeltaPosition( this Touch self )
		{
			// Rescales the touch delta to this frame's length; e.g. a 0.02 s frame with a 0.01 s
			// touch doubles it, and a zero touch time falls back to 1.
			float scale = Time.deltaTime / self.deltaTime;

			if ( float.IsNaN( scale ) || float.IsInfinity( scale ) )
			{
				scale = 1.0f;
			}

			return self.deltaPosition * scale;
		}

		public static bool Approximately( this Vector3 self, Vector3 other )
		{
			return	Mathf.Approximately( self.x, other.x ) &&
					Mathf.Approximately( self.y, other.y ) &&
					Mathf.Approximately( self.z, other.z );
		}
	}
}
