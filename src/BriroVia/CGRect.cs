using System;
using CocosSharp;

namespace BriroVia
{
    // Port of iOS CGRect and its CGGeometry functions (origin + size, in points).
    // Min/Max/Width/Height read the rect standardised (a negative width or height
    // extends from origin to the left or down); ContainsPoint is min <= p < max.
    internal struct CGRect
    {
        public CCPoint origin;
        public CCSize size;

        public CGRect(float x, float y, float width, float height)
        {
            origin = new CCPoint(x, y);
            size = new CCSize(width, height);
        }

        public CCSize Size
        {
            get { return size; }
            set { size = value; }
        }

        public static CGRect Make(float x, float y, float width, float height)
        {
            return new CGRect(x, y, width, height);
        }

        public static float GetMinX(CGRect rect)
        {
            return Math.Min(rect.origin.X, rect.origin.X + rect.size.Width);
        }

        public static float GetMidX(CGRect rect)
        {
            return rect.origin.X + rect.size.Width / 2f;
        }

        public static float GetMaxX(CGRect rect)
        {
            return Math.Max(rect.origin.X, rect.origin.X + rect.size.Width);
        }

        public static float GetMinY(CGRect rect)
        {
            return Math.Min(rect.origin.Y, rect.origin.Y + rect.size.Height);
        }

        public static float GetMidY(CGRect rect)
        {
            return rect.origin.Y + rect.size.Height / 2f;
        }

        public static float GetMaxY(CGRect rect)
        {
            return Math.Max(rect.origin.Y, rect.origin.Y + rect.size.Height);
        }

        public static float GetWidth(CGRect rect)
        {
            return Math.Abs(rect.size.Width);
        }

        public static float GetHeight(CGRect rect)
        {
            return Math.Abs(rect.size.Height);
        }

        public static bool ContainsPoint(CGRect rect, CCPoint point)
        {
            return point.X >= GetMinX(rect) && point.X < GetMaxX(rect)
                && point.Y >= GetMinY(rect) && point.Y < GetMaxY(rect);
        }

        public bool ContainsPoint(CCPoint point)
        {
            return ContainsPoint(this, point);
        }

        // True when the two rects overlap; rects that only touch along an edge do not intersect.
        public static bool IntersectsRect(CGRect a, CGRect b)
        {
            return GetMinX(a) < GetMaxX(b) && GetMinX(b) < GetMaxX(a)
                && GetMinY(a) < GetMaxY(b) && GetMinY(b) < GetMaxY(a);
        }

        public static CGRect Offset(CGRect rect, float dx, float dy)
        {
            return new CGRect(rect.origin.X + dx, rect.origin.Y + dy, rect.size.Width, rect.size.Height);
        }

        public static bool operator ==(CGRect a, CGRect b)
        {
            return a.origin.X == b.origin.X && a.origin.Y == b.origin.Y
                && a.size.Width == b.size.Width && a.size.Height == b.size.Height;
        }

        public static bool operator !=(CGRect a, CGRect b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is CGRect && this == (CGRect)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(origin.X, origin.Y, size.Width, size.Height);
        }
    }
}
