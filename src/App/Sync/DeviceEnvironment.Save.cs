/*
 * Gathers and persists the sync state held by the single DeviceEnvironment instance. BuildPayload
 * snapshots the active object lists into a PropertyBag of new-object records, per-object diffs,
 * secondary ids and audio/debug flags. SaveStateToFile writes the data store as a gzip-compressed
 * XML property list under the app's files directory. IsTimestampFresh polls a content URI until
 * its timestamp is at least 15 seconds old, and TryWriteLog and DeleteLog share the isInitialized
 * flag as a claim that only DeleteLog releases.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading;
using Storage;
using Android.Content;
using Conversion;
using BriroVia;
using Collections2;
using Nb4W4rDicAHvwKk6dq7;
using AppUtilities;
using Levels;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Sync
{
	internal partial class DeviceEnvironment
	{
		private static PropertyBag BuildPayload()
		{
			DeviceEnvironment environment = GetInstance();
			PropertyBag payload = new PropertyBag();
			// The capacities of 10000 are only starting sizes; the lists still grow past them.
			ObjectList diffs = new ObjectList(10000);
			ObjectList newObjects = new ObjectList(10000);
			// Temporary ids start at 1 and are handed out in list order, only to objects that have
			// no ObjectId yet (ObjectId 0).
			int tempId = 1;
			// Both loops walk this copy, so changes to activeObjects during the build do not
			// affect the payload.
			List<DHObject> objects = new List<DHObject>(environment.activeObjects);
			foreach (DHObject item in objects)
			{
				if (item.ObjectId != 0)
				{
					continue;
				}
				item.Tempid = tempId;
				tempId++;
				// A copy is sent as [tempid, source id, uuid] and a fresh object as [tempid, start
				// values, uuid]. With two unsaved objects where the second has Copyofid 7, the
				// records are [1, start values, uuid] and [2, 7, uuid].
				if (item.Copyofid > 0)
				{
					newObjects.Add(new ObjectList(new ObjectItem[]
					{
						ObjectItem.ToNumberValue(item.Tempid),
						ObjectItem.ToNumberValue(item.Copyofid),
						ObjectItem.FromValue(item.Uuid)
					}));
				}
				else
				{
					ObjectList entry = new ObjectList(Array.Empty<ObjectItem>());
					entry.Add(ObjectItem.ToNumberValue(item.Tempid));
					entry.Add(item.GetStartValues());
					entry.Add(item.Uuid);
					newObjects.Add(entry);
				}
			}
			// Diffs are taken for every object in the snapshot, including objects that already
			// have a server id.
			foreach (DHObject item in objects)
			{
				diffs.Add(item.DiffSave());
			}
			payload[ResourceStrings.ReadResourceString(13934)] = diffs;
			payload[ResourceStrings.ReadResourceString(8862)] = newObjects;
			ObjectList secondaryIds = new ObjectList(environment.activeObjects2.Count);
			foreach (DHObject item in new List<DHObject>(environment.activeObjects2))
			{
				secondaryIds.Add(ObjectItem.ToNumberValue(item.ObjectId));
			}
			payload[ResourceStrings.ReadResourceString(13922)] = secondaryIds;
			payload[ResourceStrings.ReadResourceString(37188)] = ObjectItem.ToBoolValue(IsMuted);
			payload[ResourceStrings.ReadResourceString(12646)] = ObjectItem.ToBoolValue(IsRecording);
			payload[ResourceStrings.ReadResourceString(36700)] = ObjectItem.ToBoolValue(IsDebug);
			payload[ResourceStrings.ReadResourceString(37198)] = ObjectItem.ToDoubleObject(MasterVolume);
			return payload;
		}

		public static void StartBackgroundThread()
		{
			// While isEnabled is set, no new worker thread is started.
			if (isEnabled)
			{
				return;
			}

			new Thread(RunBackgroundWork).Start();
		}

		public static void SaveStateToFile()
		{
			DeviceEnvironment environment = GetInstance();
			string state = environment.dataStore.ToXmlPropertyList();
			AppHelper.InitLogging(ResourceStrings.ReadResourceString(38132));
			string directory = ((Context)CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.ReadResourceString(6954);
			Directory.CreateDirectory(directory);
			string path = Path.Combine(directory, ResourceStrings.ReadResourceString(38180));
			// The XML text is encoded as ASCII, so any character outside that range is written as
			// '?'.
			byte[] data = Encoding.ASCII.GetBytes(state);

			// FileMode.Create replaces any earlier file, and disposing the inner GZipStream first
			// writes the gzip trailer before the file is closed.
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				using (Stream stream = new GZipStream(fileStream, CompressionMode.Compress, false))
				{
					stream.Write(data, 0, data.Length);
				}
			}
		}

		public Room2 FindNeighborTile(Room2 room, int dx, int dy)
		{
			// Each direction is closed by its own room flag: right (only when dy is 0) by enabled,
			// left by visible, down by animated, up by locked.
			if (dx >= 1 && room.GetEnabled() && dy == 0)
			{
				return null;
			}
			if (dx == -1 && room.GetVisible())
			{
				return null;
			}
			if (dy == 1 && room.GetAnimated())
			{
				return null;
			}
			if (dy == -1 && room.GetLocked())
			{
				return null;
			}

			Room2 tile = FindFloorByLevel(room.GetOffsetX() + dx, room.GetOffsetY() + dy);
			if (tile != null)
			{
				return tile;
			}

			// On a miss, the fallback cell for dx=1, dy=1 is (x, y+1), for dx=-1, dy=0 it is (x-2,
			// y), and for dx=1, dy=0 there is none.
			if (dx >= 0)
			{
				if (dx <= 0 || dy == 0)
				{
					return null;
				}
				tile = FindFloorByLevel(room.GetOffsetX(), room.GetOffsetY() + dy);
			}
			else
			{
				tile = FindFloorByLevel(room.GetOffsetX() + dx - 1, room.GetOffsetY() + dy);
			}

			// A fallback tile whose width is exactly 1024 is rejected.
			if (tile == null || tile.GetWidth() == 1024f)
			{
				return null;
			}
			return tile;
		}

		public static void Reserved()
		{
		}

		[AsyncStateMachine(typeof(DeviceEnvironment.SyncStateMachine))]
		public static void StartAsyncSync()
		{
			DeviceEnvironment.SyncStateMachine stateMachine = default(DeviceEnvironment.SyncStateMachine);
			stateMachine.builder = AsyncVoidMethodBuilder.Create();
			// A state of -1 marks the machine as not yet started, and Start runs it on the calling
			// thread until its first await.
			stateMachine.state = -1;
			stateMachine.builder.Start<DeviceEnvironment.SyncStateMachine>(ref stateMachine);
		}

		public static string EmptyValue()
		{
			return "";
		}

		public static bool IsTimestampFresh(string name)
		{
			DateTime now = DateTime.Now;
			AppHelper.InitLogging(ResourceStrings.ReadResourceString(38208) + name + ResourceStrings.ReadResourceString(38230) + now.ToString());

			string uriText = ResourceStrings.ReadResourceString(35452) + name + ResourceStrings.ReadResourceString(38266);
			Android.Net.Uri uri = Android.Net.Uri.Parse(uriText);
			// The timestamp stays null if the URI cannot be opened or its text does not parse, and
			// then the loop below is skipped.
			DateTime? timestamp = null;

			try
			{
				Stream input = ((Context)CurrentActivity).ContentResolver.OpenInputStream(uri);
				Java.IO.ByteArrayOutputStream output = new Java.IO.ByteArrayOutputStream();
				byte[] buffer = new byte[1024];
				int read;
				while ((read = input.Read(buffer, 0, 1024)) > 0)
				{
					output.Write(buffer, 0, read);
				}
				string text = output.ToString(ResourceStrings.ReadResourceString(3750));
				AppHelper.InitLogging(text);
				timestamp = DateTime.Parse(text);
			}
			catch
			{
			}

			AppHelper.InitLogging(ResourceStrings.ReadResourceString(38308) + timestamp.ToString());

			// The loop keeps polling at most 100 times, about 25 seconds, while a timestamp is
			// read that is less than 15 seconds old.
			int attempts = 100;
			while (attempts > 0 && timestamp.HasValue)
			{
				now = DateTime.Now;
				// With a timestamp 10 seconds in the past, now minus 15 seconds is still earlier
				// than it, so Compare is negative and the loop waits again.
				if (DateTime.Compare(now.AddSeconds(-15.0), timestamp.Value) >= 0)
				{
					break;
				}

				AppHelper.InitLogging(ResourceStrings.ReadResourceString(38336) + timestamp.ToString());
				Thread.Sleep(250);
				// The timestamp is cleared before re-reading, so a failed read ends the loop on
				// the next check.
				timestamp = null;

				try
				{
					Stream input = ((Context)CurrentActivity).ContentResolver.OpenInputStream(uri);
					Java.IO.ByteArrayOutputStream output = new Java.IO.ByteArrayOutputStream();
					byte[] buffer = new byte[1024];
					int read;
					while ((read = input.Read(buffer, 0, 1024)) > 0)
					{
						output.Write(buffer, 0, read);
					}
					string text = output.ToString(ResourceStrings.ReadResourceString(3750));
					AppHelper.InitLogging(text);
					timestamp = DateTime.Parse(text);
				}
				catch
				{
				}

				attempts--;
			}

			// The method returns true whether the loop ended on an old timestamp, a failed read,
			// or exhausted attempts.
			return true;
		}

		public static bool TryWriteLog()
		{
			if (isInitialized)
			{
				AppHelper.InitLogging(ResourceStrings.ReadResourceString(38354));
				return false;
			}

			// The flag is set before the write is tried, so after a failed write later calls still
			// return false until DeleteLog clears it.
			isInitialized = true;
			AppHelper.InitLogging(ResourceStrings.ReadResourceString(38408) + System.DateTime.Now.ToString());

			try
			{
				System.DateTime now = System.DateTime.Now;
				System.IO.StreamWriter streamWriter_ = new System.IO.StreamWriter(((Android.Content.Context)CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.ReadResourceString(38452), false);

				using (streamWriter_)
					streamWriter_.WriteLine(now.ToString());
			}
			catch (System.Exception)
			{
				AppHelper.InitLogging(ResourceStrings.ReadResourceString(38484));
				return false;
			}
			return true;
		}

		public static void DeleteLog()
		{
			AppHelper.InitLogging(ResourceStrings.ReadResourceString(38526));

			if (File.Exists(((Android.Content.Context)CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.ReadResourceString(38452)))
			{
				File.Delete(((Android.Content.Context)CurrentActivity).FilesDir.AbsolutePath + ResourceStrings.ReadResourceString(38452));
			}

			// The flag is reset even if no file existed, so the next TryWriteLog can claim it
			// again.
			isInitialized = false;
		}

		private object CollectKeys(object value)
		{
			PropertyBag bag = value as PropertyBag;
			if (bag != null)
			{
				foreach (string key in bag.Keys)
				{
				}
			}
			return null;
		}
	}
}
