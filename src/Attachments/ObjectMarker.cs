using System.Text;
using BinaryPlist;
using Conversion;

namespace Attachments
{
    // "No value" of the plist model: what a lookup of a missing key (or an empty list's first
    // element) returns, so that callers can test is ObjectMarker. Its text is null, it
    // equals null under ==, and it is never stored in a bag nor written to a plist.
    public class ObjectMarker : ObjectItem
    {
        public static readonly ObjectMarker Missing = new ObjectMarker();

        public override string ToString()
        {
            return null;
        }

        public override object ToObject()
        {
            return null;
        }

        public override bool Equals(ObjectItem o)
        {
            return o == null;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
        }

        internal override void ToBinary(BinaryOutput w)
        {
        }
    }
}
