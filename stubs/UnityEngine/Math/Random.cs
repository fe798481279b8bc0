// Stand-in for UnityEngine (maths): Random, a generator seeded from the clock (xorshift128, as the engine's).
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State { internal uint s0, s1, s2, s3; }

		static State s_State = Seed(Environment.TickCount);

		static State Seed(int seed)
		{
			var s = new State { s0 = (uint)seed };
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}
		static uint Next()
		{
			uint t = s_State.s0 ^ (s_State.s0 << 11);
			s_State.s0 = s_State.s1; s_State.s1 = s_State.s2; s_State.s2 = s_State.s3;
			s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
			return s_State.s3;
		}

		public static State state { get => s_State; set => s_State = value; }

		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
		// Float range: min and max both included.
		public static float Range(float min, float max) => min + (max - min) * value;
		// Int range: max excluded (returns min when max <= min).
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
		public static Vector2 insideUnitCircle
		{
			get { float a = value * Mathf.PI * 2f, r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
		}
		public static Vector3 onUnitSphere
		{
			get { float z = Range(-1f, 1f), a = value * Mathf.PI * 2f, r = Mathf.Sqrt(1f - z * z); return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z); }
		}
		public static Quaternion rotation => rotationUniform;
		public static Quaternion rotationUniform
		{
			get
			{
				float u1 = value, u2 = value * Mathf.PI * 2f, u3 = value * Mathf.PI * 2f;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
