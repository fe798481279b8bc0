// Stand-in for UnityEngine (rendering): Mesh. Holds its arrays and computes real bounds and normals; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

	public sealed class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0], m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		List<int[]> m_sub = new List<int[]> { new int[0] };
		List<MeshTopology> m_topo = new List<MeshTopology> { MeshTopology.Triangles };
		public Bounds bounds;

		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
		public Vector3[] vertices { get => Copy(m_vertices); set => m_vertices = Copy(value); }
		public Vector2[] uv { get => Copy(m_uv); set => m_uv = Copy(value); }
		public Color32[] colors32 { get => m_colors.Select(c => (Color32)c).ToArray(); set => m_colors = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); }
		public int[] triangles
		{
			get => m_sub.Where((s, i) => m_topo[i] == MeshTopology.Triangles).SelectMany(s => s).ToArray();
			// No check here that the indices fall inside the vertex array; Unity rejects triangles
			// that reference missing vertices.
			set { m_sub = new List<int[]> { Copy(value) }; m_topo = new List<MeshTopology> { MeshTopology.Triangles }; RecalculateBounds(); }
		}
		public int subMeshCount
		{
			get => m_sub.Count;
			set { while (m_sub.Count < value) { m_sub.Add(new int[0]); m_topo.Add(MeshTopology.Triangles); } if (m_sub.Count > value) { m_sub.RemoveRange(value, m_sub.Count - value); m_topo.RemoveRange(value, m_topo.Count - value); } }
		}

		public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true) => SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds);
		public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
		{
			if (submesh < 0 || submesh >= m_sub.Count) throw new System.IndexOutOfRangeException("Specified submesh (" + submesh + ") is out of range. Must be greater or equal to 0 and less than subMeshCount (" + m_sub.Count + ").");
			// As with triangles, the indices are stored unchecked, while Unity refuses ones past
			// the vertex count.
			m_sub[submesh] = Copy(indices); m_topo[submesh] = topology;
			if (calculateBounds) RecalculateBounds();
		}

		public void Clear(bool keepVertexLayout = true)
		{
			m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_uv = new Vector2[0]; m_colors = new Color[0];
			for (int i = 0; i < m_sub.Count; i++) m_sub[i] = new int[0];
			bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 min = m_vertices[0], max = m_vertices[0];
			foreach (var v in m_vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
		public void RecalculateNormals()
		{
			var n = new Vector3[m_vertices.Length];
			for (int s = 0; s < m_sub.Count; s++)
			{
				if (m_topo[s] != MeshTopology.Triangles) continue;
				int[] t = m_sub[s];
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 f = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
					n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_normals = n;
		}

		protected internal override Object InstantiateCopy() { var m = Copy(); m.name = name; return m; }
		internal Mesh Copy()
		{
			var m = new Mesh { m_vertices = Copy(m_vertices), m_normals = Copy(m_normals), m_uv = Copy(m_uv), m_colors = Copy(m_colors), bounds = bounds };
			m.m_sub = m_sub.Select(s => (int[])s.Clone()).ToList(); m.m_topo = new List<MeshTopology>(m_topo);
			m.name = name + " Instance";
			return m;
		}
	}
}
