using System.Text;
using BinaryPlist;
using Storage;

namespace Conversion
{
    // A value kept in a plist as the dict of its numbers (PointValue, RectValue): written as that dict in every format.
    public abstract class DictValue : ObjectItem
    {
        public abstract PropertyBag Plist();

        internal override void ToXml(StringBuilder xml, int level)
        {
            Plist().ToXml(xml, level);
        }

        internal override void ToBinary(BinaryOutput w)
        {
            Plist().ToBinary(w);
        }
    }
}
