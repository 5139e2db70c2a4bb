// Stand-in for Unity's engine (UnityEngine): vectors, rotations, colours and the math the scripts call.
using System;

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

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({x:0.0}, {y:0.0}, {z:0.0})");
        }
    }

    public struct Vector2
    {
        public float x, y;
    }

    // Kept as Euler angles in degrees, each within [0, 360).
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { eulerAngles = new Vector3((x % 360 + 360) % 360, (y % 360 + 360) % 360, (z % 360 + 360) % 360) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        internal const float Deg2Rad = MathF.PI / 180;

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }

        public static float Round(float f)
        {
            return MathF.Round(f);
        }

        public static float Pow(float f, float p)
        {
            return MathF.Pow(f, p);
        }
    }

    public static class Random
    {
        public static int Range(int min, int max)
        {
            // Draws from .NET's shared generator, not Unity's, so results differ from Unity's and
            // cannot be reproduced with Random.InitState.
            return System.Random.Shared.Next(min, max);
        }
    }
}
