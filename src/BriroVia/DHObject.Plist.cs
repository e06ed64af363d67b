/*
 * Saves a room object's state into a property bag and restores it, and places the objects it holds
 * when the scene starts. initHeldObjects reads a dictionary of held object names per slot, finds
 * each object in the room, attaches it with HoldOn and positions it in that slot's fetcher
 * rectangle. Plist writes position, flags, values and the holding and wearing bags. InitWithPlist
 * reads them back in a fixed order: values and start values, then states and image, ids and uuid,
 * then held objects and position.
 */
using App.Sync;
using AppUtilities;
using CocosSharp;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia.Points;
using BriroVia.Wrappers;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Attachments;
using Collections2;
using Keys2;
using Conversion;
using Slots;
using Archiving;
using Storage;

namespace BriroVia {
	internal partial class DHObject : ObjectItem {
		public void initHeldObjects() {
			// Logging is turned on only for the object named "Girl03".
			if(this.name.Equals("Girl03")) {
				AppHelper.InitLogging("Running initHeldObjects " + name);
			}

			PropertyBag heldDict = values.ObjectForKey(ResourceStrings.ReadResourceString(40692)) as PropertyBag;
			if(heldDict == null)
				return;

			foreach(string key in heldDict.Keys) {
				object obj = heldDict.ObjectForKey(key);
				// A slot may hold a single name or a list, so a lone ItemValue is wrapped in a
				// one-element list.
				ObjectList heldNames = obj is ItemValue ? new ObjectList(new ObjectItem[] { (ItemValue)obj }) : (ObjectList)obj;

				foreach(ItemValue heldName in heldNames) {
					DHObject dho = Room.FindObjectByName(heldName.ToString());

					// Names with no matching object in the room are skipped.
					if(dho == null)
						continue;

					// The holder's uuid and slot are recorded before HoldOn attaches the object.
					dho._initHeldByUid = Uuid.Copy();
					dho._initHeldWhere = key.Copy();
					HoldOn(dho, key);
					dho.UpdateImage(dho.CurrentImageFile());

					RectValue r = GetRectForFetcher(key, false);
					// Receptacle contents sit on the rectangle's bottom edge: for minY 100 and
					// height 40 the center y is 120.
					if(key.IsEqualToString("InReceptacle")) {
						dho.Center = new CCPoint(CGRect.GetMidX(r.GetRect()), CGRect.GetMinY(r.GetRect()) + dho.Height / 2.0f);
					}
					else if(r != null && r.GetRect().size.Width > 0.0f) {
						dho.Center = new CCPoint(CGRect.GetMidX(r.GetRect()), CGRect.GetMidY(r.GetRect()));
					}

					dho._initHeldPos = dho.center;
				}
			}

			// When this flag is set, every held object without placement_mod gets it set to 1 in
			// both values and startValues.
			if(Bool(ResourceStrings.ReadResourceString(5126))) {
				foreach(DHObject dho in AllHeldObjects()) {
					if(!dho.Bool("placement_mod")) {
						dho.values["placement_mod"] = new DiffEntry(1);
						dho.startValues["placement_mod"] = new DiffEntry(1);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when there is no types dictionary.
		/// </summary>
		public bool IsType(string ctype) {
			if(types != null)
				return types.ObjectForKey(ctype).BoolValue();

			return false;
		}

		public void StoreState() {
			DeviceEnvironment.MarkChanged(this);
		}

		/// <summary>
		/// Dirty keys are moved into DirtyValuesSave, not dropped, before DirtyValues is emptied.
		/// </summary>
		public void ClearState() {
			LastStateDictionary = null;

			DirtyValuesSave.UnionWith(DirtyValues);
			DirtyValues.Clear();
		}

		public PropertyBag Plist() {
			GetOriginalRoom();

			// Width and height are recorded only when Width is above 1.
			if(Width > 1f) {
				NumberValue("width", width);
				NumberValue("height", height);
			}

			PropertyBag savedStartValues = null;
			// Start values are saved only for placement_mod objects or the two listed types;
			// otherwise that entry is null.
			if(BoolValue("placement_mod") || IsType(ResourceStrings.ReadResourceString(5042)) || IsType(ResourceStrings.ReadResourceString(27698))) {
				savedStartValues = startValues;
			}

			PropertyBag dict = new PropertyBag();

			dict["uuid"] = ObjectItem.FromValue(Uuid);
			dict["center"] = new PointValue(center);
			// This key must match the one InitWithPlist reads.
			dict["origianlCenter"] = new PointValue(originalCenter);
			dict["z"] = ObjectItem.ToDoubleObject(Depth);
			dict["values"] = values;
			dict["vector_x"] = ObjectItem.ToDoubleObject(vector_x);
			dict["vector_y"] = ObjectItem.ToDoubleObject(vector_y);
			dict["over_fetcher"] = ObjectItem.ToBoolValue(overFetcher);
			dict["open"] = ObjectItem.ToBoolValue(open);
			dict["moving"] = ObjectItem.ToBoolValue(moving);
			dict["original_room"] = ObjectItem.ToNumberValue(originalRoomId);
			dict["state"] = ObjectItem.FromValue(state);
			dict["position_state"] = ObjectItem.FromValue(position_state);
			dict["drop_position_state"] = ObjectItem.FromValue(drop_position_state);
			dict["object_sync"] = ObjectItem.ToNumberValue(ObjectSyncVal);
			// The same resource key is read back in InitWithPlist.
			dict[ResourceStrings.ReadResourceString(40732)] = savedStartValues;

			// The holding and wearing entries are written only when they are set.
			if(holding != null) {
				dict["holding"] = holding;
			}

			if(Wearing != null) {
				dict["wearing"] = Wearing;
			}

			return dict;
		}

		private void EncodeWithCoder(Encoder encoder) {
		}

		public static CCPoint LoadPoint(PropertyBag d) {
			return new CCPoint(d["x"].FloatValue(), d["y"].FloatValue());
		}

		public void InitWithPlist(PropertyBag p) {
			values = (PropertyBag)DeviceEnvironment.FromPlistValue(p.ObjectForKey("values"));

			int syncId = values[ResourceStrings.ReadResourceString(39898)].IntValue();
			// A positive sync id makes the linked scene object's start values the base, with saved
			// values laid over them: base {a:1,b:2} and saved {b:5} give {a:1,b:5}.
			if(syncId > 0) {
				DHObject dho = DeviceEnvironment.GetSceneObject(syncId);
				PropertyBag dvalues = values.MutableDeepCopy();
				values = dho.startValues.MutableDeepCopy();
				values.AddEntriesFromDictionary(dvalues);
			}

			startValues = null;
			// A marker in place of the saved start values leaves them null, so a deep copy of
			// values is used.
			if(!(p.ObjectForKey(ResourceStrings.ReadResourceString(40732)) is ObjectMarker)) {
				startValues = (PropertyBag)DeviceEnvironment.FromPlistValue(p.ObjectForKey(ResourceStrings.ReadResourceString(40732)));
			}

			if(startValues == null) {
				startValues = values.MutableDeepCopy();
			}

			// Both states are set before UpdateImage picks the current image file.
			Position_state = p.ObjectForKey("position_state").ToString();
			State = p.ObjectForKey("state").ToString();
			UpdateImage(CurrentImageFile());

			ObjectSyncVal = p["object_sync"].IntValue();
			ObjectId = p.ObjectForKey("oid").IntValue();
			// Indexing runs after ObjectSyncVal and ObjectId are read.
			DeviceEnvironment.IndexObject(this);

			Uuid = p.ObjectForKey("uuid").ToString();
			CompleteInit();

			Wearing = (PropertyBag)DeviceEnvironment.FromPlistValue(p.ObjectForKey("wearing"));
			holding = (PropertyBag)DeviceEnvironment.FromPlistValue(p.ObjectForKey("holding"));

			// Each holding slot holds one object or a list; every object in it gets held_by set to
			// this object.
			if(holding != null) {
				foreach(string key in holding.Keys) {
					object obj = holding.ObjectForKey(key);

					if(!(obj is DHObject)) {
						foreach(DHObject dho in (ObjectList)obj) {
							dho.held_by = this;
						}

						continue; // => next key now
					}

					((DHObject)obj).held_by = this;
				}
			}

			if(Wearing != null) {
				foreach(string key in Wearing.Keys) {
					((DHObject)Wearing.ObjectForKey(key)).held_by = this;
				}
			}

			// Position and depth are restored only when this flag is false, and each center only
			// when its dictionary exists.
			if(!p.ObjectForKey(ResourceStrings.ReadResourceString(40784)).BoolValue()) {
				if(p.ObjectForKey("center").AsDictionary() != null) {
					Center = LoadPoint(p["center"] as PropertyBag);
				}

				if(p.ObjectForKey("origianlCenter").AsDictionary() != null) {
					originalCenter = LoadPoint(p["origianlCenter"] as PropertyBag);
				}

				SurfaceElevation = p.ObjectForKey("z").FloatValue();
			}

			// Open and the original room are read in every case.
			Open = p.ObjectForKey("open").BoolValue();
			originalRoomId = p.ObjectForKey("original_room").IntValue();
		}
	}
}
