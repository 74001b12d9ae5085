// Stand-in for the Unity engine's rendering types (UnityEngine): renderers, materials, shaders, textures, sprites, meshes, particles and quality settings keep what is set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[0];
		bool m_Instanced;

		public bool enabled = true;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
				m_Instanced = false;
			}
		}

		// The first read gives this renderer its own copies of the shared materials.
		public Material[] materials
		{
			get { Instance(); return (Material[])m_Materials.Clone(); }
			set { sharedMaterials = value; m_Instanced = true; }
		}

		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			m_Instanced = true;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
		}

		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { positionCount = positions.Length; positions.CopyTo(m_Positions, 0); }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public void Clear() { }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly List<string> s_Names = new List<string>();

		/// <summary>
		/// Any name gives a shader, made on first request and reused after that, unlike Unity,
		/// which returns null when no shader has that name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!s_Shaders.TryGetValue(name, out shader) || shader == null) s_Shaders[name] = shader = new Shader { name = name };
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id)) { id = s_Names.Count; s_Ids[name] = id; s_Names.Add(name); }
			return id;
		}

		internal static string IDToName(int id) { return s_Names[id]; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFromMaterial(source); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public Vector2 mainTextureScale
		{
			get { Vector4 st = MainTextureST(); return new Vector2(st.x, st.y); }
			set { Vector4 st = MainTextureST(); SetVector("_MainTex_ST", new Vector4(value.x, value.y, st.z, st.w)); }
		}

		public Vector2 mainTextureOffset
		{
			get { Vector4 st = MainTextureST(); return new Vector2(st.z, st.w); }
			set { Vector4 st = MainTextureST(); SetVector("_MainTex_ST", new Vector4(st.x, st.y, value.x, value.y)); }
		}

		Vector4 MainTextureST() { return HasProperty("_MainTex_ST") ? GetVector("_MainTex_ST") : new Vector4(1f, 1f, 0f, 0f); }

		T Get<T>(string name) { object v; return m_Properties.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		/// <summary>
		/// A property exists only once it is set on this material, and an unset one reads as its
		/// type's default, unlike Unity, where the shader defines the properties and their
		/// defaults.
		/// </summary>
		public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }
		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetColor(string name, Color value) { m_Properties[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(name); }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetMatrix(string name, Matrix4x4 value) { m_Properties[name] = value; }
		public Matrix4x4 GetMatrix(string name) { return Get<Matrix4x4>(name); }

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, object> p in mat.m_Properties) m_Properties[p.Key] = p.Value;
			m_Keywords.Clear();
			m_Keywords.UnionWith(mat.m_Keywords);
		}
	}

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; }

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { m_Pixels = (Color[])colors.Clone(); }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTextureFormat format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { m_Width = width; m_Height = height; this.depth = depth; this.format = format; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
			Vector3 center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, bounds = new Bounds(center, size) };
		}
	}

	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Color[] m_Colors = new Color[0];
		Vector2[][] m_UVs = { new Vector2[0], new Vector2[0], new Vector2[0], new Vector2[0] };
		List<int[]> m_Indices = new List<int[]> { new int[0] };
		List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Bounds bounds { get; set; }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UVs[0]); } set { m_UVs[0] = Copy(value); } }
		public Vector2[] uv2 { get { return Copy(m_UVs[1]); } set { m_UVs[1] = Copy(value); } }
		public Vector2[] uv3 { get { return Copy(m_UVs[2]); } set { m_UVs[2] = Copy(value); } }
		public Vector2[] uv4 { get { return Copy(m_UVs[3]); } set { m_UVs[3] = Copy(value); } }

		public int subMeshCount
		{
			get { return m_Indices.Count; }
			set
			{
				while (m_Indices.Count < value) { m_Indices.Add(new int[0]); m_Topologies.Add(MeshTopology.Triangles); }
				if (value < m_Indices.Count) { m_Indices.RemoveRange(value, m_Indices.Count - value); m_Topologies.RemoveRange(value, m_Topologies.Count - value); }
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				for (int i = 0; i < m_Indices.Count; i++) if (m_Topologies[i] == MeshTopology.Triangles) all.AddRange(m_Indices[i]);
				return all.ToArray();
			}
			set { subMeshCount = 1; SetIndices(value, MeshTopology.Triangles, 0); }
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Colors = new Color[0];
			for (int i = 0; i < m_UVs.Length; i++) m_UVs[i] = new Vector2[0];
			m_Indices = new List<int[]> { new int[0] };
			m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
			bounds = new Bounds();
		}

		public int[] GetIndices(int submesh) { return Copy(m_Indices[submesh]); }
		public MeshTopology GetTopology(int submesh) { return m_Topologies[submesh]; }

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			m_Indices[submesh] = Copy(indices);
			m_Topologies[submesh] = topology;
		}

		public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
		public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
		public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }
		public void SetUVs(int channel, List<Vector2> uvs) { m_UVs[channel] = uvs.ToArray(); }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Each vertex normal is the normalized sum of the normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[m_Vertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = m_Vertices[tris[i]], b = m_Vertices[tris[i + 1]], c = m_Vertices[tris[i + 2]];
				Vector3 n = Vector3.Cross(b - a, c - a);
				sums[tris[i]] += n; sums[tris[i + 1]] += n; sums[tris[i + 2]] += n;
			}
			for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
			m_Normals = sums;
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh
		{
			// This returns the shared mesh itself, while Unity's mesh property copies the shared
			// mesh on first access so changes stay on this filter. A new empty mesh is made only
			// when none is set.
			get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
			set { sharedMesh = value; }
		}
	}

	public sealed class Graphics
	{
		/// <summary>
		/// These blits copy nothing, so the destination keeps its content, unlike Unity.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, Material mat, int pass = -1) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public sealed class StaticBatchingUtility
	{
		/// <summary>
		/// This combines nothing, unlike Unity, which merges the objects' meshes for static
		/// batching.
		/// </summary>
		public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
	}

	public sealed class RenderSettings : Object
	{
		public static float ambientIntensity = 1f;
	}

	public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
	public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
	public enum ShadowProjection { CloseFit = 0, StableFit = 1 }

	public sealed class QualitySettings : Object
	{
		static int s_Level = 3;

		/// <summary>
		/// A fixed list of four levels, with the level starting at the last one, unlike Unity,
		/// where the levels come from the project's quality settings.
		/// </summary>
		public static string[] names = { "Fastest", "Fast", "Good", "Fantastic" };
		public static int antiAliasing;
		public static ShadowQuality shadows = ShadowQuality.All;
		public static ShadowResolution shadowResolution = ShadowResolution.High;
		public static ShadowProjection shadowProjection = ShadowProjection.StableFit;

		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
			public AnimationCurve curveMax;
			public float curveMultiplier;

			public MinMaxCurve(float constant) { this.constant = constant; curveMax = null; curveMultiplier = 0f; }
			public MinMaxCurve(float multiplier, AnimationCurve curve) { constant = 0f; curveMax = curve; curveMultiplier = multiplier; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public MinMaxCurve rateOverDistance { get { return m_System.m_RateOverDistance; } set { m_System.m_RateOverDistance = value; } }
		}

		[SerializeField] bool m_EmissionEnabled = true;
		[SerializeField] MinMaxCurve m_RateOverTime = 10f;
		[SerializeField] MinMaxCurve m_RateOverDistance = 0f;

		public EmissionModule emission { get { return new EmissionModule(this); } }
	}
}
