/*
 * Answers lookup queries over the state of DeviceEnvironment. GetObjectGroups and GetObjectNames
 * build ordered lists whose contents depend on the same IsEnabled checks, and the group entries
 * are fetched from ObjectIndex by resource-string keys. The Find methods walk the rooms in
 * PendingEntries and return matching objects or the first matching room. StoreObjects and
 * BuildDiagnosticInfo are static and work on the instance returned by GetInstance: the first
 * refills dataStore and the second builds a text that is also passed to InitLogging.
 */
using System;
using System.Collections.Generic;
using ExtensionMethods;

namespace App.Sync
{
    internal partial class DeviceEnvironment
    {

        /// <summary>
        /// Builds the groups in a fixed order: seven groups are always added and four more depend
        /// on IsEnabled (two on one key, one each on two others), so the result holds between 7 and
        /// 11 lists. With every check true the group sizes run 3, 3, 3, 4, 4, 5, 5, 4, 6, 6, 1.
        /// </summary>
        public List<List<BriroVia.DHObject>> GetObjectGroups()
        {
            List<List<BriroVia.DHObject>> liste = new List<List<BriroVia.DHObject>>(5);

            var objectArray = new List<BriroVia.DHObject>(5);
            // Each object is taken from ObjectIndex through its indexer, using a key read with
            // ReadResourceString; every group repeats this pattern with its own keys.
            var bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36486)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37266)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37282)]);

            liste.Add(objectArray);

            // The same key is checked again before the second optional group, so one flag adds two
            // groups: a three-object group here, after the first group, and a four-object group
            // after the second fixed group.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7010)))
            {
                objectArray = new List<BriroVia.DHObject>(5);

                bd = ObjectIndex;
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37298)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37314)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37330)]);
                liste.Add(objectArray);
            }

            objectArray = new List<BriroVia.DHObject>(5);
            bd = ObjectIndex;

            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36502)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37346)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37362)]);

            liste.Add(objectArray);

            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7010)))
            {
                objectArray = new List<BriroVia.DHObject>(5);

                bd = ObjectIndex;
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37378)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37394)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37410)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37426)]);
                liste.Add(objectArray);
            }

            // When this flag is enabled, its group comes right after the groups controlled by the
            // previous flag and before the two five-object groups.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7046)))
            {
                objectArray = new List<BriroVia.DHObject>(5);

                bd = ObjectIndex;
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37442)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37458)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37474)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37490)]);
                liste.Add(objectArray);
            }

            objectArray = new List<BriroVia.DHObject>(5);
            bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36518)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37506)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37520)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37534)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37548)]);
            liste.Add(objectArray);

            objectArray = new List<BriroVia.DHObject>(5);
            bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36532)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37562)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37574)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37586)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37598)]);
            liste.Add(objectArray);

            // This optional group sits between the second five-object group and the two six-object
            // groups.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9550)))
            {
                objectArray = new List<BriroVia.DHObject>(5);

                bd = ObjectIndex;
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37610)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37630)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37650)]);
                objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37670)]);
                liste.Add(objectArray);
            }

            objectArray = new List<BriroVia.DHObject>(5);
            bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37690)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37704)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37718)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36544)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37732)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37746)]);

            liste.Add(objectArray);

            // Unlike the other lists, this one is created with a capacity of 6, which matches its
            // six entries.
            objectArray = new List<BriroVia.DHObject>(6);
            bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37760)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37782)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37802)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37824)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37844)]);
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37866)]);
            liste.Add(objectArray);

            // The last group always holds exactly one object.
            objectArray = new List<BriroVia.DHObject>(1);
            bd = ObjectIndex;
            objectArray.Add(bd[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37886)]);
            liste.Add(objectArray);

            return liste;
        }

        /// <summary>
        /// Starts from eight resource strings and inserts extra entries when the same flags used by
        /// GetObjectGroups are enabled, so the list grows from 8 to at most 12 entries.
        /// </summary>
        public List<string> GetObjectNames()
        {
            var _prefixe = new List<string>() {
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37898),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37914),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37930),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37946),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37960),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37972),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37988),
                Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38016)
            };

            // Each inserted string repeats a neighbouring value. With entries A, B, C, D, ...,
            // Insert(1, B) gives A, B, B, C, and then Insert(3, C) gives A, B, B, C, C, D. The
            // second index already accounts for the first insertion.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7010)))
            {
                _prefixe.Insert(1, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37914));
                _prefixe.Insert(3, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37930));
            }

            // The position counts from the end, so the last five entries stay in place whatever
            // the earlier inserts did. With the previous flag on, Count is 10 and the new entry
            // goes to index 5.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(7046)))
            {
                _prefixe.Insert(_prefixe.Count - 5, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37914));
            }
            // Also measured from the tail: with all flags on, Count is 11, so the entry goes to
            // index 8, ahead of the final three entries.
            if (IsEnabled(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9550)))
            {
                _prefixe.Insert(_prefixe.Count - 3, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(37914));
            }
            return _prefixe;
        }


        /// <summary>
        /// Returns every object directly inside a room of PendingEntries for which IsType(typeName)
        /// is true, in room order. Objects held by other objects are not searched here, unlike in
        /// FindObjectsByName. If nothing matches, the list stays empty.
        /// </summary>
        public Collections2.ObjectList FindObjectsOfType(string typeName)
        {


            Collections2.ObjectList result = new Collections2.ObjectList(Array.Empty<Conversion.ObjectItem>());

            // There is no null check on PendingEntries here, so a null collection makes the
            // foreach throw a NullReferenceException.
            foreach (Levels.Room2 dct in this.PendingEntries)
            {
                foreach (BriroVia.DHObject a in dct.Objects)
                {
                    if (a.IsType(typeName) == true)
                    {
                        result.Add(a);
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Collects the matches among the top-level objects of each room and among the objects
        /// returned by AllHeldObjects for each of them.
        /// </summary>
        public Collections2.ObjectList FindObjectsByName(string name)
        {
            Collections2.ObjectList result = new Collections2.ObjectList(Array.Empty<Conversion.ObjectItem>());

            foreach (Levels.Room2 dct in this.PendingEntries)
            {
                foreach (BriroVia.DHObject a in dct.Objects)
                {
                    if (a.Name.IsEqualToString(name) == true)
                    {
                        result.Add(a);
                    }
                    // Held objects are checked whether or not their holder matched, so a holder
                    // and the objects it holds can both end up in the result.
                    foreach (BriroVia.DHObject other in a.AllHeldObjects())
                    {
                        if (other.Name.IsEqualToString(name) == true)
                        {
                            result.Add(other);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first room in PendingEntries whose source entries, read under two resource
        /// keys and converted with IntValue, equal indexFloor and indexRoom. Returns null when no
        /// room matches. If several rooms match, the order of PendingEntries decides which one is
        /// returned.
        /// </summary>
        public Levels.Room2 FindRoomByIndex(int indexFloor, int indexRoom)
        {
            foreach (Levels.Room2 dct in this.PendingEntries)
            {
                if (ExtensionMethods.MyExtensions.IntValue(dct.GetSource()[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5566)]) == indexFloor)
                {
                    if (ExtensionMethods.MyExtensions.IntValue(dct.GetSource()[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5592)]) == indexRoom)
                    {
                        return dct;
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Skips rooms whose GetOffsetX differs from indexRoomType and returns the first remaining
        /// room whose GetOffsetY equals level. Returns null when PendingEntries is null or no room
        /// matches.
        /// </summary>
        public Levels.Room2 FindFloorByLevel(int indexRoomType, int level)
        {
            Levels.Room2 ct;
            if (this.PendingEntries == null)
            {
                return null;
            }
            foreach (Levels.Room2 room in this.PendingEntries)
            {
                if (room.GetOffsetX() != indexRoomType)
                {
                    continue;
                }

                ct = room;
                if (room.GetOffsetY() == level)
                {
                    return ct;

                }
            }
            return null;
        }

        /// <summary>
        /// Empties dataStore first, so afterwards it holds only the entries from this call: the
        /// PersonType of each object is stored under that object's Uid. An empty list leaves the
        /// store empty.
        /// </summary>
        public static void StoreObjects(List<BriroVia.DHObject> objects)
        {
            DeviceEnvironment instance = GetInstance();
            ExtensionMethods.MyExtensions.RemoveAllObjects(instance.dataStore);
            foreach (BriroVia.DHObject a in objects)
            {
                ExtensionMethods.MyExtensions.SetObjectForKey(instance.dataStore, a.Uid, a.PersonType);
            }

        }

        /// <summary>
        /// The text is assembled in a fixed order: a leading resource string with the current UI
        /// culture, then one separator and key for each flag that is true, then the version code,
        /// and finally the model name for one manufacturer. The same text is logged and returned.
        /// </summary>
        public static string BuildDiagnosticInfo()
        {
            var environment = GetInstance();


            string text = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38028) + System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();

            foreach (string key in environment.detectedFlags.Keys)
            {
                // Only flags whose value is true are appended; false entries leave no trace in the
                // text.
                if (environment.detectedFlags[key] == true)
                {
                    text = text + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38054) + key;
                }
            }

            // The app's own package is looked up with flags 0, so only the basic package details,
            // including VersionCode, are requested.
            var packageInfo = CurrentActivity.PackageManager.GetPackageInfo(CurrentActivity.PackageName, 0);
            text = text + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38074) + packageInfo.VersionCode.ToString();

            // The device model is appended only when Build.Manufacturer matches the resource
            // string, as judged by IsEqualToString.
            if (ExtensionMethods.MyExtensions.IsEqualToString(Android.OS.Build.Manufacturer, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38096)) == true)
            {
                text = text + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(38112) + Android.OS.Build.Model;
            }

            // Logging is set up with the finished text before it is returned, so the caller and
            // the log see the same string.
            AppUtilities.AppHelper.InitLogging(text);

            return text;
        }


    }





}
