using System;
using System.Text;
using BinaryPlist;
using Conversion;

namespace Keys2
{
    // String value of the plist model (NSString).
    public class ItemValue : ObjectItem
    {
        private readonly string content;

        public ItemValue(string s)
        {
            content = s ?? "";
        }

        public string Content
        {
            get
            {
                return content;
            }
        }

        public override string ToString()
        {
            return content;
        }

        public override object ToObject()
        {
            return content;
        }

        public override bool Equals(ObjectItem o)
        {
            ItemValue other = o as ItemValue;
            return !(other is null) && string.Equals(content, other.content, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return content.GetHashCode();
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            xml.Append("<string>");
            AppendXmlText(xml, content);
            xml.Append("</string>");
        }

        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }
    }
}
