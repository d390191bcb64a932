// Stand-in for Unity's rendering: nothing is drawn. Meshes, materials and property blocks keep what
// is set on them, Graphics records what each frame draws, and each active camera "renders" after
// LateUpdate by sending its messages (OnPreCull, OnWillRenderObject, OnRenderImage, OnPostRender).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public class Mesh : Object
	{
		readonly List<Vector3> m_vertices = new List<Vector3>();
		readonly List<Color> m_colors = new List<Color>();
		int[] m_indices = new int[0];

		public Bounds bounds;
		public MeshTopology topology { get; private set; }
		public int vertexCount { get { return m_vertices.Count; } }
		public Vector3[] vertices { get { return m_vertices.ToArray(); } set { m_vertices.Clear(); m_vertices.AddRange(value); } }
		public Color[] colors { get { return m_colors.ToArray(); } }
		public int[] GetIndices(int submesh) { return (int[])m_indices.Clone(); }

		public void Clear() { m_vertices.Clear(); m_colors.Clear(); m_indices = new int[0]; }
		/// <summary>A hint to the renderer that the mesh changes often; nothing is drawn here.</summary>
		public void MarkDynamic() { }
		public void SetVertices(List<Vector3> inVertices) { m_vertices.Clear(); m_vertices.AddRange(inVertices); }
		public void SetColors(List<Color> inColors) { m_colors.Clear(); m_colors.AddRange(inColors); }
		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (indices.Any(i => i < 0 || i >= m_vertices.Count)) throw new ArgumentException("Mesh.SetIndices: an index is out of the vertices' range");
			m_indices = (int[])indices.Clone();
			this.topology = topology;
		}
		public void RecalculateBounds()
		{
			if (m_vertices.Count == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(m_vertices[0], Vector3.zero);
			foreach (Vector3 v in m_vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, float> s_globalFloats = new Dictionary<string, float>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_ids.TryGetValue(name, out id)) s_ids[name] = id = s_ids.Count + 1;
			return id;
		}
		public static void SetGlobalFloat(string name, float value) { s_globalFloats[name] = value; }
		public static float GetGlobalFloat(string name) { float v; return s_globalFloats.TryGetValue(name, out v) ? v : 0; }
	}

	/// <summary>Values by property id, as Material and MaterialPropertyBlock keep them.</summary>
	class ShaderValues
	{
		readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
		internal void Set(int id, object value) { m_values[id] = value; }
		internal T Get<T>(int id) { object v; return m_values.TryGetValue(id, out v) ? (T)v : default(T); }
		internal void CopyFrom(ShaderValues other) { foreach (var p in other.m_values) m_values[p.Key] = p.Value; }
	}

	public class Material : Object
	{
		readonly ShaderValues m_values = new ShaderValues();
		/// <summary>
		/// The shader argument is dropped, so this stub's material keeps no shader, unlike Unity,
		/// whose material is built on the given shader and exposes it.
		/// </summary>
		public Material(Shader shader) { }
		public void SetFloat(string name, float value) { m_values.Set(Shader.PropertyToID(name), value); }
		public float GetFloat(string name) { return m_values.Get<float>(Shader.PropertyToID(name)); }
		public void SetColor(string name, Color value) { m_values.Set(Shader.PropertyToID(name), value); }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly ShaderValues m_values = new ShaderValues();
		public void SetFloat(int id, float value) { m_values.Set(id, value); }
		public void SetColor(int id, Color value) { m_values.Set(id, value); }
		public void SetVector(int id, Vector4 value) { m_values.Set(id, value); }
		public float GetFloat(int id) { return m_values.Get<float>(id); }
		public Color GetColor(int id) { return m_values.Get<Color>(id); }
		public Vector4 GetVector(int id) { return m_values.Get<Vector4>(id); }
		/// <summary>Renderers and draws keep the values as they are when the block is handed over.</summary>
		internal static MaterialPropertyBlock Copy(MaterialPropertyBlock b)
		{
			if (b == null) return null;
			var copy = new MaterialPropertyBlock();
			copy.m_values.CopyFrom(b.m_values);
			return copy;
		}
	}

	public class Sprite : Object { }
	public class RenderTexture : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public int sortingOrder;
		internal MaterialPropertyBlock m_block;
		public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = MaterialPropertyBlock.Copy(properties); }
		public MaterialPropertyBlock propertyBlock { get { return m_block; } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public static class Graphics
	{
		public struct DrawCall
		{
			public Mesh mesh;
			public Matrix4x4 matrix;
			public Material material;
			public int layer;
			public MaterialPropertyBlock properties;
		}

		/// <summary>What the current frame has drawn so far; emptied as each frame starts.</summary>
		internal static readonly List<DrawCall> Drawn = new List<DrawCall>();
		/// <summary>What the last finished frame drew.</summary>
		public static readonly List<DrawCall> LastFrame = new List<DrawCall>();

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { DrawMesh(mesh, matrix, material, layer, null, 0, null); }
		/// <summary>
		/// The camera and submesh index are ignored and the call is only recorded in Drawn, whereas
		/// Unity draws the mesh in the given camera alone or, for a null camera, in every camera.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties)
		{
			Drawn.Add(new DrawCall { mesh = mesh, matrix = matrix, material = material, layer = layer, properties = MaterialPropertyBlock.Copy(properties) });
		}

		/// <summary>
		/// Both Blit overloads do nothing here, whereas Unity copies the source into the
		/// destination texture, through the material's pass when one is given.
		/// </summary>
		public static void Blit(RenderTexture source, RenderTexture dest) { }
		public static void Blit(RenderTexture source, RenderTexture dest, Material mat, int pass) { }

		internal static void EndFrame()
		{
			LastFrame.Clear();
			LastFrame.AddRange(Drawn);
			Drawn.Clear();
		}
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public bool orthographic = true;
		public float orthographicSize = 5;
		Matrix4x4? m_projection, m_worldToCamera;

		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); } }
		public static Camera current { get; private set; }

		public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>Orthographic: x and y scaled into -1..1 by the half sizes.</summary>
		public Matrix4x4 projectionMatrix
		{
			// The orthographic flag is not read and z passes through unchanged, whereas Unity
			// builds a perspective projection for a non-orthographic camera and maps depth between
			// the near and far planes.
			get
			{
				if (m_projection.HasValue) return m_projection.Value;
				var p = Matrix4x4.identity;
				p.m00 = 1 / (orthographicSize * aspect);
				p.m11 = 1 / orthographicSize;
				return p;
			}
			set { m_projection = value; }
		}
		public void ResetProjectionMatrix() { m_projection = null; }

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_worldToCamera.HasValue) return m_worldToCamera.Value;
				Vector3 p = transform.position;
				var m = Matrix4x4.identity;
				m.m03 = -p.x; m.m13 = -p.y; m.m22 = -1; m.m23 = p.z;
				return m;
			}
			set { m_worldToCamera = value; }
		}
		public void ResetWorldToCameraMatrix() { m_worldToCamera = null; }

		/// <summary>Orthographic, looking down +z from the camera's position.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float height = orthographicSize * 2, width = height * aspect;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / pixelWidth - 0.5f) * width, c.y + (position.y / pixelHeight - 0.5f) * height, c.z + position.z);
		}

		internal void Render()
		{
			current = this;
			Host.SendToComponents(gameObject, "OnPreCull");
			foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
				if (r.enabled) Host.SendToComponents(r.gameObject, "OnWillRenderObject");
			Host.SendToComponents(gameObject, "OnRenderImage", new RenderTexture(), new RenderTexture());
			Host.SendToComponents(gameObject, "OnPostRender");
			current = null;
		}
	}

	public static partial class Host
	{
		internal static void SendToComponents(GameObject go, string message, params object[] args)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is Behaviour && ((Behaviour)c).m_enabledState) SendMessage(c, message, args);
		}

		static partial void ResetRendering()
		{
			Graphics.Drawn.Clear();
			Graphics.LastFrame.Clear();
		}

		static partial void RenderCameras()
		{
			foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				if (cam.isActiveAndEnabled) cam.Render();
			Graphics.EndFrame();
		}
	}
}
