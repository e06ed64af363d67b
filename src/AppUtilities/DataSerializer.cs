using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Attachments;
using Claunia.PropertyList;
using Collections2;
using Keys2;
using Clocks;
using Conversion;
using Storage;
using Slots;
using Images;

namespace AppUtilities
{
    // Reads property lists (XML, binary or OpenStep/GnuStep ASCII, plain or gzip'd) into the
    // program's model: the parsing is plist-cil's, the result is converted into PropertyBag,
    // ObjectList, ItemValue, DiffEntry, ClockSource and ImageData.
    public static class DataSerializer
    {
        public static ObjectItem Deserialize(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (data.Length > 2 && data[0] == 0x1F && data[1] == 0x8B)
            {
                using (MemoryStream plain = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                    {
                        gzip.CopyTo(plain);
                    }
                    data = plain.ToArray();
                }
            }
            return FromPlist(PropertyListParser.Parse(data));
        }

        // Reads the stream to its end and closes it (callers hand over freshly opened assets).
        public static ObjectItem Deserialize(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            using (stream)
            {
                using (MemoryStream buffer = new MemoryStream())
                {
                    stream.CopyTo(buffer);
                    return Deserialize(buffer.ToArray());
                }
            }
        }

        private static ObjectItem FromPlist(NSObject value)
        {
            if (value is NSDictionary dict)
            {
                PropertyBag bag = new PropertyBag(dict.Count);
                foreach (KeyValuePair<string, NSObject> entry in dict)
                {
                    bag[entry.Key] = FromPlist(entry.Value);
                }
                return bag;
            }
            if (value is NSArray array)
            {
                return ListOf(array, array.Count);
            }
            if (value is NSSet set)
            {
                return ListOf(set.AllObjects(), set.Count);
            }
            if (value is NSNumber number)
            {
                if (number.isBoolean())
                {
                    return new DiffEntry(number.ToBool());
                }
                if (number.isInteger())
                {
                    return new DiffEntry(number.ToLong());
                }
                return new DiffEntry(number.ToDouble());
            }
            if (value is NSString text)
            {
                return new ItemValue(text.Content);
            }
            if (value is NSDate date)
            {
                return new ClockSource(DateTime.SpecifyKind(date.Date.Kind == DateTimeKind.Local ? date.Date.ToUniversalTime() : date.Date, DateTimeKind.Utc));
            }
            if (value is NSData data)
            {
                return new ImageData(data.Bytes);
            }
            if (value is UID uid)
            {
                return new DiffEntry((long)uid.ToUInt64());
            }
            if (value == null)
            {
                return ObjectMarker.Missing;
            }
            throw new FormatException("Unknown property list value " + value.GetType().Name + ".");
        }

        private static ObjectList ListOf(IEnumerable<NSObject> values, int count)
        {
            ObjectList list = new ObjectList(count);
            foreach (NSObject value in values)
            {
                list.Add(FromPlist(value));
            }
            return list;
        }
    }
}
