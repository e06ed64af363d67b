using System.Globalization;
using BriroVia.Points;
using Conversion;
using Storage;

namespace BriroVia.Wrappers
{
    // A CGRect kept in a plist (NSValue of a CGRect), e.g. an object's part rectangles; written as the dict {x, y, w, h}.
    internal class RectValue : DictValue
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

        public override PropertyBag Plist()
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
    }
}
