/*
 * Builds a line strip of VertexCount points between PointA and PointB that sags downward along a
 * half sine wave.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This draws a vine mesh between two transforms </summary>
	public class PixelVine : PixelMeshRendererBase
	{
		public Transform PointA;
		public Transform PointB;

		[Range(0.01f, 10.0f)]
		public float  DroopHeight = 1.0f;

		[Range(2, 100)]
		public int    VertexCount = 10;

		Vector3 GetPoint(int index)
		{
			var pa    = PointA != null ? PointA.position : transform.position;
			var pb    = PointB != null ? PointB.position : pa + Vector3.right;
			// Dividing by VertexCount - 1 puts the first and last points exactly on the ends. The
			// sag peaks at DroopHeight below the midpoint, for example at index 5 of 11.
			var ratio = index / (VertexCount - 1.0f);
			var sine  = Mathf.Sin(ratio * Mathf.PI) * -DroopHeight;

			return Vector3.Lerp(pa, pb, ratio) + new Vector3(0.0f, sine, 0.0f);
		}

		public override void OnRebuildMesh()
		{
			var points = new List<Vector3>();

			for (var i = 0; i < VertexCount; i++)
			{
				points.Add(GetPoint(i));
			}

			pixelMesh.SetNodesSimple(points, IsDynamic, MeshTopology, false);
		}
	}
}
