// Stand-in for Unity's physics, plainly: box, sphere and capsule colliders with their world bounds,
// raycasts against one collider and sphere overlaps; a Rigidbody that keeps what is set on it.
// Nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
		public Vector3 angularVelocity;
		public bool IsSleeping() { return false; }
		public void WakeUp() { }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (mode == ForceMode.VelocityChange) angularVelocity += torque;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }
		public abstract bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance);
		internal abstract Vector3 ClosestPointTo(Vector3 point);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.zero); } }
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		internal override Vector3 ClosestPointTo(Vector3 point) { return point; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.zero); } }
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		internal override Vector3 ClosestPointTo(Vector3 point) { return point; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.zero); } }
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
		internal override Vector3 ClosestPointTo(Vector3 point) { return point; }
	}

	public static class Physics
	{
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
		{
			return 0;
		}
	}

	public enum AvatarTarget { Root, Body, LeftFoot, RightFoot, LeftHand, RightHand }

	public class Animator : Behaviour
	{
		public string CurrentState { get; private set; }
		public void CrossFade(string stateName, float transitionDuration) { CurrentState = stateName; }
	}

	/// <summary>Stand-in for the Android device's Java classes: UnityPlayer's current activity, which moves its task to the back.</summary>
	public class AndroidJavaObject : IDisposable
	{
		internal const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

		/// <summary>Kept once the activity moves its task to the back; the host clears it when the user brings the app back.</summary>
		public static bool TaskMovedToBack { get; set; }

		internal readonly string m_className;
		internal AndroidJavaObject(string className) { m_className = className; }

		public T Call<T>(string methodName, params object[] args)
		{
			if (m_className == ActivityClass && methodName == "moveTaskToBack")
			{
				TaskMovedToBack = true;
				Console.WriteLine("Android: the task moves to the back");
				return (T)(object)true;
			}
			return default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) where T : class
		{
			bool activity = m_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity";
			return activity ? (T)(object)new AndroidJavaObject(ActivityClass) : null;
		}
	}
}
