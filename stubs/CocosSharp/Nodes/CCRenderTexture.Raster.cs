// Stand-in for CocosSharp 1.6: the plain rasteriser of a render texture. Between Begin and End, the sprites and draw nodes
// visited are drawn into its pixels (world units scaled to texture pixels, row 0 at the top): sprites copy their texture,
// draw nodes fill their polygons and draw their lines as thick segments; source-over, premultiplied, no anti-aliasing.
using System;

namespace CocosSharp
{
    public partial class CCRenderTexture
    {
        private CCSize contentSize;
        private byte[] pixels;

        private float ToPixelsX
        {
            get { return contentSize.Width > 0f ? Texture.PixelsWide / contentSize.Width : 1f; }
        }

        private float ToPixelsY
        {
            get { return contentSize.Height > 0f ? Texture.PixelsHigh / contentSize.Height : 1f; }
        }

        private void Open()
        {
            if (pixels == null && Texture.XNATexture != null)
            {
                pixels = new byte[Texture.PixelsWide * Texture.PixelsHigh * 4];
                Texture.XNATexture.GetData(pixels);
            }
        }

        private void Close()
        {
            if (pixels != null)
            {
                Texture.XNATexture.SetData(pixels);
                pixels = null;
            }
        }

        private void Paint(CCNode node, CCAffineTransform world)
        {
            if (pixels == null || node.DisplayedOpacity == 0)
            {
                return;
            }

            if (node is CCDrawNode)
            {
                ((CCDrawNode)node).PaintInto(this, world);
                return;
            }

            CCSprite sprite = (CCSprite)node;
            CCTexture2D source = sprite.Texture;
            if (source == null || source == Texture || source.XNATexture == null || source.PixelsWide == 0 || source.PixelsHigh == 0)
            {
                return;
            }

            byte[] texels = new byte[source.PixelsWide * source.PixelsHigh * 4];
            source.XNATexture.GetData(texels);
            CCSize size = sprite.ContentSize;
            CCRect rect = sprite.TextureRectInPixels;
            CCAffineTransform inverse = world.Inverse;
            ForEachPixel(world.Transform(new CCRect(0f, 0f, size.Width, size.Height)), (point, index) =>
            {
                CCPoint local = inverse.Transform(point);
                if (local.X < 0f || local.Y < 0f || local.X >= size.Width || local.Y >= size.Height)
                {
                    return;
                }

                float v = local.Y / size.Height;
                int x = Math.Min(source.PixelsWide - 1, (int)(rect.Origin.X + local.X / size.Width * rect.Size.Width));
                int y = Math.Min(source.PixelsHigh - 1, (int)(rect.Origin.Y + (sprite.FlipY ? v : 1f - v) * rect.Size.Height));
                int from = (y * source.PixelsWide + x) * 4;
                float alpha = texels[from + 3] / 255f;
                for (int i = 0; i < 4; i++)
                {
                    pixels[index + i] = (byte)Math.Min(255f, texels[from + i] + pixels[index + i] * (1f - alpha));
                }
            });
        }

        // A filled polygon (points in world units), even-odd rule.
        internal void FillPolygon(CCPoint[] points, CCColor4F color)
        {
            if (points.Length < 3)
            {
                return;
            }

            float left = float.MaxValue, bottom = float.MaxValue, right = float.MinValue, top = float.MinValue;
            foreach (CCPoint p in points)
            {
                left = Math.Min(left, p.X);
                bottom = Math.Min(bottom, p.Y);
                right = Math.Max(right, p.X);
                top = Math.Max(top, p.Y);
            }

            ForEachPixel(new CCRect(left, bottom, right - left, top - bottom), (point, index) =>
            {
                bool inside = false;
                for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                {
                    if ((points[i].Y > point.Y) != (points[j].Y > point.Y)
                        && point.X < (points[j].X - points[i].X) * (point.Y - points[i].Y) / (points[j].Y - points[i].Y) + points[i].X)
                    {
                        inside = !inside;
                    }
                }

                if (inside)
                {
                    Blend(index, color);
                }
            });
        }

        // A line of the given width in texture pixels (world-unit end points), round-ended.
        internal void StrokeSegment(CCPoint from, CCPoint to, float width, CCColor4F color)
        {
            float sx = ToPixelsX, sy = ToPixelsY;
            float half = Math.Max(0.5f, width / 2f);
            CCPoint a = new CCPoint(from.X * sx, from.Y * sy);
            CCPoint b = new CCPoint(to.X * sx, to.Y * sy);
            CCRect box = new CCRect((Math.Min(a.X, b.X) - half) / sx, (Math.Min(a.Y, b.Y) - half) / sy, (Math.Abs(a.X - b.X) + 2f * half) / sx, (Math.Abs(a.Y - b.Y) + 2f * half) / sy);
            float dx = b.X - a.X, dy = b.Y - a.Y, length = dx * dx + dy * dy;
            ForEachPixel(box, (point, index) =>
            {
                float px = point.X * sx, py = point.Y * sy;
                float t = length > 0f ? Math.Max(0f, Math.Min(1f, ((px - a.X) * dx + (py - a.Y) * dy) / length)) : 0f;
                float ex = a.X + t * dx - px, ey = a.Y + t * dy - py;
                if (ex * ex + ey * ey <= half * half)
                {
                    Blend(index, color);
                }
            });
        }

        private void Blend(int index, CCColor4F color)
        {
            float alpha = Math.Max(0f, Math.Min(1f, color.A));
            float[] source = { color.R * alpha, color.G * alpha, color.B * alpha, alpha };
            for (int i = 0; i < 4; i++)
            {
                pixels[index + i] = (byte)Math.Min(255f, source[i] * 255f + pixels[index + i] * (1f - alpha));
            }
        }

        // Calls paint for each texture pixel whose centre lies in the world-unit box, with that centre (world units) and its byte index.
        private void ForEachPixel(CCRect box, Action<CCPoint, int> paint)
        {
            int wide = Texture.PixelsWide, high = Texture.PixelsHigh;
            float sx = ToPixelsX, sy = ToPixelsY;
            int left = Math.Max(0, (int)Math.Floor(box.Origin.X * sx));
            int right = Math.Min(wide - 1, (int)Math.Ceiling((box.Origin.X + box.Size.Width) * sx));
            int bottom = Math.Max(0, (int)Math.Floor(box.Origin.Y * sy));
            int top = Math.Min(high - 1, (int)Math.Ceiling((box.Origin.Y + box.Size.Height) * sy));
            for (int y = bottom; y <= top; y++)
            {
                for (int x = left; x <= right; x++)
                {
                    paint(new CCPoint((x + 0.5f) / sx, (y + 0.5f) / sy), ((high - 1 - y) * wide + x) * 4);
                }
            }
        }
    }
}
