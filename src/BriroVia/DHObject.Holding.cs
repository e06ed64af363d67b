/*
 * Lets one object hold, wear, drop and reset other objects, and keeps the held_by link, the
 * holding and Wearing property bags and room membership in step. HoldOn and Wear take a thing out
 * of its room's object list and file it under a part or wearing position. Drop, DropFrom and
 * Takeoff undo that and put the thing back into the holder's room. Reset rebuilds values from
 * startValues, returns the object to its original room and re-attaches it to its initial holder
 * when that holder is cached. The remaining methods work out room position through the holder
 * chain, match interactions between two objects, give the closed fraction of a sliding object and
 * track hunger against Unix-epoch milliseconds.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using Conversion;
using Collections2;
using Attachments;
using Actions;
using App.Sync;
using Notification;
using AppUtilities;
using Levels;
using Nb4W4rDicAHvwKk6dq7;
using Storage;

namespace BriroVia
{
	internal partial class DHObject : ObjectItem
	{	
		public void HoldOn(DHObject thing, string part)
		{
			if (thing == null)
			{
				return;
			}
			
			if (part == null)
			{
				return;
			}
			
			// A thing already held elsewhere is dropped first, so it never has two holders.
			if (thing.IsHeld)
			{				
				thing.held_by.Drop(thing);
			}
			
			if (holding == null)
			{
				holding = new PropertyBag();
			}
			
			// The thing is first brought into this holder's room, then taken out of that room's
			// object list while it is held.
			if (thing.Room != Room)
			{
				if (thing.Room != null)
				{
					thing.Room.MoveObjectTo(thing, Room);
				}
				else
				{
					Room.AddObject(thing);
				}
			}
			
			DeviceEnvironment.MarkChanged(thing);
			Room.RemoveObject(thing);
			
			// Parts listed in parts hold one object, and a new thing replaces the old one. Any
			// other part holds an ObjectList: an ObjectMarker placeholder is swapped for an empty
			// list, and adding the same thing twice is only logged.
			if (parts.ContainsKey(part))
			{
				holding.SetObjectForKey(thing, part);
			}
			else
			{
				if (holding.ObjectForKey(part) is ObjectMarker)
				{
					holding.SetObjectForKey(new ObjectList(Array.Empty<ObjectItem>()), part);
				}
				
				if (!((ObjectList)holding[part]).Contains(thing))
				{
					((ObjectList)holding.ObjectForKey(part)).Add(thing);
				}
				else
				{
					AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(40482));
				}
			}
			
			thing.held_by = this;
			thing.SurfaceElevation = Depth;
			// A default position state is set, and the flag below can override it with a state
			// chosen by the part name. Two of those part names lead to the same state.
			thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(25808);
			
			if (thing.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(40502)))
			{
				if (part.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(11414)))
				{
					thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(29058);
				}
				else if (part.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(11394)))
				{
					thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(40544);
				}
				else if (part.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(17702)))
				{
					thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(31256);
				}
				else if (part.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(39788)))
				{
					thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(31256);
				}
				else if (part.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(39856)))
				{
					thing.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(40566);
				}
			}
			
			thing.Updated();
			
			// The vector is cleared before the handler reset.
			thing.Vector_x = 0;
			thing.Vector_y = 0;
			
			ObjectHandlers.ResetDHObject(thing);
		}

		public void Debug()
		{
			AppHelper.InitLogging("Values " + values.ToString());
		}
		
		
		/// <summary>
		/// Walks up the whole held_by chain, so indirect holders count too: if A holds B and B
		/// holds C, then C.IsHeldBy(A) is true.
		/// </summary>
		public bool IsHeldBy(DHObject holder)
		{
			var thisHolder = this;
			while(thisHolder.IsHeld)
			{
				thisHolder = thisHolder.held_by;
				
				if (thisHolder == holder)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The wearing position comes from a property bag inside the thing's values. Whatever was
		/// worn at that position is taken off, which returns it to this object's room, and it is
		/// returned to the caller. The result is null when the position was free. Wearing is
		/// created on first use.
		/// </summary>
		public DHObject Wear(DHObject thing)
		{
			string position;
			StoreState();
			
			thing.Room.RemoveObject(thing);
							
			if (Wearing == null)
			{
				Wearing = new PropertyBag();
			}
			
			var wearingObject = thing.values.ObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(27698)) as PropertyBag;
			position = wearingObject.ObjectForKey("position").ToString();
			
			var old = Wearing.ObjectForKey(position) as DHObject;
			if (old != null)
			{
				Takeoff(old);
			}
			
			if (thing.IsHeld)
			{
				thing.held_by.Drop(thing);
			}
			
			thing.Room.RemoveObject(thing);

			Wearing.SetObjectForKey(thing, position);
			
			thing.held_by = this;
			ObjectHandlers.ProcessDHObject(this);
			ObjectHandlers.ResetDHObject(thing);

			return old;
		}
		
		
		/// <summary>
		/// Same test as Held.
		/// </summary>
		public bool IsHeld
		{
			get
			{
				return held_by != null;
			}
		}

		public bool Held
		{
			get
			{
				return held_by != null;
			}
		}
		
		/// <summary>
		/// Clears the wearing slot and puts the thing into this object's room.
		/// </summary>
		public void Takeoff(DHObject thing)
		{
			var wearingObject = (thing.values.ObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(27698)) as PropertyBag);
			var position = wearingObject.ObjectForKey("position").ToString();
			
			if (position != null)
			{
				Wearing.Remove(position);
			}
			
			thing.held_by = null;
			Room.AddObject(thing);
		}

		/// <summary>
		/// WhereHolding supplies the part. A null part makes DropFrom treat the thing as worn.
		/// </summary>
		public void Drop(DHObject thing)
		{
			string part = WhereHolding(thing);
			
			DropFrom(thing, part);
		}
		
		public void DropFrom(DHObject thing, string part)
		{						
			if (thing == null)
			{
				return;
			}
			
			// Only the thing's own holder can drop it.
			if (thing.held_by != this)
			{
				return;
			}
			
			// A null part means a worn item, so Takeoff handles it. A list part loses just this
			// thing, and a single-object part is set to null.
			if (part == null)
			{
				thing.held_by.Takeoff(thing);
			}
			else if (holding.ObjectForKey(part) is ObjectList)
			{
				((ObjectList)holding.ObjectForKey(part)).Remove(thing);
			}
			else
			{
				holding.SetValueForKey(null, part);
			}

			thing.held_by = null;
			thing.Position_state = "";
			
			Room.AddObject(thing);

			thing.Updated();
			Updated();
			
			ObjectHandlers.ResetDHObject(thing);
		}
		
		/// <summary>
		/// Treats each Center as relative to its holder's lower-left corner and adds each holder's
		/// offset. Example: Center (10,5) held by a holder at (100,50) sized 40x20 gives
		/// (10+100-20, 5+50-10) = (90,45).
		/// </summary>
		public CCPoint GetCenterInRoom()
		{
			var p = Center;
			var currentObject = held_by;
			
			while (currentObject != null)
			{
				p = new CCPoint(p.X + currentObject.Center.X - (currentObject.Width / 2), p.Y + currentObject.Center.Y - (currentObject.Height / 2));
				currentObject = currentObject.held_by;
			}
			
			return p;
		}
		
		public void Reset()
		{
			// Detaching has to come before the room removal, because DropFrom adds the object back
			// to Room.
			if (IsHeld)
			{
				held_by.DropFrom(this, held_by.WhereHolding(this));
			}
			
			Room.RemoveObject(this);
			
			// Reset everything to beginning
			values = startValues.MutableDeepCopy();
			
			if (BoolValue("vanish_on_death"))
			{
				AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(40614));
			}
			
			Center = (CCPoint)originalCenter;
			moving = false;
			State = "";
			Position_state = "";
			Drop_position_state = "";
			
			if (StringValue("original_room") != null)
			{
				Position_state = StringValue("original_room");
			}
			
			if (StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28936)) != null)
			{
				State = StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28936));
			}
			
			UpdateImage(CurrentImageFile());
			
			// The two numeric values are the lower-left corner, so half the size is added. This
			// replaces the originalCenter set above.
			Center = new CCPoint((float)NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5290)) + Width / 2, (float)NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5296)) + Height / 2);
			
			// A normal_z of zero means unset, so Depth falls back to the Y of the bottom center
			// point.
			if (NumberValue("normal_z") == 0)
			{
				Depth = GetBottomCenterPoint().Y;
			}
			else
			{
				Depth = (float)NumberValue("normal_z");
			}
			
			if (NumberValue("close") == 0)
			{
				NumberValue("close", 1);
			}
			
			var originalRoom = GetOriginalRoom();
			
			if (originalRoom != null)
			{
				originalRoom.AddObject(this);
			}
			
			DirtyValuesSave.Clear();
			
			// Re-holding happens only when an initial holder uid is set and the object is cached.
			// The stored position is applied after HoldOn.
			if (_initHeldByUid == null)
			{
				return;
			}
			
			var obj = DeviceEnvironment.GetCachedObject(_initHeldByUid) as DHObject;
			
			if (obj == null)
			{
				return;
			}
			
			obj.HoldOn(this, _initHeldWhere);
			Center = _initHeldPos;
		}
		
		public Room2 GetOriginalRoom()
		{
			var room = DeviceEnvironment.GetRoom(originalRoomId);
			
			if (room != null)
			{
				return room;
			}
			
			return null;
		}
		
		/// <summary>
		/// Runs two passes. The first keeps this object's visible interactions, and the second
		/// keeps theObject's interactions that are not visible. Both passes need the locked flag to
		/// equal isMoving and the enabled flag to be off. An entry with neither label nor tag
		/// always matches. Otherwise the label is checked with IsType and the tag against the other
		/// object's Name.
		/// </summary>
		public List<ConfigData> InteractsWithWhileMoving(DHObject theObject, bool isMoving)
		{
			var interactions = new List<ConfigData>();
			
			foreach (var interactionType in this.interactions)
			{
				ConfigData returnValue = null;
				
				if (interactionType.GetIsVisible()
				    && interactionType.GetIsLocked() == isMoving && !interactionType.GetIsEnabled())
				{
					if (interactionType.GetLabel() !=null || interactionType.GetTag() != null)
					{
						if (interactionType.GetLabel() != null && theObject.IsType(interactionType.GetLabel()))
						{
							returnValue = interactionType;
						}
						
						if (interactionType.GetTag() != null && interactionType.GetTag().IsEqualToString(theObject.Name))
						{
							returnValue = interactionType;
						}
					}
					else
					{
						returnValue = interactionType;
					}
				}
				
				if (returnValue != null)
				{
					interactions.Add(returnValue);
				}
			}
			
			foreach (var interactionType in theObject.Interactions)
			{
				ConfigData returnValue = null;
				
				if (!interactionType.GetIsVisible()
				    && interactionType.GetIsLocked() == isMoving && !interactionType.GetIsEnabled())
				{
					if (interactionType.GetLabel() != null || interactionType.GetTag() != null)
					{
						if (interactionType.GetLabel() != null && IsType(interactionType.GetLabel()))
						{
							returnValue = interactionType;
						}
						
						if (interactionType.GetTag() != null && interactionType.GetTag().IsEqualToString(Name))
						{
							returnValue = interactionType;
						}
					}
					else
					{
						returnValue = interactionType;
					}
					
					if (returnValue != null)
					{
						interactions.Add(returnValue);
					}
				}
			}
			
			return interactions;
		}
		
		
		public float GetPercentageClosed()
		{
			float assumeMinimum;
			float currentLeft;
			
			// Horizontal case: to_edge+30 is capped at MaxX and then raised to at least MinX+60.
			// Example: MinX 0, MaxX 200, Width 200, to_edge 100 gives m=130 and (140-70)/140 =
			// 0.5.
			if (this.StringValue("slide_axis").IsEqualToString("h"))
			{
				assumeMinimum = (float)NumberValue("to_edge") + 30;
				
				if (assumeMinimum > CGRect.GetMaxX(Rect))
				{
					assumeMinimum = (float)CGRect.GetMaxX(Rect);
				}
				
				if (assumeMinimum < CGRect.GetMinX(Rect) + 60)
				{
					assumeMinimum = (float)CGRect.GetMinX(Rect) + 60;
				}
				
				return (Width - 60 - ((float)CGRect.GetMaxX(Rect) - assumeMinimum)) / (Width - 60);
			}
			else
			{
				// Other axis: to_edge-30 is clamped into [MinX, MaxX-60]. With the same rect and
				// to_edge 100, left is 70 and the result is (140-70)/140 = 0.5.
				currentLeft = (float)NumberValue("to_edge") - 30;
				
				if (currentLeft < CGRect.GetMinX(Rect))
				{
					currentLeft = (float)CGRect.GetMinX(Rect);
				}
				
				if (currentLeft > CGRect.GetMaxX(Rect) - 60)
				{
					currentLeft = (float)(CGRect.GetMaxX(Rect) - 60);
				}
				
				return (Width - 60 - (currentLeft - (float)CGRect.GetMinX(Rect))) / (Width - 60);
			}
		}

		public void UpdateHunger(DHObject food)
		{
			// Elapsed time is folded in before the timestamp is reset, so time already passed is
			// not lost. Then 30 is subtracted.
			float hunger = GetHunger();

			NumberValue("hunger_updated", (double)(long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds);

			hunger -= 30;
				
			NumberValue("hunger", hunger);
		}

		/// <summary>
		/// Hunger rises by one point per second since hunger_updated and is capped at 100. Example:
		/// 40 with 25 s elapsed gives 65, and with 90 s it gives 100.
		/// </summary>
		public float GetHunger()
		{
			var hunger = (float)NumberValue("hunger");
			float added = (float)((DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds - NumberValue("hunger_updated")) / 1000);
			
			hunger += added;

			while (hunger > 100)
			{
				hunger = 100;
			}

			return hunger;
		}
		
		public void ChangeSound(string sound)
		{
			// The sound is stored and recorded under currentMusic only when it differs from the
			// current one.
			if (!soundFile.IsEqualToString(sound))
			{				
				soundFile = sound.Copy();
				StringValue("currentMusic", sound);
			}
		}
	}
}
