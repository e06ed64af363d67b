using System.Globalization;
using System.Text;
using BinaryPlist;
using Conversion;

namespace Slots
{
    // Number or boolean value of the plist model (NSNumber): an integer, a real or a boolean.
    public class DiffEntry : ObjectItem
    {
        private enum Kind
        {
            Integer,
            Real,
            Boolean
        }

        private readonly Kind kind;
        private readonly long longValue;
        private readonly double doubleValue;

        public DiffEntry(bool value)
        {
            kind = Kind.Boolean;
            longValue = value ? 1 : 0;
            doubleValue = longValue;
        }

        public DiffEntry(long value)
        {
            kind = Kind.Integer;
            longValue = value;
            doubleValue = value;
        }

        public DiffEntry(double value)
        {
            kind = Kind.Real;
            longValue = double.IsNaN(value) ? 0 : (long)value;
            doubleValue = value;
        }

        public bool IsBoolean
        {
            get
            {
                return kind == Kind.Boolean;
            }
        }

        public bool IsReal
        {
            get
            {
                return kind == Kind.Real;
            }
        }

        // True for a true boolean and for any number other than zero.
        public bool ToBool()
        {
            return doubleValue != 0;
        }

        // The value as an integer (a real is truncated, a boolean gives 1 or 0).
        public long ToLong()
        {
            return longValue;
        }

        public double ToDouble()
        {
            return doubleValue;
        }

        public float ToFloat()
        {
            return (float)doubleValue;
        }

        public override string ToString()
        {
            switch (kind)
            {
                case Kind.Boolean:
                    return ToBool().ToString();
                case Kind.Integer:
                    return longValue.ToString(CultureInfo.InvariantCulture);
                default:
                    return doubleValue.ToString("R", CultureInfo.InvariantCulture);
            }
        }

        public override object ToObject()
        {
            switch (kind)
            {
                case Kind.Boolean:
                    return ToBool();
                case Kind.Integer:
                    if (longValue >= int.MinValue && longValue <= int.MaxValue)
                    {
                        return (int)longValue;
                    }
                    return longValue;
                default:
                    return doubleValue;
            }
        }

        public override bool Equals(ObjectItem o)
        {
            DiffEntry other = o as DiffEntry;
            if (other is null || IsBoolean != other.IsBoolean)
            {
                return false;
            }
            if (kind != Kind.Real && other.kind != Kind.Real)
            {
                return longValue == other.longValue;
            }
            return doubleValue.Equals(other.doubleValue);
        }

        public override int GetHashCode()
        {
            return doubleValue.GetHashCode();
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            switch (kind)
            {
                case Kind.Boolean:
                    xml.Append(ToBool() ? "<true/>" : "<false/>");
                    break;
                case Kind.Integer:
                    xml.Append("<integer>").Append(longValue.ToString(CultureInfo.InvariantCulture)).Append("</integer>");
                    break;
                default:
                    xml.Append("<real>").Append(RealText()).Append("</real>");
                    break;
            }
        }

        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }

        private string RealText()
        {
            if (double.IsNaN(doubleValue))
            {
                return "nan";
            }
            if (double.IsInfinity(doubleValue))
            {
                return doubleValue > 0 ? "+infinity" : "-infinity";
            }
            return doubleValue.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
