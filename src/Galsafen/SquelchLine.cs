/*
 * Draws a polyline as a camera-facing strip mesh that is rebuilt on demand rather than every
 * frame. Callers set a uniform width or per-point widths and a color, then call SetPositions,
 * which sizes the shared index array and builds vertices with either the per-segment "Original"
 * layout or the per-point "Miter" layout. Each build fills the other of two Mesh buffers and sets
 * meshOK only on success, and LateUpdate then submits the latest buffer with this object's
 * transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Galsafen
{
	
	// Renders a line with a mesh.
	public class SquelchLine : MonoBehaviour
	{
		public bool useWorldSpace = true;
		
		/// <summary>
		/// Two meshes used alternately: each build advances bufferIndex and overwrites only that
		/// one, leaving the previously built mesh untouched.
		/// </summary>
		private Mesh[] buffers = new Mesh[2];
		private int bufferIndex;
		
		[NonSerialized] public bool forcePortrait;
		
		private float width;
		private float[] widths;
		private bool updateColors = true;
		private Color color;
		public Material sharedMaterial;
		private Vector3[] positions;
		private int[] indices;
		
		
		private int positionCount;
		private int indexCount;
		/// <summary>
		/// True only after a build finished; LateUpdate draws nothing while false.
		/// </summary>
		private bool meshOK;
		
		/// <summary>
		/// Reused between builds; colors is rebuilt only when the color changed or its count no
		/// longer matches the vertex count.
		/// </summary>
		private List<Vector3> vertices = new List<Vector3>();
		private List<Color> colors = new List<Color>();
		
		
		void OnDisable()
		{
			for( int i = 0; i<buffers.Length; i++ )
			{
				if( buffers[i]!=null )
					Destroy(buffers[i]);
			}
			meshOK = false;
		}
		
		public void SetVertexCount( int count )
		{
		}
		
		public void SetWidth( float startWidth, float endWidth )
		{
			// Only startWidth is stored, and clearing widths switches later builds to the
			// uniform-width path.
			width = startWidth;
			widths = null;
		}
		
		public void SetColors( Color startColor, Color endColor )
		{
			color = startColor;
			updateColors = true;
		}
		
		public void SetWidths( float[] newWidths )
		{
			widths = newWidths;
		}
		
		public void SetPositions( Vector3[] newPositions, Techniques technique = Techniques.Original )
		{
			switch( technique )
			{
				case Techniques.Original:
					SetPositions_Original(newPositions);
					break;
				case Techniques.Miter:
					SetPositions_Miter(newPositions);
					break;
			}
		}
		
		public enum Techniques
		{
			Original,
			Miter
		}
		
		void SetPositions_Original( Vector3[] newPositions )
		{
			positions = newPositions;
			positionCount = positions!=null ? positions.Length : 0;
			int segmentCount = positionCount-1;
			indexCount = segmentCount*3*3;
			if( widths==null )
				indexCount += (segmentCount-1) * 3;
			if( indexCount<0 )
				indexCount = 0;
			if( indices==null || indices.Length!=indexCount )
				indices = new int[indexCount];
			BuildMesh_Original();
		}
		
		void BuildMesh_Original()
		{
			meshOK = false;
			if( positions==null || positions.Length<2 || indices==null )
				return;
			
			// Toggle first so LateUpdate draws the mesh being built here once meshOK is set.
			bufferIndex = ( bufferIndex + 1 ) % 2;
			Mesh m = buffers[bufferIndex];
			if( m==null )
			{
				m = new Mesh();
				m.MarkDynamic();
				buffers[bufferIndex] = m;
			}
			
			int segmentCount = positionCount-1;
			
			updateColors = updateColors || !(colors.Count==vertices.Count);
			if( updateColors )
				colors.Clear();
			vertices.Clear();
			
			var normal = Vector3.forward;
			var halfWidth = width*0.5f;
			// Per-point widths are offset along this fixed axis: up when portrait is active or
			// forced, otherwise left.
			var tangent = GalsafenGameManager.IsPortrait || forcePortrait ? Vector3.up : Vector3.left;
			var lastTangent = Vector3.right;
			
			for( int i = 0, vertIndex = 0, triIndex = 0; i<segmentCount; i++ )
			{
				var p1 = positions[i];
				var p2 = positions[i+1];
				
				// Two equal consecutive points abort the whole build, leaving meshOK false so
				// nothing is drawn.
				if( p1==p2 )
					return;
				
				var dir = (p2-p1).normalized;
				
				if( widths!=null )
				{
					halfWidth = widths[i] * 0.5f;
					vertices.Add( p1 - tangent*halfWidth );
					vertices.Add( p1 + tangent*halfWidth );
					halfWidth = widths[i+1] * 0.5f;
					vertices.Add( p2 - tangent*halfWidth );
					vertices.Add( p2 + tangent*halfWidth );
				}
				else
				{
					// Uniform width offsets each segment's corners perpendicular to its direction
					// within the XY plane, half the width to each side.
					var offset = Vector3.Cross( dir, normal ) * halfWidth;
					vertices.Add( p1 - offset );
					vertices.Add( p1 + offset );
					vertices.Add( p2 - offset );
					vertices.Add( p2 + offset );
				}
				
				// Each segment adds 4 vertices: p1 minus and plus side, then p2 minus and plus
				// side, drawn as two triangles.
				indices[triIndex+0] = vertIndex+2;
				indices[triIndex+1] = vertIndex+1;
				indices[triIndex+2] = vertIndex+0;
				
				indices[triIndex+3] = vertIndex+2;
				indices[triIndex+4] = vertIndex+3;
				indices[triIndex+5] = vertIndex+1;
				
				if( widths==null && i>0 )
				{
					// The joint triangle links the previous segment's two end vertices with one
					// start vertex of this segment; which side is used depends on whether this
					// direction runs less or more along the tangent axis than the previous one.
					if( Vector3.Dot(dir, tangent) < Vector3.Dot(lastTangent, tangent) )
					{
						indices[triIndex+6] = vertIndex-2;
						indices[triIndex+7] = vertIndex-1;
						indices[triIndex+8] = vertIndex-0;
					}
					else
					{
						indices[triIndex+6] = vertIndex-1;
						indices[triIndex+7] = vertIndex-0;
						indices[triIndex+8] = vertIndex+1;
					}
					
					// Joint triangles shift the write position by 3, so later segments' quads
					// follow them in the index array.
					triIndex += 3;
				}
				
				lastTangent = dir;
				
				if( updateColors )
				{
					colors.Add(color);
					colors.Add(color);
					colors.Add(color);
					colors.Add(color);
				}
				
				vertIndex += 4;
				triIndex += 6;
			}
			
			m.Clear();
			m.SetVertices(vertices);
			m.SetColors(colors);
			updateColors = false;
			
			m.SetIndices(indices, MeshTopology.Triangles, 0);
			// Very large bounds centered on the origin keep the mesh from being culled wherever
			// the line lies.
			m.bounds = new Bounds( Vector3.zero, Vector3.one*100000 );
			
			meshOK = true;
		}
		
		void SetPositions_Miter( Vector3[] newPositions )
		{
			positions = newPositions;
			positionCount = positions!=null ? positions.Length : 0;
			int segmentCount = positionCount-1;
			// One quad (6 indices) per segment; no joint triangles are needed because neighbouring
			// segments share their two vertices.
			indexCount = segmentCount*2*3;
			if( indexCount<0 )
				indexCount = 0;
			if( indices==null || indices.Length!=indexCount )
				indices = new int[indexCount];
			BuildMesh_Miter();
		}
		
		void BuildMesh_Miter()
		{
			meshOK = false;
			if( positions==null || positions.Length<2 || indices==null )
				return;
			
			bufferIndex = (bufferIndex+1)%2;
			Mesh m = buffers[bufferIndex];
			if( m==null )
			{
				m = new Mesh();
				m.MarkDynamic();
				buffers[bufferIndex] = m;
			}
			
			updateColors = updateColors || !(colors.Count==vertices.Count);
			if( updateColors )
				colors.Clear();
			vertices.Clear();
			
			var normal = Vector3.forward;
			var halfWidth = width*0.5f;
			var tangent = GalsafenGameManager.IsPortrait || forcePortrait ? Vector3.up : Vector3.left;
			var up = GalsafenGameManager.IsPortrait || forcePortrait ? Vector3.right : Vector3.up;
			
			int last = positionCount-1;
			for( int i = 0, vertIndex = 0, triIndex = 0; i<positionCount; i++ )
			{
				var p = positions[i];
				
				// End points have only one neighbour, so their single available direction is used
				// for both dir and nextDir.
				Vector3 dir = i>0 ? (p - positions[i-1]).normalized : up;
				Vector3 nextDir = i<last ? (positions[i+1] - p).normalized : up;
				if( i<=0 )
					dir = nextDir;
				else if( i>=last )
					nextDir = dir;
				// The miter is the bisector of the incoming and outgoing directions; the offset is
				// perpendicular to it.
				var miter = (dir+nextDir).normalized;
				
				if( widths!=null )
				{
					halfWidth = widths[i] * 0.5f;
					vertices.Add( p - tangent*halfWidth );
					vertices.Add( p + tangent*halfWidth );
				}
				else
				{
					var offset = Vector3.Cross( miter, normal );
					// The half offset is width/(2·cos(θ/2)) for turn angle θ; for a 90° turn
					// tan(45°)=1, b=width·√2 and each side moves 0.707·width, while a straight run
					// gives width/2.
					float angle = Vector3.Angle(dir, nextDir)/2*Mathf.Deg2Rad;
					float a = width;
					float c = Mathf.Tan(angle)*width;
					float b = Mathf.Sqrt(a*a+c*c);
					float length = b*0.5f;
					offset *= length;
					vertices.Add( p - offset );
					vertices.Add( p + offset );
				}
				
				if( updateColors )
				{
					colors.Add(color);
					colors.Add(color);
				}
				
				vertIndex += 2;
				triIndex += 6;
			}
			
			// Point i owns vertices 2i and 2i+1, so segment i joins them to vertices 2i+2 and
			// 2i+3.
			for( int i = 0, vertIndex = 0, triIndex = 0; i<last; i++ )
			{
				indices[triIndex+0] = vertIndex+2;
				indices[triIndex+1] = vertIndex+1;
				indices[triIndex+2] = vertIndex+0;
				
				indices[triIndex+3] = vertIndex+2;
				indices[triIndex+4] = vertIndex+3;
				indices[triIndex+5] = vertIndex+1;
				
				vertIndex += 2;
				triIndex += 6;
			}
			
			m.Clear();
			m.SetVertices(vertices);
			m.SetColors(colors);
			updateColors = false;
			
			m.SetIndices(indices, MeshTopology.Triangles, 0);
			m.bounds = new Bounds( Vector3.zero, Vector3.one*100000 );
			
			meshOK = true;
		}
		
		void LateUpdate()
		{
			if( meshOK )
				Graphics.DrawMesh( buffers[bufferIndex], transform.localToWorldMatrix, sharedMaterial, 0 );
		}
	}
}
