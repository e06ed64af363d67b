using System.Text;
using i0na6E9AVTIP0SmEyk;

namespace Lbis1SdFoarcsgxxJj
{
    /// <summary>
    /// What the plist collections (PropertyBag, ObjectList) share: each element is written after its
    /// lead-in (key, separator, indent), and they are written as XML or ASCII, never as binary.
    /// </summary>
    public abstract class ObjectCollection : ObjectItem
    {
        internal enum TextFormat
        {
            Xml,
            ASCII,
            GnuStep
        }

        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }

        internal override void ToASCII(StringBuilder ascii, int level)
        {
            WriteASCII(ascii, level, TextFormat.ASCII);
        }

        internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
        {
            WriteASCII(ascii, level, TextFormat.GnuStep);
        }

        internal abstract void WriteASCII(StringBuilder ascii, int level, TextFormat format);

        /// <summary>
        /// Writes an element's value after its lead-in (written from start on); a value that writes nothing
        /// (a game object, the marker) takes its lead-in with it. True when the value wrote.
        /// </summary>
        internal static bool WriteElement(StringBuilder text, int start, ObjectItem value, int level, TextFormat format)
        {
            int valueStart = text.Length;
            if (format == TextFormat.Xml)
            {
                value.ToXml(text, level);
            }
            else if (format == TextFormat.GnuStep)
            {
                value.ToASCIIGnuStep(text, level);
            }
            else
            {
                value.ToASCII(text, level);
            }
            if (text.Length == valueStart)
            {
                text.Length = start;
                return false;
            }
            return true;
        }
    }
}
