/*
 * Tests the pixel renderers: line components submit one draw call per segment through
 * PixelLineHelper, mesh components build line or point meshes from points and transforms, and
 * SpriteHelper pools one SpriteRenderer per sprite drawn in a frame. QuantizedRenderer snaps, and
 * TemporalAA jitters, in units of the camera's pixel size. Each test builds objects in code, steps
 * Host, and reads Graphics.LastFrame, mesh data or transforms. NewCamera fixes a 1080 x 1920
 * screen with orthographic size 5, giving 10 world units over 1920 pixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeVik;
using GardeVik.Rendering;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Pixel rendering, frames run by the frame loop.</summary>
	public class PixelRenderingTests : World
	{
		/// <summary>Calls back from Update, as a game's script draws each frame.</summary>
		class Drawer : MonoBehaviour
		{
			/// <summary>
			/// Must be set before the object's first Update.
			/// </summary>
			public Action Draw;
			void Update() { Draw(); }
		}

		/// <summary>Keeps the camera's view matrix as it stands while the camera renders.</summary>
		class ViewRecorder : MonoBehaviour
		{
			public readonly List<Matrix4x4> Views = new List<Matrix4x4>();
			/// <summary>
			/// The matrix is read inside OnRenderImage so any offset applied just for rendering is
			/// captured, unlike the matrix read after the frame.
			/// </summary>
			void OnRenderImage(RenderTexture source, RenderTexture destination) { Views.Add(GetComponent<Camera>().worldToCameraMatrix); }
		}

		static Camera NewCamera()
		{
			// Orthographic size 5 shows 10 units across the 1920-pixel height, so one pixel is
			// 10/1920, about 0.0052 units.
			Screen.width = 1080;
			Screen.height = 1920;
			var cam = new GameObject("Camera").AddComponent<Camera>();
			cam.orthographicSize = 5;
			cam.transform.position = new Vector3(0, 0, -10);
			return cam;
		}

		[Fact]
		public void LineRenderersDrawTheirSegmentsThroughTheLineHelper()
		{
			var helper = new GameObject("Lines").AddComponent<PixelLineHelper>();
			// The helper's layer is expected on every draw call below.
			helper.gameObject.layer = 5;
			var ring = new GameObject("Ring").AddComponent<PixelLineRendererCircle>();
			ring.transform.position = new Vector3(0, 1, 0);
			ring.Radius = 2;
			ring.VertexCount = 4;
			ring.Width = 3;
			ring.Color = Color.red;
			var path = new GameObject("Path").AddComponent<PixelLineRendererPointList>();
			Transform[] stops = Enumerable.Range(0, 3).Select(i => new GameObject("Stop").transform).ToArray();
			stops[1].position = new Vector3(5, 0, 0);
			stops[2].position = new Vector3(7, 0, 0);
			// The null splits the path. Only stops[1] to stops[2] has both neighbours present, so
			// the path adds one segment.
			path.Transforms = new[] { stops[0], null, stops[1], stops[2] };
			Host.Step();
			// With no material set, the helper submits nothing.
			Assert.Empty(Graphics.LastFrame);

			helper.LineMaterial = new Material(null);
			Host.Step();

			// Four segments round the ring, and only the path's segment between two present stops
			Assert.Equal(5, Graphics.LastFrame.Count);
			Graphics.DrawCall first = Graphics.LastFrame[0], last = Graphics.LastFrame[4];
			Assert.Same(helper.LineMaterial, first.material);
			Assert.Equal(5, first.layer);
			// Ring of radius 2 around (0,1,0) with 4 vertices: the first segment runs from (0,1,2)
			// to (2,1,0), and the draw matrix sits at their midpoint, (1,1,1).
			Near(new Vector3(1, 1, 1), first.matrix.MultiplyPoint3x4(Vector3.zero));
			Near(new Vector3(0, 1, 2), first.properties.GetVector(Shader.PropertyToID("_From")));
			Near(new Vector3(2, 1, 0), first.properties.GetVector(Shader.PropertyToID("_To")));
			Assert.Equal(3f, first.properties.GetFloat(Shader.PropertyToID("_Width")));
			Assert.Equal(Color.red, first.properties.GetColor(Shader.PropertyToID("_ToColor")));
			Near(new Vector3(5, 0, 0), last.properties.GetVector(Shader.PropertyToID("_From")));
			Near(new Vector3(7, 0, 0), last.properties.GetVector(Shader.PropertyToID("_To")));
		}

		static T NewMeshRenderer<T>() where T : PixelMeshRendererBase
		{
			return new GameObject(typeof(T).Name).AddComponent<T>();
		}

		[Fact]
		public void PixelMeshRenderersBuildPointsLinesAndStrips()
		{
			var loop = NewMeshRenderer<PixelPoints>();
			// Lines are on by default. Three points make a closed strip with indices 0,1,2,0, and
			// bounds from (0,0) to (2,1), so the centre is (1,0.5,0) and the size (2,1,0).
			loop.Points = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0) };
			var dots = NewMeshRenderer<PixelPoints>();
			dots.Lines = false;
			dots.Points = new List<Vector3> { Vector3.zero, Vector3.one };
			var chain = NewMeshRenderer<PixelTransforms>();
			chain.transform.position = new Vector3(0, 10, 0);
			Transform[] links = Enumerable.Range(0, 3).Select(i => new GameObject("Link").transform).ToArray();
			links[1].position = new Vector3(1, 10, 0);
			links[2].position = new Vector3(2, 11, 0);
			// Relative to chain at (0,10,0), the links become (0,-10,0), (1,0,0) and (2,1,0),
			// stored last first with the null dropped. Only links[2] and links[1] are adjacent in
			// the list, so one line, 0 to 1.
			chain.Transforms = new List<Transform> { links[0], null, links[1], links[2] };
			var vine = NewMeshRenderer<PixelVine>();
			vine.PointA = new GameObject("A").transform;
			vine.PointB = new GameObject("B").transform;
			vine.PointB.position = new Vector3(4, 0, 0);
			// Five vertices from A at the origin to B at (4,0,0). The middle vertex sags to
			// (2,-1,0).
			vine.VertexCount = 5;
			Host.Step();

			// A closed strip returns to its first point; bounds enclose the points
			Mesh mesh = loop.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(MeshTopology.LineStrip, mesh.topology);
			Assert.Equal(new[] { 0, 1, 2, 0 }, mesh.GetIndices(0));
			Near(new Vector3(1, 0.5f, 0), mesh.bounds.center);
			Near(new Vector3(2, 1, 0), mesh.bounds.size);
			Assert.Equal(MeshTopology.Points, dots.GetComponent<MeshFilter>().sharedMesh.topology);

			// Transforms: local points, last first, a line only between neighbours both present
			Mesh chainMesh = chain.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(MeshTopology.Lines, chainMesh.topology);
			Assert.Equal(new[] { new Vector3(2, 1, 0), new Vector3(1, 0, 0), new Vector3(0, -10, 0) }, chainMesh.vertices);
			Assert.Equal(new[] { 0, 1 }, chainMesh.GetIndices(0));

			Mesh droop = vine.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(5, droop.vertexCount);
			Near(new Vector3(2, -1, 0), droop.vertices[2]);
			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, droop.GetIndices(0));

			// Only the dynamic mesh follows what moves
			links[2].position = new Vector3(3, 10, 0);
			loop.Points.Add(new Vector3(5, 5, 0));
			Host.Step();
			Assert.Equal(new Vector3(3, 0, 0), chainMesh.vertices[0]);
			Assert.Equal(3, mesh.vertexCount);
			// A link gone: no line joins the two left
			UnityEngine.Object.DestroyImmediate(links[1].gameObject);
			Host.Step();
			Assert.Empty(chainMesh.GetIndices(0));
		}

		[Fact]
		public void SpriteHelperPoolsRenderersAndHidesThoseAFrameLeavesUnused()
		{
			Camera cam = NewCamera();
			var helper = new GameObject("Sprites").AddComponent<SpriteHelper>();
			helper.DefaultSpriteMaterial = new Material(null);
			// Layer name "UI" is Unity's built-in layer 5, which the pooled renderers are expected
			// to carry.
			helper.LayerName = "UI";
			Sprite star = new Sprite(), coin = new Sprite();
			var glow = new Material(null);
			bool both = true;
			new GameObject("Game").AddComponent<Drawer>().Draw = () =>
			{
				SpriteHelper.DrawSprite(star, new Vector3(1, 2, 0), Color.green);
				// Pixel-perfect size 3 is 3 * 10/1920 units on x and y, with z scale 3, as checked
				// below.
				if (both) SpriteHelper.DrawSpritePixelPerfect(coin, Vector3.zero, Quaternion.identity, cam, 3, Color.white, glow);
			};
			Host.Step();

			// One renderer per sprite drawn this frame, in draw order: star first, then coin.
			SpriteRenderer[] pool = helper.GetComponentsInChildren<SpriteRenderer>();
			Assert.Equal(2, pool.Length);
			Assert.Same(star, pool[0].sprite);
			Assert.Equal(Color.green, pool[0].color);
			Assert.Equal(Color.green, pool[0].propertyBlock.GetColor(Shader.PropertyToID("_Color")));
			Assert.Same(helper.DefaultSpriteMaterial, pool[0].sharedMaterial);
			Assert.Equal(5, pool[0].gameObject.layer);
			Near(new Vector3(1, 2, 0), pool[0].transform.position);
			Assert.Same(glow, pool[1].sharedMaterial);
			Assert.Equal(1, pool[1].sortingOrder);
			// Three screen pixels: the camera shows 10 units over 1920 pixels
			Near(new Vector3(3 * 10f / 1920, 3 * 10f / 1920, 3), pool[1].transform.localScale);

			// With only the star drawn, the second pooled renderer is deactivated rather than
			// destroyed, so the helper still has two children.
			both = false;
			Host.Step();
			Assert.True(pool[0].gameObject.activeSelf);
			Assert.False(pool[1].gameObject.activeSelf);
			Assert.Equal(2, helper.transform.childCount);

			// The next scene's helper draws once this one is gone
			UnityEngine.Object.DestroyImmediate(helper.gameObject);
			var next = new GameObject("Sprites").AddComponent<SpriteHelper>();
			Host.Step();
			Assert.Single(next.GetComponentsInChildren<SpriteRenderer>());
		}

		[Fact]
		public void CameraPixelsSnapQuantizedRenderersAndJitterTemporalAA()
		{
			Camera cam = NewCamera();
			var views = cam.gameObject.AddComponent<ViewRecorder>();
			cam.gameObject.AddComponent<TemporalAA>();
			float pixel = 10f / 1920;
			// The pixel size matches 10/1920 to five decimal places.
			Assert.Equal(pixel, cam.PixelPhysicalSizeX(), 5);

			var ship = new GameObject("Ship").transform;
			// The ship at (0.013, -0.02) is (2.5, -3.84) in pixels. The expected hull position,
			// (2, -4) pixels, matches those values rounded down.
			ship.position = new Vector3(0.013f, -0.02f, 0);
			ship.rotation = Quaternion.Euler(0, 0, 100);
			var hull = new GameObject("Hull", typeof(SpriteRenderer)).AddComponent<QuantizedRenderer>();
			hull.transform.SetParent(ship, false);
			hull.transform.localPosition = new Vector3(0.3f, 0, 0);
			// The world angle is 100 + 10 = 110 degrees. The nearest multiple of 45 is 90, which
			// the assertion expects.
			hull.transform.localRotation = Quaternion.Euler(0, 0, 10);
			// Two frames give two recorded views, one for each jitter direction.
			Host.Step(2);

			// Down to whole pixels from the parent, and to steps of 45 degrees
			Near(new Vector3(2 * pixel, -4 * pixel, 0), hull.transform.position);
			Assert.Equal(90, hull.transform.eulerAngles.z, 3);

			// A fifth of a pixel one way on odd frames, the other way on even ones; reset after rendering
			Assert.Equal(new[] { 0.2f * pixel, -0.2f * pixel }, views.Views.Select(v => v.m03).ToArray(), new FloatNear());
			Assert.Equal(0f, cam.worldToCameraMatrix.m03);

			// An angle on a step, read back a hair below it, stays on that step
			ship.rotation = Quaternion.Euler(0, 0, 90);
			Host.Step();
			Assert.Equal(90, hull.transform.eulerAngles.z, 3);
		}

		class FloatNear : IEqualityComparer<float>
		{
			/// <summary>
			/// Array equality within 1e-6. GetHashCode is constant, so every value lands in one
			/// bucket and Equals alone decides.
			/// </summary>
			public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-6f; }
			public int GetHashCode(float f) { return 0; }
		}
	}
}
