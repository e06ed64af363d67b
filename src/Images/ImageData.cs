using System;
using System.Linq;
using System.Text;
using BinaryPlist;
using Conversion;

namespace Images
{
    // Raw bytes of the plist model (NSData), e.g. the pixels a RenderCanvas keeps.
    public class ImageData : ObjectItem
    {
        private readonly byte[] bytes;

        public ImageData(byte[] data)
        {
            bytes = data ?? new byte[0];
        }

        public byte[] Bytes
        {
            get
            {
                return bytes;
            }
        }

        public override object ToObject()
        {
            return bytes;
        }

        public override bool Equals(ObjectItem o)
        {
            ImageData other = o as ImageData;
            return !(other is null) && bytes.SequenceEqual(other.bytes);
        }

        public override int GetHashCode()
        {
            return bytes.Length;
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            xml.Append("<data>").Append(Convert.ToBase64String(bytes)).Append("</data>");
        }

        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }
    }
}
