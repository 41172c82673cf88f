// Stand-in for the XNA Framework 1.0 math types: the members ShapeSlasher calls, handed on to
// System.Numerics, which follows the same row-vector conventions.
using System;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }

        internal Num.Vector2 N { get { return new Num.Vector2(X, Y); } }
        internal static Vector2 From(Num.Vector2 v) { return new Vector2(v.X, v.Y); }

        public float Length() { return N.Length(); }
        public void Normalize() { this = From(Num.Vector2.Normalize(N)); }
        public static float Dot(Vector2 a, Vector2 b) { return Num.Vector2.Dot(a.N, b.N); }
        public static Vector2 Transform(Vector2 v, Matrix m) { return From(Num.Vector2.Transform(v.N, m.M)); }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.X * f, v.Y * f); }
        public static Vector2 operator *(float f, Vector2 v) { return v * f; }
        public static Vector2 operator /(Vector2 v, float f) { return new Vector2(v.X / f, v.Y / f); }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(Vector2 v, float z) { X = v.X; Y = v.Y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }

        internal Num.Vector3 N { get { return new Num.Vector3(X, Y, Z); } }

        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            Num.Vector3 r = Num.Vector3.Transform(v.N, m.M);
            return new Vector3(r.X, r.Y, r.Z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.X * f, v.Y * f, v.Z * f); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Matrix
    {
        internal Num.Matrix4x4 M;

        Matrix(Num.Matrix4x4 m) { M = m; }

        public static Matrix Identity { get { return new Matrix(Num.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            // This is write-only here, unlike XNA's read-write Translation property.
            set { M.Translation = value.N; }
        }

        public static Matrix CreateLookAt(Vector3 eye, Vector3 target, Vector3 up) { return new Matrix(Num.Matrix4x4.CreateLookAt(eye.N, target.N, up.N)); }
        public static Matrix CreateOrthographic(float width, float height, float near, float far) { return new Matrix(Num.Matrix4x4.CreateOrthographic(width, height, near, far)); }
        public static Matrix CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far) { return new Matrix(Num.Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, near, far)); }
        public static Matrix CreateRotationX(float radians) { return new Matrix(Num.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return new Matrix(Num.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return new Matrix(Num.Matrix4x4.CreateRotationZ(radians)); }
        public static Matrix CreateTranslation(float x, float y, float z) { return new Matrix(Num.Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix CreateTranslation(Vector3 position) { return new Matrix(Num.Matrix4x4.CreateTranslation(position.N)); }
        public static Matrix CreateScale(float scale) { return new Matrix(Num.Matrix4x4.CreateScale(scale)); }

        public static Matrix Invert(Matrix m)
        {
            Num.Matrix4x4 r;
            Num.Matrix4x4.Invert(m.M, out r);
            return new Matrix(r);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.M * b.M); }
    }

    public struct Color
    {
        public byte R, G, B, A;

        public Color(Vector3 v) : this(new Vector4(v.X, v.Y, v.Z, 1)) { }
        public Color(Vector4 v)
        {
            R = Byte(v.X); G = Byte(v.Y); B = Byte(v.Z); A = Byte(v.W);
        }

        static byte Byte(float f) { return (byte)(Math.Max(0, Math.Min(1, f)) * 255 + 0.5f); }

        public static Color White { get { return new Color(Vector3.One); } }
        public static Color Black { get { return new Color(Vector3.Zero); } }
        public static Color Gray { get { return new Color(new Vector3(128 / 255f, 128 / 255f, 128 / 255f)); } }

        internal System.Drawing.Color ToDrawing() { return System.Drawing.Color.FromArgb(A, R, G, B); }
    }

    public static class MathHelper
    {
        public static float ToRadians(float degrees) { return degrees * (float)Math.PI / 180f; }
        public static float Lerp(float from, float to, float amount) { return from + (to - from) * amount; }
    }

    public enum PlayerIndex { One }
}
