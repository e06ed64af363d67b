// Stand-in for CocosSharp 1.6: CCLabel keeps its text and alignment, and sizes itself with a simple font metric (no glyphs are drawn).
using System;
using System.Collections.Generic;

namespace CocosSharp
{
    public sealed class CCLabelFormat
    {
        private CCLabelFormat()
        {
        }

        public static CCLabelFormat SystemFont
        {
            get { return new CCLabelFormat(); }
        }
    }

    public class CCLabel : CCNode
    {
        // Average advance of a glyph and height of a line, as fractions of the font size.
        private const float GlyphAdvance = 0.55f;
        private const float LineHeight = 1.2f;

        private string text;
        private float systemFontSize;
        private CCSize dimensions;
        private bool layoutDirty = true;

        public CCLabel(string str, string fntFile, float size)
        {
            systemFontSize = size;
            text = str ?? string.Empty;
            InitAnchorPoint(new CCPoint(0.5f, 0.5f), false);
        }

        public CCLabel(string str, string fntFile, CCSize dimensions, CCLabelFormat labelFormat)
        {
            systemFontSize = 12f;
            this.dimensions = dimensions;
            text = str ?? string.Empty;
            InitAnchorPoint(new CCPoint(0.5f, 0.5f), false);
        }

        public virtual string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                layoutDirty = true;
                transformIsDirty = true;
            }
        }

        public float SystemFontSize
        {
            get { return systemFontSize; }
            set
            {
                systemFontSize = value;
                layoutDirty = true;
                transformIsDirty = true;
            }
        }

        public CCTextAlignment HorizontalAlignment { get; set; }

        public override CCSize ContentSize
        {
            get
            {
                EnsureLayout();
                return base.ContentSize;
            }
            set
            {
                layoutDirty = false;
                base.ContentSize = value;
            }
        }

        public override float Scale
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }

        public override float ScaleY
        {
            get { return base.ScaleY; }
            set { base.ScaleY = value; }
        }

        public override void UpdateTransform()
        {
            EnsureLayout();
            base.UpdateTransform();
        }

        private void EnsureLayout()
        {
            if (layoutDirty)
            {
                layoutDirty = false;
                base.ContentSize = MeasureText();
            }
        }

        private CCSize MeasureText()
        {
            float fontSize = systemFontSize > 0f ? systemFontSize : 12f;
            float advance = fontSize * GlyphAdvance;
            float lineHeight = fontSize * LineHeight;
            List<float> lineWidths = new List<float>();
            float wrapWidth = dimensions.Width > 0f ? dimensions.Width : float.MaxValue;
            foreach (string paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                float width = 0f;
                foreach (string word in paragraph.Split(' '))
                {
                    float wordWidth = word.Length * advance;
                    float spaced = width == 0f ? wordWidth : width + advance + wordWidth;
                    if (width > 0f && spaced > wrapWidth)
                    {
                        lineWidths.Add(width);
                        width = wordWidth;
                    }
                    else
                    {
                        width = spaced;
                    }

                    while (width > wrapWidth && wrapWidth > advance)
                    {
                        lineWidths.Add(wrapWidth);
                        width -= wrapWidth;
                    }
                }

                lineWidths.Add(width);
            }

            float maxWidth = 0f;
            foreach (float width in lineWidths)
            {
                maxWidth = Math.Max(maxWidth, width);
            }

            float textHeight = lineWidths.Count * lineHeight;
            float resultWidth = dimensions.Width > 0f ? dimensions.Width : (float)Math.Ceiling(maxWidth);
            float resultHeight = Math.Max(dimensions.Height, (float)Math.Ceiling(textHeight));
            return new CCSize(resultWidth, resultHeight);
        }
    }
}
