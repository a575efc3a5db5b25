// A plain stand-in for the Unity engine's math types (column vectors, degrees): not the engine.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector4(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;

        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        public static implicit operator Vector4(Vector2 v) => new Vector4(v.x, v.y, 0, 0);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
    }

    public struct Quaternion(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;

        internal Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W) { }
        internal N.Quaternion n => new N.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180f, x * MathF.PI / 180f, z * MathF.PI / 180f));

        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.n));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.n * b.n);
        public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
    }

    // Held transposed, as System.Numerics multiplies row vectors.
    public struct Matrix4x4
    {
        internal N.Matrix4x4 n;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) =>
            new Matrix4x4 { n = N.Matrix4x4.CreateScale(s.n) * N.Matrix4x4.CreateFromQuaternion(q.n) * N.Matrix4x4.CreateTranslation(pos.n) };

        public Matrix4x4 inverse
        {
            get
            {
                N.Matrix4x4.Invert(n, out var result);
                return new Matrix4x4 { n = result };
            }
        }

        /// <summary>
        /// This indexer is read-only in the stub, whereas Unity's Matrix4x4 indexer can also be
        /// set.
        /// </summary>
        public float this[int row, int column] => n[column, row];

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { n = b.n * a.n };

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            var r = N.Vector4.Transform(new N.Vector4(v.x, v.y, v.z, v.w), m.n);
            return new Vector4(r.X, r.Y, r.Z, r.W);
        }
    }

    public struct Color(float r, float g, float b, float a)
    {
        public float r = r, g = g, b = b, a = a;

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
    }

    public struct Keyframe(float time, float value)
    {
        public float time = time, value = value;
    }

    public class AnimationCurve(params Keyframe[] keys)
    {
        // Cubic Hermite between the keys around time; a Keyframe(time, value) has flat tangents.
        public float Evaluate(float time)
        {
            // An AnimationCurve with no keys throws here on keys[0], while Unity's Evaluate
            // returns 0 for an empty curve.
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time < keys[i].time)
                {
                    float s = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * s * s * (3 - 2 * s);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
