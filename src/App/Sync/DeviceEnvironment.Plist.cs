/*
 * Converts values to and from nested property bags and lists, and swaps saved objects between
 * rooms. Plist walks a value recursively, copying bags and lists and tagging converted objects
 * with a type marker under the "^" key. FromPlistValue reads that marker back to choose which type
 * to build, recursing through bags and lists the same way. InitWithPlist and the private Plist
 * restore and save the pending entries and three flags under matching keys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using BriroVia;


namespace App.Sync
{
	partial class DeviceEnvironment
	{
		/// <summary>
		/// For each dataStore key, the pair name is the key plus a resource suffix. An entry is
		/// skipped if its stored value already equals that name, if no object has the stored name,
		/// if that object's room has a title, or if no object has the pair name. Otherwise the two
		/// objects trade rooms and the first takes the second's center.
		/// </summary>
		public void RestoreRoomLayout()
		{
			foreach (var k in dataStore.Keys) {
				var pair = k + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11742);
				if (pair.IsEqualToString(dataStore[k].ToString()))
					continue;
				var found = FindObjectsByName(dataStore[k].ToString());
				if (found.Count <= 0)
					continue;
				var o = (DHObject)found[0];
				if (o.Room.GetTitle() != null)
					continue;
				var foundPair = FindObjectsByName(pair);
				if (foundPair.Count <= 0)
					continue;
				var mo = (DHObject)foundPair[0];
				// The original room is kept before the first move, so the second move still
				// targets it even if the move updates o.Room.
				var room = o.Room;
				room.MoveObjectTo(o, mo.Room);
				mo.Room.MoveObjectTo(mo, room);
				o.Center = mo.Center;
			}
		}

		void OnStateChanged(Archiving.Encoder a)
		{

		}

		public static object Plist(object obj)
		{
			if (obj is Slots.DiffEntry) return obj;
			if (obj is Keys2.ItemValue) return obj;
			if (obj is string) return obj;
			if (obj is Clocks.ClockSource) return obj;
			if (obj == null) return null;
			// Bags and lists are rebuilt entry by entry, and entries that convert to null are
			// dropped, so a copied list can be shorter than its source.
			if (obj is Storage.PropertyBag) {
				var mo = (Storage.PropertyBag)obj;
				var p = new Storage.PropertyBag();
				foreach (var k in mo.Keys) {
					var o = Plist(mo.ObjectForKey(k));
					if (o != null) 
						p.SetObjectForKey(o, k);
				}
				return p;
			}
			if(obj is Collections2.ObjectList) {
				var mo = (Collections2.ObjectList)obj;
				var p = new Collections2.ObjectList(mo.Count);
				foreach (var o in mo) {
					var x = Plist(o);
					if (x != null)
						p.Add(x);
				}
				return p;
			}
			if (obj is Images.ImageData) return obj;
			if (obj is BriroVia.Points.PointValue) {
				var p = Plist(((BriroVia.Points.PointValue)obj).Plist()) as Storage.PropertyBag;
				// The "^" entry is the tag that FromPlistValue matches to pick the constructor.
				p.SetObjectForKey(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36558), "^");
				return p;
			}
			if (obj is DHObject) {
				var p = Plist(((DHObject)obj).Plist()) as Storage.PropertyBag;
				p.SetObjectForKey("DHObject", "^");
				return p;
			}
			if (obj is App.Rendering.RenderCanvas) {
				var p = Plist(((App.Rendering.RenderCanvas)obj).Plist()) as 
					Storage.PropertyBag;
				p.SetObjectForKey("KoJwX6fLYh9HGF8Mj2f.OLaSOEfA46QrF24YWZX", "^");
				return p;
			}
			// Any other type with a public Plist method is serialized by reflection and tagged
			// with its full type name, which FromPlistValue resolves with Type.GetType.
			var s = obj.GetType().GetMethod("Plist");
			if (s != null) {
				var p = Plist(s.Invoke(obj, null)) as Storage.PropertyBag;
				p.SetObjectForKey(obj.GetType().ToString(), "^");
				return p;
			}
			if (obj is Attachments.ObjectMarker) return null;
			// Unsupported types are logged and yield null, so the enclosing bag or list omits
			// them.
			AppUtilities.AppHelper.InitLogging("Plist : " + obj.GetType());
			return null;
		}

		public static object FromPlistValue(object a)
		{
			if (a is Attachments.ObjectMarker) return null;
			if (a is Storage.PropertyBag) {
				var p = (Storage.PropertyBag)a;
				var t = p["^"].ToString();
				// An untagged bag becomes a plain bag, with each value converted recursively and
				// wrapped as an ObjectItem.
				if (t == null) {
					var d = new Storage.PropertyBag();
					foreach (var k in p.Keys) {
						d[k] = Conversion.ObjectItem.FromValue(FromPlistValue(p[k]));
					}
					return d;
				}
				if (t.Equals(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(36558))) {
					var pv = new BriroVia.Points.PointValue();
					pv.InitWithPlist(p); return pv;
				}
				if (t.Equals("DHObject")) {
					var ho = new DHObject();
					ho.InitWithPlist(p); return ho;
				}
				if (t.Equals("e77eKo11jeYk1DHTtlL.CVb4vK10lgxeLek69vD")) {
					var r = new Levels.Room2();
					r.InitWithPlist(p); return r;
				}
				if (t.Equals("KoJwX6fLYh9HGF8Mj2f.OLaSOEfA46QrF24YWZX")) {
					var c = new App.Rendering.RenderCanvas();
					c.InitWithPlist(p); return c;
				}
				var ty = System.Type.GetType(t);
				// A tag naming no loadable type, an abstract type, or a non-ObjectItem type falls
				// back to a RenderCanvas.
				if (ty == null || ty.IsAbstract || !typeof(Conversion.ObjectItem).IsAssignableFrom(ty)) {
					var n = new App.Rendering.RenderCanvas();
					n.InitWithPlist(p); return n;
				}
				var m = ty.GetMethod("InitWithPlist");
				// This requires a public parameterless constructor and an InitWithPlist method on
				// the tagged type.
				var o2 = (Conversion.ObjectItem) System.Activator.CreateInstance(ty);
				m.Invoke(o2, new object[] { p });
				return o2;
			}
			if (a is Collections2.ObjectList) {
				var ps = (Collections2.ObjectList)a;
				var pd = new Collections2.ObjectList(ps.Count);
				foreach (var o in ps) {
					// Unlike Plist, null results are kept here, so list positions are preserved.
					pd.Add(FromPlistValue(o));
				}
				return pd;
			}
			return a;
		}

		/// <summary>
		/// The object collections are emptied before loading, and FrameScale is forced to 1 when
		/// not muted. "@@@@" stores the negation of IsMuted.
		/// </summary>
		private void InitWithPlist(Storage.PropertyBag p)
		{
			ObjectIndex = new Dictionary<string, DHObject>();
			objectSlots = new CCRawList<DHObject>(false); 
			activeObjects = new System.Collections.Generic.List<DHObject>();
			activeObjects2 = new System.Collections.Generic.List<DHObject>();
			PendingEntries = FromPlistValue(p.ObjectForKey("[]")) as Collections2.ObjectList;
			IsMuted = !p.ObjectForKey("@@@@").BoolValue();
			IsRecording = p.ObjectForKey("refresh").BoolValue();
			IsDebug = p.ObjectForKey("restore").BoolValue();
			if (!IsMuted)
				FrameScale = 1;
			LoadSettingsFile();
			System.GC.Collect();
		}

		/// <summary>
		/// The keys must match those read by InitWithPlist.
		/// </summary>
		private Storage.PropertyBag Plist()
		{
			var p = new Storage.PropertyBag();
			p["[]"] = PendingEntries;
			p["@@@@"] = Conversion.ObjectItem.ToBoolValue(!IsMuted);
			p["refresh"] = Conversion.ObjectItem.ToBoolValue(IsRecording);
			p["restore"] = Conversion.ObjectItem.ToBoolValue(IsDebug);
			return p;
		}

		public static Levels.Room2 GetRoom(int index)
		{
			return GetInstance().roomSlots[index];
		}

		public static DHObject GetSceneObject(int index)
		{
			return GetInstance().objectSlots[index];
		}

		public static DHObject FindObjectById(int id)
		{
			DHObject o;
			// Objects are indexed by the string form of their id, and a missing id returns null.
			if (!GetInstance().objectsById.TryGetValue(id.ToString(), out o))
				return null;
			return o;
		}
	}
}
