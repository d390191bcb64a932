using UnityEngine;
using GardeVik.Rendering;

namespace GardeVik.Rendering
{
	/// <summary>
	/// This component snaps the transform to angle steps and to screen pixels before rendering
	/// </summary>
	public class QuantizedRenderer : MonoBehaviour
	{
		public bool        QuantizePosition    = true;

		public bool        QuantizeAngles      = true;

		public float       AngleStep           = 45.0f;

		void OnWillRenderObject()
		{
			if (QuantizeAngles == true)
			{
				transform.localEulerAngles = Vector3.zero;
				var euler   = transform.eulerAngles;
				// A thousandth of a step keeps an angle read back just below its step on that step.
				euler.x = Mathf.Floor(euler.x / AngleStep + 0.001f) * AngleStep;
				euler.y = Mathf.Floor(euler.y / AngleStep + 0.001f) * AngleStep;
				euler.z = Mathf.Floor(euler.z / AngleStep + 0.001f) * AngleStep;
				transform.eulerAngles = euler;
			}

			if (QuantizePosition == true)
			{
				var camera = Camera.current;

				if (camera != null)
				{
					var parent   = transform.parent;
					var pos      = parent != null ? parent.position : transform.position;
					var localPos = camera.transform.InverseTransformPoint(pos);
					var x        = CameraEx.PixelPhysicalSizeX(camera);
					var y        = CameraEx.PixelPhysicalSizeY(camera);
					
					localPos.x = Mathf.Floor(localPos.x / x) * x;
					localPos.y = Mathf.Floor(localPos.y / y) * y;

					transform.position = camera.transform.TransformPoint(localPos);
				}
			}
		}
	}
}
