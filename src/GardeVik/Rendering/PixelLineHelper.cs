/*
 * Queues screen-aligned line segments by submitting one shared quad mesh through
 * Graphics.DrawMesh. Each segment's endpoints, width and end colors reach LineMaterial through a
 * reused MaterialPropertyBlock. The quad is built lazily and rebuilt if destroyed, and OnDestroy
 * frees it. Nothing is drawn while LineMaterial is unset.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary>
	/// Draw thick screen aligned lines
	/// </summary>
	public class PixelLineHelper : Singleton<PixelLineHelper>
	{
		ShaderProperty            FromProp       = new ShaderProperty("_From");
		ShaderProperty            ToProp         = new ShaderProperty("_To");
		ShaderProperty            WidthProp      = new ShaderProperty("_Width");
		ShaderProperty            FromColorProp  = new ShaderProperty("_FromColor");
		ShaderProperty            ToColorProp    = new ShaderProperty("_ToColor");

		Mesh                      quadMesh;
		MaterialPropertyBlock     block;

		public Material           LineMaterial;

		Mesh                      QuadMesh
		{
			get
			{
				// Rebuilt whenever the cached mesh is missing or WasDestroyed reports true, so
				// callers never receive a dead mesh.
				if (quadMesh == null || quadMesh.WasDestroyed() == true)
				{
					quadMesh = new Mesh();
					quadMesh.vertices = new Vector3[]
					{
						new Vector3(-0.5f, -0.5f, 0.0f),
						new Vector3( 0.5f, -0.5f, 0.0f),
						new Vector3( 0.5f,  0.5f, 0.0f),
						new Vector3(-0.5f,  0.5f, 0.0f)
					};
					
					// A single quad face whose corners are listed in reverse of their vertex
					// order.
					quadMesh.SetIndices(new int[] { 3, 2, 1, 0 }, MeshTopology.Quads, 0);
				}

				return quadMesh;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (quadMesh != null)
			{
				Object.DestroyImmediate(quadMesh);
			}
		}
		
		public void DrawLine(Vector3 from, Vector3 to, float width, Color color)
		{
			DrawLine(from, to, width, color, color);
		}

		public void DrawLine(Vector3 from, Vector3 to, float width, Color fromColor, Color toColor)
		{
			if (this.WasDestroyed() == true)
			{
				return;
			}

			if (LineMaterial == null)
			{
				return;
			}

			var center     = (from + to) * 0.5f;
			var size       = to - from;
			var matrix     = Matrix4x4.identity;
				matrix     = Matrix4x4.TRS(center, Quaternion.identity, Vector3.one);
			// Bounds sit around the origin with the segment's absolute extent on each axis, and
			// the matrix moves them to the midpoint. For example, from (0,0,0) to (2,-4,0) gives
			// size (2,4,0) centred at (1,-2,0).
			QuadMesh.bounds = new Bounds(Vector3.zero, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));

			// Created on first use and then reused; every property is overwritten before each
			// draw.
			if (block == null)
			{
				block = new MaterialPropertyBlock();
			}

			block.SetVector(FromProp.ID, from);
			block.SetVector(ToProp.ID, to);
			block.SetFloat(WidthProp.ID, width);
			block.SetColor(FromColorProp.ID, fromColor);
			block.SetColor(ToColorProp.ID, toColor);
			
			Graphics.DrawMesh(QuadMesh, matrix, LineMaterial, gameObject.layer, null, 0, block);
		}
	}
}
