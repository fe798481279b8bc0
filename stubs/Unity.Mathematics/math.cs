// Stand-in for Unity.Mathematics: the scalar functions of `math` that the game calls, with real maths.
using System;

namespace Unity.Mathematics
{
	public static class math
	{
		public const float PI = 3.14159265358979323846f;

		/// <summary>
		/// For int.MinValue this throws through Math.Abs, while Unity.Mathematics returns
		/// int.MinValue.
		/// </summary>
		public static int abs(int x) { return Math.Abs(x); }
		public static float abs(float x) { return Math.Abs(x); }
		public static double abs(double x) { return Math.Abs(x); }

		public static float sqrt(float x) { return MathF.Sqrt(x); }

		public static float sin(float x) { return MathF.Sin(x); }
		public static float cos(float x) { return MathF.Cos(x); }
		public static float tan(float x) { return MathF.Tan(x); }
		public static float asin(float x) { return MathF.Asin(x); }
		public static float acos(float x) { return MathF.Acos(x); }
		public static float atan(float x) { return MathF.Atan(x); }
		public static float atan2(float y, float x) { return MathF.Atan2(y, x); }

		public static void sincos(float x, out float s, out float c) { s = MathF.Sin(x); c = MathF.Cos(x); }

		public static int min(int x, int y) { return x < y ? x : y; }
		public static float min(float x, float y) { return float.IsNaN(y) || x < y ? x : y; }
		public static int max(int x, int y) { return x > y ? x : y; }
		public static float max(float x, float y) { return float.IsNaN(y) || x > y ? x : y; }

		public static int clamp(int x, int a, int b) { return max(a, min(b, x)); }
		public static float clamp(float x, float a, float b) { return max(a, min(b, x)); }

		public static float floor(float x) { return MathF.Floor(x); }
		public static float ceil(float x) { return MathF.Ceiling(x); }

		public static float mul(float a, float b) { return a * b; }
	}

	/// <summary>
	/// Empty in this stub, as is int2, while the Unity.Mathematics structs hold x and y components.
	/// </summary>
	[Serializable]
	public struct float2
	{
	}

	[Serializable]
	public struct int2
	{
	}
}
