/*
 * A sprite that draws a filled, closed polygon through a draw node it creates lazily. Setting
 * points, setting a new colour or updating the colour all trigger a redraw. The points are stored
 * with Y negated.
 */
using CocosSharp;
using BriroVia;
using Effects2;

namespace PolygonRendering
{
    internal class PolygonOutline : ViewSprite
    {
        protected CCPoint[] Points;
        protected int PointCount;
        protected CCColor4F Color;
        private float alpha;
        private CCDrawNode drawNode;

        public PolygonOutline(CGRect a) : base(a)
        {
        }

        public override void UpdateColor()
        {
            Redraw();
        }

        public void SetPoints(CCPoint[] a)
        {
            Points = new CCPoint[a.Length];

            for (int i = 0; i < a.Length; i++)
            {
                // Each Y is negated, so (3, 4) is stored as (3, -4).
                Points[i] = new CCPoint(a[i].X, -a[i].Y);
            }

            PointCount = a.Length;
            Redraw();
        }

        public void SetColor(CCColor4F a)
        {
            // Setting an unchanged colour skips the redraw.
            if (!Color.Equals(a))
            {
                alpha = a.A;
                Color = a;
                Redraw();
            }
        }

        private void Redraw()
        {

            // Nothing is drawn until SetPoints has run.
            if (Points == null)
            {
                return;
            }

            var b = Color;
            // alpha equals the colour's own A, so A 0.5 at DisplayedOpacity 255 gives 0.5 × 0.5 ×
            // 1 = 0.25.
            b.A *= alpha * DisplayedOpacity / 255f;

            if (drawNode == null)
            {
                drawNode = new CCDrawNode();
                AttachContentNode(drawNode);
            }

            drawNode.BlendFunc = CCBlendFunc.NonPremultiplied;
            drawNode.Clear();
            // The same colour is used for fill and border, with a border width of zero.
            drawNode.DrawPolygon(Points, PointCount, b, 0, b, true);
        }
    }
}
