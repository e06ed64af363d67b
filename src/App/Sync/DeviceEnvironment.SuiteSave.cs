/*
 * Saves the shared DeviceEnvironment state to a gzip file, restores it from the best of several
 * candidate files, and reads display metrics. ArchiveLogs turns the payload into property-list
 * text, compresses it into a temporary file and then moves that file onto the target name.
 * LoadState asks FindLatestLogFile for candidates in ranked order and opens each one through the
 * activity's content resolver. It decompresses and deserializes the first candidate that reads
 * cleanly and passes the result to InitWithPlist. Both methods read and write fields on the single
 * instance returned by GetInstance, and ArchiveLogs' throttle depends on LastCheck, which only a
 * successful save updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Android.Util;
using Android.Views;
using AppUtilities;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using Storage;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Sync
{
    internal partial class DeviceEnvironment
    {
        /// <summary>
        /// Saves only when the instance is paused and has at least one pending entry, and no sooner
        /// than 15 seconds after the last successful save. For example, if LastCheck is 10:00:00
        /// and the call comes at 10:00:10, the 10-second gap is under 15, so the method returns
        /// false and nothing is written.
        /// </summary>
        public static bool ArchiveLogs()
        {
            DateTime startTime;
            PropertyBag payload;
            byte[] data;
            string directory;

            AppHelper.InitLogging(StringTable.ReadResourceString(38566));
            DeviceEnvironment instance = DeviceEnvironment.GetInstance();
            if (instance.IsPaused && instance.PendingEntries != null && instance.PendingEntries.Count != 0)
            {
                DateTime lastCallGap = DateTime.Now;
                TimeSpan dateCall = lastCallGap.Subtract(instance.LastCheck);
                if (dateCall.TotalSeconds < 15.0)
                {
                    AppHelper.InitLogging(StringTable.ReadResourceString(38654));
                    return false;
                }
                startTime = DateTime.Now;
                // Passing false overwrites the marker file instead of appending, so it only ever
                // holds the start time and one fixed line.
                using (var writer = new StreamWriter(
                    AppHelper.GetFilesDirPath() +
                    StringTable.ReadResourceString(38704)
                    , false))
                {
                    writer.WriteLine(startTime.ToString());
                    writer.WriteLine(StringTable.ReadResourceString(35788));
                }
                payload = DeviceEnvironment.BuildPayload();
                // LoadState decodes the bytes as ASCII too, so both directions use the same
                // encoding; Encoding.ASCII turns any non-ASCII character into '?'.
                data = System.Text.Encoding.ASCII.GetBytes(payload.ToXmlPropertyList());
                AppHelper.InitLogging(StringTable.ReadResourceString(38744) + data.Length + StringTable.ReadResourceString(38774));
                AppHelper.InitLogging(StringTable.ReadResourceString(38790));
                directory = AppHelper.GetFilesDirPath() + StringTable.ReadResourceString(6954);
                Directory.CreateDirectory(directory);
                string tempPath = System.IO.Path.Combine(directory, StringTable.ReadResourceString(38824));
                using (FileStream fileStream = new FileStream(tempPath, FileMode.Create))
                {
                    // The GZipStream is disposed before the FileStream, which writes the gzip
                    // trailer while the file is still open.
                    using (GZipStream zippedStream = new GZipStream(fileStream, CompressionMode.Compress, false))
                    {
                        zippedStream.Write(data, 0, data.Length);
                    }
                }
                // Writing to a temporary name first means the target is only replaced once
                // compression has finished. The delete is needed because File.Move throws if the
                // destination already exists, and File.Delete does not throw when the file is
                // missing.
                string targetPath = System.IO.Path.Combine(directory, StringTable.ReadResourceString(38856));
                System.IO.File.Delete(targetPath);
                System.IO.File.Move(tempPath, targetPath);
                AppHelper.InitLogging(StringTable.ReadResourceString(38878) + new FileInfo(targetPath).Length);
                AppHelper.InitLogging(StringTable.ReadResourceString(10090));
                // LastCheck is updated only on this success path, so failed or skipped calls do
                // not restart the 15-second window.
                instance.LastCheck = DateTime.Now;
                return true;
            }
            AppHelper.InitLogging(StringTable.ReadResourceString(38592));
            return false;
        }
        /// <summary>
        /// isLoaded2 is true while loading and is reset to false on every return path. flushPending
        /// becomes true only when the load succeeds, and Timestamp is reset to 1 before any file is
        /// read.
        /// </summary>
        public static bool LoadState()
        {
            string content;
            int attempt;
            PropertyBag state;
            Tuple<string, int> logFile;
            string fileName;
            string uriText;

            AppHelper.InitLogging(StringTable.ReadResourceString(38936));
            DeviceEnvironment instance = DeviceEnvironment.GetInstance();
            instance.flushPending = false;
            instance.isLoaded2 = true;
            instance.TextureCache.Clear();
            instance.Timestamp = 1L;
            content = null;
            // Tries up to five ranked candidates and stops at the first one whose content reads. A
            // null name, which FindLatestLogFile returns once the attempt number reaches the
            // candidate count, just moves on to the next attempt.
            for (attempt = 0; attempt < 5 && content == null; attempt++)
            {
                logFile = FindLatestLogFile(attempt);
                fileName = logFile.Item1;
                AppHelper.InitLogging(StringTable.ReadResourceString(36842) + fileName);
                if (fileName == null)
                {
                    continue;
                }
                // The URI is built from fixed strings, the candidate name and the integer rank
                // that FindLatestLogFile returned for it.
                uriText = StringTable.ReadResourceString(35452) + fileName + StringTable.ReadResourceString(36868) + logFile.Item2 + StringTable.ReadResourceString(36904);
                IsTimestampFresh(fileName);
                AppHelper.InitLogging(StringTable.ReadResourceString(36920) + uriText);
                try
                {
                    Android.Net.Uri realUri = Android.Net.Uri.Parse(uriText);
                    using (System.IO.Stream ins = CurrentActivity.ContentResolver.OpenInputStream(realUri))
                    {
                        using (System.IO.Stream gis = new GZipStream(ins, CompressionMode.Decompress))
                        {
                            using (StreamReader reader = new StreamReader(gis))
                            {
                                content = reader.ReadToEnd();
                            }
                        }
                    }
                    AppHelper.InitLogging(StringTable.ReadResourceString(36958) + content.Length);
                }
                catch (System.Exception)
                {
                    content = null;
                    AppHelper.InitLogging(StringTable.ReadResourceString(36994));
                }
            }
            if (content == null)
            {
                AppHelper.InitLogging(StringTable.ReadResourceString(38966));
                instance.isLoaded2 = false;
                return false;
            }
            byte[] bytes = Encoding.ASCII.GetBytes(content);
            AppHelper.InitLogging(StringTable.ReadResourceString(36380));
            state = (PropertyBag)DataSerializer.Deserialize(bytes);
            AppHelper.InitLogging(StringTable.ReadResourceString(36402));
            // The caches are emptied just before InitWithPlist rebuilds the instance from the
            // deserialized bag, and the bag is cleared afterwards.
            instance.TextureCache.Clear();
            instance.DataCache.Clear();
            instance.ObjectCache.Clear();
            instance.InitWithPlist(state);
            state.Clear();
            AppHelper.InitLogging(StringTable.ReadResourceString(39008) + instance.PendingEntries.Count);
            // Fewer than four pending entries counts as a failed load even though the state has
            // already been applied. For example, 3 entries returns false and leaves flushPending
            // false.
            if (instance.PendingEntries.Count < 4)
            {
                instance.isLoaded2 = false;
                return false;
            }
            instance.flushPending = true;
            instance.isLoaded2 = false;
            return true;
        }
        public static DHObject GetCachedObject2(string key)
        {
            DHObject result = null;
            // TryGetValue leaves result null when the key is absent, so a missing key returns null
            // rather than throwing.
            ObjectIndex.TryGetValue(key, out result);
            return result;
        }
        public static CCSize GetScreenSize()
        {
            float height;
            DisplayMetrics displayMetrics;
            Display display = CurrentActivity.WindowManager.DefaultDisplay;
            displayMetrics = new DisplayMetrics();
            // Uses GetRealMetrics, which includes system decoration areas, only on SDK 19 through
            // 27 when the device lacks the named feature; every other case uses GetMetrics.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 19
                && (int)Android.OS.Build.VERSION.SdkInt < 28
                && !CurrentActivity.PackageManager.HasSystemFeature(StringTable.ReadResourceString(34306)))
            {
                display.GetRealMetrics(displayMetrics);
            }
            else
            {
                display.GetMetrics(displayMetrics);
            }
            float num = displayMetrics.WidthPixels;
            height = displayMetrics.HeightPixels;
            // Swaps the values so the first component is always the longer side. For example,
            // 1080x1920 becomes (1920, 1080).
            if (num < height)
            {
                num = height;
                height = displayMetrics.WidthPixels;
            }
            return new CCSize(num, height);
        }
        public static bool IsTablet()
        {
            double value;
            DisplayMetrics displayMetrics;

            displayMetrics = new DisplayMetrics();
            CurrentActivity.WindowManager.DefaultDisplay.GetRealMetrics(displayMetrics);
            // Dividing pixels by dpi gives inches, and each side is squared. The sum is compared
            // with 36, which means a diagonal longer than 6 inches. For example, 1200/240 = 5 and
            // 1920/240 = 8, so 25 + 64 = 89, which is over 36 and returns true.
            value = Math.Pow(displayMetrics.WidthPixels / displayMetrics.Xdpi, 2.0);
            double value2 = Math.Pow(displayMetrics.HeightPixels / displayMetrics.Ydpi, 2.0);
            return value + value2 > 36.0;
        }
        public static Tuple<string, int> FindLatestLogFile(int index = 0)
        {
            int i;
            // The first list only sets the loop count; the candidate names come from the second
            // list at the same positions.
            List<string> list = new List<string>(new string[] { StringTable.ReadResourceString(6976), StringTable.ReadResourceString(7010), StringTable.ReadResourceString(5138), StringTable.ReadResourceString(7046), StringTable.ReadResourceString(9550) });
            List<string> list2 = new List<string>(new string[] { StringTable.ReadResourceString(7086), StringTable.ReadResourceString(7114), StringTable.ReadResourceString(7156), StringTable.ReadResourceString(7198), StringTable.ReadResourceString(39028) });
            List<Tuple<string, DateTime, int>> list3 = new List<Tuple<string, DateTime, int>>();
            for (i = 0; i < list.Count; i++)
            {
                // Only candidates for which ReadVersionInfo returns a date are kept, together with
                // that date and its integer.
                Tuple<DateTime?, int> tuple = ReadVersionInfo(list2[i]);
                DateTime? item = tuple.Item1;
                if (item.HasValue)
                {
                    list3.Add(new Tuple<string, DateTime, int>(list2[i], item.Value, tuple.Item2));
                }
            }
            if (list3.Count == 0)
            {
                return new Tuple<string, int>(null, 0);
            }
            // Returns (null, 0) when there are not enough candidates to reach the requested
            // position, which LoadState treats as "skip this attempt".
            if (list3.Count <= index)
            {
                return new Tuple<string, int>(null, 0);
            }
            // Ranks candidates by the integer in descending order, using the later date only to
            // break ties. A candidate with 5 therefore beats one with 3 even if its date is older.
            Tuple<string, DateTime, int>[] array = (from x in list3
                                                    orderby x.Item3 descending,
                                                    x.Item2 descending
                                                    select x).ToArray();
            return new Tuple<string, int>(array[index].Item1, array[index].Item3);
        }
    }
}
