using App.Sync;
using AppUtilities;
using CocosSharp;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia.Points;
using BriroVia.Wrappers;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia {
	internal partial class DHObject : ObjectItem {
		public void initHeldObjects() {
			if(this.name.Equals("Girl03")) {
				AppHelper.InitLogging("Running initHeldObjects " + name);
			}

			PropertyBag heldDict = values.objectForKey(ResourceStrings.ReadResourceString(40692)) as PropertyBag;
			if(heldDict == null)
				return;

			foreach(string key in heldDict.Keys) {
				object obj = heldDict.objectForKey(key);
				ObjectList heldNames = obj is ItemValue ? new ObjectList(new ObjectItem[] { (ItemValue)obj }) : (ObjectList)obj;

				foreach(ItemValue heldName in heldNames) {
					DHObject dho = Room.FindObjectByName(heldName.ToString());

					if(dho == null)
						continue;

					dho._initHeldByUid = Uuid.Copy();
					dho._initHeldWhere = key.Copy();
					HoldOn(dho, key);
					dho.UpdateImage(dho.CurrentImageFile());

					RectValue r = GetRectForFetcher(key, false);
					if(key.IsEqualToString("InReceptacle")) {
						dho.Center = new CCPoint(CGRect.GetMidX(r.GetRect()), CGRect.GetMinY(r.GetRect()) + dho.Height / 2.0f);
					}
					else if(r != null && r.GetRect().size.Width > 0.0f) {
						dho.Center = new CCPoint(CGRect.GetMidX(r.GetRect()), CGRect.GetMidY(r.GetRect()));
					}

					dho._initHeldPos = dho.center;
				}
			}

			if(Bool(ResourceStrings.ReadResourceString(5126))) {
				foreach(DHObject dho in AllHeldObjects()) {
					if(!dho.Bool("placement_mod")) {
						dho.values["placement_mod"] = new DiffEntry(1);
						dho.startValues["placement_mod"] = new DiffEntry(1);
					}
				}
			}
		}

		public bool IsType(string ctype) {
			if(types != null)
				return types.objectForKey(ctype).BoolValue();

			return false;
		}

		public void StoreState() {
			DeviceEnvironment.MarkChanged(this);
		}

		public void ClearState() {
			LastStateDictionary = null;

			DirtyValuesSave.UnionWith(DirtyValues);
			DirtyValues.Clear();
		}

		public PropertyBag Plist() {
			GetOriginalRoom();

			if(Width > 1f) {
				NumberValue("width", width);
				NumberValue("height", height);
			}

			PropertyBag savedStartValues = null;
			if(BoolValue("placement_mod") || IsType(ResourceStrings.ReadResourceString(5042)) || IsType(ResourceStrings.ReadResourceString(27698))) {
				savedStartValues = startValues;
			}

			PropertyBag dict = new PropertyBag();

			dict["uuid"] = ObjectItem.ToStringValue(Uuid);
			dict["center"] = new PointValue(center);
			dict["origianlCenter"] = new PointValue(originalCenter);
			dict["z"] = ObjectItem.ToDoubleObject(Depth);
			dict["values"] = values;
			dict["vector_x"] = ObjectItem.ToDoubleObject(vector_x);
			dict["vector_y"] = ObjectItem.ToDoubleObject(vector_y);
			dict["over_fetcher"] = ObjectItem.ToBoolValue(overFetcher);
			dict["open"] = ObjectItem.ToBoolValue(open);
			dict["moving"] = ObjectItem.ToBoolValue(moving);
			dict["original_room"] = ObjectItem.ToNumberValue(originalRoomId);
			dict["state"] = ObjectItem.ToStringValue(state);
			dict["position_state"] = ObjectItem.ToStringValue(position_state);
			dict["drop_position_state"] = ObjectItem.ToStringValue(drop_position_state);
			dict["object_sync"] = ObjectItem.ToNumberValue(ObjectSyncVal);
			dict[ResourceStrings.ReadResourceString(40732)] = savedStartValues;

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
			values = (PropertyBag)DeviceEnvironment.FromPlistValue(p.objectForKey("values"));

			int syncId = values[ResourceStrings.ReadResourceString(39898)].IntValue();
			if(syncId > 0) {
				DHObject dho = DeviceEnvironment.GetSceneObject(syncId);
				PropertyBag dvalues = values.MutableDeepCopy();
				values = dho.startValues.MutableDeepCopy();
				values.AddEntriesFromDictionary(dvalues);
			}

			startValues = null;
			if(!(p.objectForKey(ResourceStrings.ReadResourceString(40732)) is ObjectMarker)) {
				startValues = (PropertyBag)DeviceEnvironment.FromPlistValue(p.objectForKey(ResourceStrings.ReadResourceString(40758)));
			}

			if(startValues == null) {
				startValues = values.MutableDeepCopy();
			}

			Position_state = p.objectForKey("position_state").ToString();
			State = p.objectForKey("state").ToString();
			UpdateImage(CurrentImageFile());

			ObjectSyncVal = p["object_sync"].IntValue();
			ObjectId = p.objectForKey("oid").IntValue();
			DeviceEnvironment.IndexObject(this);

			Uuid = p.objectForKey("uuid").ToString();
			CompleteInit();

			Wearing = (PropertyBag)DeviceEnvironment.FromPlistValue(p.objectForKey("wearing"));
			holding = (PropertyBag)DeviceEnvironment.FromPlistValue(p.objectForKey("holding"));

			if(holding != null) {
				foreach(string key in holding.Keys) {
					object obj = holding.objectForKey(key);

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
					((DHObject)Wearing.objectForKey(key)).held_by = this;
				}
			}

			if(!p.objectForKey(ResourceStrings.ReadResourceString(40784)).BoolValue()) {
				if(p.objectForKey("center").AsDictionary() != null) {
					Center = LoadPoint(p["center"] as PropertyBag);
				}

				if(p.objectForKey("origianlCenter").AsDictionary() != null) {
					originalCenter = LoadPoint(p["origianlCenter"] as PropertyBag);
				}

				SurfaceElevation = p.objectForKey("z").FloatValue();
			}

			Open = p.objectForKey("open").BoolValue();
			originalRoomId = p.objectForKey("original_room").IntValue();
		}
	}
}
