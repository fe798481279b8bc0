// Stand-in for UnityEngine (maths): Vector2Int and Vector3Int.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		public int x, y;
		public Vector2Int(int x, int y) { this.x = x; this.y = y; }
		public static Vector2Int zero => new Vector2Int(0, 0);
		public static Vector2Int one => new Vector2Int(1, 1);
		public static Vector2Int up => new Vector2Int(0, 1);
		public static Vector2Int down => new Vector2Int(0, -1);
		public static Vector2Int left => new Vector2Int(-1, 0);
		public static Vector2Int right => new Vector2Int(1, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public int sqrMagnitude => x * x + y * y;
		public void Set(int newX, int newY) { x = newX; y = newY; }
		public static float Distance(Vector2Int a, Vector2Int b) => (a - b).magnitude;
		public static Vector2Int Min(Vector2Int a, Vector2Int b) => new Vector2Int(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
		public static Vector2Int Max(Vector2Int a, Vector2Int b) => new Vector2Int(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		public static Vector2Int FloorToInt(Vector2 v) => new Vector2Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
		public static Vector2Int RoundToInt(Vector2 v) => new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
		public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
		public static Vector2Int operator -(Vector2Int a, Vector2Int b) => new Vector2Int(a.x - b.x, a.y - b.y);
		public static Vector2Int operator -(Vector2Int a) => new Vector2Int(-a.x, -a.y);
		public static Vector2Int operator *(Vector2Int a, Vector2Int b) => new Vector2Int(a.x * b.x, a.y * b.y);
		public static Vector2Int operator *(Vector2Int a, int d) => new Vector2Int(a.x * d, a.y * d);
		public static Vector2Int operator *(int d, Vector2Int a) => new Vector2Int(a.x * d, a.y * d);
		public static Vector2Int operator /(Vector2Int a, int d) => new Vector2Int(a.x / d, a.y / d);
		public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
		public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
		public static explicit operator Vector3Int(Vector2Int v) => new Vector3Int(v.x, v.y, 0);
		public bool Equals(Vector2Int o) => this == o;
		public override bool Equals(object o) => o is Vector2Int v && this == v;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
		public override string ToString() => $"({x}, {y})";
	}

	[Serializable]
	public struct Vector3Int : IEquatable<Vector3Int>
	{
		public int x, y, z;
		public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3Int zero => new Vector3Int(0, 0, 0);
		public static Vector3Int one => new Vector3Int(1, 1, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public int sqrMagnitude => x * x + y * y + z * z;
		public void Set(int newX, int newY, int newZ) { x = newX; y = newY; z = newZ; }
		public static Vector3Int FloorToInt(Vector3 v) => new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
		public static Vector3Int RoundToInt(Vector3 v) => new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
		public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new Vector3Int(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3Int operator -(Vector3Int a, Vector3Int b) => new Vector3Int(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3Int operator *(Vector3Int a, Vector3Int b) => new Vector3Int(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3Int operator *(Vector3Int a, int d) => new Vector3Int(a.x * d, a.y * d, a.z * d);
		public static Vector3Int operator *(int d, Vector3Int a) => new Vector3Int(a.x * d, a.y * d, a.z * d);
		public static Vector3Int operator -(Vector3Int a) => new Vector3Int(-a.x, -a.y, -a.z);
		public static bool operator ==(Vector3Int a, Vector3Int b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3Int a, Vector3Int b) => !(a == b);
		public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
		public bool Equals(Vector3Int o) => this == o;
		public override bool Equals(object o) => o is Vector3Int v && this == v;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 4) ^ (z.GetHashCode() >> 4);
		public override string ToString() => $"({x}, {y}, {z})";
	}
}
