using System;
using System.IO;
using System.IO.Compression;
using AppUtilities;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Sync
{
    internal partial class DeviceEnvironment
    {
        // This app's own play state, as ArchiveLogs writes it (FilesDir + S(6954) / S(38856), a gzip
        // plist): what RestoreHouseFromDiff applies when no app of the suite offers a newer one.
        // Null when there is none or it cannot be read.
        private static string ReadOwnSave()
        {
            string path = Path.Combine(AppHelper.GetFilesDirPath() + StringTable.ReadResourceString(6954), StringTable.ReadResourceString(38856));
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                using (Stream file = File.OpenRead(path))
                using (Stream gz = new GZipStream(file, CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(gz))
                {
                    string content = reader.ReadToEnd();
                    AppHelper.InitLogging(StringTable.ReadResourceString(36958) + content.Length);
                    return content;
                }
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging("Own save unreadable: " + ex.Message);
                return null;
            }
        }
    }
}
