using System.Collections;
using System.Collections.Generic;
using System.Text;
using Attachments;
using Lbis1SdFoarcsgxxJj;

namespace FFSfZwiZ2YPCeakbbT
{
    /// <summary>
    /// Ordered list of the plist model (NSMutableArray): holders, pending entries, trails.
    /// Values added are wrapped by ObjectItem.FromValue (null becomes the ObjectMarker).
    /// </summary>
    public class ObjectList : ObjectCollection, IEnumerable<ObjectItem>
    {
        private readonly List<ObjectItem> items;

        public ObjectList(params ObjectItem[] objects)
        {
            items = new List<ObjectItem>(objects == null ? 0 : objects.Length);
            if (objects != null)
            {
                foreach (ObjectItem item in objects)
                {
                    Add(item);
                }
            }
        }

        public ObjectList(int capacity)
        {
            items = new List<ObjectItem>(capacity);
        }

        public ObjectItem this[int index]
        {
            get
            {
                return items[index];
            }
            set
            {
                items[index] = FromValue(value);
            }
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public void Add(object value)
        {
            items.Add(FromValue(value));
        }

        public void Insert(int index, object value)
        {
            items.Insert(index, FromValue(value));
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        /// <summary>Removes the first element equal to the value.</summary>
        public bool Remove(ObjectItem value)
        {
            int index = IndexOf(value);
            if (index < 0)
            {
                return false;
            }
            items.RemoveAt(index);
            return true;
        }

        public bool Contains(ObjectItem value)
        {
            return IndexOf(value) >= 0;
        }

        public int IndexOf(ObjectItem value)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == value || items[i].Equals(value))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>The first element, or the ObjectMarker when the list is empty.</summary>
        public ObjectItem FirstObject()
        {
            return items.Count > 0 ? items[0] : ObjectMarker.Missing;
        }

        /// <summary>The last element, or the ObjectMarker when the list is empty.</summary>
        public ObjectItem LastObject()
        {
            return items.Count > 0 ? items[items.Count - 1] : ObjectMarker.Missing;
        }

        public ObjectItem[] GetArray()
        {
            return items.ToArray();
        }

        /// <summary>A new list holding the same elements.</summary>
        public ObjectList Copy()
        {
            ObjectList copy = new ObjectList(items.Count);
            copy.items.AddRange(items);
            return copy;
        }

        /// <summary>A copy whose nested bags and lists are copies too; other values are shared.</summary>
        public ObjectList MutableDeepCopy()
        {
            ObjectList copy = new ObjectList(items.Count);
            foreach (ObjectItem item in items)
            {
                copy.items.Add(DeepCopyOf(item));
            }
            return copy;
        }

        public IEnumerator<ObjectItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override object ToObject()
        {
            object[] result = new object[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                result[i] = items[i].ToObject();
            }
            return result;
        }

        public override bool Equals(ObjectItem o)
        {
            ObjectList other = o as ObjectList;
            if (other is null || other.items.Count != items.Count)
            {
                return false;
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].Equals(other.items[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return items.Count;
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            xml.Append("<array>\n");
            foreach (ObjectItem item in items)
            {
                if (WriteElement(xml, xml.Length, item, level + 1, TextFormat.Xml))
                {
                    xml.Append('\n');
                }
            }
            Indent(xml, level);
            xml.Append("</array>");
        }

        internal override void WriteASCII(StringBuilder ascii, int level, TextFormat format)
        {
            ascii.Append("(\n");
            int written = 0;
            foreach (ObjectItem item in items)
            {
                int start = ascii.Length;
                if (written > 0)
                {
                    ascii.Append(",\n");
                }
                Indent(ascii, level + 1);
                if (WriteElement(ascii, start, item, level + 1, format))
                {
                    written++;
                }
            }
            if (written > 0)
            {
                ascii.Append('\n');
            }
            Indent(ascii, level);
            ascii.Append(')');
        }
    }
}
