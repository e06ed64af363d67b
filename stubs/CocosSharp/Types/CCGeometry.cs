// Stand-in for CocosSharp 1.6: the geometry value types (CCPoint, CCPoint3, CCSize, CCRect) as mutable structs with public fields.
using System;
using System.Globalization;

namespace CocosSharp
{
    public struct CCPoint : IEquatable<CCPoint>
    {
        public static readonly CCPoint Zero = new CCPoint(0f, 0f);

        public float X;
        public float Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public bool Equals(CCPoint p)
        {
            return X == p.X && Y == p.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is CCPoint && Equals((CCPoint)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "CCPoint : (x={0}, y={1})", X, Y);
        }

        public static bool operator ==(CCPoint p1, CCPoint p2)
        {
            return p1.X == p2.X && p1.Y == p2.Y;
        }

        public static bool operator !=(CCPoint p1, CCPoint p2)
        {
            return p1.X != p2.X || p1.Y != p2.Y;
        }
    }

    public struct CCPoint3
    {
        internal float X;
        internal float Y;
        internal float Z;

        public CCPoint3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct CCSize
    {
        public static readonly CCSize One = new CCSize(1f, 1f);

        internal static readonly CCSize Zero = new CCSize(0f, 0f);

        public float Width;
        public float Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        internal static readonly CCRect Zero = new CCRect(0f, 0f, 0f, 0f);

        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        internal bool IsZero
        {
            get { return Origin.X == 0f && Origin.Y == 0f && Size.Width == 0f && Size.Height == 0f; }
        }
    }
}
