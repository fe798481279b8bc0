// Stand-in for UnityEngine (maths): Quaternion.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
		public Quaternion normalized => Normalize(this);

		public static Quaternion Normalize(Quaternion q)
		{
			float m = (float)Math.Sqrt(Dot(q, q));
			return m < Mathf.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			return n < Mathf.Epsilon ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis = axis.normalized;
			float h = angle * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		// Unity's order: rotate about Z, then X, then Y.
		public static Quaternion Euler(float x, float y, float z)
		{
			float cx = (float)Math.Cos(x * Mathf.Deg2Rad * 0.5f), sx = (float)Math.Sin(x * Mathf.Deg2Rad * 0.5f);
			float cy = (float)Math.Cos(y * Mathf.Deg2Rad * 0.5f), sy = (float)Math.Sin(y * Mathf.Deg2Rad * 0.5f);
			float cz = (float)Math.Cos(z * Mathf.Deg2Rad * 0.5f), sz = (float)Math.Sin(z * Mathf.Deg2Rad * 0.5f);
			return new Quaternion(
				cy * sx * cz + sy * cx * sz,
				sy * cx * cz - cy * sx * sz,
				cy * cx * sz - sy * sx * cz,
				cy * cx * cz + sy * sx * sz);
		}
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public Vector3 eulerAngles
		{
			get
			{
				float sinX = 2f * (w * x - y * z);
				float ex, ey, ez;
				if (Math.Abs(sinX) >= 0.99999f)
				{
					ex = (float)Math.PI / 2f * Math.Sign(sinX);
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				else
				{
					ex = (float)Math.Asin(sinX);
					ey = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}
		static float Wrap(float a) { a %= 360f; if (a < 0f) a += 360f; return a >= 359.9999f ? 0f : a; }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			forward = forward.normalized;
			// A zero forward gives identity silently in this stub; Unity also returns identity but
			// logs that the look rotation viewing vector is zero.
			if (forward.sqrMagnitude < Mathf.Epsilon) return identity;
			Vector3 right = Vector3.Cross(upwards, forward);
			if (right.sqrMagnitude < 1E-10f) right = Vector3.Cross(Math.Abs(forward.y) < 0.99f ? Vector3.up : Vector3.forward, forward);
			right = right.normalized;
			Vector3 up = Vector3.Cross(forward, right);
			return FromBasis(right, up, forward);
		}
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

		internal static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0f) { float s = (float)Math.Sqrt(tr + 1f) * 2f; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
			else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			else if (m11 > m22) { float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
			else { float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = from.normalized; to = to.normalized;
			float d = Vector3.Dot(from, to);
			if (d < -0.999999f)
			{
				Vector3 axis = Vector3.Cross(Vector3.right, from);
				if (axis.sqrMagnitude < 1E-06f) axis = Vector3.Cross(Vector3.up, from);
				return AngleAxis(180f, axis);
			}
			Vector3 c = Vector3.Cross(from, to);
			return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
		public override bool Equals(object o) => o is Quaternion q && Equals(q);
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
	}
}
