// Stand-in for the Box2DX physics library, written for this game: only the members the game calls.
// Vector type and small internal math helpers.
using System;

namespace Box2DX.Common
{
    /// <summary>
    /// A 2D vector of world units.
    /// </summary>
    public struct Vec2
    {
        public float X;
        public float Y;

        public Vec2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        public float LengthSquared()
        {
            return X * X + Y * Y;
        }

        /// <summary>
        /// Scales this vector to unit length and returns its old length. A zero vector stays zero.
        /// </summary>
        public float Normalize()
        {
            float length = Length();
            if (length < float.Epsilon)
                return 0f;
            float inv = 1f / length;
            X *= inv;
            Y *= inv;
            return length;
        }

        public static Vec2 operator +(Vec2 a, Vec2 b)
        {
            return new Vec2(a.X + b.X, a.Y + b.Y);
        }

        public static Vec2 operator -(Vec2 a, Vec2 b)
        {
            return new Vec2(a.X - b.X, a.Y - b.Y);
        }

        public static Vec2 operator -(Vec2 a)
        {
            return new Vec2(-a.X, -a.Y);
        }

        public static Vec2 operator *(Vec2 a, float s)
        {
            return new Vec2(a.X * s, a.Y * s);
        }

        public static Vec2 operator *(float s, Vec2 a)
        {
            return new Vec2(a.X * s, a.Y * s);
        }
    }

    // Vector helpers used inside the library.
    internal static class MathUtil
    {
        public static float Dot(Vec2 a, Vec2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static float Cross(Vec2 a, Vec2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        // Cross product of a scalar (angular velocity) with a vector.
        public static Vec2 Cross(float w, Vec2 v)
        {
            return new Vec2(-w * v.Y, w * v.X);
        }

        public static float Clamp(float value, float low, float high)
        {
            return value < low ? low : (value > high ? high : value);
        }
    }

    // Position and rotation of a body origin.
    internal struct XForm
    {
        public Vec2 Position;
        public float Cos;
        public float Sin;

        public void Set(Vec2 position, float angle)
        {
            Position = position;
            Cos = (float)Math.Cos(angle);
            Sin = (float)Math.Sin(angle);
        }

        // Rotates a local vector into world orientation.
        public Vec2 Rotate(Vec2 v)
        {
            return new Vec2(Cos * v.X - Sin * v.Y, Sin * v.X + Cos * v.Y);
        }

        // Turns a local point into a world point.
        public Vec2 Apply(Vec2 v)
        {
            return new Vec2(Position.X + Cos * v.X - Sin * v.Y, Position.Y + Sin * v.X + Cos * v.Y);
        }
    }
}
