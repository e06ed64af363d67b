using System.Text;
using i0na6E9AVTIP0SmEyk;
using qMiglTloP2Mgj3wnET;

namespace Lbis1SdFoarcsgxxJj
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
