// Stand-in for CocosSharp 1.6: the 2D affine transform (x' = A*x + C*y + Tx, y' = B*x + D*y + Ty).
using System;

namespace CocosSharp
{
    public struct CCAffineTransform
    {
        public static readonly CCAffineTransform Identity = new CCAffineTransform(1f, 0f, 0f, 1f, 0f, 0f);

        internal float A;
        internal float B;
        internal float C;
        internal float D;
        internal float Tx;
        internal float Ty;

        internal CCAffineTransform(float a, float b, float c, float d, float tx, float ty)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            Tx = tx;
            Ty = ty;
        }

        public float ScaleX
        {
            get { return (float)Math.Sqrt(A * A + B * B); }
            set
            {
                float current = ScaleX;
                if (current == 0f)
                {
                    A = value;
                    B = 0f;
                    return;
                }

                float ratio = value / current;
                A *= ratio;
                B *= ratio;
            }
        }

        internal float ScaleY
        {
            get { return (float)Math.Sqrt(C * C + D * D); }
        }

        public CCAffineTransform Inverse
        {
            get
            {
                float determinant = A * D - B * C;
                if (determinant == 0f)
                {
                    return Identity;
                }

                float inv = 1f / determinant;
                return new CCAffineTransform(
                    D * inv,
                    -B * inv,
                    -C * inv,
                    A * inv,
                    (C * Ty - D * Tx) * inv,
                    (B * Tx - A * Ty) * inv);
            }
        }

        public CCPoint Transform(CCPoint point)
        {
            return new CCPoint(A * point.X + C * point.Y + Tx, B * point.X + D * point.Y + Ty);
        }

        // The axis-aligned bounds of a transformed rectangle.
        internal CCRect Transform(CCRect rect)
        {
            float left = rect.Origin.X;
            float bottom = rect.Origin.Y;
            float right = left + rect.Size.Width;
            float top = bottom + rect.Size.Height;
            CCPoint p1 = Transform(new CCPoint(left, bottom));
            CCPoint p2 = Transform(new CCPoint(right, bottom));
            CCPoint p3 = Transform(new CCPoint(left, top));
            CCPoint p4 = Transform(new CCPoint(right, top));
            float minX = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            float maxX = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            float minY = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            float maxY = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));
            return new CCRect(minX, minY, maxX - minX, maxY - minY);
        }

        // t1 applied first, then t2.
        public static void Concat(ref CCAffineTransform t1, ref CCAffineTransform t2, out CCAffineTransform tOut)
        {
            float a = t1.A * t2.A + t1.B * t2.C;
            float b = t1.A * t2.B + t1.B * t2.D;
            float c = t1.C * t2.A + t1.D * t2.C;
            float d = t1.C * t2.B + t1.D * t2.D;
            float tx = t1.Tx * t2.A + t1.Ty * t2.C + t2.Tx;
            float ty = t1.Tx * t2.B + t1.Ty * t2.D + t2.Ty;
            tOut = new CCAffineTransform(a, b, c, d, tx, ty);
        }
    }
}
