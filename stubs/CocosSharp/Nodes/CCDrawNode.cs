// Stand-in for CocosSharp 1.6: CCDrawNode keeps the primitives it is asked to draw (lines, segments, polygons, rectangles) until Clear.
using System.Collections.Generic;

namespace CocosSharp
{
    public partial class CCDrawNode : CCNode
    {
        private readonly List<Primitive> primitives = new List<Primitive>();

        public CCDrawNode()
        {
            BlendFunc = CCBlendFunc.AlphaBlend;
        }

        public CCBlendFunc BlendFunc { get; set; }

        public void Clear()
        {
            primitives.Clear();
        }

        public void DrawLine(CCPoint from, CCPoint to, float lineWidth, CCColor4B color, CCLineCap lineCap = CCLineCap.Butt)
        {
            primitives.Add(new Primitive("line", new[] { from, to }, lineWidth, ToColor4F(color), ToColor4F(color)));
        }

        public void DrawSegment(CCPoint from, CCPoint to, float radius, CCColor4F color, CCLineCap lineCap = CCLineCap.Round)
        {
            primitives.Add(new Primitive("segment", new[] { from, to }, radius, color, color));
        }

        public void DrawPolygon(CCPoint[] verts, int count, CCColor4F fillColor, float borderWidth, CCColor4F borderColor, bool closePolygon = true)
        {
            int n = verts == null ? 0 : System.Math.Min(count, verts.Length);
            CCPoint[] copy = new CCPoint[n];
            for (int i = 0; i < n; i++)
            {
                copy[i] = verts[i];
            }

            primitives.Add(new Primitive(closePolygon ? "polygon" : "polyline", copy, borderWidth, fillColor, borderColor));
        }

        public void DrawRect(CCRect rect, CCColor4B fillColor)
        {
            float x = rect.Origin.X;
            float y = rect.Origin.Y;
            float w = rect.Size.Width;
            float h = rect.Size.Height;
            CCPoint[] corners = { new CCPoint(x, y), new CCPoint(x + w, y), new CCPoint(x + w, y + h), new CCPoint(x, y + h) };
            primitives.Add(new Primitive("rect", corners, 0f, ToColor4F(fillColor), ToColor4F(fillColor)));
        }

        private static CCColor4F ToColor4F(CCColor4B color)
        {
            return new CCColor4F(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        private sealed class Primitive
        {
            internal Primitive(string kind, CCPoint[] points, float width, CCColor4F fill, CCColor4F border)
            {
                Kind = kind;
                Points = points;
                Width = width;
                Fill = fill;
                Border = border;
            }

            internal string Kind { get; private set; }

            internal CCPoint[] Points { get; private set; }

            internal float Width { get; private set; }

            internal CCColor4F Fill { get; private set; }

            internal CCColor4F Border { get; private set; }
        }
    }
}
