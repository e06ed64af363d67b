/*
 * Draws a solid rectangle of the given size through a child CCDrawNode, which UpdateColor
 * rebuilds. The Opacity setter triggers that rebuild, so the drawn alpha follows DisplayedOpacity.
 */
namespace RectangleDrawing
{
    internal class FilledRectangle : CocosSharp.CCNode
    {
        private int width;

        private int height;

        private CocosSharp.CCColor4B fillColor;

        private CocosSharp.CCDrawNode drawNode;


        public FilledRectangle(CocosSharp.CCColor4B color, int width, int height)
            : base (new CocosSharp.CCSize((float)width, (float)height))
        {
            this.width = width;
            this.height = height;
            fillColor = color;

            IsOpacityCascaded = true;

            ContentSize = new CocosSharp.CCSize(width, height);

            // The drawing uses fillColor, not this Color.
            Color = new CocosSharp.CCColor3B(0, 0, 0);

            return;
        }


        public override void UpdateColor()
        {
            // Drop the previous draw node so repeated calls don't stack overlapping rectangles.
            if (drawNode != null)
            {
                RemoveChild(drawNode, true);
            }

            drawNode = new CocosSharp.CCDrawNode();

            AddChild(drawNode, 0);

            // Only the RGB of fillColor is used; the alpha is DisplayedOpacity, so opacity 128 on
            // red draws (R, G, B, A) = (255, 0, 0, 128).
            drawNode.DrawRect(new CocosSharp.CCRect(0f, 0f, (float)width, (float)height), new CocosSharp.CCColor4B(fillColor.R, fillColor.G, fillColor.B, DisplayedOpacity));
        }


        public override byte Opacity
        {
            get
            {
                // Returns the node's own value, not the cascaded DisplayedOpacity.
                return RealOpacity;
            }
            set
            {
                base.Opacity = value;

                UpdateColor();
            }
        }
    }
}
