// Stand-in for UnityEngine (maths): Rect.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) { m_XMin = position.x; m_YMin = position.y; m_Width = size.x; m_Height = size.y; }

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

		public float x { get => m_XMin; set => m_XMin = value; }
		public float y { get => m_YMin; set => m_YMin = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }
		public Vector2 size { get => new Vector2(m_Width, m_Height); set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
		public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
		public float xMin { get => m_XMin; set { float xm = xMax; m_XMin = value; m_Width = xm - m_XMin; } }
		public float yMin { get => m_YMin; set { float ym = yMax; m_YMin = value; m_Height = ym - m_YMin; } }
		public float xMax { get => m_Width + m_XMin; set => m_Width = value - m_XMin; }
		public float yMax { get => m_Height + m_YMin; set => m_Height = value - m_YMin; }

		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);

		public static bool operator ==(Rect a, Rect b) => a.m_XMin == b.m_XMin && a.m_YMin == b.m_YMin && a.m_Width == b.m_Width && a.m_Height == b.m_Height;
		public static bool operator !=(Rect a, Rect b) => !(a == b);
		public bool Equals(Rect o) => this == o;
		public override bool Equals(object o) => o is Rect r && this == r;
		public override int GetHashCode() => m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1);
		public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
	}
}
