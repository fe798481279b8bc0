// Stand-in for UnityEngine (maths): Bounds and Ray.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 m_Center, m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
		public void Encapsulate(Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 a = min, b = max, o = ray.origin, d = ray.direction;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f) { if (o[i] < a[i] || o[i] > b[i]) { distance = 0f; return false; } continue; }
				float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
			}
			if (tmax < Math.Max(tmin, 0f)) { distance = 0f; return false; }
			distance = tmin < 0f ? 0f : tmin;
			return true;
		}

		public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2);
		public override string ToString() => $"Center: {m_Center}, Extents: {m_Extents}";
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get => m_Origin; set => m_Origin = value; }
		public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
		public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
	}
}
