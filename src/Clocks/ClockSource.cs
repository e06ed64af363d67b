using System;
using System.Globalization;
using System.Text;
using BinaryPlist;
using Conversion;

namespace Clocks
{
    // Date value of the plist model (NSDate). Plists keep dates in UTC to the second.
    public class ClockSource : ObjectItem
    {
        private readonly DateTime date;

        public ClockSource(DateTime d)
        {
            date = d;
        }

        public DateTime GetTime()
        {
            return date;
        }

        private DateTime Utc
        {
            get
            {
                return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
            }
        }

        public override string ToString()
        {
            return Utc.ToString("yyyy-MM-dd HH:mm:ss +0000", CultureInfo.InvariantCulture);
        }

        public override object ToObject()
        {
            return date;
        }

        public override bool Equals(ObjectItem o)
        {
            ClockSource other = o as ClockSource;
            return !(other is null) && Utc.Ticks == other.Utc.Ticks;
        }

        public override int GetHashCode()
        {
            return Utc.Ticks.GetHashCode();
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            xml.Append("<date>").Append(Utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)).Append("</date>");
        }

        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }
    }
}
