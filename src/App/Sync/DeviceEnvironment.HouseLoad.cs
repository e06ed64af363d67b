/*
 * Rebuilds the environment's rooms and object bookkeeping from a property bag, returns one room's
 * objects to where they started, and loads stored settings. LoadRoomsFromDictionary turns each
 * room entry into a Room2, keeps it in PendingEntries, and places it in a slot list indexed by
 * priority. It then calls LoadSettingsFile and RestoreRoomLayout. ClearRoomContents walks the same
 * PendingEntries, moves objects back into their original room, prunes both active-object lists,
 * resets two stored ints and the settings, and restores the layout. Both methods set isLoaded2
 * true and flushPending false while they work and reverse both flags afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using CocosSharp;
using BriroVia;
using ExtensionMethods;
using Microsoft.AppCenter.Analytics;
using AppUtilities;
using Collections2;
using Conversion;
using Clocks;
using Levels;
using Storage;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;


namespace App.Sync
{
	internal partial class DeviceEnvironment
	{
		public void LoadRoomsFromDictionary(PropertyBag dict)
		{
			AppHelper.InitLogging(Localization.ReadResourceString(35890));
			Analytics.TrackEvent("StoresCatches");

			isLoaded2 = true;
			flushPending = false;
			ObjectIndex = new Dictionary<string, DHObject>();

			int objectCount = MyExtensions.IntValue(dict[Localization.ReadResourceString(35988)]);

			roomSlots = new CCRawList<Room2>(false);
			objectSlots = new CCRawList<DHObject>(false);
			activeObjects = new List<DHObject>();
			activeObjects2 = new List<DHObject>();

			// objectSlots is filled with nulls up to the count read from the bag, so every index
			// below that count exists before any object is stored; a count of zero leaves it
			// empty.
			for (int x = 0; x < objectCount; x++)
				objectSlots.Add(null);

			PendingEntries = new ObjectList(Array.Empty<ObjectItem>());

			int maxPriority = 0;

			foreach (object roomData in (ObjectList)dict.ObjectForKey("rooms"))
			{
				Room2 room = new Room2((PropertyBag)roomData, this);
				PendingEntries.Add(room);

				// The highest priority seen decides how many room slots are created below.
				if (room.Priority > maxPriority)
					maxPriority = room.Priority;
			}

			// Using <= creates maxPriority + 1 slots so that index maxPriority is valid;
			// priorities 0, 2 and 3 give four slots, and slot 1 stays null.
			for (int x = 0; x <= maxPriority; x++)
				roomSlots.Add(null);

			foreach (object entry in PendingEntries)
			{
				Room2 room = (Room2)entry;
				// If two rooms share a priority, the one later in PendingEntries overwrites the
				// earlier one in its slot.
				roomSlots[room.Priority] = room;
			}

			// ActiveScene is started from DateTime's default value.
			ActiveScene = new ClockSource(default(DateTime));
			LoadSettingsFile();
			RestoreRoomLayout();

			isLoaded2 = false;
			flushPending = true;
		}

		public static void Placeholder() {}

		public void ClearRoomContents(string roomTag, PropertyBag data)
		{
			GetInstance().flushPending = false;
			GetInstance().isLoaded2 = true;
			Placeholder();

			// This flattens every room's objects, plus everything each object holds, into one
			// list; an object reached both ways can appear twice.
			List<DHObject> allProps = new List<DHObject>();

			foreach (object entry in PendingEntries)
			{
				Room2 room = (Room2)entry;

				foreach (DHObject d in room.GetAllObjects())
				{
					allProps.Add(d);

					foreach (DHObject held in d.AllHeldObjects())
						allProps.Add(held);
				}
			}

			foreach (DHObject g in allProps)
			{
				// Fixed objects are skipped, as are objects with the flag that ResetHeldObjects
				// checks before destroying.
				if (!g.Movable || g.Bool(Localization.ReadResourceString(5826)))
					continue;

				// Only objects whose original room is roomTag but that now sit in another room are
				// added back to their original room.
				if (!MyExtensions.IsEqualToString(g.GetOriginalRoom().GetTag(), roomTag))
					continue;

				if (MyExtensions.IsEqualToString(g.Room.GetTag(), roomTag))
					continue;

				AppHelper.InitLogging(string.Concat(Localization.ReadResourceString(36020), g.Name, Localization.ReadResourceString(36046), g.GetOriginalRoom().GetTitle()));
				g.GetOriginalRoom().AddObject(g);
			}

			// Each pass copies both lists into candidates first, so removing items from
			// activeObjects and activeObjects2 never changes the list being enumerated.
			List<DHObject> candidates = new List<DHObject>(activeObjects);
			candidates.AddRange(activeObjects2);

			foreach (DHObject p in candidates)
			{
				// This first pass drops objects whose original room has priority 1, whichever list
				// holds them.
				if (p.GetOriginalRoom().Priority != 1)
					continue;

				AppHelper.InitLogging(Localization.ReadResourceString(36072) + p.Name);
				activeObjects.Remove(p);
				activeObjects2.Remove(p);
			}

			candidates = new List<DHObject>(activeObjects);
			candidates.AddRange(activeObjects2);

			foreach (DHObject p in candidates)
			{
				// This pass drops objects held by a Room.
				if (p.Held && p.Held_by.IsType("Room"))
				{
					AppHelper.InitLogging("removing thad " + p.Name);
					activeObjects.Remove(p);
					activeObjects2.Remove(p);
				}
			}

			candidates = new List<DHObject>(activeObjects);
			candidates.AddRange(activeObjects2);

			foreach (DHObject p in candidates)
			{
				// This pass drops objects that came from roomTag and have a positive ObjectId.
				if (MyExtensions.IsEqualToString(p.GetOriginalRoom().GetTag(), roomTag) && p.ObjectId > 0)
				{
					AppHelper.InitLogging(Localization.ReadResourceString(36132) + p.Name);
					activeObjects.Remove(p);
					activeObjects2.Remove(p);
				}
			}

			candidates = new List<DHObject>(activeObjects);
			candidates.AddRange(activeObjects2);

			foreach (DHObject p in candidates)
			{
				// This pass drops objects that are now in roomTag or in a room whose tag is null.
				if (MyExtensions.IsEqualToString(p.Room.GetTag(), roomTag) || p.Room.GetTag() == null)
				{
					AppHelper.InitLogging(Localization.ReadResourceString(36162) + p.Name);
					activeObjects.Remove(p);
					activeObjects2.Remove(p);
				}
			}

			// LastCheck is set to one minute before now.
			LastCheck = DateTime.Now.Subtract(new TimeSpan(0, 1, 0));
			GetInstance().flushPending = true;
			GetInstance().isLoaded2 = false;

			ArchiveLogs();
			// Both stored ints are zeroed before the default settings are rebuilt and the layout
			// is restored.
			AppHelper.SetInt(Localization.ReadResourceString(6588), 0);
			AppHelper.SetInt(Localization.ReadResourceString(6568), 0);
			InitDefaultSettings();
			RestoreRoomLayout();
		}

		/// <summary>
		/// Each held object flagged as held is either destroyed, when it also has the flag key, or
		/// reset. The holder a is reset last, after all of its held objects.
		/// </summary>
		public void ResetHeldObjects(DHObject a)
		{
			foreach (DHObject b in a.AllHeldObjects())
			{
				if (b.BoolValue("held"))
				{
					if (b.BoolValue(Localization.ReadResourceString(5826)))
						b.Destroy();
					else
						b.Reset();
				}
			}

			a.Reset();
		}

		public void LoadSettingsFile()
		{
			dataStore = new PropertyBag();

			string fileName = FindLatestLogFile(0).Item1;
			// A null file name becomes an empty string, so the path still ends in ".store".
			if (fileName == null)
				fileName = "";

			string zipPath = "content://com.belmeto.briroviacreator.androidfileprovider/external_files/" + fileName + ".store";
			AppHelper.InitLogging("trying to unzip from " + zipPath);

			string c = null;

			// Any failure while opening, decompressing or reading leaves c null, which skips
			// deserialization below.
			try
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse(zipPath);

				using (Stream input = CurrentActivity.ContentResolver.OpenInputStream(uri))
				using (Stream gzip = new GZipStream(input, CompressionMode.Decompress))
				using (StreamReader reader = new StreamReader(gzip))
					c = reader.ReadToEnd();

				string m = "file read with length ";
				int length = c.Length;
				AppHelper.InitLogging(m + length.ToString());
			}
			catch (Exception)
			{
				AppHelper.InitLogging("ERROR could not unzip or read file");
			}

			dataStore = new PropertyBag();

			PropertyBag json = null;

			try
			{
				if (c != null)
				{
					// The decompressed text is turned back into ASCII bytes for DataSerializer.
					// Any character outside ASCII becomes '?'.
					byte[] data = Encoding.ASCII.GetBytes(c);
					AppHelper.InitLogging("viktordebug - read compressed bytes: ");

					json = (PropertyBag)DataSerializer.Deserialize(data);
					AppHelper.InitLogging(Localization.ReadResourceString(36402));
				}
			}
			catch
			{
				AppHelper.InitLogging("ERROR: Could not read file or save JSON to dictionary.");
			}

			// Only a bag with exactly five entries is kept. This matches the five keys
			// InitDefaultSettings writes. A null result or any other size falls back to the
			// defaults.
			if (json != null && json.Count == 5)
			{
				dataStore = json;
				return;
			}

			InitDefaultSettings();
		}

		public void InitDefaultSettings()
		{
			// dataStore is replaced with a new bag holding five key/value pairs, each read from
			// localized resources.
			dataStore = new PropertyBag();

			MyExtensions.SetObjectForKey(dataStore, Localization.ReadResourceString(36486), Localization.ReadResourceString(24682));
			MyExtensions.SetObjectForKey(dataStore, Localization.ReadResourceString(36502), Localization.ReadResourceString(24668));
			MyExtensions.SetObjectForKey(dataStore, Localization.ReadResourceString(36518), Localization.ReadResourceString(13434));
			MyExtensions.SetObjectForKey(dataStore, Localization.ReadResourceString(36532), Localization.ReadResourceString(13424));
			MyExtensions.SetObjectForKey(dataStore, Localization.ReadResourceString(36544), Localization.ReadResourceString(16120));
		}
	}
}
