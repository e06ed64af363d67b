/*
 * Builds a scene object from a stored property bag and keeps its part rectangles in step with its
 * position state. The Room constructor starts from a type's start values when the stored type
 * number is positive, overlays the stored entries, then registers or marks the object with
 * DeviceEnvironment. It assigns position and state through their setters, so their side effects
 * run during construction. The Position_state setter calls StoreState and Updated, then rebuilds
 * entries of parts from coordinates in the sub-bag named by the new state, or in values when there
 * is no such sub-bag.
 */
using System;

using CocosSharp;

using ExtensionMethods;
using App.Sync;
using Notification;
using Levels;
using BriroVia.Wrappers;
using Nb4W4rDicAHvwKk6dq7;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Storage;

namespace BriroVia
{
    partial class DHObject : Conversion.ObjectItem
    {
        public String Position_state
        {
            get { return position_state; }
            set
            {
                // A null value is treated as an empty string, so the comparison and copy below
                // never see null.
                if (value == null)
                {
                    value = "";
                }
                // Assigning the current value returns before StoreState and Updated run.
                if (position_state.IsEqualToString(value)) return;
                StoreState();
                position_state = value.Copy();
                Updated();
                // With parts null, only the string is stored and Updated is called; no rectangles
                // are rebuilt.
                if (parts == null) return;
                // Coordinates come from the sub-bag keyed by the new state; if that entry is not a
                // PropertyBag, the top-level values are read instead.
                PropertyBag o = values.ObjectForKey(position_state) as PropertyBag;
                if (o == null)
                {
                    o = values;
                }
                // Only the first key is type-checked; the pair becomes a 2 by 2 rectangle centred
                // on the point, e.g. x = 10, y = 20 gives origin (9, 19).
                if (o.ObjectForKey(StringTable.ReadResourceString(39704)) is Slots.DiffEntry)
                {
                    parts[StringTable.ReadResourceString(11394)] = new RectValue(CGRect.Make(o.ObjectForKey(StringTable.ReadResourceString(39704)).FloatValue() - 1f, o.ObjectForKey(StringTable.ReadResourceString(39718)).FloatValue() - 1f, 2f, 2f));
                }
                if (o.ObjectForKey(StringTable.ReadResourceString(39732)) is Slots.DiffEntry)
                {
                    parts[StringTable.ReadResourceString(11414)] = new RectValue(CGRect.Make(o.ObjectForKey(StringTable.ReadResourceString(39732)).FloatValue() - 1f, o.ObjectForKey(StringTable.ReadResourceString(39748)).FloatValue() - 1f, 2f, 2f));
                }
                // One centre point yields three 30 by 30 rectangles; x = 100, y = 200 gives
                // origins (85, 185), (83, 220) and (85, 240).
                if (o.ObjectForKey(StringTable.ReadResourceString(39764)) is Slots.DiffEntry)
                {
                    float x = o.ObjectForKey(StringTable.ReadResourceString(39764)).FloatValue();
                    float y = o.ObjectForKey(StringTable.ReadResourceString(39776)).FloatValue();
                    parts[StringTable.ReadResourceString(17702)] = new RectValue(CGRect.Make(x - 15f, y - 15f, 30f, 30f));
                    parts[StringTable.ReadResourceString(39788)] = new RectValue(CGRect.Make(x - 17f, y + 20f, 30f, 30f));
                    parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(x - 15f, y + 40f, 30f, 30f));
                    // Matching person types reassign the second or third rectangle with larger y
                    // offsets; unmatched types keep the defaults just set.
                    if (PersonType.IsEqualToString(StringTable.ReadResourceString(13424)))
                    {
                        parts[StringTable.ReadResourceString(39788)] = new RectValue(CGRect.Make(x - 13f, y + 28f, 30f, 30f));
                        parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(x - 15f, y + 55f, 30f, 30f));
                    }
                    if (PersonType.IsEqualToString(StringTable.ReadResourceString(13434)))
                    {
                        parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(x - 15f, y + 50f, 30f, 30f));
                    }
                    if (PersonType.IsEqualToString(StringTable.ReadResourceString(24682)))
                    {
                        parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(x - 15f, y + 50f, 30f, 30f));
                    }
                    if (PersonType.IsEqualToString(StringTable.ReadResourceString(24668)))
                    {
                        parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(x - 15f, y + 47f, 30f, 30f));
                    }
                }
                // An explicit pair in o replaces the third rectangle, whether or not it was set
                // above.
                if (o.ObjectForKey(StringTable.ReadResourceString(39806)) is Slots.DiffEntry)
                {
                    parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(o.ObjectForKey(StringTable.ReadResourceString(39806)).FloatValue() - 15f, o.ObjectForKey(StringTable.ReadResourceString(39820)).FloatValue() - 15f, 30f, 30f));
                }
                else if (values[StringTable.ReadResourceString(39806)] is Slots.DiffEntry)
                {
                    // When only the top-level values hold the pair, y comes from values while x is
                    // kept from the origin of the rectangle already stored under that key.
                    parts[StringTable.ReadResourceString(13836)] = new RectValue(CGRect.Make(parts[StringTable.ReadResourceString(13836)].GetRect().origin.X, values.ObjectForKey(StringTable.ReadResourceString(39820)).FloatValue() - 15f, 30f, 30f));
                }
                // Gives a 30 by 70 rectangle centred on x, but its y starts at the point itself
                // with no offset.
                if (o.ObjectForKey(StringTable.ReadResourceString(39834)) is Slots.DiffEntry)
                {
                    parts[StringTable.ReadResourceString(39856)] = new RectValue(CGRect.Make(o.ObjectForKey(StringTable.ReadResourceString(39834)).FloatValue() - 15f, o.ObjectForKey(StringTable.ReadResourceString(39876)).FloatValue(), 30f, 70f));
                }
            }
        }
        
        public String Drop_position_state
        {
            get { return drop_position_state; }
            set
            {
                // There is no null or equality check here, so every assignment stores state and
                // runs ObjectHandlers.ProcessDHObject.
                StoreState();
                drop_position_state = value.Copy();
                ObjectHandlers.ProcessDHObject(this);
            }
        }

        public bool Destroyed
        {
            get { return _destroyed; }
            set
            {
                // Only true has an effect, through Destroy; the getter reports _destroyed, not the
                // assigned value.
                if (value)
                {
                    Destroy();
                }
            }
        }

        public int ObjectSyncVal
        {
            get
            {
                return objectSyncVal;
            }
            private set
            {
                objectSyncVal = value;
            }
        }

        /// <summary>
        /// Compared against fixed strings in the Position_state setter to choose rectangle offsets.
        /// </summary>
        public string PersonType
        {
            get
            {
                return pendingState;
            }
            private set
            {
                pendingState = value;
            }
        }

        /// <summary>
        /// create a new Object in an undefined state
        /// </summary>
        public DHObject()
        {
        }

        /// <summary>
        /// create an Object in a Room from its stored values
        /// </summary>
        public DHObject(PropertyBag dict, Room2 parent)
        {
            // Stays true while the setters, CompleteInit and Wear run below, and is cleared only
            // at the end.
            initialisingFlag = true;
            holding = new PropertyBag();
            
            // A positive type number deep-copies that type's start values first and overlays the
            // stored bag, so stored keys win; otherwise the stored bag is used alone.
            int otype = dict[StringTable.ReadResourceString(39898)].IntValue();
            if (otype > 0)
            {
                DHObject objType = DeviceEnvironment.GetSceneObject(otype);
                values = objType.startValues.MutableDeepCopy();
                values.AddEntriesFromDictionary(dict.MutableDeepCopy());
            }
            else
            {
                values = dict.MutableDeepCopy();
            }

            // A positive id indexes the object; any other id marks it as changed instead.
            ObjectId = dict[StringTable.ReadResourceString(5226)].IntValue();

            if (ObjectId > 0)
            {
                DeviceEnvironment.IndexObject(this);
            }
            else
            {
                DeviceEnvironment.MarkChanged(this);
            }

            // Extra entries are merged only when that key holds something other than an
            // ObjectMarker; the value is cast to PropertyBag.
            if (!(dict[StringTable.ReadResourceString(39918)] is Attachments.ObjectMarker))
            {
                values.AddEntriesFromDictionary((PropertyBag)dict[StringTable.ReadResourceString(39918)]);
            }

            // Taken after all merging, so startValues includes the stored and extra entries.
            startValues = values.MutableDeepCopy();
            newObject = true;
            Room = parent;
            moving = false;

            // These are reset before the setters run, so Position_state compares against an empty
            // string rather than null.
            state = "";
            position_state = "";
            held_by = null;

            // Both keys are tried in turn; if both are present, the second wins because it is
            // assigned last.
            if (StringValue(StringTable.ReadResourceString(39936)) != null)
            {
                Position_state = StringValue(StringTable.ReadResourceString(39936));
            }
            if (StringValue(StringTable.ReadResourceString(39956)) != null)
            {
                Position_state = StringValue(StringTable.ReadResourceString(39956));
            }
            if (StringValue(StringTable.ReadResourceString(28936)) != null)
            {
                State = StringValue(StringTable.ReadResourceString(28936));
            }
            if (StringValue(StringTable.ReadResourceString(39978)) != null)
            {
                Uuid = StringValue(StringTable.ReadResourceString(39978)).Copy();
            }

            // Runs after position, state and Uuid are set and before any worn object is attached.
            CompleteInit();

            if (StringValue(StringTable.ReadResourceString(39990)) != null)
            {
                // The stored string is looked up in ObjectIndex; a held object is copied so Wear
                // gets a new instance rather than the held one.
                DHObject ch = DeviceEnvironment.ObjectIndex[StringValue(StringTable.ReadResourceString(39990))];
                if (ch != null)
                {
                    if (ch.IsHeld)
                    {
                        ch = ch.Copy();
                    }
                    Wear(ch);
                }
            }

            // Cleared only after Wear, so everything above runs with the flag set.
            initialisingFlag = false;
        }
    }
}
