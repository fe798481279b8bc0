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

		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
		// Float range: min and max both included.
		public static float Range(float min, float max) => min + (max - min) * value;
		// Int range: max excluded (returns min when max <= min).
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}
	}
}
