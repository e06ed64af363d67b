using System.Text;
using BinaryPlist;

namespace Conversion
{
    // What the plist collections (PropertyBag, ObjectList) share: each element is written after its
    // lead-in (key, indent), and they are written as XML, never as binary.
    public abstract class ObjectCollection : ObjectItem
    {
        internal override void ToBinary(BinaryOutput w)
        {
            throw BinaryNotSupported();
        }

        // Writes an element's value after its lead-in (written from start on); a value that writes nothing
        // (a game object, the marker) takes its lead-in with it. True when the value wrote.
        internal static bool WriteElement(StringBuilder text, int start, ObjectItem value, int level)
        {
            int valueStart = text.Length;
            value.ToXml(text, level);
            if (text.Length == valueStart)
            {
                text.Length = start;
                return false;
            }
            return true;
        }
    }
}
