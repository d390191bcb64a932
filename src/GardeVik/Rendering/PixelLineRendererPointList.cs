/*
 * Supplies line points from whichever of Transforms or Points is longer, with Points used on a
 * tie.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This component allows you to easily create fast pixel perfect lines </summary>
	public class PixelLineRendererPointList : PixelLineRendererBase
	{
		public Transform[]    Transforms;
		public Vector3[]      Points;
		public bool           WorldSpace         = true;

		public override int PointCount
		{
			get { return Mathf.Max(Transforms != null ? Transforms.Length : 0, Points != null ? Points.Length : 0); }
		}

		public override Vector3 GetPoint(int index)
		{
			if (Transforms.Length > Points.Length)
			{
				return Transforms[index].position;
			}
			else
			{
				// WorldSpace points are used as given; otherwise they are treated as local to this
				// object and transformed.
				return WorldSpace == true ? Points[index] : transform.TransformPoint(Points[index]);
			}
		}

		public override bool PointValid(int index)
		{
			if (Transforms.Length > Points.Length)
			{
				// A missing transform marks its point invalid, so the base skips both segments
				// that touch it.
				return Transforms[index] != null;
			}

			return true;
		}
	}
}
