// Stand-in for CocosSharp 1.6: a draw node visited while a render texture is begun draws its primitives into it.
namespace CocosSharp
{
    public partial class CCDrawNode
    {
        protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
            CCDrawTarget.Paint(this, worldTransform);
        }

        // Lines and segments as thick lines (a segment's width is twice its radius), polygons and rects filled, then their border.
        internal void PaintInto(CCRenderTexture target, CCAffineTransform world)
        {
            foreach (Primitive primitive in primitives)
            {
                CCPoint[] points = new CCPoint[primitive.Points.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    points[i] = world.Transform(primitive.Points[i]);
                }

                float width = primitive.Kind == "segment" ? primitive.Width * 2f : primitive.Width;
                if (primitive.Kind == "polygon" || primitive.Kind == "rect")
                {
                    target.FillPolygon(points, primitive.Fill);
                }

                for (int i = 1; width > 0f && i <= points.Length; i++)
                {
                    if (i < points.Length || (primitive.Kind == "polygon" && points.Length > 2))
                    {
                        target.StrokeSegment(points[i - 1], points[i % points.Length], width, primitive.Border);
                    }
                }
            }
        }
    }
}
