// Stand-in for Box2D in CocosSharp 1.6: b2Vec2 (a mutable struct with public fields) and the solver's internal vector, rotation and transform maths.
using System;

namespace Box2D.Common
{
    public struct b2Vec2
    {
        public float x;
        public float y;

        public b2Vec2(float x_, float y_)
        {
            x = x_;
            y = y_;
        }

        public float LengthSquared
        {
            get { return x * x + y * y; }
        }

        public void Set(float x_, float y_)
        {
            x = x_;
            y = y_;
        }
    }

    internal struct Vec2
    {
        internal static readonly Vec2 Zero = new Vec2(0f, 0f);

        internal float X;
        internal float Y;

        internal Vec2(float x, float y)
        {
            X = x;
            Y = y;
        }

        internal float LengthSquared
        {
            get { return X * X + Y * Y; }
        }

        internal float Length
        {
            get { return (float)Math.Sqrt(X * X + Y * Y); }
        }

        internal bool IsValid
        {
            get { return !float.IsNaN(X) && !float.IsNaN(Y) && !float.IsInfinity(X) && !float.IsInfinity(Y); }
        }

        // Normalizes in place and returns the former length (0 leaves the vector unchanged).
        internal float Normalize()
        {
            float length = Length;
            if (length < float.Epsilon)
            {
                return 0f;
            }

            float inv = 1f / length;
            X *= inv;
            Y *= inv;
            return length;
        }

        internal Vec2 Normalized()
        {
            Vec2 copy = this;
            copy.Normalize();
            return copy;
        }

        // The perpendicular cross(v, 1): (y, -x).
        internal Vec2 Skew
        {
            get { return new Vec2(Y, -X); }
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

        public static Vec2 operator *(float s, Vec2 a)
        {
            return new Vec2(s * a.X, s * a.Y);
        }

        public static Vec2 operator *(Vec2 a, float s)
        {
            return new Vec2(s * a.X, s * a.Y);
        }

        public static implicit operator Vec2(b2Vec2 v)
        {
            return new Vec2(v.x, v.y);
        }

        public static implicit operator b2Vec2(Vec2 v)
        {
            return new b2Vec2(v.X, v.Y);
        }

        internal static float Dot(Vec2 a, Vec2 b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        internal static float Cross(Vec2 a, Vec2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        // cross(w, v) for a scalar angular velocity w: (-w * v.y, w * v.x).
        internal static Vec2 Cross(float w, Vec2 v)
        {
            return new Vec2(-w * v.Y, w * v.X);
        }

        internal static float DistanceSquared(Vec2 a, Vec2 b)
        {
            float dx = a.X - b.X;
            float dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        internal static Vec2 Min(Vec2 a, Vec2 b)
        {
            return new Vec2(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y));
        }

        internal static Vec2 Max(Vec2 a, Vec2 b)
        {
            return new Vec2(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }
    }

    internal struct Rot
    {
        internal float S;
        internal float C;

        internal Rot(float angle)
        {
            S = (float)Math.Sin(angle);
            C = (float)Math.Cos(angle);
        }

        internal Vec2 Apply(Vec2 v)
        {
            return new Vec2(C * v.X - S * v.Y, S * v.X + C * v.Y);
        }

        internal Vec2 ApplyT(Vec2 v)
        {
            return new Vec2(C * v.X + S * v.Y, -S * v.X + C * v.Y);
        }
    }

    internal struct Xf
    {
        internal Vec2 P;
        internal Rot Q;

        internal Xf(Vec2 position, float angle)
        {
            P = position;
            Q = new Rot(angle);
        }

        internal Vec2 Apply(Vec2 v)
        {
            return Q.Apply(v) + P;
        }

        internal Vec2 ApplyT(Vec2 v)
        {
            return Q.ApplyT(v - P);
        }
    }

    internal static class B2Settings
    {
        internal const float LinearSlop = 0.005f;
        internal const float AngularSlop = 2f / 180f * (float)Math.PI;
        internal const float PolygonRadius = 2f * LinearSlop;
        internal const float AabbExtension = 0.1f;
        internal const float MaxTranslation = 2f;
        internal const float MaxRotation = 0.5f * (float)Math.PI;
        internal const float Baumgarte = 0.2f;
        internal const float MaxLinearCorrection = 0.2f;
        internal const float MaxAngularCorrection = 8f / 180f * (float)Math.PI;
        internal const float VelocityThreshold = 1f;
    }
}
