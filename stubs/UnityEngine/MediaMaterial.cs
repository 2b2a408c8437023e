// Stand-in for Unity (UnityEngine materials): Material, MaterialPropertyBlock, Shader, Font, Mesh, Renderer as headless data holders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Shader property values by property id (floats, vectors/colors, matrices, textures).
	internal sealed class ShaderProps
	{
		public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
		public void Set(int id, object v) { Values[id] = v; }
		public T Get<T>(int id) { object v; return Values.TryGetValue(id, out v) && v is T t ? t : default(T); }
		public void CopyFrom(ShaderProps o) { foreach (var kv in o.Values) Values[kv.Key] = kv.Value; }
	}

	public class Material : Object
	{
		readonly ShaderProps m_Props = new ShaderProps();
		readonly HashSet<string> m_Keywords = new HashSet<string>();
		int m_Queue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }
		public int renderQueue { get => m_Queue >= 0 ? m_Queue : shader != null ? shader.renderQueue : 2000; set => m_Queue = value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		// Kept as Unity does, in the texture's scale-offset vector "_MainTex_ST" (x, y: scale).
		public Vector2 mainTextureScale
		{
			get { var v = HasProperty("_MainTex_ST") ? GetVector("_MainTex_ST") : new Vector4(1, 1, 0, 0); return new Vector2(v.x, v.y); }
			set { var v = HasProperty("_MainTex_ST") ? GetVector("_MainTex_ST") : new Vector4(1, 1, 0, 0); SetVector("_MainTex_ST", new Vector4(value.x, value.y, v.z, v.w)); }
		}
		public string[] shaderKeywords
		{
			get { var a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; }
			set { m_Keywords.Clear(); foreach (var k in value) m_Keywords.Add(k); }
		}

		public void CopyPropertiesFromMaterial(Material m)
		{
			m_Props.CopyFrom(m.m_Props);
			foreach (var k in m.m_Keywords) m_Keywords.Add(k);
			m_Queue = m.m_Queue;
		}

		// A headless material knows the properties that were given to it.
		public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
		public bool HasProperty(int id) => m_Props.Values.ContainsKey(id);

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

		public void SetFloat(string name, float v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetFloat(int id, float v) => m_Props.Set(id, v);
		public void SetInt(string name, int v) => m_Props.Set(Shader.PropertyToID(name), (float)v);
		public void SetInt(int id, int v) => m_Props.Set(id, (float)v);
		public void SetColor(string name, Color v) => m_Props.Set(Shader.PropertyToID(name), (Vector4)v);
		public void SetColor(int id, Color v) => m_Props.Set(id, (Vector4)v);
		public void SetVector(string name, Vector4 v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetVector(int id, Vector4 v) => m_Props.Set(id, v);
		public void SetMatrix(string name, Matrix4x4 v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetMatrix(int id, Matrix4x4 v) => m_Props.Set(id, v);
		public void SetTexture(string name, Texture v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetTexture(int id, Texture v) => m_Props.Set(id, v);

		public float GetFloat(string name) => m_Props.Get<float>(Shader.PropertyToID(name));
		public float GetFloat(int id) => m_Props.Get<float>(id);
		public int GetInt(string name) => (int)GetFloat(name);
		public int GetInt(int id) => (int)GetFloat(id);
		public Color GetColor(string name) => m_Props.Get<Vector4>(Shader.PropertyToID(name));
		public Color GetColor(int id) => m_Props.Get<Vector4>(id);
		public Vector4 GetVector(string name) => m_Props.Get<Vector4>(Shader.PropertyToID(name));
		public Vector4 GetVector(int id) => m_Props.Get<Vector4>(id);
		public Matrix4x4 GetMatrix(string name) => m_Props.Get<Matrix4x4>(Shader.PropertyToID(name));
		public Matrix4x4 GetMatrix(int id) => m_Props.Get<Matrix4x4>(id);
		public Texture GetTexture(string name) => m_Props.Get<Texture>(Shader.PropertyToID(name));
		public Texture GetTexture(int id) => m_Props.Get<Texture>(id);
	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly ShaderProps m_Props = new ShaderProps();

		public bool isEmpty => m_Props.Values.Count == 0;
		public void Clear() => m_Props.Values.Clear();

		public void SetFloat(string name, float v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetFloat(int id, float v) => m_Props.Set(id, v);
		public void SetColor(string name, Color v) => m_Props.Set(Shader.PropertyToID(name), (Vector4)v);
		public void SetColor(int id, Color v) => m_Props.Set(id, (Vector4)v);
		public void SetVector(string name, Vector4 v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetVector(int id, Vector4 v) => m_Props.Set(id, v);
		public void SetMatrix(string name, Matrix4x4 v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetMatrix(int id, Matrix4x4 v) => m_Props.Set(id, v);
		public void SetTexture(string name, Texture v) => m_Props.Set(Shader.PropertyToID(name), v);
		public void SetTexture(int id, Texture v) => m_Props.Set(id, v);

		public float GetFloat(int id) => m_Props.Get<float>(id);
		public Vector4 GetVector(int id) => m_Props.Get<Vector4>(id);
		public Matrix4x4 GetMatrix(int id) => m_Props.Get<Matrix4x4>(id);
		public Texture GetTexture(int id) => m_Props.Get<Texture>(id);
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly ShaderProps s_Globals = new ShaderProps();
		static readonly HashSet<string> s_Keywords = new HashSet<string>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;
		/// <summary>
		/// Fixed at 2000 here; Unity takes the queue from the shader's own definition.
		/// </summary>
		public int renderQueue => 2000;
		/// <summary>
		/// Always true here; Unity reports whether the shader can run on the current hardware.
		/// </summary>
		public bool isSupported => true;

		// The player carries its shaders: each name gives one shader object.
		public static Shader Find(string name)
		{
			// Any nonempty name yields a shader here; Unity returns null when the build holds no
			// shader of that name.
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Shaders)
			{
				Shader s;
				if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}

		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				int id;
				if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
				return id;
			}
		}

		public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) => s_Keywords.Contains(keyword);

		public static void SetGlobalFloat(string name, float v) => s_Globals.Set(PropertyToID(name), v);
		public static void SetGlobalFloat(int id, float v) => s_Globals.Set(id, v);
		public static void SetGlobalInt(string name, int v) => s_Globals.Set(PropertyToID(name), (float)v);
		public static void SetGlobalColor(string name, Color v) => s_Globals.Set(PropertyToID(name), (Vector4)v);
		public static void SetGlobalVector(string name, Vector4 v) => s_Globals.Set(PropertyToID(name), v);
		public static void SetGlobalVector(int id, Vector4 v) => s_Globals.Set(id, v);
		public static void SetGlobalMatrix(string name, Matrix4x4 v) => s_Globals.Set(PropertyToID(name), v);
		public static void SetGlobalTexture(string name, Texture v) => s_Globals.Set(PropertyToID(name), v);
		public static float GetGlobalFloat(string name) => s_Globals.Get<float>(PropertyToID(name));
		public static Vector4 GetGlobalVector(string name) => s_Globals.Get<Vector4>(PropertyToID(name));
		public static Color GetGlobalColor(string name) => s_Globals.Get<Vector4>(PropertyToID(name));
		public static Texture GetGlobalTexture(string name) => s_Globals.Get<Texture>(PropertyToID(name));
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public bool dynamic => true;
	}

	public sealed class Mesh : Object
	{
		/// <summary>
		/// The vertices and triangles getters hand back the stored arrays here, so editing one
		/// changes the mesh; Unity's getters return copies.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount => vertices.Length;
		public int blendShapeCount => 0;
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;
		MaterialPropertyBlock m_Block;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		// No mesh data: the bounds are a point at the renderer's position.
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);

		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
		}
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }

		// Like Unity, the first access to material(s) gives this renderer its own copies.
		public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_Instanced = true; } }
		public Material[] materials { get { Instance(); return sharedMaterials; } set { sharedMaterials = value; m_Instanced = true; } }

		void Instance()
		{
			if (m_Instanced) return;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
			m_Instanced = true;
		}

		public void SetPropertyBlock(MaterialPropertyBlock block)
		{
			if (block == null) { m_Block = null; return; }
			m_Block = new MaterialPropertyBlock();
			m_Block.m_Props.CopyFrom(block.m_Props);
		}
		public void GetPropertyBlock(MaterialPropertyBlock dest)
		{
			dest.Clear();
			if (m_Block != null) dest.m_Props.CopyFrom(m_Block.m_Props);
		}
	}
}
