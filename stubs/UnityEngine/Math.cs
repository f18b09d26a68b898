// Stand-in for Unity's value types and math helpers: Vector3, Vector2, Quaternion, Color, Mathf and Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Equality compares the three floats exactly, as record structs do, whereas Unity's Vector3 ==
    /// treats vectors whose difference is smaller than about 1e-5 as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public float magnitude => (float)Math.Sqrt(Dot(this, this));

        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public record struct Vector2(float x, float y)
    {
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
    }

    public record struct Quaternion(float x, float y, float z, float w)
    {
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color white => new Color(1f, 1f, 1f);

        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);

        public static float Exp(float power) => (float)Math.Exp(power);

        public static float Clamp01(float value) => Math.Min(Math.Max(value, 0f), 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Source.NextDouble() * (maxInclusive - minInclusive);
    }
}
