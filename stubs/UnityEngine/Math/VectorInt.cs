// Stand-in for UnityEngine (maths): Vector2Int.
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
		public static Vector2Int operator -(Vector2Int a, Vector2Int b) => new Vector2Int(a.x - b.x, a.y - b.y);
		public static Vector2Int operator *(Vector2Int a, Vector2Int b) => new Vector2Int(a.x * b.x, a.y * b.y);
		public static Vector2Int operator *(Vector2Int a, int d) => new Vector2Int(a.x * d, a.y * d);
		public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
		public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
		public static implicit operator Vector2(Vector2Int v) => new Vector2(v.x, v.y);
		public bool Equals(Vector2Int o) => this == o;
		public override bool Equals(object o) => o is Vector2Int v && this == v;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
		public override string ToString() => $"({x}, {y})";
	}
}
