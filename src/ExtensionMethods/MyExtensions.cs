using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Attachments;
using Collections2;
using Keys2;
using Conversion;
using Storage;
using Slots;

namespace ExtensionMethods
{
    // Objective-C style helpers over strings and the plist model (NSString / NSNumber / NSDictionary
    // messages). As in Objective-C, a message to "no value" (null or the ObjectMarker of a missing key)
    // answers 0, NO or nil.
    internal static class MyExtensions
    {
        private static readonly Regex LeadingReal = new Regex(@"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?", RegexOptions.CultureInvariant);

        private static readonly Regex LeadingInteger = new Regex(@"^\s*[+-]?\d+", RegexOptions.CultureInvariant);

        // isEqualToString: ordinal comparison; a null receiver or argument is not equal.
        public static bool IsEqualToString(this string a, string b)
        {
            return a != null && b != null && string.Equals(a, b, StringComparison.Ordinal);
        }

        // The same test as a plain static method: `using static ExtensionMethods.MyExtensions` makes only
        // methods that are not extensions callable by their bare name, as in IsEqualToString(name, "fridge");
        // its object parameter only sets it apart from the extension.
        public static bool IsEqualToString(string a, object b)
        {
            return IsEqualToString(a, b as string);
        }

        public static float FloatValue(this object o)
        {
            return (float)DoubleValue(o);
        }

        // doubleValue: a number as it is, a bool as 1 or 0, a string by its leading number ("2.5kg" is 2.5, "abc" is 0).
        public static double DoubleValue(this object o)
        {
            if (o is DiffEntry number)
            {
                return number.ToDouble();
            }
            string text = TextOf(o);
            if (text != null)
            {
                Match match = LeadingReal.Match(text);
                double value;
                if (match.Success && double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }
                return 0.0;
            }
            if (o is bool flag)
            {
                return flag ? 1.0 : 0.0;
            }
            if (o is sbyte || o is byte || o is short || o is ushort || o is int || o is uint || o is long || o is ulong || o is float || o is double || o is decimal)
            {
                return Convert.ToDouble(o, CultureInfo.InvariantCulture);
            }
            return 0.0;
        }

        // intValue: a real is truncated; a string gives its leading integer ("12.7" is 12), clamped to the int range.
        public static int IntValue(this object o)
        {
            if (o is DiffEntry number)
            {
                return ClampToInt(number.IsReal ? number.ToDouble() : number.ToLong());
            }
            string text = TextOf(o);
            if (text != null)
            {
                Match match = LeadingInteger.Match(text);
                double value;
                if (match.Success && double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return ClampToInt(value);
                }
                return 0;
            }
            return ClampToInt(DoubleValue(o));
        }

        // boolValue: a number is true when not zero; a string is true when, after blanks, a sign and
        // leading zeros, it starts with Y, y, T, t or a digit 1-9 ("YES", "true", "1").
        public static bool BoolValue(this object o)
        {
            if (o is DiffEntry number)
            {
                return number.ToBool();
            }
            if (o is bool flag)
            {
                return flag;
            }
            string text = TextOf(o);
            if (text != null)
            {
                int i = 0;
                while (i < text.Length && char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                if (i < text.Length && (text[i] == '+' || text[i] == '-'))
                {
                    i++;
                }
                while (i < text.Length && text[i] == '0')
                {
                    i++;
                }
                return i < text.Length && "YyTt123456789".IndexOf(text[i]) >= 0;
            }
            return DoubleValue(o) != 0.0;
        }

        // stringValue: the text of a string, the digits of a number (a bool as "1" or "0"), nil for no value.
        public static string StringValue(this object o)
        {
            if (IsNothing(o))
            {
                return null;
            }
            if (o is DiffEntry number && number.IsBoolean)
            {
                return number.ToBool() ? "1" : "0";
            }
            if (o is bool flag)
            {
                return flag ? "1" : "0";
            }
            if (o is IFormattable formattable)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return o.ToString();
        }

        // A stored value as the program reads it back: strings, numbers, bools and dates as CLR values,
        // dictionaries, lists and game objects as themselves, null for no value.
        public static object Unwrap(this object o)
        {
            if (IsNothing(o))
            {
                return null;
            }
            if (o is PropertyBag || o is ObjectList)
            {
                return o;
            }
            ObjectItem item = o as ObjectItem;
            return item is null ? o : item.ToObject();
        }

        public static PropertyBag AsDictionary(this object o)
        {
            return o as PropertyBag;
        }

        // NSString copy: strings are immutable, so the copy is the string itself.
        public static string Copy(this string s)
        {
            return s;
        }

        // mutableCopy of a dictionary: a new bag holding the same values.
        public static PropertyBag Copy(this PropertyBag d)
        {
            if (d is null)
            {
                return null;
            }
            PropertyBag copy = new PropertyBag(d.Count);
            foreach (KeyValuePair<string, ObjectItem> entry in d)
            {
                copy.SetObjectForKey(entry.Value, entry.Key);
            }
            return copy;
        }

        // setObject:forKey: (value first, key last); null removes the key.
        public static void SetObjectForKey(this PropertyBag d, object value, string key)
        {
            d.SetObjectForKey(value, key);
        }

        // setValue:forKey: the same store; null removes the key.
        public static void SetValueForKey(this PropertyBag d, object value, string key)
        {
            d.SetObjectForKey(value, key);
        }

        public static void RemoveAllObjects(this PropertyBag d)
        {
            d.Clear();
        }

        // addEntriesFromDictionary: every entry of other is stored in d, replacing values of the same key.
        public static void AddEntriesFromDictionary(this PropertyBag d, PropertyBag other)
        {
            if (other is null)
            {
                return;
            }
            foreach (KeyValuePair<string, ObjectItem> entry in other)
            {
                d.SetObjectForKey(entry.Value, entry.Key);
            }
        }

        // A date as UTC: a local time is converted, a time of unspecified kind is taken as UTC (plist dates are).
        public static DateTime ToUtc(this DateTime d)
        {
            return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : DateTime.SpecifyKind(d, DateTimeKind.Utc);
        }

        private static bool IsNothing(object o)
        {
            return o is null || o is ObjectMarker;
        }

        private static string TextOf(object o)
        {
            ItemValue item = o as ItemValue;
            if (!(item is null))
            {
                return item.Content;
            }
            return o as string;
        }

        private static int ClampToInt(double value)
        {
            if (double.IsNaN(value))
            {
                return 0;
            }
            if (value >= int.MaxValue)
            {
                return int.MaxValue;
            }
            if (value <= int.MinValue)
            {
                return int.MinValue;
            }
            return (int)value;
        }
    }
}
