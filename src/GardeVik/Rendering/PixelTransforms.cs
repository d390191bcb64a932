/*
 * Draws line segments between consecutive listed transforms as a dynamic mesh rebuilt every frame.
 * Positions are stored relative to this object, in reverse list order, and missing transforms are
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This makes it easy to build meshes </summary>
	public class PixelTransforms : PixelMeshRendererBase
	{
		public List<Transform> Transforms;

		int[] indices;
		List<Vector3> points = new List<Vector3>();

		public override bool IsDynamic
		{
			get { return true; }
		}

		public override MeshTopology MeshTopology
		{
			get { return MeshTopology.Lines; }
		}

		void BuildIndexBuffer()
		{
			if (indices == null)
			{
				var newIndices     = new List<int>();
				var newIndex       = 0;
				var newLastValid   = false;
				var newCurrentValid = false;

				// Walks the list in the same reverse order as the points, so newIndex matches each
				// kept point's vertex. A pair is added only when this entry and the one before it
				// both exist, so a null entry breaks the line. For example, [A, null, B, C] gives
				// points C,B,A and indices 0,1 only.
				for (var i = Transforms.Count - 1; i >= 0; i--)
				{
					var t = Transforms[i];

					newLastValid = newCurrentValid;
					newCurrentValid = t != null;

					if (newCurrentValid == true)
					{
						if (newCurrentValid == true && newLastValid == true)
						{
							newIndices.Add(newIndex - 1);
							newIndices.Add(newIndex);
						}

						newIndex++;
					}
				}

				indices = newIndices.ToArray();
			}
		}

		public override void OnRebuildMesh()
		{
			points.Clear();

			var loc = transform;

			for (var i = Transforms.Count - 1; i >= 0; i--)
			{
				var t = Transforms[i];

				if (t != null)
				{
					var localPoint = loc.InverseTransformPoint(t.position);

					points.Add(localPoint);
				}
			}

			// Rebuilt each time, as listed transforms may have gone or changed since the last one.
			indices = null;
			BuildIndexBuffer();

			pixelMesh.SetVertices(points);
			pixelMesh.SetIndices(indices, MeshTopology);
		}
	}
}
