// Stand-in for the Unity engine (UnityEngine.dll): renderers, materials, shaders, meshes, text meshes and lights (state only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		// Every shader name is known; the same name gives the same shader.
		public static Shader Find(string name)
		{
			lock (s_Shaders)
			{
				Shader s;
				if (!s_Shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_Shaders[name] = s; }
				return s;
			}
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Renderer m_Owner;
		public Shader shader;
		/// <summary>
		/// The render queue starts at 2000 and ignores the shader given to the constructor. In
		/// Unity, a material takes its default queue from its shader's Queue tag.
		/// </summary>
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}

		T Get<T>(string key, T def) { object v; return m_Props.TryGetValue(key, out v) && v is T ? (T)v : def; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string name, Color c) { m_Props[name] = c; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float v) { m_Props[name] = v; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture t) { m_Props[name] = t; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 v) { m_Props[name + "_ST.offset"] = v; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string name, Vector2 v) { m_Props[name + "_ST.scale"] = v; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
	}

	// Unity 4: Renderer is a Component with its own enabled flag.
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		Material[] m_Materials = new Material[0];

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }
		// Reading material gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) m_Materials = new Material[] { Own(new Material(Shader.Find("Diffuse"))) };
				else if (m_Materials[0] != null && m_Materials[0].m_Owner != this) m_Materials[0] = Own(new Material(m_Materials[0]) { name = m_Materials[0].name + " (Instance)" });
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					if (m_Materials[i] != null && m_Materials[i].m_Owner != this) m_Materials[i] = Own(new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" });
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}
		Material Own(Material m) { m.m_Owner = this; return m; }

		// World box of the mesh on this object (MeshFilter), else a point at the transform.
		public virtual Bounds bounds
		{
			get
			{
				if (m_GameObject == null) return new Bounds();
				Matrix4x4 m = transform.localToWorldMatrix;
				MeshFilter[] filters = m_GameObject.GetComponents<MeshFilter>();
				Mesh mesh = filters.Length > 0 ? filters[0].sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = mesh.bounds;
				Bounds b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
				Vector3 e = lb.extents;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public bool useWorldSpace = true;
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f, endWidth = 1f;
		public bool autodestruct;
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[][] m_SubMeshes = new int[][] { new int[0] };
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
			set { m_SubMeshes = new int[][] { value != null ? (int[])value.Clone() : new int[0] }; }
		}
		public int subMeshCount
		{
			get { return m_SubMeshes.Length; }
			set { int n = m_SubMeshes.Length; Array.Resize(ref m_SubMeshes, Math.Max(1, value)); for (int i = n; i < m_SubMeshes.Length; i++) m_SubMeshes[i] = new int[0]; }
		}
		public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }
		public void SetTriangles(int[] tris, int submesh) { if (submesh >= m_SubMeshes.Length) subMeshCount = submesh + 1; m_SubMeshes[submesh] = (int[])tris.Clone(); }
		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_SubMeshes = new int[][] { new int[0] };
			uv = new Vector2[0]; colors = new Color[0];
			bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}
		internal Mesh Copy()
		{
			Mesh m = new Mesh { name = name + " Instance", uv = uv, colors = colors, bounds = bounds };
			m.m_Vertices = m_Vertices;
			m.m_SubMeshes = (int[][])m_SubMeshes.Clone();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Own;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Own = false; } }
		// Reading mesh gives this filter its own copy of a shared mesh, as in Unity.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) { m_Mesh = new Mesh(); m_Own = true; }
				else if (!m_Own) { m_Mesh = m_Mesh.Copy(); m_Own = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_Own = true; }
		}
	}

	public class Font : Object { }

	// Unity 4: TextMesh is a Component (drawn by the MeshRenderer beside it).
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public FontStyle fontStyle;
		public TextAlignment alignment;
		public int fontSize;
		public float characterSize = 1f;
		public float lineSpacing = 1f;
		public float offsetZ;
		public float tabSize = 4f;
		public bool richText = true;
		public TextAnchor anchor = TextAnchor.UpperLeft;
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public int cullingMask = -1;
	}
}
