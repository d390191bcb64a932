/*
 * Base component that builds a PixelMesh and hands it to the attached MeshFilter. In LateUpdate,
 * whenever the mesh is empty or IsDynamic is true, it runs BeginNodes, then the OnRebuildMesh
 * hook, then EndNodes, in that order. Non-dynamic meshes are therefore built once, and OnDestroy
 * frees the generated mesh.
 */
using UnityEngine;

namespace GardeVik.Rendering
{
	/// <summary> This makes it easy to build meshes </summary>
	[RequireComponent(typeof(MeshFilter))]
	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshRenderer))]
	public class PixelMeshRendererBase : MonoBehaviour
	{
		MeshFilter attachedMeshFilter;

		public bool        Lines      = true;
		public PixelMesh   pixelMesh  = new PixelMesh();

		public virtual bool IsDynamic
		{
			get { return false; }
		}

		public virtual MeshTopology MeshTopology
		{
			get { return Lines == true ? MeshTopology.LineStrip : MeshTopology.Points; }
		}

		MeshFilter AttachedMeshFilter
		{
			get
			{
				if (attachedMeshFilter == null)
				{
					attachedMeshFilter = GetComponent<MeshFilter>();
				}
				return attachedMeshFilter;
			}
		}

		public virtual void OnRebuildMesh()
		{
		}

		void OnDestroy()
		{
			if (pixelMesh.SharedMesh != null)
			{
				Object.DestroyImmediate(pixelMesh.SharedMesh);
			}
		}

		void LateUpdate()
		{
			if (pixelMesh.IsValid == false || IsDynamic == true)
			{
				pixelMesh.BeginNodes(IsDynamic);
					OnRebuildMesh();
				pixelMesh.EndNodes();
				
				// The filter is only pointed at the mesh once that mesh has vertices.
				if (pixelMesh.IsValid == true)
				{
					AttachedMeshFilter.sharedMesh = pixelMesh.SharedMesh;
				}
			}
		}
	}
}
