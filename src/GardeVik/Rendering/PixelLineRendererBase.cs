/*
 * Base component that, every LateUpdate and also in edit mode, draws a segment between each pair
 * of consecutive points. The points come from the overridable PointCount, GetPoint and PointValid,
 * and are drawn through PixelLineHelper with this component's Width and Color.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This component allows you to easily create fast pixel perfect lines </summary>
	[ExecuteInEditMode]
	public class PixelLineRendererBase : MonoBehaviour
	{
		[Range(1.0f, 100.0f)]
		public float          Width  = 1.0f;

		public Color          Color  = Color.white;

		public virtual int PointCount
		{
			get { return 0; }
		}

		public virtual Vector3 GetPoint(int index)
		{
			return Vector3.zero;
		}

		public virtual bool PointValid(int index)
		{
			return true;
		}

		void LateUpdate()
		{
			// Stops at PointCount - 1, so n points give n - 1 segments and fewer than two give
			// none; a segment is skipped when either end is invalid.
			for (int i = 0, marginPointCount = PointCount - 1; i < marginPointCount; i++)
			{
				if (PointValid(i) == false || PointValid(i + 1) == false)
				{
					continue;
				}

				var from = GetPoint(i);
				var to   = GetPoint(i + 1);

				Singleton<PixelLineHelper>.Instance.DrawLine(from, to, Width, Color);
			}
		}
	}
}
