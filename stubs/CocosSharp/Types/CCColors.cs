// Stand-in for CocosSharp 1.6: colour and blend-function value types.
using System;

namespace CocosSharp
{
    public struct CCColor3B
    {
        internal static readonly CCColor3B White = new CCColor3B(255, 255, 255);

        internal byte R;
        internal byte G;
        internal byte B;

        public CCColor3B(byte red, byte green, byte blue)
        {
            R = red;
            G = green;
            B = blue;
        }
    }

    public struct CCColor4B
    {
        public static readonly CCColor4B Black = new CCColor4B(0, 0, 0, 255);
        public static readonly CCColor4B Transparent = new CCColor4B(0, 0, 0, 0);

        public CCColor4B(byte red, byte green, byte blue, byte alpha)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        // Components from 0..1 (scaled to 0..255 and clamped).
        public CCColor4B(float red, float green, float blue, float alpha)
            : this(ToByte(red), ToByte(green), ToByte(blue), ToByte(alpha))
        {
        }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public byte A { get; set; }

        public override bool Equals(object obj)
        {
            return obj is CCColor4B && this == (CCColor4B)obj;
        }

        public override int GetHashCode()
        {
            return R | (G << 8) | (B << 16) | (A << 24);
        }

        public static explicit operator CCColor4B(CCColor4F color)
        {
            return new CCColor4B(color.R, color.G, color.B, color.A);
        }

        private static byte ToByte(float component)
        {
            return (byte)Math.Max(0f, Math.Min(255f, component * 255f));
        }

        public static bool operator ==(CCColor4B p1, CCColor4B p2)
        {
            return p1.R == p2.R && p1.G == p2.G && p1.B == p2.B && p1.A == p2.A;
        }

        public static bool operator !=(CCColor4B p1, CCColor4B p2)
        {
            return !(p1 == p2);
        }
    }

    public struct CCColor4F
    {
        public CCColor4F(float red, float green, float blue, float alpha)
        {
            R = red;
            G = green;
            B = blue;
            A = alpha;
        }

        internal float R { get; set; }

        internal float G { get; set; }

        internal float B { get; set; }

        public float A { get; set; }

        public bool Equals(CCColor4F other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is CCColor4F && Equals((CCColor4F)obj);
        }

        public override int GetHashCode()
        {
            return R.GetHashCode() ^ G.GetHashCode() * 7 ^ B.GetHashCode() * 13 ^ A.GetHashCode() * 31;
        }
    }

    public struct CCBlendFunc
    {
        // GL blend factors: ONE = 1, ONE_MINUS_SRC_ALPHA = 0x0303, SRC_ALPHA = 0x0302, ZERO = 0.
        public static readonly CCBlendFunc Opaque = new CCBlendFunc(1, 0);
        public static readonly CCBlendFunc NonPremultiplied = new CCBlendFunc(0x0302, 0x0303);

        internal static readonly CCBlendFunc AlphaBlend = new CCBlendFunc(1, 0x0303);

        internal int Source;
        internal int Destination;

        public CCBlendFunc(int src, int dst)
        {
            Source = src;
            Destination = dst;
        }
    }
}
