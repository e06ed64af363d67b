using System.Globalization;
using CocosSharp;
using Keys2;
using Conversion;
using Storage;
using Slots;

namespace BriroVia.Points
{
    // A CCPoint kept in a plist (NSValue of a CGPoint); written as the dict {x, y}.
    public class PointValue : DictValue
    {
        private CCPoint point;

        public PointValue()
        {
        }

        public PointValue(CCPoint p)
        {
            point = p;
        }

        public CCPoint GetPoint()
        {
            return point;
        }

        public override PropertyBag Plist()
        {
            PropertyBag plist = new PropertyBag(2);
            plist["x"] = ToDoubleObject(point.X);
            plist["y"] = ToDoubleObject(point.Y);
            return plist;
        }

        public void InitWithPlist(PropertyBag plist)
        {
            point = new CCPoint(NumberIn(plist, "x"), NumberIn(plist, "y"));
        }

        // The number under a key of a geometry dict (a number or a numeric string; 0 when missing).
        internal static float NumberIn(PropertyBag plist, string key)
        {
            ObjectItem value = plist[key];
            if (value is DiffEntry number)
            {
                return number.ToFloat();
            }
            float parsed;
            if (value is ItemValue text && float.TryParse(text.Content, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
            {
                return parsed;
            }
            return 0f;
        }

        public override bool Equals(ObjectItem o)
        {
            PointValue other = o as PointValue;
            return !(other is null) && point.X.Equals(other.point.X) && point.Y.Equals(other.point.Y);
        }

        public override int GetHashCode()
        {
            return point.X.GetHashCode() * 31 + point.Y.GetHashCode();
        }

        public override string ToString()
        {
            return "{" + point.X.ToString(CultureInfo.InvariantCulture) + ", " + point.Y.ToString(CultureInfo.InvariantCulture) + "}";
        }
    }
}
