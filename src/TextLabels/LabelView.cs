/*
 * A text label view that rebuilds a CCLabel whenever the font or color changes and attaches it as
 * its content node. SetFont maps the font name to a face, a flag for system versus non-system
 * rendering, and a reference size. UpdateLabel then shrinks the font one point at a time until the
 * label fits the view's height. SetText only rebuilds when no label exists yet.
 */
using CocosSharp;
using Effects2;
using ExtensionMethods;
using BriroVia;
using Values;

namespace TextLabels
{
    internal class LabelView : ViewSprite
    {
        private bool flag;


        private CCTextAlignment textAlignment;

        private string text;

        private CCLabel label;

        private string fontName;

        private float referenceFontSize;

        private float fontSize;

        private CCColor4B textColor;

        private CCColor3B labelColor;

        private bool useSystemFont;

        private NamedValue font;

        public bool GetFlag()
        {
            return this.flag;
        }

        public void SetFlag(bool a)
        {
            this.flag = a;
        }

        public NamedValue GetFont()
        {
            return this.font;
        }

        public void SetFont(NamedValue a)
        {
            // useSystemFont and referenceFontSize start from the font's own value, so scale is 1
            // unless a branch below changes them.
            font = a;
            useSystemFont = true;
            referenceFontSize = font.Value;
            fontName = font.Name;
            if (font.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7854)))
            {
                useSystemFont = false;
                fontName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7872);
                // With a reference of 70, a font value of 35 gives a scale of 35 / 70 = 0.5 on the
                // non-system path.
                referenceFontSize = 70f;
            }
            else if (font.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7910)))
            {
                useSystemFont = false;
            }
            else if (font.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7926)))
            {
                fontName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7972);
            }
            else if (font.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8010)))
            {
                fontName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8060);
            }
            else if (font.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8098)))
            {
                fontName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8136);
            }
            // fontSize is set after the branches, so every branch keeps the caller's requested
            // size.
            fontSize = font.Value;

            UpdateLabel();
        }

        public CCColor4B GetTextColor()
        {
            return this.textColor;
        }

        public void SetTextColor(CCColor4B a)
        {
            textColor = a;
            labelColor = new CCColor3B(textColor.R, textColor.G, textColor.B);
            UpdateLabel();

        }

        public CCTextAlignment GetTextAlignment()
        {
            return this.textAlignment;
        }

        public void SetTextAlignment(CCTextAlignment a)
        {
            // This does not rebuild the label, so the new alignment applies only at the next
            // UpdateLabel.
            textAlignment = a;
        }

        public LabelView()
        {
            fontSize = 16f;
            // useSystemFont keeps its default of false here and referenceFontSize stays 0, so
            // scale stays 1 until SetFont is called.
            fontName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7910);
            text = "";
            // Text is still empty, so the UpdateLabel call made here returns without building a
            // label.
            SetTextColor(CCColor4B.Black);
        }

        public LabelView(CGRect a) : this()
        {
            SetFrameRect(a);
        }

        public void SetText(string a)
        {
            // A null argument throws here.
            if (a.Equals(text))
            {
                return;
            }
            text = a;
            if (label == null)
            {
                UpdateLabel();
                return;
            }
            // An existing label gets the new text without being refitted to the bounds.
            label.Text = a;
        }

        public string GetText()
        {
            return this.text;
        }

        private void UpdateLabel()
        {
            // With empty text, any existing label stays attached unchanged.
            if (this.text == "")
            {
                return;
            }
            base.RemoveChild(label, true);
            float scale = 1f;

            if (referenceFontSize > 0f)
            {
                scale = fontSize / referenceFontSize;
            }
            float savedFontSize = fontSize;
            float factor = 2f;
            while (true)
            {
                if (useSystemFont)
                {
                    // The system-font label is rendered at double size inside doubled bounds and
                    // then scaled by one half.
                    scale = 1f / factor;
                    label = new CCLabel(text, fontName, new CCSize(GetContentBounds().size.Width * factor, GetContentBounds().size.Height * factor), CCLabelFormat.SystemFont);
                    label.SystemFontSize = fontSize * factor;
                    label.HorizontalAlignment = GetTextAlignment();
                }
                else
                {
                    label = new CCLabel(text, fontName, fontSize);
                }
                // The height is compared against twice the bounds on both paths, including the
                // non-system path, which is not enlarged.
                if (!(label.ContentSize.Height > GetContentBounds().size.Height * factor))
                {
                    break;
                }
                float previousFontSize = fontSize;
                fontSize = previousFontSize - 1f;
                // The loop stops once it has tried size 5 or less. The last label built is the one
                // kept, even if it still overflows.
                if (!(previousFontSize > 5f))
                {
                    break;
                }
            }

            // The size found by shrinking is used only for this build. The requested size is
            // restored for later rebuilds.
            fontSize = savedFontSize;
            label.Color = labelColor;
            label.Scale = scale;
            // Setting Scale overwrites ScaleY, so the vertical flip must come after it.
            label.ScaleY = -label.ScaleY;
            AttachContentNode(label);
        }
    }
}
