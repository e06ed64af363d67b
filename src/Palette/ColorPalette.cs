/*
 * Supplies fixed RGBA colors as static factories, each returning a new CCColor4B with components
 * from 0 to 255; only the transparent color has zero alpha, and every other one is fully opaque.
 */
using CocosSharp;
namespace Palette
{
    internal class ColorPalette
    {
        public ColorPalette()
        {
        }
        public static CCColor4B GetTransparent()
        {
            return new CCColor4B((byte)0, (byte)0, (byte)0, (byte)0);
        }
        public static CCColor4B GetBlack()
        {
            return new CCColor4B((byte)0, (byte)0, (byte)0, (byte)255);
        }
        public static CCColor4B GetDarkGray()
        {
            // Dark gray uses 85 per channel, one third of 255, while light gray uses 170, two
            // thirds.
            return new CCColor4B((byte)85, (byte)85, (byte)85, (byte)255);
        }
        public static CCColor4B GetWhite()
        {
            return new CCColor4B((byte)255, (byte)255, (byte)255, (byte)255);
        }
        public static CCColor4B GetRed()
        {
            return new CCColor4B((byte)255, (byte)0, (byte)0, (byte)255);
        }
        /// <summary>
        /// Orange is full red with green at 128, about half of 255.
        /// </summary>
        public static CCColor4B GetOrange()
        {
            return new CCColor4B((byte)255, (byte)128, (byte)0, (byte)255);
        }
        public static CCColor4B GetGreen()
        {
            return new CCColor4B((byte)0, (byte)255, (byte)0, (byte)255);
        }
        public static CCColor4B GetLightGray()
        {
            return new CCColor4B((byte)170, (byte)170, (byte)170, (byte)255);
        }
        /// <summary>
        /// Returns exactly the same value as GetLightGray.
        /// </summary>
        public static CCColor4B GetSilver()
        {
            return new CCColor4B((byte)170, (byte)170, (byte)170, (byte)255);
        }
    }
}
