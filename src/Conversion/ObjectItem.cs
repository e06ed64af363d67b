using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using Attachments;
using Collections2;
using BinaryPlist;
using Keys2;
using Clocks;
using Storage;
using Slots;
using Images;

namespace Conversion
{
    // Root of the program's property-list model (NSObject). Plist values are PropertyBag (dict),
    // ObjectList (array), ItemValue (string), DiffEntry (number or bool), ClockSource (date) and
    // ImageData (data); ObjectMarker stands for "no value" (what a lookup of a missing key returns).
    // The game's DHObject, Room2, RenderCanvas and TouchHandler derive from it as well.
    public abstract class ObjectItem
    {
        internal const string XmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
            + "<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n"
            + "<plist version=\"1.0\">\n";

        internal abstract void ToXml(StringBuilder xml, int level);

        internal abstract void ToBinary(BinaryOutput w);

        // The ASCII writers the game's own subclasses override; the model itself writes no ASCII property lists.
        internal virtual void ToASCII(StringBuilder ascii, int level)
        {
        }

        internal virtual void ToASCIIGnuStep(StringBuilder ascii, int level)
        {
        }

        public abstract bool Equals(ObjectItem o);

        public override bool Equals(object obj)
        {
            ObjectItem o = obj as ObjectItem;
            return !(o is null) && Equals(o);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        // References compare as usual, except that "no value" (null or an ObjectMarker) equals
        // "no value": callers test lookups both with is ObjectMarker and with == null.
        public static bool operator ==(ObjectItem a, ObjectItem b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            return IsNothing(a) && IsNothing(b);
        }

        public static bool operator !=(ObjectItem a, ObjectItem b)
        {
            return !(a == b);
        }

        private static bool IsNothing(ObjectItem o)
        {
            return o is null || o is ObjectMarker;
        }

        // The value as a plain CLR object (string, long/int, double, bool, DateTime, byte[], object[], Dictionary); game objects return themselves.
        public virtual object ToObject()
        {
            return this;
        }

        public static explicit operator DateTime(ObjectItem o)
        {
            ClockSource date = o as ClockSource;
            if (!(date is null))
            {
                return date.GetTime();
            }
            if (o == null)
            {
                return default(DateTime);
            }
            throw new InvalidCastException("A " + o.GetType().Name + " is not a date.");
        }

        public static ObjectItem ToNumberValue(long value)
        {
            return new DiffEntry(value);
        }

        public static ObjectItem ToDoubleObject(double value)
        {
            return new DiffEntry(value);
        }

        public static ObjectItem ToBoolValue(bool value)
        {
            return new DiffEntry(value);
        }

        public static ObjectItem FromObject(DateTime value)
        {
            return new ClockSource(value);
        }

        // Wraps a CLR value: null gives the ObjectMarker, model objects are kept as they are.
        public static ObjectItem FromValue(object value)
        {
            if (value == null)
            {
                return ObjectMarker.Missing;
            }
            if (value is ObjectItem item)
            {
                return item;
            }
            if (value is string text)
            {
                return new ItemValue(text);
            }
            if (value is bool flag)
            {
                return new DiffEntry(flag);
            }
            if (value is float || value is double || value is decimal)
            {
                return new DiffEntry(Convert.ToDouble(value));
            }
            if (value is Enum || value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is char)
            {
                return new DiffEntry(Convert.ToInt64(value));
            }
            if (value is DateTime date)
            {
                return new ClockSource(date);
            }
            if (value is byte[] bytes)
            {
                return new ImageData(bytes);
            }
            if (value is IDictionary map)
            {
                PropertyBag bag = new PropertyBag(map.Count);
                foreach (DictionaryEntry entry in map)
                {
                    bag.SetObjectForKey(entry.Value, entry.Key.ToString());
                }
                return bag;
            }
            if (value is IEnumerable sequence)
            {
                ObjectList list = new ObjectList(0);
                foreach (object element in sequence)
                {
                    list.Add(element);
                }
                return list;
            }
            throw new ArgumentException("A " + value.GetType().FullName + " cannot be stored in a property list.");
        }

        // The XML property list of this value (UTF-8 declared; every non-ASCII character written as a character reference).
        public string ToXmlPropertyList()
        {
            StringBuilder xml = new StringBuilder(XmlHeader);
            ToXml(xml, 0);
            xml.Append("\n</plist>\n");
            return xml.ToString();
        }

        internal static ObjectItem DeepCopyOf(ObjectItem item)
        {
            if (item is PropertyBag bag)
            {
                return bag.MutableDeepCopy();
            }
            if (item is ObjectList list)
            {
                return list.MutableDeepCopy();
            }
            return item;
        }

        internal static NotSupportedException BinaryNotSupported()
        {
            return new NotSupportedException("The model writes XML property lists; binary ones are only read (DataSerializer).");
        }

        internal static void Indent(StringBuilder text, int level)
        {
            text.Append('\t', level);
        }

        internal static void AppendXmlText(StringBuilder xml, string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '&')
                {
                    xml.Append("&amp;");
                }
                else if (c == '<')
                {
                    xml.Append("&lt;");
                }
                else if (c == '>')
                {
                    xml.Append("&gt;");
                }
                else if (c == '\t' || c == '\n' || (c >= ' ' && c < 0x7F))
                {
                    xml.Append(c);
                }
                else
                {
                    int code = c;
                    if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
                    {
                        code = char.ConvertToUtf32(c, text[i + 1]);
                        i++;
                    }
                    xml.Append("&#x").Append(code.ToString("X")).Append(';');
                }
            }
        }
    }
}
