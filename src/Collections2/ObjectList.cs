using System.Collections;
using System.Collections.Generic;
using System.Text;
using Attachments;
using Conversion;

namespace Collections2
{
    // Ordered list of the plist model (NSMutableArray): holders, pending entries, trails.
    // Values added are wrapped by ObjectItem.FromValue (null becomes the ObjectMarker).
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

        // Removes the first element equal to the value.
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

        // The first element, or the ObjectMarker when the list is empty.
        public ObjectItem FirstObject()
        {
            return items.Count > 0 ? items[0] : ObjectMarker.Missing;
        }

        public ObjectItem[] GetArray()
        {
            return items.ToArray();
        }

        // A new list holding the same elements.
        public ObjectList Copy()
        {
            ObjectList copy = new ObjectList(items.Count);
            copy.items.AddRange(items);
            return copy;
        }

        // A copy whose nested bags and lists are copies too; other values are shared.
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
                if (WriteElement(xml, xml.Length, item, level + 1))
                {
                    xml.Append('\n');
                }
            }
            Indent(xml, level);
            xml.Append("</array>");
        }
    }
}
