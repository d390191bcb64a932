using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This makes it easy to build meshes </summary>
	public class PixelPoints : PixelMeshRendererBase
	{
		public List<Vector3> Points;

		public override void OnRebuildMesh()
		{
			pixelMesh.SetNodesSimple(Points, IsDynamic, MeshTopology, true);
		}
	}
}
