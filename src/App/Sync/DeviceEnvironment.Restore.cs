/*
 * Restores the scene on the device. A bundled asset supplies the base rooms. Then the newest
 * readable gzip-compressed save, or the app's own save as a fallback, is deserialized and applied
 * as a diff: it removes objects, creates or copies objects under temporary ids, patches them, and
 * sets four global settings. The instance flags bracket the work: isLoaded2 is true while the base
 * and the diff are applied, and flushPending becomes true only when the method finishes. Default
 * objects are looked up by key through a stored id, with an id built from the key as a fallback.
 */
namespace App.Sync
{
    #region 

    using System.Collections.Generic;
    using Microsoft.AppCenter.Analytics;
    using Collections2;
    using Archiving;
    using Encoder = Archiving.Encoder;
    using Storage;
    using Slots;
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Text;
    using ExtensionMethods;
    using AppUtilities;
    using BriroVia;
    using Levels;

    #endregion


    internal partial class DeviceEnvironment
    {
        /// <summary>
        /// Returns true on both exit paths, including when no save text could be found, so the
        /// result never reports failure.
        /// </summary>
        static public bool RestoreHouseFromDiff()
        {
            Analytics.TrackEvent(
            Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36712));

            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36756));

            DeviceEnvironment jd = GetInstance();

            jd.flushPending = false;
            jd.isLoaded2 = true;
            // Caches are emptied and Timestamp set to 1 before the base rooms are loaded from the
            // asset.
            jd.TextureCache.Clear();
            jd.DataCache.Clear();
            jd.ObjectCache.Clear();
            jd.Timestamp = 1L;

            string assetName = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(10064);
            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(10090));

            // cachedInput stays on the instance, so the asset is deserialized only on the first
            // call and later restores reuse the same PropertyBag.
            if (jd.cachedInput == null)
            {
                jd.cachedInput = (PropertyBag)DataSerializer.Deserialize(AppUtilities.AppHelper.OpenAsset(assetName));
            }

            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36806));
            GetInstance().LoadRoomsFromDictionary(jd.cachedInput);

            // The flags are set again after the rooms load, so the diff pass starts with isLoaded2
            // true and flushPending false whatever the room loading left.
            jd.flushPending = false;
            jd.isLoaded2 = true;

            string tartalom = null;

            #region vezérlő fájl beolvasása

            // Tries candidates i = 0 to 4 and stops at the first readable content. For example, if
            // candidate 0 has no name and reading candidate 1 throws, candidate 2 is read and the
            // loop ends after three passes.
            for (int i = 0; i < 5 && tartalom == null; ++i)
            {
                Tuple<string, int> p = FindLatestLogFile(i);
                string r = p.Item1;

                AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36842) + r);

                if (r == null) continue;

                String kmi = string.Concat(
                    Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(35452),
                    r,
                    Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36868),
                    p.Item2.ToString(),
                    Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36904));

                // The result of this call is discarded; only its side effects, if any, matter
                // here.
                IsTimestampFresh(r);

                AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36920) + kmi);

                try
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(kmi);
                    // The content-resolver stream is gzip-decompressed and read to the end as
                    // text, and all three streams are disposed.
                    using (Stream stream = CurrentActivity.ContentResolver.OpenInputStream(uri))
                    using (Stream gz = new GZipStream(stream, System.IO.Compression.CompressionMode.Decompress))
                    using (StreamReader sa = new StreamReader(gz)) tartalom = sa.ReadToEnd();
                    AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36958) + tartalom.Length);
                }
                catch (Exception ee)
                {
                    // Clearing the text keeps the loop going to the next candidate after a failed
                    // read.
                    tartalom = null;
                    AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36994));
                    AppUtilities.AppHelper.InitLogging(ee.Message);
                }
            }

            #endregion

            tartalom = tartalom ?? ReadOwnSave();
            // With no save at all, only the base rooms remain. The flags are left as after a
            // finished restore, and LastCheck is not updated.
            if (tartalom == null)
            {
                jd.flushPending = true;
                jd.isLoaded2 = false;
                return true;
            }

            // Encoding.ASCII turns any non-ASCII character into '?', so the save text must be
            // ASCII to survive deserialization unchanged.
            byte[] bytes = Encoding.ASCII.GetBytes(tartalom);
            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36380));

            PropertyBag f = (PropertyBag)DataSerializer.Deserialize(bytes);
            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36402));

            // The first list holds scene ids of objects to destroy. Ids that match no scene object
            // are skipped, and each entry is cast to DiffEntry.
            ObjectList n = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13922)] as ObjectList;
            if (n != null)
            {
                foreach (object item in n)
                {
                    DHObject removed = GetSceneObject(((DiffEntry)item).IntValue());
                    if (removed == null) continue;

                    if (removed.Copyofid > 0)
                    {
                        AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37054) + removed.Name);
                    }
                    removed.Destroy();
                }
            }

            // A fresh temp-id map is built for each restore and is discarded once the diffs have
            // been applied.
            jd.objectsById = new Dictionary<string, DHObject>();

            n = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8862)] as ObjectList;
            if (n != null)
            {
                foreach (object item in n)
                {
                    // Row layout: [0] temp id, [1] either a PropertyBag describing a new object or
                    // the scene id of an object to copy, [2] an optional uuid.
                    ObjectList row = (ObjectList)item;
                    object source = row[1];
                    DHObject obj;

                    if (source is PropertyBag)
                    {
                        // New objects are created with no room attached.
                        obj = new DHObject(source as PropertyBag, (Room2)null);
                        obj.Tempid = row[0].IntValue();
                    }
                    else
                    {
                        obj = GetSceneObject(source.IntValue());
                        if (obj == null)
                        {
                            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37096) + row[0]?.ToString()
                                + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37152) + row[1]?.ToString());
                            continue;
                        }

                        // Copying leaves the scene object unchanged. A row whose scene id is not
                        // found is skipped and gets no entry in the map.
                        obj = obj.Copy();
                        obj.Tempid = row[0].IntValue();
                        if (obj.Tempid == 0)
                        {
                            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37086));
                        }
                    }

                    // Keyed by the temp id as a string, so a repeated temp id replaces the earlier
                    // object, and a temp id of 0 is stored under "0".
                    jd.objectsById[obj.Tempid.ToString()] = obj;

                    if (row.Count > 2)
                    {
                        obj.Uuid = row[2].StringValue();
                    }
                }
            }

            // Each diff can target an object by temp id, by scene id, or both. For example, a diff
            // with temp id 7 and scene id 12 patches both objects. Scene objects already marked
            // Destroyed are skipped.
            n = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13934)] as ObjectList;
            if (n != null)
            {
                foreach (object item in n)
                {
                    PropertyBag diff = (PropertyBag)item;

                    if (diff[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37178)].IntValue() > 0)
                    {
                        DHObject byTempId = FindObjectById(diff[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37178)].IntValue());
                        if (byTempId != null) byTempId.DiffLoad(diff);
                    }

                    if (diff[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5226)].IntValue() > 0)
                    {
                        DHObject existing = GetSceneObject(diff[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5226)].IntValue());
                        if (existing != null && !existing.Destroyed) existing.DiffLoad(diff);
                    }
                }
            }

            // Temp ids mean something only during this pass, so the map is dropped after the
            // diffs.
            jd.isLoaded2 = false;
            jd.objectsById = null;

            // Four global settings are read from the top level of the save.
            IsMuted = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37188)].BoolValue();
            IsRecording = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12646)].BoolValue();
            IsDebug = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36700)].BoolValue();
            MasterVolume = f[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37198)].FloatValue();

            // Marks the restore as complete and records when it happened.
            jd.flushPending = true;
            jd.LastCheck = DateTime.Now;
            return true;
        }

        private DeviceEnvironment(Encoder encoder)
        {
        }

        #region erőforrások lekérdezésére

        /// <summary>
        /// Collects five default objects in a fixed key order; the list capacity matches that
        /// count.
        /// </summary>
        public List<DHObject>
            GetDefaultObjects()
        {
            List<DHObject> sh = new List<DHObject>(5);

            AppUtilities.AppHelper.InitLogging(
Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37218));

            sh.Add(this.GetDefaultObject
                (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24682)));
            sh.Add(this.GetDefaultObject
                (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24668)));
            sh.Add(this.GetDefaultObject
                (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13434)));
            sh.Add(this.GetDefaultObject
                (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13424)));
            sh.Add(this.GetDefaultObject
                (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(16120)));

            return sh;
        }

        private DHObject
            GetDefaultObject(string key)
        {
            // The stored id for the key is looked up in ObjectIndex. If it is missing, the
            // fallback id is the key plus a fixed suffix.
            string id = dataStore[key].ToString();

            if (id == null || ObjectIndex[id] == null)
            {
                AppUtilities.AppHelper.InitLogging(
key + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37242));
                id = key + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11742);
            }
            // The fallback id is not checked a second time, so whatever ObjectIndex yields for it
            // is returned.
            return ObjectIndex[id];
        }
        #endregion
    }
}
