/*
 * World units per screen pixel, from orthographicSize as half the view height; e.g. size 5 at 1080
 * px high gives 10/1080.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	public static class CameraEx
	{
		public static float PixelPhysicalSizeX(this Camera self )
		{
			return (self.orthographicSize * 2f * self.aspect) / self.pixelWidth;
		}

		public static float PixelPhysicalSizeY( this Camera Self )
		{
			return (Self.orthographicSize * 2f) / Self.pixelHeight;
		}
	}
}
