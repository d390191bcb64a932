/*
 * Wraps one Mesh built from point or line vertices. BeginNodes must come first, because it creates
 * or clears the mesh. Vertices, indices and colors are set next, and EndNodes finishes by
 * recomputing bounds. SetNodesSimple generates sequential indices and keeps that array between
 * calls only for dynamic meshes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This stores a mesh generated from lines </summary>
	public class PixelMesh
	{
		/// <summary>
		/// Valid only once the mesh exists and holds vertices, so an empty rebuild leaves it
		/// invalid.
		/// </summary>
		public bool               IsValid { get { return SharedMesh != null && SharedMesh.vertexCount > 0; } }

		public Mesh               SharedMesh { get; private set; }

		int[]                     indices;

		public virtual void OnBuildNodes()
		{
		}

		public virtual void BeginNodes(bool isDynamic)
		{
			if (SharedMesh == null)
			{
				SharedMesh = new Mesh();
			}

			if (isDynamic == true)
			{
				SharedMesh.MarkDynamic();
			}

			SharedMesh.Clear();
		}

		public void SetVertices(List<Vector3> vertices)
		{
			SharedMesh.SetVertices(vertices);
		}

		public void SetIndices(int[] indices, MeshTopology meshTopology)
		{
			// Skipped while the mesh has no vertices.
			if (SharedMesh.vertexCount > 0)
			{
				SharedMesh.SetIndices(indices, meshTopology, 0);
			}
		}

		public void SetColors(List<Color> colors)
		{
			SharedMesh.SetColors(colors);
		}

		public void SetPointsSimple(List<Vector3> vertices, bool isDynamic)
		{
			SetNodesSimple(vertices, isDynamic, MeshTopology.Points);
		}

		public void SetLinesSimple(List<Vector3> vertices, bool isDynamic)
		{
			SetNodesSimple(vertices, isDynamic, MeshTopology.Lines);
		}

		public void SetLineStripSimple(List<Vector3> vertices, bool isDynamic, bool closeLoop = false)
		{
			SetNodesSimple(vertices, isDynamic, MeshTopology.LineStrip, closeLoop);
		}

		public void SetNodesSimple(List<Vector3> vertices, bool isDynamic, MeshTopology meshTopology, bool closeLoop = false)
		{
			SharedMesh.SetVertices(vertices);

			var vertexCount = vertices.Count;
			// A closed loop adds one index that returns to vertex 0; 4 vertices give indices
			// 0,1,2,3,0.
			var indexCount  = closeLoop == true ? vertexCount + 1 : vertexCount;

			// The cached array is reused only when its length matches the count needed.
			if (indices == null || indices.Length != indexCount)
			{
				indices = new int[indexCount];

				// Allocate incrementing indices
				for (var i = 0; i < indexCount; i++)
				{
					indices[i] = i;
				}

				// Loop indices?
				if (closeLoop == true)
				{
					indices[indexCount - 1] = 0;
				}
			}

			SharedMesh.SetIndices(indices, meshTopology, 0);

			if (isDynamic == false)
			{
				// No longer dynamic, so free up indicies for GC
				indices = null;
			}
		}

		public virtual void EndNodes()
		{
			SharedMesh.RecalculateBounds();
		}
	}
}
