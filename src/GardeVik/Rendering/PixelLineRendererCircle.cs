/*
 * Supplies points around an ellipse in this object's local XZ plane, turned into world space, for
 * the base class to join into a closed outline.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This component allows you to easily create fast pixel perfect lines </summary>
	public class PixelLineRendererCircle : PixelLineRendererBase
	{
		[Range(0.01f, 100.0f)]
		public float          Radius      = 1.0f;

		[Range(0.1f, 10.0f)]
		public float          RatioZ      = 1.0f;

		[Range(3, 100)]
		public int            VertexCount = 10;

		public override int PointCount
		{
			// The extra point at index VertexCount reaches angle 2π and lands back on point 0,
			// closing the loop; 10 vertices give 11 points and 10 segments.
			get { return VertexCount + 1; }
		}

		public override Vector3 GetPoint(int index)
		{
			var angle = (float)index / VertexCount * Mathf.PI * 2.0f;
			var local = new Vector3(Mathf.Sin(angle), 0.0f, Mathf.Cos(angle));
				local.x *= Radius;
				// Only the Z radius is scaled by RatioZ, which turns the circle into an ellipse.
				local.z *= Radius * RatioZ;

			return transform.TransformPoint(local);
		}
	}
}
