// Stand-in for Unity.Mathematics: the scalar functions of `math` that the game calls, with real maths.
using System;

namespace Unity.Mathematics
{
	public static class math
	{
		public const float PI = 3.14159265358979323846f;

		public static int abs(int x) { return Math.Abs(x); }
		public static long abs(long x) { return Math.Abs(x); }
		public static float abs(float x) { return Math.Abs(x); }
		public static double abs(double x) { return Math.Abs(x); }

		public static float sqrt(float x) { return MathF.Sqrt(x); }
		public static double sqrt(double x) { return Math.Sqrt(x); }

		public static float sin(float x) { return MathF.Sin(x); }
		public static double sin(double x) { return Math.Sin(x); }
		public static float cos(float x) { return MathF.Cos(x); }
		public static double cos(double x) { return Math.Cos(x); }
		public static float tan(float x) { return MathF.Tan(x); }
		public static double tan(double x) { return Math.Tan(x); }
		public static float asin(float x) { return MathF.Asin(x); }
		public static double asin(double x) { return Math.Asin(x); }
		public static float acos(float x) { return MathF.Acos(x); }
		public static double acos(double x) { return Math.Acos(x); }
		public static float atan(float x) { return MathF.Atan(x); }
		public static double atan(double x) { return Math.Atan(x); }
		public static float atan2(float y, float x) { return MathF.Atan2(y, x); }

		public static void sincos(float x, out float s, out float c) { s = MathF.Sin(x); c = MathF.Cos(x); }
		public static void sincos(double x, out double s, out double c) { s = Math.Sin(x); c = Math.Cos(x); }

		public static int min(int x, int y) { return x < y ? x : y; }
		public static uint min(uint x, uint y) { return x < y ? x : y; }
		public static long min(long x, long y) { return x < y ? x : y; }
		public static float min(float x, float y) { return float.IsNaN(y) || x < y ? x : y; }
		public static double min(double x, double y) { return double.IsNaN(y) || x < y ? x : y; }
		public static int max(int x, int y) { return x > y ? x : y; }
		public static uint max(uint x, uint y) { return x > y ? x : y; }
		public static long max(long x, long y) { return x > y ? x : y; }
		public static float max(float x, float y) { return float.IsNaN(y) || x > y ? x : y; }
		public static double max(double x, double y) { return double.IsNaN(y) || x > y ? x : y; }

		public static int clamp(int x, int a, int b) { return max(a, min(b, x)); }
		public static uint clamp(uint x, uint a, uint b) { return max(a, min(b, x)); }
		public static long clamp(long x, long a, long b) { return max(a, min(b, x)); }
		public static float clamp(float x, float a, float b) { return max(a, min(b, x)); }
		public static double clamp(double x, double a, double b) { return max(a, min(b, x)); }

		public static float floor(float x) { return MathF.Floor(x); }
		public static double floor(double x) { return Math.Floor(x); }
		public static float ceil(float x) { return MathF.Ceiling(x); }
		public static double ceil(double x) { return Math.Ceiling(x); }

		public static float mul(float a, float b) { return a * b; }
	}

	[Serializable]
	public struct float2
	{
		public float x, y;
		public float2(float x, float y) { this.x = x; this.y = y; }
	}

	[Serializable]
	public struct int2
	{
		public int x, y;
		public int2(int x, int y) { this.x = x; this.y = y; }
	}
}
