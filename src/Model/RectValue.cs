using System.Globalization;
using System.Text;
using BriroVia.Points;
using i0na6E9AVTIP0SmEyk;
using Lbis1SdFoarcsgxxJj;
using qMiglTloP2Mgj3wnET;

namespace BriroVia.Wrappers
{
    /// <summary>A CGRect kept in a plist (NSValue of a CGRect), e.g. an object's part rectangles; written as the dict {x, y, w, h}.</summary>
    internal class RectValue : ObjectItem
    {
        private CGRect rect;

        public RectValue()
        {
        }

        public RectValue(CGRect r)
        {
            rect = r;
        }

        public CGRect GetRect()
        {
            return rect;
        }

        public PropertyBag Plist()
        {
            PropertyBag plist = new PropertyBag(4);
            plist["x"] = ToDoubleObject(rect.origin.X);
            plist["y"] = ToDoubleObject(rect.origin.Y);
            plist["w"] = ToDoubleObject(rect.size.Width);
            plist["h"] = ToDoubleObject(rect.size.Height);
            return plist;
        }

        public void InitWithPlist(PropertyBag plist)
        {
            rect = CGRect.Make(PointValue.NumberIn(plist, "x"), PointValue.NumberIn(plist, "y"), PointValue.NumberIn(plist, "w"), PointValue.NumberIn(plist, "h"));
        }

        public override bool Equals(ObjectItem o)
        {
            RectValue other = o as RectValue;
            return !(other is null) && rect.origin.X.Equals(other.rect.origin.X) && rect.origin.Y.Equals(other.rect.origin.Y)
                && rect.size.Width.Equals(other.rect.size.Width) && rect.size.Height.Equals(other.rect.size.Height);
        }

        public override int GetHashCode()
        {
            return (rect.origin.X.GetHashCode() * 31 + rect.origin.Y.GetHashCode()) * 31 + rect.size.Width.GetHashCode();
        }

        public override string ToString()
        {
            return "{{" + rect.origin.X.ToString(CultureInfo.InvariantCulture) + ", " + rect.origin.Y.ToString(CultureInfo.InvariantCulture) + "}, {"
                + rect.size.Width.ToString(CultureInfo.InvariantCulture) + ", " + rect.size.Height.ToString(CultureInfo.InvariantCulture) + "}}";
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Plist().ToXml(xml, level);
        }

        internal override void ToBinary(BinaryOutput w)
        {
            Plist().ToBinary(w);
        }

        internal override void ToASCII(StringBuilder ascii, int level)
        {
            Plist().ToASCII(ascii, level);
        }

        internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
        {
            Plist().ToASCIIGnuStep(ascii, level);
        }
    }
}
