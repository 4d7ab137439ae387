// Engine stand-in: the parts of Unity.Mathematics that the game's scripts use (float2, float3, int2, math).
using System;
using UnityEngine;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x, y;
        public int2(int x, int y) { this.x = x; this.y = y; }
        public static int2 zero => default;
        public static int2 operator +(int2 a, int2 b) => new(a.x + b.x, a.y + b.y);
        public static int2 operator -(int2 a, int2 b) => new(a.x - b.x, a.y - b.y);
        public static int2 operator *(int2 a, int b) => new(a.x * b, a.y * b);
        /// <summary>
        /// Returns a single bool here; in Unity.Mathematics, == on int2 compares component by
        /// component and gives a bool2.
        /// </summary>
        public static bool operator ==(int2 a, int2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(int2 a, int2 b) => !(a == b);
        public bool Equals(int2 o) => this == o;
        public override bool Equals(object o) => o is int2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"int2({x}, {y})";
    }

    [Serializable]
    public struct float2 : IEquatable<float2>
    {
        public float x, y;
        public float2(float x, float y) { this.x = x; this.y = y; }
        public static float2 operator +(float2 a, float2 b) => new(a.x + b.x, a.y + b.y);
        public static float2 operator -(float2 a, float2 b) => new(a.x - b.x, a.y - b.y);
        public static float2 operator *(float2 a, float b) => new(a.x * b, a.y * b);
        public static implicit operator float2(Vector2 v) => new(v.x, v.y);
        public static implicit operator float2(int2 v) => new(v.x, v.y);
        public static implicit operator Vector2(float2 v) => new(v.x, v.y);
        public bool Equals(float2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is float2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"float2({x}f, {y}f)";
    }

    [Serializable]
    public struct float3 : IEquatable<float3>
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static float3 operator +(float3 a, float3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static float3 operator -(float3 a, float3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float3 operator *(float3 a, float b) => new(a.x * b, a.y * b, a.z * b);
        public static implicit operator float3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(float3 v) => new(v.x, v.y, v.z);
        public bool Equals(float3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is float3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"float3({x}f, {y}f, {z}f)";
    }

    public static class math
    {
        public static float3 float3(Vector3 v) => new(v.x, v.y, v.z);
        public static float3 float3(float x, float y, float z) => new(x, y, z);
        public static float2 float2(float x, float y) => new(x, y);
        public static int2 int2(int x, int y) => new(x, y);
        public static float lengthsq(float3 v) => v.x * v.x + v.y * v.y + v.z * v.z;
        public static float lengthsq(float2 v) => v.x * v.x + v.y * v.y;
        public static float length(float3 v) => MathF.Sqrt(lengthsq(v));
        public static float distance(float3 a, float3 b) => length(a - b);
    }
}
