using System;
using System.Collections.Generic;
using Serilog;
using CocosSharp;
using ExtensionMethods;
using BriroVia;
using App.Sync;
using Conversion;
using Keys2;
using Levels;
using Slots;
using Storage;

using static Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class DHObject : ObjectItem
    {
        public void DiffLoad(PropertyBag d)
        {
            Hidden = false;
            Tempid = d[ReadResourceString(37178)].IntValue();
            if (d[ReadResourceString(40136)].IntValue() > 0)
            {
                DeviceEnvironment.GetRoom(d[ReadResourceString(40136)].IntValue()).AddObject(this);
            }
            else if (d[ReadResourceString(40146)].IntValue() > 0)
            {
                var h = DeviceEnvironment.GetSceneObject(d[ReadResourceString(40146)].IntValue());
                if (h != null)
                {
                    if (d[ReadResourceString(5302)].ToObject() != null) h.HoldOn(this, d[ReadResourceString(5302)].ToString());
                    else h.Wear(this);
                }
            }
            else if (d[ReadResourceString(40156)].IntValue() > 0)
            {
                var h = DeviceEnvironment.FindObjectById(d[ReadResourceString(40156)].IntValue());
                if (h != null)
                {
                    if (d[ReadResourceString(5302)].ToObject() != null) h.HoldOn(this, d[ReadResourceString(5302)].ToString());
                    else h.Wear(this);
                }
            }
            if (d.ContainsKey(ReadResourceString(40168))) foreach (var a in (d[ReadResourceString(40168)] as PropertyBag).Keys)
                {
                    values[a] = (ObjectItem)DeviceEnvironment.FromPlistValue(((PropertyBag)d[ReadResourceString(40168)])[a]);
                    var p = values[a];
                    if (p is ItemValue && p.ToString().IsEqualToString(ReadResourceString(3714))) values.Remove(a);
                }
            if (d.ContainsKey(ReadResourceString(5174))) Depth = d[ReadResourceString(5174)].FloatValue();
            if (d.ContainsKey(ReadResourceString(12634))) State = d[ReadResourceString(12634)].ToString();
            if (d.ContainsKey(ReadResourceString(40174))) Position_state = d[ReadResourceString(40174)].ToString();
            UpdateImage(CurrentImageFile());
            if (d.ContainsKey(ReadResourceString(40182))) Drop_position_state = d[ReadResourceString(40182)].ToString();
            if (d.ContainsKey(ReadResourceString(13934))) Open = true;
            if (d.ContainsKey(ReadResourceString(40192)))
            {
                Center = new CCPoint(d[ReadResourceString(40192)].FloatValue(), d[ReadResourceString(40200)].FloatValue());
            }
            if (d.ContainsKey(ReadResourceString(40208))) ObjectSyncVal = d[ReadResourceString(40208)].IntValue();
            DeviceEnvironment.TrackObject(this, true);
            if (d.ContainsKey(ReadResourceString(40168))) DirtyValuesSave.UnionWith((d[ReadResourceString(40168)] as PropertyBag).Keys);
        }

        private void SetUuid(string uid)
        {
            if (uid[0] == '=')
            {
                Console.WriteLine(ReadResourceString(40216));
                return;
            }
            DeviceEnvironment.RemoveFromCache(this);
            Uuid = uid.Copy();
            DeviceEnvironment.Discard(this);
        }

        public PropertyBag DiffSave()
        {
            DirtyValuesSave.UnionWith(DirtyValues);

            var d = new PropertyBag();

            if (ObjectId != 0) d[ReadResourceString(5226)] = ObjectItem.ToNumberValue(ObjectId);
            else d[ReadResourceString(37178)] = ObjectItem.ToNumberValue(Tempid);

            var c = new PropertyBag();

            foreach (var a in DirtyValuesSave)
            {
                c[a] = (ObjectItem)DeviceEnvironment.Plist((object)values[a]);
                if (c[a] == null) c[a] = ObjectItem.FromValue(ReadResourceString(3714));
            }
            if (c.Count > 0) d[ReadResourceString(40168)] = ObjectItem.FromValue(c);

            if (!center.Equals(originalCenter))
            {
                d[ReadResourceString(40192)] = ObjectItem.ToDoubleObject(center.X);
                d[ReadResourceString(40200)] = ObjectItem.ToDoubleObject(center.Y);
            }

            d[ReadResourceString(5174)] = new DiffEntry((double)Depth);

            if (Held)
            {
                d[ReadResourceString(5302)] = new ItemValue(held_by.WhereHolding(this));
                if (d[ReadResourceString(5302)] == null && values.ObjectForKey(ReadResourceString(27698)) == null) Console.WriteLine(ReadResourceString(40250));
                if (held_by.ObjectId > 0) d[ReadResourceString(40146)] = ObjectItem.ToNumberValue(held_by.ObjectId);
                else d[ReadResourceString(40156)] = ObjectItem.ToNumberValue(held_by.Tempid);
            }
            else d[ReadResourceString(40136)] = new DiffEntry(Room.Priority);

            if (state is object) d[ReadResourceString(12634)] = ObjectItem.FromValue(state);
            if (position_state is object) d[ReadResourceString(40174)] = ObjectItem.FromValue(position_state);
            if (open) d[ReadResourceString(13934)] = new DiffEntry(true);
            if (!drop_position_state.IsEqualToString("")) d[ReadResourceString(40182)] = new ItemValue(drop_position_state);
            d[ReadResourceString(40208)] = new DiffEntry(ObjectSyncVal);
            return d;
        }
    }
}
