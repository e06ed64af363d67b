using System;
using System.Collections.Generic;
using App.Rendering;
using App.Sync;
using Clocks;
using CocosSharp;
using Collections2;
using Conversion;
using ExtensionMethods;
using Levels;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using Storage;
using Images;

namespace BriroVia
{
    internal partial class DHObject : ObjectItem
    {
        public void UpdateWithDictionary(PropertyBag obDict)
        {
            LastStateDictionary = new PropertyBag();

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40174)] != null)
            {
                Position_state = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40174)]?.ToString() ?? null;
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40182)] != null)
            {
                Drop_position_state = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40182)]?.ToString() ?? null;
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(12634)] != null)
            {
                State = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(12634)]?.ToString() ?? null;
            }

            UpdateImage(CurrentImageFile());

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(13916)] != null)
            {
                Center = new CCPoint((float)((PropertyBag)obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(13916)])[RedK47D6Q0EhlUjlpLq.ReadResourceString(5290)].FloatValue(), (float)((PropertyBag)obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(13916)])[RedK47D6Q0EhlUjlpLq.ReadResourceString(5296)].FloatValue());
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(5174)] != null)
            {
                SurfaceElevation = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(5174)].FloatValue();
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40286)] != null)
            {
                moving = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40286)].BoolValue();
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40294)] != null)
            {
                OverFetcher = (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40294)].BoolValue());
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40302)] != null)
            {
                Vector_x = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40302)].FloatValue();
            }
            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40310)] != null)
            {
                Vector_y = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40310)].FloatValue();
            }
            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40318)] != null)
            {
                ObjectSyncVal = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40318)].IntValue();
            }

            PropertyBag bdp;

            bdp = DeviceEnvironment.FromPlistValue(obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40330)]) as PropertyBag;
            if (bdp != null)
            {
                if (bdp[RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)] != null)
                {
                    width = bdp[RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)].FloatValue();
                }

                if (bdp[RedK47D6Q0EhlUjlpLq.ReadResourceString(5302)] != null)
                {
                    height = bdp[RedK47D6Q0EhlUjlpLq.ReadResourceString(5302)].FloatValue();

                    if ((float)NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5220)) == 0)
                    {
                        Center = new CCPoint((float)NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5290)) + Width / 2, (float)NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5296)) + Height / 2);
                        originalCenter = Center;
                    }
                }

                values.AddEntriesFromDictionary(bdp);

                /* Drop values that are marked as removed */
                foreach (string key in bdp.Keys)
                {
                    string val = bdp[key]?.ToString() ?? null;
                    if (val != null && val.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(3714)))
                        values.Remove(key);
                }
            }

            if (obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40346)] != null)
            {
                bool ex;
                ex = obDict[RedK47D6Q0EhlUjlpLq.ReadResourceString(40346)].BoolValue();
                if (ex != Open)
                {
                    Open = ex;
                    Room.ClearSurfaceCaches();
                }
            }

            ClearState();
        }


        /** Create a copy of this object. Values will be copied from the start values if there are
         * any, otherwise from the current values.
         **/
        public DHObject Copy()
        {
            return (CopyWithChildren(true));
        }

        /** Create a copy of this object. Values will be copied from the start values if there are
         * any, otherwise from the current values.
         **/
        public DHObject CopyWithChildren(bool children)
        {
            /* Room in which the copy is placed */
            Room2 fromRoom = Room;
            if (fromRoom == null)
                fromRoom = GetOriginalRoom();

            /* Create a copy of the dictionary */
            PropertyBag v;
            if (startValues != null)
                v = startValues.Copy();
            else
                v = values.Copy();

            /* Header information */
            v.Remove(RedK47D6Q0EhlUjlpLq.ReadResourceString(5226));

            /* Remove information about being held, we'll reestablish that after we add to room */
            if (v[RedK47D6Q0EhlUjlpLq.ReadResourceString(23012)] != null && !IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27698)))
                v.Remove(RedK47D6Q0EhlUjlpLq.ReadResourceString(23012));

            /* Create copy */
            DHObject c = new DHObject(v, fromRoom);

            /* Copy registration information */
            c.Copyofid = ObjectId;
            if (Copyofid > 0)
                c.Copyofid = Copyofid;

            /* Add to room */
            fromRoom.AddObject(c);

            /* Copy holding contents */
            if (children)
            {
                if (holding != null)
                {
                    foreach (string ky in holding.Keys)
                    {
                        if (c.holding == null)
                        {
                            c.holding = new PropertyBag();
                        }
                        c.Holding[ky] = new ObjectList(Array.Empty<ObjectItem>());
                        foreach (DHObject ob in ((ObjectList)holding[ky]))
                        {
                            DHObject cob = ob.Copy();
                            c.HoldOn(cob, ky);
                        }
                    }
                }
            }

            c.originalRoomId = originalRoomId;

            /* Done */
            return (c);
        }

        public void Destroy()
        {
            /* Are we being held? */
            if (IsHeld)
            {
                string name = held_by.WhereHolding(this);
                held_by.DropFrom(this, name);
            }

            /* Now drop our holdings */
            List<DHObject> oblist = AllHeldObjects();
            foreach (DHObject ob in oblist)
            {
                if (ob.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(5832)))
                {
                    ob.Destroy();
                    continue;
                }
                string name = ob.held_by.WhereHolding(ob);
                ob.held_by.DropFrom(ob, name);
            }

            /* Remove from the room */
            Room.RemoveObject(this);

            /* Mark destroyed */
            _destroyed = true;

            /* Send notification */
            App.Sync.DeviceEnvironment.RetireObject(this);

            /* Report the removal */
            ObjectHandlers.LogMessage(this.Uuid);
        }

        /** Called after execution. Sets up to do syncing */
        public void Updated()
        {
            /* Store the current values */
            StoreState();

            /* Advance the sync counter, wrapping around */
            ObjectSyncVal = ObjectSyncVal + 1;
            if (ObjectSyncVal > 32765)
                ObjectSyncVal = 0;

            /* Update the object holding me */
            if (IsHeld && !ReferenceEquals(held_by, this))
                held_by.Updated();

            /* Pass on to the handlers */
            ObjectHandlers.ProcessDHObject(this);
        }

        /** Find the holder of this object that of the type given */
        public DHObject GetHolderOfType(string type)
        {
            for (DHObject ob = held_by; ob != null; ob = ob.held_by)
            {
                if (ob.IsType(type))
                    return (ob);
            }
            return (null);
        }

        /** Update the image information with the new image name, recomputing width and height. We assume the object itself
         * retains the same location.
         **/
        public void UpdateImage(string newImageFile)
        {

            if (newImageFile == null)
                return;
            if (!newImageFile.IsEqualToString(ImageFile))
            {
                /* Store current state */
                StoreState();

                /* Remember the current height */
                float y = Height;

                /* Change the image name */
                imageFile = newImageFile.Copy();
                /* Get the new width and height */

                CCSize imageSize = DeviceEnvironment.GetImageSize(imageFile);
                width = imageSize.Width;
                height = imageSize.Height;
                if (width == 0) width = 1;
                if (height == 0) height = 1;

                /* Notify owning room */
                Notification.ObjectHandlers.ProcessDHObject(this);

                /* Reposition */
                Center = new CCPoint(Center.X, Center.Y + (y - Height) / 2);

            }
        }

        /** Get a temporary object */
        public object TempObject(string key)
        {
            object o = null;

            tempvalues.TryGetValue(key, out o);
            return (o);
        }

        /** Set a temporary object */
        public void TempObject(string key, object val)
        {
            if (val == null)
            {
                tempvalues.Remove(key);
                return;

            }
            if (tempvalues.ContainsKey(key))
                tempvalues.Remove(key);
            tempvalues.Add(key, val);

        }

        /** Get an object value at a specific key */
        public ObjectItem ObjectValue(string key)
        {
            return values.ObjectForKey(key);
        }
        /** Set an object value at a specific key */
        public void ObjectValue(string key, object val)
        {
            if (val == null)
            {
                values.Remove(key);
                return;
            }

            values.SetObjectForKey(val, key);

            /* Only tracked value types are announced */
            if (val is ImageData || val is ClockSource || val is RenderCanvas || val is ObjectList)
            {
                /* Notify owning room */
                Notification.ObjectHandlers.ProcessDHObject(this);

                /* Notify layer of update */
                App.Sync.DeviceEnvironment.MarkChanged(this);

                /* Mark as dirty so that it gets saved */
                DirtyValues.Add(key);
            }
        }


        /** Get a string value */
        public string String(string key)
        {
            return StringValue(key);
        }
        /** Get a string value at a specific key */
        public string StringValue(string key)
        {
            return values.ObjectForKey(key).StringValue();
        }
        /** Set a string value at a specific key. Places undo information on the stack */
        public void StringValue(string key, string val)
        {
            /* Check for change */
            string c = values[key]?.ToString();

            if ((val).IsEqualToString(c))
                return;

            StoreState();

            if (val == null)
            {
                values.Remove(key);
            }
            else
            {
                values.SetObjectForKey(val, key);
            }

            /* Notify owning room */
            Notification.ObjectHandlers.ProcessDHObject(this);

            /* Mark as dirty so that it gets saved */
            DirtyValues.Add(key);
        }

        /** Get a boolean property value */
        public bool Bool(string key)
        {
            return BoolValue(key);
        }
        /** Retrieve a boolean value at a specific key */
        public bool BoolValue(string key)
        {
            return values.ObjectForKey(key).BoolValue();
        }
        /** Set a boolean value to a specific key */
        public void Bool(string key, bool val)
        {
            BoolValue(key, val);
        }
        /** Set a boolean value to a specific key */
        public void BoolValue(string key, bool val)
        {
            /* Check for change */
            if (val == BoolValue(key)) /* No change */
                return;

            /* Store the state of the object, and a new local save point */
            StoreState();

            /* Set the value */
            values.SetObjectForKey(val, key);

            /* If this is the open property then store the new surface as well */
            if (key.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(5660)))
                surface = (val);

            /* Notify owning room */
            ObjectHandlers.ProcessDHObject(this);

            /* Mark as dirty so that it gets saved */
            DirtyValues.Add(key);
        }

        /** Get a float value from a key */
        public float Value(string key)
        {
            return ValueValue(key);
        }

        /** Get a number value  (float in this implementation) from a key */
        public float ValueValue(string key)
        {
            return values.ObjectForKey(key).FloatValue();
        }
        /** Get a number value (float in this implementation) from a key */
        public double NumberValue(string key)
        {
            return values.ObjectForKey(key).DoubleValue();
        }
        /** Set a number value (float in this implementation) to a key */
        public void ValueValue(string key, double val)
        {
            NumberValue(key, val);
        }
    }
}
