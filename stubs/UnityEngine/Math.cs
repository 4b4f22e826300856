// A plain stand-in for the Unity engine's math, not the engine: System.Numerics does the work.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 up => new(0, 1, 0);
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 right => new(1, 0, 0);

        public float magnitude => ((N.Vector3)this).Length();
        public Vector3 normalized => magnitude > 1e-5f ? N.Vector3.Normalize(this) : zero;

        public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 v, float f) => (N.Vector3)v * f;
        public static Vector3 operator *(float f, Vector3 v) => (N.Vector3)v * f;
    }

    public struct Quaternion
    {
        private N.Quaternion _value;

        public static Quaternion identity => new() { _value = N.Quaternion.Identity };

        // Unity turns about z, then x, then y, as yaw-pitch-roll does.
        public static Quaternion Euler(float x, float y, float z) =>
            new() { _value = N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };

        internal Quaternion Inverse => new() { _value = N.Quaternion.Inverse(_value) };

        public static Quaternion operator *(Quaternion a, Quaternion b) => new() { _value = a._value * b._value };
        public static Vector3 operator *(Quaternion q, Vector3 v) => N.Vector3.Transform(v, q._value);
    }

    public static class Mathf
    {
        internal const float Deg2Rad = System.MathF.PI / 180f;

        public static int Min(int a, int b) => System.Math.Min(a, b);
        public static int Max(int a, int b) => System.Math.Max(a, b);
        public static float Min(float a, float b) => System.MathF.Min(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        /// <summary>
        /// There is no way to set a seed here, unlike Unity's Random.InitState.
        /// </summary>
        private static readonly System.Random Generator = new();

        public static int Range(int min, int max) => Generator.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max comes out only through rounding, unlike Unity's float
        /// Range, which includes its maximum.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Generator.NextDouble() * (max - min);
    }
}
