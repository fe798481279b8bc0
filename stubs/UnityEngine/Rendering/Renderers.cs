// Stand-in for UnityEngine (rendering): Renderer and its kinds, MeshFilter, SpriteMask. They hold their settings; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{

	public class Renderer : Component
	{
		bool m_enabled = true;
		public bool enabled { get => m_enabled; set => m_enabled = value; }
		/// <summary>
		/// Unity's isVisible means some camera sees the renderer; here it only checks enabled and
		/// active in the hierarchy.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public bool receiveShadows = true;
		public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
		public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;
		public int lightmapIndex = -1, realtimeLightmapIndex = -1;

		Material[] m_shared = new Material[0];
		bool m_instanced;
		public Material[] sharedMaterials { get => (Material[])m_shared.Clone(); set { m_shared = value != null ? (Material[])value.Clone() : new Material[0]; m_instanced = false; } }
		public Material sharedMaterial { get => m_shared.Length > 0 ? m_shared[0] : null; set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_instanced = false; } }
		// Reading material(s) gives this renderer its own copies, as the engine does.
		public Material[] materials
		{
			// The copies keep the source material names, whereas Unity appends " (Instance)" to a
			// renderer's instanced materials.
			get { if (!m_instanced) { for (int i = 0; i < m_shared.Length; i++) if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]); m_instanced = true; } return (Material[])m_shared.Clone(); }
			set { sharedMaterials = value; m_instanced = true; }
		}
		public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; m_instanced = true; } }

		MaterialPropertyBlock m_block;
		public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties == null ? null : new MaterialPropertyBlock(properties); }
		protected internal override Object InstantiateCopy() { var r = (Renderer)base.InstantiateCopy(); r.m_shared = (Material[])m_shared.Clone(); r.m_instanced = false; return r; }

		public virtual Bounds bounds
		{
			get
			{
				var f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = f.sharedMesh.bounds; Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint(lb.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint(new Vector3((i & 1) == 0 ? lb.min.x : lb.max.x, (i & 2) == 0 ? lb.min.y : lb.max.y, (i & 4) == 0 ? lb.min.z : lb.max.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { public bool forceMatrixRecalculationPerRender; }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get
			{
				if (sprite == null) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = sprite.bounds; Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint(lb.min), Vector3.zero); b.Encapsulate(m.MultiplyPoint(lb.max));
				return b;
			}
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_positions = new Vector3[2];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public AnimationCurve widthCurve = new AnimationCurve();
		public bool useWorldSpace = true;
		public int positionCount { get => m_positions.Length; set => System.Array.Resize(ref m_positions, value); }
		public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
		public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_positions.Length; i++) m_positions[i] = positions[i]; }
		protected internal override Object InstantiateCopy() { var r = (LineRenderer)base.InstantiateCopy(); r.m_positions = (Vector3[])m_positions.Clone(); return r; }
	}


	public class MeshFilter : Component
	{
		Mesh m_mesh;
		bool m_instanced;
		public Mesh sharedMesh { get => m_mesh; set { m_mesh = value; m_instanced = false; } }
		// Reading mesh gives this filter its own copy, as the engine does; a new filter gets an empty mesh.
		public Mesh mesh
		{
			get { if (m_mesh == null) { m_mesh = new Mesh(); m_instanced = true; } else if (!m_instanced) { m_mesh = m_mesh.Copy(); m_instanced = true; } return m_mesh; }
			set { m_mesh = value; m_instanced = true; }
		}
	}

	public class SpriteMask : Renderer
	{
		public Sprite sprite;
	}
}
