using System.Collections;
using System.Collections.Generic;
using System.Text;
using Attachments;
using Conversion;

namespace Storage
{
    // String-keyed dictionary of the plist model (NSMutableDictionary): object state, save files,
    // plist payloads. A missing key reads as the ObjectMarker; storing null or an ObjectMarker removes the key.
    public class PropertyBag : ObjectCollection, IEnumerable<KeyValuePair<string, ObjectItem>>
    {
        private readonly Dictionary<string, ObjectItem> dict;

        public PropertyBag()
        {
            dict = new Dictionary<string, ObjectItem>();
        }

        public PropertyBag(int capacity)
        {
            dict = new Dictionary<string, ObjectItem>(capacity);
        }

        public ObjectItem this[string key]
        {
            get
            {
                return ObjectForKey(key);
            }
            set
            {
                SetObjectForKey(value, key);
            }
        }

        public int Count
        {
            get
            {
                return dict.Count;
            }
        }

        // A copy of the keys (like allKeys), so the bag may change while they are walked.
        public ICollection<string> Keys
        {
            get
            {
                return new List<string>(dict.Keys);
            }
        }

        public ICollection<ObjectItem> Values
        {
            get
            {
                return new List<ObjectItem>(dict.Values);
            }
        }

        public ObjectItem ObjectForKey(string key)
        {
            ObjectItem value;
            if (key != null && dict.TryGetValue(key, out value))
            {
                return value;
            }
            return ObjectMarker.Missing;
        }

        // Stores a value (wrapped by ObjectItem.FromValue) under a key; null or an ObjectMarker removes the key.
        public void SetObjectForKey(object value, string key)
        {
            ObjectItem item = FromValue(value);
            if (item == null)
            {
                dict.Remove(key);
            }
            else
            {
                dict[key] = item;
            }
        }

        public bool ContainsKey(string key)
        {
            return key != null && dict.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return key != null && dict.Remove(key);
        }

        public void Clear()
        {
            dict.Clear();
        }

        // A copy whose nested bags and lists are copies too; other values are shared.
        public PropertyBag MutableDeepCopy()
        {
            PropertyBag copy = new PropertyBag(dict.Count);
            foreach (KeyValuePair<string, ObjectItem> entry in dict)
            {
                copy.dict[entry.Key] = DeepCopyOf(entry.Value);
            }
            return copy;
        }

        public IEnumerator<KeyValuePair<string, ObjectItem>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override object ToObject()
        {
            Dictionary<string, object> result = new Dictionary<string, object>(dict.Count);
            foreach (KeyValuePair<string, ObjectItem> entry in dict)
            {
                result[entry.Key] = entry.Value.ToObject();
            }
            return result;
        }

        public override bool Equals(ObjectItem o)
        {
            PropertyBag other = o as PropertyBag;
            if (other is null || other.dict.Count != dict.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, ObjectItem> entry in dict)
            {
                ObjectItem value;
                if (!other.dict.TryGetValue(entry.Key, out value) || !entry.Value.Equals(value))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return dict.Count;
        }

        internal override void ToXml(StringBuilder xml, int level)
        {
            Indent(xml, level);
            xml.Append("<dict>\n");
            foreach (KeyValuePair<string, ObjectItem> entry in dict)
            {
                int start = xml.Length;
                Indent(xml, level + 1);
                xml.Append("<key>");
                AppendXmlText(xml, entry.Key);
                xml.Append("</key>\n");
                if (WriteElement(xml, start, entry.Value, level + 1))
                {
                    xml.Append('\n');
                }
            }
            Indent(xml, level);
            xml.Append("</dict>");
        }
    }
}
