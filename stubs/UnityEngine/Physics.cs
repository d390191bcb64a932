// Stand-in for Unity's physics, plainly: box, sphere and capsule colliders with their world bounds,
// raycasts against one collider and sphere overlaps; a Rigidbody that keeps what is set on it; an
// Animator that keeps the state it cross-fades to. Nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints { None = 0 }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
		public Vector3 angularVelocity;
		public void WakeUp() { }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (mode == ForceMode.VelocityChange) angularVelocity += torque;
		}
	}

	/// <summary>A solid shape in world space: its bounds, the nearest point of it to a point (the point itself
	/// when inside) and a ray's first entry into it (none from inside).</summary>
	public abstract class Collider : Component
	{
		public abstract Bounds bounds { get; }
		internal abstract Vector3 ClosestPointTo(Vector3 point);
		internal abstract bool Entry(Ray ray, out float distance, out Vector3 normal);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			float distance;
			Vector3 normal;
			hitInfo = default(RaycastHit);
			if (!Entry(ray, out distance, out normal) || distance > maxDistance) return false;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.normal = normal;
			return true;
		}

		/// <summary>The nearest entry of a ray into a sphere, if the ray starts outside it.</summary>
		internal static bool SphereEntry(Ray ray, Vector3 center, float radius, out float distance, out Vector3 normal)
		{
			Vector3 w = ray.origin - center;
			float b = Vector3.Dot(w, ray.direction), c = w.sqrMagnitude - radius * radius, disc = b * b - c;
			distance = -b - Mathf.Sqrt(Math.Max(disc, 0));
			normal = (ray.GetPoint(distance) - center).normalized;
			return c > 0 && disc >= 0 && distance >= 0;
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}

		internal override Vector3 ClosestPointTo(Vector3 point)
		{
			Vector3 p = transform.InverseTransformPoint(point) - center, h = size * 0.5f;
			return transform.TransformPoint(center + Vector3.Max(-h, Vector3.Min(h, p)));
		}

		/// <summary>Slabs in the box's own space; the normal is that of the face entered last.</summary>
		internal override bool Entry(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o, h = size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			var local = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > h[i]) exit = float.NegativeInfinity;
					continue;
				}
				float t0 = (-h[i] - o[i]) / d[i], t1 = (h[i] - o[i]) / d[i];
				if (Math.Min(t0, t1) > enter)
				{
					enter = Math.Min(t0, t1);
					local = Vector3.zero;
					local[i] = d[i] > 0 ? -1 : 1;
				}
				exit = Math.Min(exit, Math.Max(t0, t1));
			}
			// Normals go by the inverse scale, then the rotation.
			Vector3 s = transform.lossyScale;
			normal = transform.rotation * new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
			normal.Normalize();
			distance = enter;
			return enter >= 0 && enter <= exit;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * 2 * WorldRadius); } }

		internal override Vector3 ClosestPointTo(Vector3 point)
		{
			Vector3 c = WorldCenter, d = point - c;
			return d.magnitude <= WorldRadius ? point : c + d.normalized * WorldRadius;
		}

		internal override bool Entry(Ray ray, out float distance, out Vector3 normal)
		{
			return SphereEntry(ray, WorldCenter, WorldRadius, out distance, out normal);
		}
	}

	/// <summary>Along its local Y axis: a segment swept by the radius.</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		/// <summary>The capsule's axis: 0 X, 1 Y, 2 Z.</summary>
		public int direction = 1;

		void Segment(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
			r = radius * Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
			Vector3 axis = direction == 0 ? transform.right : direction == 2 ? transform.forward : transform.up;
			Vector3 half = axis * Math.Max(height * 0.5f * Math.Abs(s[direction]) - r, 0);
			a = c - half;
			b = c + half;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a, b;
				float r;
				Segment(out a, out b, out r);
				var bounds = new Bounds(a, Vector3.one * 2 * r);
				bounds.Encapsulate(b + Vector3.one * r);
				bounds.Encapsulate(b - Vector3.one * r);
				return bounds;
			}
		}

		internal override Vector3 ClosestPointTo(Vector3 point)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			Vector3 s = ClosestOnSegment(a, b, point), d = point - s;
			return d.magnitude <= r ? point : s + d.normalized * r;
		}

		/// <summary>The nearest entry into the side (within the segment) or into either end's sphere.</summary>
		internal override bool Entry(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 a, b;
			float r;
			Segment(out a, out b, out r);
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((ClosestOnSegment(a, b, ray.origin) - ray.origin).magnitude <= r) return false;
			foreach (Vector3 end in new[] { a, b })
			{
				float t;
				Vector3 n;
				if (SphereEntry(ray, end, r, out t, out n) && t < distance) { distance = t; normal = n; }
			}
			Vector3 axis = (b - a).normalized, w = ray.origin - a;
			Vector3 dp = ray.direction - axis * Vector3.Dot(ray.direction, axis), wp = w - axis * Vector3.Dot(w, axis);
			float qa = dp.sqrMagnitude, qb = Vector3.Dot(wp, dp), disc = qb * qb - qa * (wp.sqrMagnitude - r * r);
			if (qa > 1e-12f && disc >= 0)
			{
				float t = (-qb - Mathf.Sqrt(disc)) / qa, along = Vector3.Dot(w + ray.direction * t, axis);
				if (t >= 0 && t < distance && along >= 0 && along <= (b - a).magnitude) { distance = t; normal = (wp + dp * t).normalized; }
			}
			return !float.IsPositiveInfinity(distance);
		}
	}

	public static class Physics
	{
		/// <summary>The colliders of active objects in the layer mask whose shape the sphere touches, up to the buffer's size.</summary>
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
		{
			int count = 0;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (count >= results.Length) break;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.ClosestPointTo(position) - position).magnitude <= radius)
					results[count++] = c;
			}
			return count;
		}
	}

	public enum AvatarTarget { Root }

	public class Animator : Behaviour
	{
		public string CurrentState { get; private set; }
		public void CrossFade(string stateName, float transitionDuration) { CurrentState = stateName; }
	}
}
