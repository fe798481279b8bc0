// Stand-in for UnityEngine (rendering): Shader, Material, MaterialPropertyBlock. Properties are really held; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal static readonly PropertyTable s_globals = new PropertyTable();

		public static int PropertyToID(string name)
		{
			lock (s_ids) { if (!s_ids.TryGetValue(name, out int id)) s_ids[name] = id = s_ids.Count + 1; return id; }
		}
		// No shader files exist: Find hands out one Shader per name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			// Unity's Find returns null for an unknown name; here every non-null name gets a
			// shader, reused on later calls.
			if (!s_shaders.TryGetValue(name, out var s) || s == null) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
		/// <summary>
		/// A settable field with a fixed default here; Unity's Shader.renderQueue is read-only and
		/// comes from the shader itself.
		/// </summary>
		public int renderQueue = 2000;

		public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_globals.Set(PropertyToID(name), value);
		public static void SetGlobalTexture(string name, Texture value) => s_globals.Set(PropertyToID(name), value);
	}

	// Property values by id, shared by Material, MaterialPropertyBlock and the global shader state.
	internal sealed class PropertyTable
	{
		internal Dictionary<int, object> values = new Dictionary<int, object>();
		internal void Set(int id, object v) => values[id] = v;
		internal T Get<T>(int id, T fallback) => values.TryGetValue(id, out var v) && v is T t ? t : fallback;
		internal PropertyTable Clone() => new PropertyTable { values = new Dictionary<int, object>(values) };
	}

	public class Material : Object
	{
		internal PropertyTable m_props = new PropertyTable();
		Shader m_shader;
		int m_renderQueue = -1;

		public Material(Shader shader) { m_shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { m_shader = source.m_shader; m_props = source.m_props.Clone(); m_renderQueue = source.m_renderQueue; name = source.name; }

		public Shader shader { get => m_shader; set => m_shader = value; }
		public int renderQueue { get => m_renderQueue >= 0 ? m_renderQueue : (m_shader != null ? m_shader.renderQueue : 2000); set => m_renderQueue = value; }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetFloat(string name, float value) => m_props.Set(Shader.PropertyToID(name), value);
		public void SetColor(string name, Color value) => m_props.Set(Shader.PropertyToID(name), value);
		public void SetTexture(string name, Texture value) => m_props.Set(Shader.PropertyToID(name), value);
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public Texture GetTexture(int id) => m_props.Get<Texture>(id, null);
		/// <summary>
		/// True only once a value was set on this material; Unity's HasProperty asks whether the
		/// shader declares the property.
		/// </summary>
		public bool HasProperty(string name) => m_props.values.ContainsKey(Shader.PropertyToID(name));
		protected internal override Object InstantiateCopy() { var m = (Material)base.InstantiateCopy(); m.m_props = m_props.Clone(); return m; }
	}

	public sealed class MaterialPropertyBlock
	{
		PropertyTable m_props = new PropertyTable();
		public MaterialPropertyBlock() { }
		internal MaterialPropertyBlock(MaterialPropertyBlock other) { m_props = other.m_props.Clone(); }
		public void SetFloat(string name, float value) => m_props.Set(Shader.PropertyToID(name), value);
		public void SetFloat(int id, float value) => m_props.Set(id, value);
		public void SetInt(string name, int value) => SetFloat(name, value);
		public void SetColor(string name, Color value) => m_props.Set(Shader.PropertyToID(name), value);
		public void SetTexture(string name, Texture value) => m_props.Set(Shader.PropertyToID(name), value);
		public void SetFloatArray(string name, float[] values) => m_props.Set(Shader.PropertyToID(name), (float[])values.Clone());
	}
}
