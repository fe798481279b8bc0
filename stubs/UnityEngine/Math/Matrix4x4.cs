// Stand-in for UnityEngine (maths): Matrix4x4 (column vectors, as the engine has them).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public float this[int row, int column] { get => this[row + column * 4]; set => this[row + column * 4] = value; }
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero => new Matrix4x4();
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };


		public static Matrix4x4 Translate(Vector3 v) { var m = identity; m.m03 = v.x; m.m13 = v.y; m.m23 = v.z; return m; }
		public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z, m33 = 1f };
		public static Matrix4x4 Rotate(Quaternion q)
		{
			float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
			float xx = q.x * x, yy = q.y * y, zz = q.z * z, xy = q.x * y, xz = q.x * z, yz = q.y * z, wx = q.w * x, wy = q.w * y, wz = q.w * z;
			return new Matrix4x4
			{
				m00 = 1f - (yy + zz), m10 = xy + wz, m20 = xz - wy,
				m01 = xy - wz, m11 = 1f - (xx + zz), m21 = yz + wx,
				m02 = xz + wy, m12 = yz - wx, m22 = 1f - (xx + yy),
				m33 = 1f
			};
		}
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => Translate(pos) * Rotate(q) * Scale(s);
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			var m = identity;
			m.m00 = 2f / (right - left); m.m11 = 2f / (top - bottom); m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left); m.m13 = -(top + bottom) / (top - bottom); m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2f);
			return new Matrix4x4 { m00 = f / aspect, m11 = f, m22 = (zFar + zNear) / (zNear - zFar), m23 = 2f * zFar * zNear / (zNear - zFar), m32 = -1f };
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03, y = m10 * p.x + m11 * p.y + m12 * p.z + m13, z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A w of zero leaves the point undivided in this stub, whereas Unity divides by it
			// regardless and so gives infinities or NaN.
			w = w == 0f ? 1f : 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}
		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(m00 * p.x + m01 * p.y + m02 * p.z + m03, m10 * p.x + m11 * p.y + m12 * p.z + m13, m20 * p.x + m21 * p.y + m22 * p.z + m23);

		public Matrix4x4 inverse => Inverse(this);
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			var a = new float[4, 8];
			for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = m[i, j]; a[i, i + 4] = 1f; }
			for (int c = 0; c < 4; c++)
			{
				int p = c;
				for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				if (Math.Abs(a[p, c]) < 1E-12f) return zero;
				if (p != c) for (int j = 0; j < 8; j++) { float t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
				float d = a[c, c];
				for (int j = 0; j < 8; j++) a[c, j] /= d;
				for (int r = 0; r < 4; r++)
				{
					if (r == c) continue;
					float f = a[r, c];
					if (f != 0f) for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
				}
			}
			var res = new Matrix4x4();
			for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) res[i, j] = a[i, j + 4];
			return res;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			var r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) { for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false; return true; }
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !(a == b);
		public bool Equals(Matrix4x4 o) => this == o;
		public override bool Equals(object o) => o is Matrix4x4 m && this == m;
		public override int GetHashCode() { int h = 0; for (int i = 0; i < 16; i++) h = h * 31 + this[i].GetHashCode(); return h; }
		public override string ToString() => $"{m00:F5}\t{m01:F5}\t{m02:F5}\t{m03:F5}\n{m10:F5}\t{m11:F5}\t{m12:F5}\t{m13:F5}\n{m20:F5}\t{m21:F5}\t{m22:F5}\t{m23:F5}\n{m30:F5}\t{m31:F5}\t{m32:F5}\t{m33:F5}\n";
	}
}
