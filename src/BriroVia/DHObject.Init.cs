/*
 * CompleteInit finishes setting up a DHObject from its property bag `values`. It fills in an
 * identifier, runs ObjectHandlers.ProcessDHObject, copies flags and strings into fields, and
 * resets the per-object bookkeeping collections. It then works out size, center and surface
 * elevation from stored numbers, builds the type set, and sets PersonType by running a regex over
 * the name when the object has one particular type. Last, it builds two maps of named rectangles:
 * defaultparts comes from the top-level values, and parts starts as a copy of defaultparts and is
 * then overridden from the nested bag stored under position_state. Width and Height must be
 * settled before Center is computed, and PersonType before any rectangle is built.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using CocosSharp;
using Box2D.Dynamics;
using Box2D.Collision.Shapes;
using Box2D.Common;

using Actions;
using App.Sync;
using Attachments;
using Collections2;
using Conversion;
using ExtensionMethods;
using Keys2;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using BriroVia.Wrappers;
using Slots;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Storage;

namespace BriroVia {
	partial class DHObject : ObjectItem {

		/// <summary>
		/// Nearly every field here is read from `values`, so that bag must be filled before this
		/// runs. position_state must already hold the key of the nested position bag, because it is
		/// read near the end.
		/// </summary>
		private void CompleteInit() {

			// Uuid is only filled in when it is null. It starts as the resource 11742 string. A
			// positive ObjectId replaces it with the resource 40008 prefix plus the id, so
			// ObjectId 7 gives prefix + "7". An id of 0 or below keeps the first value.
			if (Uuid == null) {
				Uuid = Localization.ReadResourceString(11742);
				if (ObjectId > 0) {
					Uuid = Localization.ReadResourceString(40008) + ObjectId.ToString();
				}
			}
			// The handler runs after Uuid is set and before any field is read from `values`, so
			// anything it writes into `values` is picked up by the reads below.
			ObjectHandlers.ProcessDHObject(this);

			// StringValue can yield null here, and the fallback a few lines down covers that case.
			this.name = MyExtensions.StringValue(this.values.ObjectForKey(Localization.ReadResourceString(14264)));
			// These collections are replaced with empty ones, so anything recorded before this
			// call is dropped.
			DirtyValues = new HashSet<string>();
			DirtyValuesSave = new HashSet<string>();
			tempvalues = new Dictionary<string, object>();
			if (this.name == null) {
				this.name = Localization.ReadResourceString(40014);
			}
			tempvalues = new Dictionary<string, object>();
			// The null-conditional leaves animation_name null when nothing is stored under the
			// key, where a plain ToString would throw; soundFile below works the same way.
			animation_name = this.values.ObjectForKey(Localization.ReadResourceString(21398))?.ToString();
			movable = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(23096)));
			surface = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(5660)));
			stackable = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(40030)));
			holdable = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(40052)));
			Hat = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(40072)));
			Glasses = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(39788)));
			door = MyExtensions.BoolValue(this.values.ObjectForKey(Localization.ReadResourceString(18892)));
			// Open always starts false, whatever the stored data says.
			Open = false;
			soundFile = this.values.ObjectForKey(Localization.ReadResourceString(28922))?.ToString();
			// A stored 0 under this key is replaced by 1 and written back through the two-argument
			// NumberValue overload, so later reads of this key see 1, not 0.
			if (NumberValue(Localization.ReadResourceString(8220)) == 0d) {
				NumberValue(Localization.ReadResourceString(8220), 1d);
			}

			// Interactions are only read when the stored value is an ObjectList. Each element is
			// cast straight to PropertyBag, so an element of another type throws
			// InvalidCastException.
			interactions = new List<ConfigData>();
			object interactionSource = this.values.ObjectForKey(Localization.ReadResourceString(30740));
			if (interactionSource is ObjectList) {
				foreach (object value in (ObjectList)interactionSource) {
					interactions.Add(new ConfigData((PropertyBag)value));
				}
			}
			// The position trail, the sync counter and Drop_position_state all restart empty or
			// zero.
			positionTrail = new List<ObjectList>();
			ObjectSyncVal = 0;
			Drop_position_state = "";

			// When a string is stored under key 23012, Uid takes a copy of it and this object is
			// stored in DeviceEnvironment.ObjectIndex under that Uid.
			if (StringValue(Localization.ReadResourceString(23012)) != null) {
				Uid = MyExtensions.Copy(StringValue(Localization.ReadResourceString(23012)));
				DeviceEnvironment.ObjectIndex[Uid] = this;
			}

			// When an image is stored, width and height are read from values first. The image is
			// only refreshed through UpdateImage, with the file from CurrentImageFile, if the
			// Width property is still 0 after that.
			ObjectItem imageValue = this.values.ObjectForKey(Localization.ReadResourceString(5206));
			string image = imageValue?.ToString();
			if (image != null) {
				width = MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5220)));
				height = MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5302)));
				string imageFile = this.CurrentImageFile();
				if (Width == 0f) {
					UpdateImage(imageFile);
				}
			}
			// With no image, or when the size ended up exactly 1 by 1, width and height are read
			// again from values. For example, if an image is present and UpdateImage leaves 1 by
			// 1, the stored size overwrites it.
			if (image == null || (width == 1f && height == 1f)) {
				width = MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5220)));
				height = MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5302)));
			}

			// The stored x and y are a corner, and half the size is added to get the middle. For
			// example, x 100, y 40, Width 20 and Height 60 give center (110, 70). originalCenter
			// keeps this first center.
			Center = new CCPoint(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5290))) + Width / 2f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(5296))) + Height / 2f);
			originalCenter = center;
			// A nonzero value under key 5174 is used as the elevation directly. Otherwise it is
			// the stored y plus Height, so y 40 with Height 60 gives 100.
			if ((float)NumberValue(Localization.ReadResourceString(5174)) == 0f) {
				SurfaceElevation = (float)NumberValue(Localization.ReadResourceString(5296)) + Height;
			} else {
				SurfaceElevation = (float)NumberValue(Localization.ReadResourceString(5174));
			}
			HitPriority = (float)NumberValue(Localization.ReadResourceString(40082));

			// types is used as a set: each type name maps to true. The single type string and
			// every entry of the type list are added, and duplicate names collapse into one key.
			types = new PropertyBag();
			string text = this.values.ObjectForKey(Localization.ReadResourceString(2658)).ToString();
			if (text != null) {
				types[text] = ObjectItem.ToBoolValue(true);
			}
			object typeSource = this.values.ObjectForKey(Localization.ReadResourceString(40108));
			if (typeSource is ObjectList) {
				foreach (object value in (ObjectList)typeSource) {
					types[((ItemValue)value).ToString()] = ObjectItem.ToBoolValue(true);
				}
			}

			// Only objects for which IsType returns true for the resource 5042 string get a
			// PersonType. It is the name with every match of the resource 40122 pattern removed.
			// All other objects get null.
			if (IsType(Localization.ReadResourceString(5042))) {
				Regex regex = new Regex(Localization.ReadResourceString(40122));
				PersonType = regex.Replace(this.name, "");
			} else {
				PersonType = null;
			}

			// Each rectangle is centered on a stored point. Point markers are 2 by 2 (offset 1),
			// most parts are 30 by 30 (offset 15), and the key 10824 area is 140 by 140 (offset
			// 70). For example, a point at (50, 80) gives a 30 by 30 rectangle at (35, 65).
			defaultparts = new Dictionary<string, RectValue>();
			PropertyBag state = this.values;
			// A key whose stored value is an ObjectMarker adds no rectangle, so that part is
			// simply absent from the map.
			if (!(state.ObjectForKey(Localization.ReadResourceString(39704)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(11394)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39704))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39718))) - 1f, 2f, 2f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39732)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(11414)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39732))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39748))) - 1f, 2f, 2f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39764)) is ObjectMarker)) {
				// A stored point at (100, 200) puts 17702 at (85, 185), 39788 at (83, 222) and
				// 13836 at (83, 240). The two last ones sit above the point, not centered on it.
				defaultparts[Localization.ReadResourceString(17702)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) - 15f, 30f, 30f));
				defaultparts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 22f, 30f, 30f));
				defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 40f, 30f, 30f));
				// The PersonType checks overwrite the entries just set, using fixed offsets per
				// type. For type 13424 with the point at (100, 200), 39788 moves to (87, 228) and
				// 13836 to (85, 255).
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13424))) {
					defaultparts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 13f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 28f, 30f, 30f));
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 55f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13434))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24682))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24668))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 47f, 30f, 30f));
				}
			}
			// Key 39806 is only used when its value is a DiffEntry. It then overrides 13836 once
			// more, with a 30 by 30 rectangle centered on its own point, so it wins over every
			// PersonType offset above.
			if (state.ObjectForKey(Localization.ReadResourceString(39806)) is DiffEntry) {
				defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39806))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39820))) - 15f, 30f, 30f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(13380)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(10824)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(13380))) - 70f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(20224))) - 70f, 140f, 140f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39834)) is ObjectMarker)) {
				// This rectangle is centered only on x. Its bottom edge is the stored y, so (60,
				// 10) gives a 30 by 70 box at (45, 10).
				defaultparts[Localization.ReadResourceString(39856)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39834))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39876))), 30f, 70f));
			}

			// parts gets its own dictionary, so adding or replacing keys in parts leaves
			// defaultparts as it is.
			parts = new Dictionary<string, RectValue>(defaultparts);
			// At this point state is still the top-level values, so this block writes the same
			// rectangles as defaultparts, with one difference. For type 13424, parts puts 13836 at
			// offset (-11, +50), while defaultparts uses (-15, +55).
			if (state != null) {
				if (!(state.ObjectForKey(Localization.ReadResourceString(39704)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(11394)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39704))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39718))) - 1f, 2f, 2f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39732)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(11414)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39732))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39748))) - 1f, 2f, 2f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39764)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(17702)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) - 15f, 30f, 30f));
					parts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 22f, 30f, 30f));
					parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 40f, 30f, 30f));
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13424))) {
						parts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 13f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 28f, 30f, 30f));
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 11f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13434))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24682))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24668))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 47f, 30f, 30f));
					}
				}
				if (this.values.ObjectForKey(Localization.ReadResourceString(39806)) is DiffEntry) {
					parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39806))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39820))) - 15f, 30f, 30f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(13380)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(10824)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(13380))) - 70f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(20224))) - 70f, 140f, 140f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39834)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(39856)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39834))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39876))), 30f, 70f));
				}
			}

			// The defaultparts entries are computed again from the top-level values after parts
			// was copied, so these writes change only defaultparts, never parts.
			if (!(state.ObjectForKey(Localization.ReadResourceString(39704)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(11394)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39704))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39718))) - 1f, 2f, 2f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39732)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(11414)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39732))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39748))) - 1f, 2f, 2f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39764)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(17702)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) - 15f, 30f, 30f));
				defaultparts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 22f, 30f, 30f));
				defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 40f, 30f, 30f));
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13424))) {
					defaultparts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 13f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 28f, 30f, 30f));
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 55f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13434))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24682))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
				}
				if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24668))) {
					defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 47f, 30f, 30f));
				}
			}
			if (state.ObjectForKey(Localization.ReadResourceString(39806)) is DiffEntry) {
				defaultparts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39806))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39820))) - 15f, 30f, 30f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(13380)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(10824)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(13380))) - 70f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(20224))) - 70f, 140f, 140f));
			}
			if (!(state.ObjectForKey(Localization.ReadResourceString(39834)) is ObjectMarker)) {
				defaultparts[Localization.ReadResourceString(39856)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39834))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39876))), 30f, 70f));
			}

			// state now points to the nested bag stored under position_state. The `as` cast gives
			// null when that entry is missing or is not a PropertyBag, and then parts keeps the
			// top-level geometry. defaultparts is never touched from here on, so it always
			// reflects the top-level values.
			state = this.values[position_state] as PropertyBag;
			if (state != null) {
				// Every entry found in the nested bag replaces the matching key in parts. Keys
				// that hold an ObjectMarker leave the earlier top-level rectangle in place.
				if (!(state.ObjectForKey(Localization.ReadResourceString(39704)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(11394)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39704))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39718))) - 1f, 2f, 2f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39732)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(11414)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39732))) - 1f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39748))) - 1f, 2f, 2f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39764)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(17702)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) - 15f, 30f, 30f));
					parts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 22f, 30f, 30f));
					parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39764))) - 17f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39776))) + 40f, 30f, 30f));
					// These PersonType overrides read their point from this.values, not from the
					// nested state. With a top-level point at (100, 200) and a nested one at (10,
					// 20), 17702 lands at (-5, 5) but 39788 for type 13424 lands at (87, 228).
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13424))) {
						parts[Localization.ReadResourceString(39788)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 13f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 28f, 30f, 30f));
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 55f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(13434))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24682))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 50f, 30f, 30f));
					}
					if (MyExtensions.IsEqualToString(PersonType, Localization.ReadResourceString(24668))) {
						parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39764))) - 15f, MyExtensions.FloatValue(this.values.ObjectForKey(Localization.ReadResourceString(39776))) + 47f, 30f, 30f));
					}
				}
				// In the nested bag, key 39806 is used whenever its value is not an ObjectMarker.
				// It is written after the PersonType offsets, so it wins for 13836.
				if (!(state.ObjectForKey(Localization.ReadResourceString(39806)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(13836)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39806))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39820))) - 15f, 30f, 30f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(13380)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(10824)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(13380))) - 70f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(20224))) - 70f, 140f, 140f));
				}
				if (!(state.ObjectForKey(Localization.ReadResourceString(39834)) is ObjectMarker)) {
					parts[Localization.ReadResourceString(39856)] = new RectValue(CGRect.Make(MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39834))) - 15f, MyExtensions.FloatValue(state.ObjectForKey(Localization.ReadResourceString(39876))), 30f, 70f));
				}
			}

			// Wearing and holding are cleared last, so the object starts with nothing worn or
			// held, whatever was referenced before.
			Wearing = null;
			holding = null;
		}
	}
}
