using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Nb4W4rDicAHvwKk6dq7
{
    // The program's string table: every literal of the game is read here by its id.
    // The data is the embedded resource "strings.txt" of this assembly, one "id<TAB>text" line
    // per id; the text runs verbatim to the end of the line (no string holds a tab or a newline,
    // so nothing is escaped). It is loaded once, on the first call.
    public static class RedK47D6Q0EhlUjlpLq
    {
        private const string ResourceName = "strings.txt";

        private static readonly Lazy<Dictionary<int, string>> Table = new Lazy<Dictionary<int, string>>(Load);

        public static string ReadResourceString(int id)
        {
            string text;
            if (Table.Value.TryGetValue(id, out text))
            {
                return text;
            }
            // Every id the program passes is in the table (BriroVia/Animations.SchoolbusInit.cs passes known ids through a
            // variable too), so an unknown id is a defect: fail loudly instead of returning a wrong key.
            throw new KeyNotFoundException("String id " + id + " is not in " + ResourceName + ".");
        }

        private static Dictionary<int, string> Load()
        {
            Stream stream = typeof(RedK47D6Q0EhlUjlpLq).Assembly.GetManifestResourceStream(ResourceName);
            if (stream == null)
            {
                throw new InvalidOperationException("Embedded resource " + ResourceName + " is missing.");
            }
            var table = new Dictionary<int, string>();
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int tab = line.IndexOf('\t');
                    if (tab <= 0)
                    {
                        continue;
                    }
                    table[int.Parse(line.Substring(0, tab), CultureInfo.InvariantCulture)] = line.Substring(tab + 1);
                }
            }
            return table;
        }
    }
}
