// A stand-in for the Unity engine: vectors, rotations and the float helpers that the game's scripts call.
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

        public Vector3 normalized
        {
            get
            {
                float length = System.MathF.Sqrt(x * x + y * y + z * z);
                // Only an exactly zero length gives zero here; Unity also returns zero for any
                // length at or below 1e-5.
                return length > 0f ? this / length : zero;
            }
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return System.MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
        public static Vector3 operator *(float f, Vector3 a) { return a * f; }
        public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }

        internal Numerics.Vector3 N { get { return new Numerics.Vector3(x, y, z); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    /// <summary>A rotation; Euler angles are in degrees, applied about z, then x, then y.</summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        const float Deg2Rad = System.MathF.PI / 180f;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        Quaternion(Numerics.Quaternion q) : this(q.X, q.Y, q.Z, q.W)
        {
        }

        Numerics.Quaternion N { get { return new Numerics.Quaternion(x, y, z, w); } }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * Deg2Rad, x * Deg2Rad, z * Deg2Rad));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(Numerics.Quaternion.Lerp(a.N, b.N, System.Math.Clamp(t, 0f, 1f)));
        }

        // The angles that Euler turns back into this rotation, each in 0..360
        public Vector3 eulerAngles
        {
            get
            {
                float sinX = System.Math.Clamp(-2f * (y * z - w * x), -1f, 1f);
                float ex = System.MathF.Asin(sinX);
                float ey = System.MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                float ez = System.MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }

        static float Wrap(float radians)
        {
            return (radians / Deg2Rad % 360f + 360f) % 360f;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(Numerics.Quaternion.Inverse(q.N));
        }

        // The rotation whose forward is the direction, with no roll
        internal static Quaternion LookRotation(Vector3 direction)
        {
            Vector3 d = direction.normalized;
            return Euler(-System.MathF.Asin(d.y) / Deg2Rad, System.MathF.Atan2(d.x, d.z) / Deg2Rad, 0f);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.N * b.N); }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Numerics.Vector3 r = Numerics.Vector3.Transform(v.N, q.N);
            return new Vector3(r.X, r.Y, r.Z);
        }
    }

    public static class Mathf
    {
        public static bool Approximately(float a, float b)
        {
            // The tolerance never falls below 1e-6, so Approximately(0f, 5e-7f) is true here,
            // while Unity scales its tolerance as 1e-6 of the larger magnitude with only a tiny
            // floor and returns false.
            return System.Math.Abs(a - b) <= 1e-6f * System.Math.Max(1f, System.Math.Max(System.Math.Abs(a), System.Math.Abs(b)));
        }
    }
}
