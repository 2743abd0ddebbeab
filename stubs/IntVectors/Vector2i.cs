// Stand-in for the IntVectors library's Vector2i (Codes.Elnevan.IntVectors): a small int vector with value equality.
using System;

namespace Codes.Elnevan.IntVectors
{
    [Serializable]
    public struct Vector2i : IEquatable<Vector2i>
    {
        public int x;
        public int y;

        public Vector2i(int x, int y) { this.x = x; this.y = y; }

        public int sqrMagnitude { get { return x * x + y * y; } }

        public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
        public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }

        public bool Equals(Vector2i other) { return x == other.x && y == other.y; }
        public override bool Equals(object obj) { return obj is Vector2i v && Equals(v); }
        public override int GetHashCode() { return unchecked(x * 73856093 ^ y * 19349663); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }
}
