/*
 * Models one room: its placed objects, its size and flags read from a property bag, and the
 * surfaces on which a dropped object can come to rest. The constructor and InitWithPlist both set
 * the source bag, run LoadSettings, then pass each object through AddObject. AddObject takes the
 * object out of any earlier room and clears three lazily built caches. Objects computes the
 * visible subset, and BuildStackedSurfaces and BuildStandingSurfaces build rectangle lists from
 * that subset plus ExtraRects. FindSurfaceAtLevel searches one of those lists to choose a landing
 * point. Any change to the object set or a door's state must clear the caches, or later queries
 * use stale geometry.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using BriroVia;
using BriroVia.Wrappers;
using static Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace Levels
{
	internal class Room2 : Conversion.ObjectItem
	{
		/// <summary>
		/// Every object placed in the room, in the order it was added. It is kept only through
		/// AddObject and RemoveObject, and it is the input from which Objects and Plist both work.
		/// </summary>
		protected System.Collections.Generic.List<BriroVia.DHObject> AllObjects;

		/// <summary>
		/// Cached result of the Objects getter. Null means stale; the next read of Objects rebuilds
		/// it and also rewrites each object's Hidden flag.
		/// </summary>
		protected System.Collections.Generic.List<BriroVia.DHObject> VisibleObjects;

		/// <summary>
		/// Cache for BuildStandingSurfaces. Each entry pairs a rectangle with the object that owns
		/// it, or with null for an ExtraRects entry.
		/// </summary>
		protected System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> StandingSurfaces;

		/// <summary>
		/// Cache for BuildStackedSurfaces, with entries shaped like those in StandingSurfaces.
		/// UpdateStackedSurface can replace single entries without rebuilding the list.
		/// </summary>
		protected System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> StackedSurfaces;

		/// <summary>
		/// Rectangles read by LoadSettings. They are appended, with a null owner, to both surface
		/// lists after the object rectangles.
		/// </summary>
		protected System.Collections.Generic.List<BriroVia.Wrappers.RectValue> ExtraRects;

		protected string Title;

		/// <summary>
		/// Unheld objects whose flag 5126 is set are copied with their children here at
		/// construction. Plist writes these copies out, and RestoreHeldObjects copies them again.
		/// </summary>
		protected Collections2.ObjectList SavedHeldObjects;

		protected App.Sync.DeviceEnvironment Config;

		/// <summary>
		/// When true, Objects returns every object unhidden. It is read only while the cache is
		/// rebuilt, so a change takes effect after the next ClearSurfaceCaches.
		/// </summary>
		public bool ShowAll;

		/// <summary>
		/// Width and Height are stored after LoadSettings divides them by scale, so they are in
		/// scaled units, not raw bag values.
		/// </summary>
		protected float Width;

		protected float Height;

		private int layer;

		public int Priority;

		private int offsetX;

		private int offsetY;

		private int index;

		private string tag;

		private string label;

		private Clocks.ClockSource template;

		private int capacity;

		private Storage.PropertyBag source;

		private double scale;

		private bool locked;

		private bool visible;

		private bool enabled;

		private bool animated;

		private bool dark;

		private bool shaded;

		private bool muted;

		private bool reversed;

		public int GetLayer()
		{
			return this.layer;
		}

		private void SetLayer(int value)
		{
			this.layer = value;
		}

		/// <summary>
		/// The first read after the cache is cleared does the full pass; later reads return the
		/// cached list until ClearSurfaceCaches or RemoveObject changes it.
		/// </summary>
		public System.Collections.Generic.List<BriroVia.DHObject> Objects
		{
			get
			{
				if (this.VisibleObjects != null)
				{
					return this.VisibleObjects;
				}
				// Blockers are objects whose door flag is set and whose open flag is not. Only
				// these can hide other objects.
				Collections2.ObjectList dictionary = new Collections2.ObjectList(new Conversion.ObjectItem[0]);
				using (System.Collections.Generic.List<BriroVia.DHObject>.Enumerator enumerator = this.AllObjects.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BriroVia.DHObject dhobject = enumerator.Current;
						if (dhobject.door && !dhobject.open)
						{
							dictionary.Add(dhobject);
						}
					}
				}
				// With no blockers, or with ShowAll set, every object is visible, and any earlier
				// Hidden flags are cleared.
				if (dictionary.Count == 0 || this.ShowAll)
				{
					this.VisibleObjects = new System.Collections.Generic.List<BriroVia.DHObject>(this.AllObjects);
					foreach (BriroVia.DHObject dhobject2 in this.VisibleObjects)
					{
						dhobject2.Hidden = false;
					}
					return this.VisibleObjects;
				}
				this.VisibleObjects = new System.Collections.Generic.List<BriroVia.DHObject>();
				foreach (BriroVia.DHObject dhobject3 in this.AllObjects)
				{
					bool flag = true;
					foreach (BriroVia.DHObject dhobject4 in dictionary)
					{
						// A candidate can be hidden by a blocker only if it is not held, is not
						// itself a door, is not that blocker, and sits at a lower
						// SurfaceElevation. Type 5042 and flag 5058 exempt it entirely.
						if (!dhobject3.IsHeld && !dhobject3.door && dhobject3 != dhobject4 && dhobject3.SurfaceElevation < dhobject4.SurfaceElevation && !dhobject3.IsType(ReadResourceString(5042)) && !dhobject3.BoolValue(ReadResourceString(5058)))
						{
							BriroVia.CGRect rect;
							// The probe is a strip one unit tall. A surface object uses its full
							// width at its minimum corner. Any other object uses a quarter of its
							// width, centred, at MaxY minus number 5072. For Width 80 and MidX
							// 200, the strip runs from x 190 to 210.
							if (dhobject3.Surface)
							{
								rect = new BriroVia.CGRect((float)BriroVia.CGRect.GetMinX(dhobject3.Rect), (float)BriroVia.CGRect.GetMinY(dhobject3.Rect), (float)dhobject3.Width, 1f);
							}
							else
							{
								rect = new BriroVia.CGRect((float)BriroVia.CGRect.GetMidX(dhobject3.Rect) - (float)dhobject3.Width / 8f, (float)(BriroVia.CGRect.GetMaxY(dhobject3.Rect) - dhobject3.NumberValue(ReadResourceString(5072))), (float)dhobject3.Width / 4f, 1f);
							}
							// Overlap hides the candidate unless its flag 5090 is set. One
							// overlapping blocker is enough.
							if (BriroVia.CGRect.IntersectsRect(dhobject4.Rect, rect) && !dhobject3.Bool(ReadResourceString(5090)))
							{
								flag = false;
							}
						}
					}
					// A moving object stays visible even when a blocker covers it.
					if (flag || dhobject3.Moving)
					{
						this.VisibleObjects.Add(dhobject3);
						dhobject3.Hidden = false;
					}
					else
					{
						dhobject3.Hidden = true;
					}
				}
				return this.VisibleObjects;
			}
		}

		public System.Collections.Generic.List<BriroVia.Wrappers.RectValue> GetExtraRects()
		{
			return this.ExtraRects;
		}

		public App.Sync.DeviceEnvironment GetConfig()
		{
			return this.Config;
		}

		public int GetOffsetX()
		{
			return this.offsetX;
		}

		private void SetOffsetX(int value)
		{
			this.offsetX = value;
		}

		public int GetOffsetY()
		{
			return this.offsetY;
		}

		private void SetOffsetY(int value)
		{
			this.offsetY = value;
		}

		public int GetIndex()
		{
			return this.index;
		}

		private void SetIndex(int value)
		{
			this.index = value;
		}

		public string GetTag()
		{
			return this.tag;
		}

		private void SetTag(string value)
		{
			this.tag = value;
		}

		public string GetLabel()
		{
			return this.label;
		}

		private void SetLabel(string value)
		{
			this.label = value;
		}

		public string GetTitle()
		{
			return this.Title;
		}

		public float GetWidth()
		{
			return this.Width;
		}

		public float GetHeight()
		{
			return this.Height;
		}

		public Clocks.ClockSource GetTemplate()
		{
			return this.template;
		}

		public void SetTemplate(Clocks.ClockSource value)
		{
			this.template = value;
		}

		public int GetCapacity()
		{
			return this.capacity;
		}

		private void SetCapacity(int value)
		{
			this.capacity = value;
		}

		public Storage.PropertyBag GetSource()
		{
			return this.source;
		}

		private void SetSource(Storage.PropertyBag value)
		{
			this.source = value;
		}

		public double GetScale()
		{
			return this.scale;
		}

		private void SetScale(double value)
		{
			this.scale = value;
		}

		public bool GetLocked()
		{
			return this.locked;
		}

		public void SetLocked(bool value)
		{
			this.locked = value;
		}

		public bool GetVisible()
		{
			return this.visible;
		}

		public void SetVisible(bool value)
		{
			this.visible = value;
		}

		public bool GetEnabled()
		{
			return this.enabled;
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		public bool GetAnimated()
		{
			return this.animated;
		}

		public void SetAnimated(bool value)
		{
			this.animated = value;
		}

		public bool GetDark()
		{
			return this.dark;
		}

		private void SetDark(bool value)
		{
			this.dark = value;
		}

		public bool GetShaded()
		{
			return this.shaded;
		}

		private void SetShaded(bool value)
		{
			this.shaded = value;
		}

		public bool GetMuted()
		{
			return this.muted;
		}

		private void SetMuted(bool value)
		{
			this.muted = value;
		}

		public bool GetReversed()
		{
			return this.reversed;
		}

		public void SetReversed(bool value)
		{
			this.reversed = value;
		}

		public Room2()
		{
		}

		/// <summary>
		/// Order matters here: LoadSettings reads from the source, so SetSource must come first.
		/// Objects are all added before initHeldObjects runs on any of them.
		/// </summary>
		public Room2(Storage.PropertyBag plist, App.Sync.DeviceEnvironment config)
		{
			this.SetSource(plist);
			this.Config = config;
			this.LoadSettings();
			this.AllObjects = new System.Collections.Generic.List<BriroVia.DHObject>();
			foreach (Conversion.ObjectItem objectItem in (Collections2.ObjectList)plist.ObjectForKey(ReadResourceString(5108)))
			{
				Storage.PropertyBag info = (Storage.PropertyBag)objectItem;
				BriroVia.DHObject dhobject = new BriroVia.DHObject(info, this);
				this.AddObject(dhobject);
			}
			// Both loops iterate a snapshot of AllObjects, because a List enumerated by foreach
			// throws if it is changed during the loop.
			foreach (BriroVia.DHObject dhobject2 in new System.Collections.Generic.List<BriroVia.DHObject>(this.GetAllObjects()))
			{
				dhobject2.initHeldObjects();
			}
			this.SavedHeldObjects = new Collections2.ObjectList(new Conversion.ObjectItem[0]);
			foreach (BriroVia.DHObject item in new System.Collections.Generic.List<BriroVia.DHObject>(this.GetAllObjects()))
			{
				// Only unheld objects with flag 5126 are saved. The copy, children included, is
				// then removed from the room that the copy reports.
				if (item.BoolValue(ReadResourceString(5126)) && !item.IsHeld)
				{
					BriroVia.DHObject item2 = item.CopyWithChildren(false);
					this.SavedHeldObjects.Add(item2);
					item2.Room.RemoveObject(item2);
				}
			}
			// The caches are reset after all additions and removals, so the first query builds
			// them from the final object set.
			this.VisibleObjects = null;
			this.StackedSurfaces = null;
			this.StandingSurfaces = null;
		}

		/// <summary>
		/// Scale is fixed by a height of 768 divided by value 5234, or 1 when that value is zero.
		/// Width and Height are then divided by the scale, so Height ends equal to value 5234. For
		/// example, width 2048 with value 1536 gives scale 0.5, Width 4096 and Height 1536. A zero
		/// width becomes 1024 before scaling.
		/// </summary>
		private void LoadSettings()
		{
			Storage.PropertyBag info = this.GetSource();
			this.ShowAll = false;
			this.SetTemplate(null);
			// Offsets come either from a nested bag or from top-level keys; ReadPosition makes
			// that choice.
			Grid.SlotPosition position = this.ReadPosition(ReadResourceString(5138));
			this.SetOffsetX(position.X);
			this.SetOffsetY(position.Y);
			this.SetIndex(ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5174))));
			// ToString on these values means the keys must exist in the bag; no null check is
			// made.
			this.SetTag(this.GetSource().ObjectForKey(ReadResourceString(5180)).ToString());
			this.SetLabel(this.GetSource().ObjectForKey(ReadResourceString(5190)).ToString());
			this.Title = info.ObjectForKey(ReadResourceString(5206)).ToString();
			this.Width = ExtensionMethods.MyExtensions.FloatValue(info.ObjectForKey(ReadResourceString(5220)));
			this.Priority = ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5226)));
			if (this.GetWidth() == 0f)
			{
				this.Width = 1024f;
			}
			this.Height = 768f;
			double num = ExtensionMethods.MyExtensions.FloatValue(info.ObjectForKey(ReadResourceString(5234)));
			if (num == 0.0)
			{
				num = this.GetHeight();
			}
			this.SetScale(this.GetHeight() / num);
			this.Width = (float)((double)this.GetWidth() / this.GetScale());
			this.Height = (float)((double)this.GetHeight() / this.GetScale());
			this.ExtraRects = new System.Collections.Generic.List<BriroVia.Wrappers.RectValue>();
			// Each entry must be a property bag holding two position keys, key 5220 (also read
			// above as the room width) and key 5302, which together form a rectangle.
			using (System.Collections.Generic.IEnumerator<Conversion.ObjectItem> enumerator = ((Collections2.ObjectList)info.ObjectForKey(ReadResourceString(5264))).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Storage.PropertyBag info2 = (Storage.PropertyBag)enumerator.Current;
					BriroVia.CGRect rect = BriroVia.CGRect.Make(ExtensionMethods.MyExtensions.FloatValue(info2.ObjectForKey(ReadResourceString(5290))), ExtensionMethods.MyExtensions.FloatValue(info2.ObjectForKey(ReadResourceString(5296))), ExtensionMethods.MyExtensions.FloatValue(info2.ObjectForKey(ReadResourceString(5220))), ExtensionMethods.MyExtensions.FloatValue(info2.ObjectForKey(ReadResourceString(5302))));
					this.ExtraRects.Add(new BriroVia.Wrappers.RectValue(rect));
				}
			}
			this.SetAnimated(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5308))));
			this.SetVisible(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5326))));
			this.SetLocked(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5348))));
			this.SetEnabled(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5370))));
			this.SetMuted(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5394))));
			this.SetReversed(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5420))));
			this.SetCapacity(ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5456))));
			this.SetLayer(ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5482))));
			// Width here is already scaled. Layer becomes 750 only when flag 5512 is set, the
			// scaled width is at most 1024, and no layer was given.
			if (ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5512))) && this.GetWidth() <= 1024f && this.GetLayer() == 0)
			{
				this.SetLayer(750);
			}
			this.SetDark(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5530))));
			this.SetShaded(ExtensionMethods.MyExtensions.BoolValue(info.ObjectForKey(ReadResourceString(5546))));
		}

		/// <summary>
		/// When the value under key unwraps to null, the same two coordinate keys are read straight
		/// from the source bag. Missing coordinates come out as whatever IntValue returns for them.
		/// </summary>
		public Grid.SlotPosition ReadPosition(string key)
		{
			Grid.SlotPosition result = default(Grid.SlotPosition);
			Storage.PropertyBag info = (Storage.PropertyBag)this.GetSource().ObjectForKey(key).Unwrap();
			if (info != null)
			{
				result.X = ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5566)));
				result.Y = ExtensionMethods.MyExtensions.IntValue(info.ObjectForKey(ReadResourceString(5592)));
			}
			else
			{
				result.X = ExtensionMethods.MyExtensions.IntValue(this.GetSource().ObjectForKey(ReadResourceString(5566)));
				result.Y = ExtensionMethods.MyExtensions.IntValue(this.GetSource().ObjectForKey(ReadResourceString(5592)));
			}
			return result;
		}

		/// <summary>
		/// Output holds two or three entries. The settings bag under 5622 gets every source key
		/// except the objects key 5108. The objects from AllObjects, hidden ones included, go under
		/// 5108, and saved held objects go under 5634 when present. InitWithPlist reads these same
		/// keys back.
		/// </summary>
		public Storage.PropertyBag Plist()
		{
			Storage.PropertyBag info = new Storage.PropertyBag();
			foreach (string text in this.GetSource().Keys)
			{
				if (!text.IsEqualToString(ReadResourceString(5108)))
				{
					info.SetObjectForKey(this.GetSource().ObjectForKey(text).Unwrap(), text);
				}
			}
			Storage.PropertyBag info2 = new Storage.PropertyBag();
			info2[ReadResourceString(5622)] = info;
			info2[ReadResourceString(5108)] = new Collections2.ObjectList(this.AllObjects.ToArray());
			if (this.SavedHeldObjects != null)
			{
				info2[ReadResourceString(5634)] = this.SavedHeldObjects;
			}
			return info2;
		}

		/// <summary>
		/// Returns the first non-destroyed match in visible order. Objects hidden by a closed door
		/// are not found.
		/// </summary>
		public BriroVia.DHObject FindObjectByName(string name)
		{
			using (System.Collections.Generic.List<BriroVia.DHObject>.Enumerator enumerator = this.Objects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BriroVia.DHObject dhobject = enumerator.Current;
					if (dhobject.Name.IsEqualToString(name) && !dhobject.Destroyed)
					{
						return dhobject;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Also checks the objects that each visible object returns for key 5660, so one room
		/// search can reach objects resting on others.
		/// </summary>
		public System.Collections.Generic.List<BriroVia.DHObject> FindAllByName(string name)
		{
			System.Collections.Generic.List<BriroVia.DHObject> list = new System.Collections.Generic.List<BriroVia.DHObject>();
			foreach (BriroVia.DHObject dhobject in this.Objects)
			{
				if (dhobject.Name.IsEqualToString(name) && !dhobject.Destroyed)
				{
					list.Add(dhobject);
				}
				foreach (BriroVia.DHObject dhobject2 in (dhobject.GetObjectsOn(ReadResourceString(5660)) as Collections2.ObjectList))
				{
					if (dhobject2.Name.IsEqualToString(name) && !dhobject2.Destroyed)
					{
						list.Add(dhobject2);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Unlike FindAllByName, this descends through AllHeldObjects of each visible object, not
		/// through key 5660.
		/// </summary>
		public System.Collections.Generic.List<BriroVia.DHObject> FindAllByType(string type)
		{
			System.Collections.Generic.List<BriroVia.DHObject> list = new System.Collections.Generic.List<BriroVia.DHObject>();
			foreach (BriroVia.DHObject dhobject in this.Objects)
			{
				if (dhobject.IsType(type) && !dhobject.Destroyed)
				{
					list.Add(dhobject);
				}
				foreach (BriroVia.DHObject dhobject2 in dhobject.AllHeldObjects())
				{
					if (dhobject2.IsType(type) && !dhobject2.Destroyed)
					{
						list.Add(dhobject2);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Checks only the visible objects themselves; nothing held by or resting on them is
		/// searched.
		/// </summary>
		public System.Collections.Generic.List<BriroVia.DHObject> FindTopLevelByType(string type)
		{
			System.Collections.Generic.List<BriroVia.DHObject> list = new System.Collections.Generic.List<BriroVia.DHObject>();
			foreach (BriroVia.DHObject dhobject in this.Objects)
			{
				if (dhobject.IsType(type) && !dhobject.Destroyed)
				{
					list.Add(dhobject);
				}
			}
			return list;
		}

		/// <summary>
		/// AddObject also removes the object from its previous room. Since obj.Room still points
		/// here, that second removal finds nothing. Held objects that were moving are stopped and
		/// held again under the same key.
		/// </summary>
		public void MoveObjectTo(BriroVia.DHObject obj, Room2 room)
		{
			this.RemoveObject(obj);
			room.AddObject(obj);
			if (obj.Holding != null)
			{
				foreach (string text in obj.Holding.Keys)
				{
					Conversion.ObjectItem objectItem = obj.Holding[text];
					if (objectItem is BriroVia.DHObject)
					{
						BriroVia.DHObject dhobject = (BriroVia.DHObject)objectItem;
						if (dhobject.Moving)
						{
							dhobject.StopMoving();
							obj.HoldOn(dhobject, text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Removing a door can change which objects are hidden, so every cache is dropped.
		/// Otherwise only this object's entries leave the cached lists.
		/// </summary>
		public void RemoveObject(BriroVia.DHObject obj)
		{
			this.AllObjects.Remove(obj);
			if (obj.door)
			{
				this.ClearSurfaceCaches();
			}
			if (this.VisibleObjects != null)
			{
				this.VisibleObjects.Remove(obj);
			}
			for (int i = 0; this.StackedSurfaces != null && i < this.StackedSurfaces.Count; i++)
			{
				System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject> item = this.StackedSurfaces[i];
				if (item.Item2 == obj)
				{
					this.StackedSurfaces.Remove(item);
				}
			}
			for (int j = 0; this.StandingSurfaces != null && j < this.StandingSurfaces.Count; j++)
			{
				System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject> item2 = this.StandingSurfaces[j];
				if (item2.Item2 == obj)
				{
					this.StandingSurfaces.Remove(item2);
				}
			}
		}

		/// <summary>
		/// Null is ignored. A held object is first dropped by its holder, so it is never both held
		/// and placed in a room.
		/// </summary>
		public void AddObject(BriroVia.DHObject obj)
		{
			if (obj == null)
			{
				return;
			}
			if (obj.IsHeld)
			{
				obj.held_by.Drop(obj);
			}
			Room2 previousRoom = obj.Room;
			if (previousRoom != null)
			{
				previousRoom.RemoveObject(obj);
			}
			this.AllObjects.Add(obj);
			obj.Room = this;
			// Held and worn objects travel with their holder, so their Room is updated too; they
			// are not added to AllObjects.
			foreach (BriroVia.DHObject dhobject in obj.AllHeldObjects())
			{
				dhobject.Room = this;
			}
			foreach (BriroVia.DHObject dhobject2 in obj.AllWornObjects())
			{
				dhobject2.Room = this;
			}
			// Any addition clears every cache, since new objects can block, hide or provide
			// surfaces.
			this.ClearSurfaceCaches();
			Notification.ObjectHandlers.ResetDHObject(obj);
		}

		/// <summary>
		/// Call this after changing positions, door state or ShowAll without going through
		/// AddObject or RemoveObject.
		/// </summary>
		public void ClearSurfaceCaches()
		{
			this.VisibleObjects = null;
			this.StackedSurfaces = null;
			this.StandingSurfaces = null;
		}

		public System.Collections.Generic.List<BriroVia.DHObject> GetAllObjects()
		{
			return this.AllObjects;
		}

		/// <summary>
		/// Uses a minimum level of 0, which places no limit on the level.
		/// </summary>
		public System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject> FindSurfaceAt(BriroVia.DHObject obj, CocosSharp.CCPoint point)
		{
			return this.FindSurfaceAtLevel(obj, point, 0f);
		}

		/// <summary>
		/// The search runs in three passes. The first accepted owned surface whose top y is at or
		/// above point.Y wins at once. Otherwise a kept rectangle that contains point.Y vertically
		/// returns the point itself with no owner. Otherwise the nearest kept rectangle with MinY
		/// greater than point.Y is used. Order within the surface list decides ties.
		/// </summary>
		public System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject> FindSurfaceAtLevel(BriroVia.DHObject obj, CocosSharp.CCPoint point, float minY)
		{
			System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> source;
			if (obj.Stackable)
			{
				source = this.BuildStackedSurfaces();
			}
			else
			{
				source = this.BuildStandingSurfaces();
			}
			List<Tuple<RectValue, DHObject>> list = new List<Tuple<RectValue, DHObject>>();
			// Objects of type 5678 may only land on surfaces whose y is at least point.Y, unless
			// their own SurfaceElevation is at least 2000.
			bool flag = obj.IsType(ReadResourceString(5678));
			foreach (Tuple<RectValue, DHObject> tuple in source)
			{
				CGRect rect = tuple.Item1.GetRect();
				DHObject item = tuple.Item2;
				float x = rect.origin.X;
				float y = rect.origin.Y;
				// A surface's level is its owner's SurfaceElevation. When that is zero, the
				// rectangle's y is used instead.
				float num = 0f;
				if (item != null)
				{
					num = (float)item.SurfaceElevation;
				}
				if (num == 0f)
				{
					num = y;
				}
				if (item != null)
				{
					if (item != obj)
					{
						// Number 5688 caps the height of an object the surface accepts; 0 means no
						// cap.
						int num2 = (int)item.NumberValue(ReadResourceString(5688));
						if (x <= point.X && x + rect.size.Width >= point.X && num >= minY && y + rect.size.Height >= point.Y && (num2 == 0 || obj.Height <= num2) && (!flag || obj.SurfaceElevation >= 2000f || y >= point.Y))
						{
							bool flag2 = false;
							bool flag3 = false;
							// Each enabled interaction is looked up by name plus suffix 5712,
							// first letter upper-cased, as a public static method on
							// BriroVia.Interactions, and called with (obj, surface). If no such
							// method exists, the surface accepts. If any exist, at least one must
							// return true.
							foreach (Actions.ConfigData interaction in item.Interactions)
							{
								if (interaction.GetIsEnabled())
								{
									string typename = interaction.GetName() + ReadResourceString(5712);
									System.Reflection.MethodInfo method = typeof(BriroVia.Interactions).GetMethod(typename.Substring(0, 1).ToUpper() + typename.Substring(1));
									if (method != null)
									{
										flag3 = true;
										flag2 = (flag2 || (bool)method.Invoke(null, new object[]
										{
											obj,
											item
										}));
									}
								}
							}
							if (!flag3 || flag2)
							{
								if (y <= point.Y)
								{
									// A surface with flag 5058 keeps the drop point, raised to
									// minY if lower. Any other surface snaps the point to the
									// surface's y.
									if (item.BoolValue(ReadResourceString(5058)))
									{
										if (point.Y < minY)
										{
											point = new CocosSharp.CCPoint(point.X, minY);
										}
										return new System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject>(point, item);
									}
									return new System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject>(new CocosSharp.CCPoint(point.X, y), item);
								}
								else
								{
									list.Add(tuple);
								}
							}
						}
					}
				}
				else if (rect.origin.X <= point.X && rect.origin.X + rect.size.Width >= point.X && rect.origin.Y + rect.size.Height >= minY)
				{
					list.Add(tuple);
				}
			}
			foreach (System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject> tuple3 in list)
			{
				BriroVia.CGRect rect = tuple3.Item1.GetRect();
				// A kept rectangle that already spans point.Y returns the point unchanged, clamped
				// to minY, with a null owner even when the rectangle has one.
				if ((float)BriroVia.CGRect.GetMinY(rect) <= point.Y && (float)BriroVia.CGRect.GetMaxY(rect) >= point.Y && (float)BriroVia.CGRect.GetMaxY(rect) >= minY)
				{
					if (point.Y < minY)
					{
						point = new CocosSharp.CCPoint(point.X, minY);
					}
					return new System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject>(point, null);
				}
			}
			float num3 = -1f;
			BriroVia.DHObject item2 = null;
			foreach (System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject> tuple4 in list)
			{
				BriroVia.CGRect rect = tuple4.Item1.GetRect();
				// This picks the smallest MinY greater than point.Y. With point.Y 100 and
				// candidates at 150 and 300, it lands at 150.
				if ((num3 < 0f || (float)BriroVia.CGRect.GetMinY(rect) < num3) && (float)BriroVia.CGRect.GetMinY(rect) > point.Y)
				{
					num3 = (float)BriroVia.CGRect.GetMinY(rect);
					item2 = tuple4.Item2;
				}
			}
			if (num3 > -1f)
			{
				// The landing level is raised to minY only for an ownerless rectangle or an owner
				// with flag 5058.
				if (item2 == null && minY > num3)
				{
					num3 = minY;
				}
				else if (minY > num3 && item2 != null && item2.BoolValue(ReadResourceString(5058)))
				{
					num3 = minY;
				}
				return new System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject>(new CocosSharp.CCPoint(point.X, num3), item2);
			}
			// If nothing matches, the point drops to 18 units short of the room height, with no
			// owner.
			return new System.Tuple<CocosSharp.CCPoint, BriroVia.DHObject>(new CocosSharp.CCPoint(point.X, this.GetHeight() - 18f), null);
		}

		/// <summary>
		/// Objects with both Surface and flag 5726 come first, then other surfaces, then held
		/// surfaces, then ExtraRects. This order sets priority in FindSurfaceAtLevel. Rectangles
		/// are at least 20 tall: Height 12 gives 20 and Height 40 gives 40, but a positive number
		/// 5748 overrides either.
		/// </summary>
		public System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> BuildStackedSurfaces()
		{
			if (this.StackedSurfaces != null)
			{
				return this.StackedSurfaces;
			}
			System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> list = new System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>>();
			foreach (BriroVia.DHObject dhobject in this.Objects)
			{
				if (dhobject.Surface && dhobject.BoolValue(ReadResourceString(5726)))
				{
					float x = (float)((double)dhobject.Center.X - (double)dhobject.Width / 2.0);
					float y = (float)((double)dhobject.Center.Y - (double)dhobject.Height / 2.0);
					float num = 20f;
					if ((float)dhobject.Height > num)
					{
						num = (float)dhobject.Height;
					}
					if (dhobject.NumberValue(ReadResourceString(5748)) > 0.0)
					{
						num = (float)dhobject.NumberValue(ReadResourceString(5748));
					}
					BriroVia.CGRect rect = BriroVia.CGRect.Make(x, y, (float)dhobject.Width, num);
					list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect), dhobject));
				}
			}
			foreach (BriroVia.DHObject dhobject2 in this.Objects)
			{
				if (dhobject2.Surface && !dhobject2.BoolValue(ReadResourceString(5726)))
				{
					float num2 = (float)dhobject2.NumberValue(ReadResourceString(5778));
					float x2 = (float)((double)dhobject2.Center.X - (double)dhobject2.Width / 2.0);
					// Surfaces without flag 5726 are shifted by number 5778 on y.
					float y2 = (float)((double)dhobject2.Center.Y - (double)dhobject2.Height / 2.0) + num2;
					float num3 = 20f;
					if ((float)dhobject2.Height > num3)
					{
						num3 = (float)dhobject2.Height;
					}
					if (dhobject2.NumberValue(ReadResourceString(5748)) > 0.0)
					{
						num3 = (float)dhobject2.NumberValue(ReadResourceString(5748));
					}
					BriroVia.CGRect rect2 = BriroVia.CGRect.Make(x2, y2, (float)dhobject2.Width, num3);
					list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect2), dhobject2));
				}
				else if (dhobject2.Holding != null && dhobject2.Holding.Count > 0)
				{
					foreach (string key in dhobject2.Holding.Keys)
					{
						object obj = dhobject2.Holding.ObjectForKey(key);
						if (obj is BriroVia.DHObject)
						{
							BriroVia.DHObject dhobject3 = (BriroVia.DHObject)obj;
							if (dhobject3.Surface && !dhobject3.BoolValue(ReadResourceString(5726)))
							{
								// A held surface's Center is added to its holder's lower-left
								// corner (holder centre minus half its size), giving room
								// coordinates.
								float x3 = (float)((double)dhobject3.Center.X - (double)dhobject3.Width / 2.0) + dhobject2.Center.X - dhobject2.Width / 2f;
								float y3 = (float)((double)dhobject3.Center.Y - (double)dhobject3.Height / 2.0) + dhobject2.Center.Y - dhobject2.Height / 2f;
								float num4 = 20f;
								if ((float)dhobject3.Height > num4)
								{
									num4 = (float)dhobject3.Height;
								}
								if (dhobject3.NumberValue(ReadResourceString(5748)) > 0.0)
								{
									num4 = (float)dhobject3.NumberValue(ReadResourceString(5748));
								}
								BriroVia.CGRect rect3 = BriroVia.CGRect.Make(x3, y3, (float)dhobject3.Width, num4);
								list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect3), dhobject3));
							}
						}
					}
				}
			}
			for (int i = 0; i < this.ExtraRects.Count; i++)
			{
				BriroVia.CGRect rect4 = this.ExtraRects[i].GetRect();
				list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect4), null));
			}
			this.StackedSurfaces = list;
			return list;
		}

		/// <summary>
		/// Recomputes only the first entry for obj and keeps its stored height. Held objects use
		/// the holder-corner offset without the 5778 shift, matching BuildStackedSurfaces. Nothing
		/// happens while the cache is null.
		/// </summary>
		public void UpdateStackedSurface(BriroVia.DHObject obj)
		{
			for (int i = 0; this.StackedSurfaces != null && i < this.StackedSurfaces.Count; i++)
			{
				Tuple<RectValue, DHObject> tuple = this.StackedSurfaces[i];
				if (tuple.Item2 == obj)
				{
					float num = (float)obj.NumberValue(ReadResourceString(5778));
					float x2 = (float)((double)obj.Center.X - (double)obj.Width / 2.0);
					float y2 = (float)((double)obj.Center.Y - (double)obj.Height / 2.0) + num;
					if (obj.IsHeld)
					{
						x2 = (float)((double)obj.Center.X - (double)obj.Width / 2.0) + obj.held_by.Center.X - obj.held_by.Width / 2f;
						y2 = (float)((double)obj.Center.Y - (double)obj.Height / 2.0) + obj.held_by.Center.Y - obj.held_by.Height / 2f;
					}
					BriroVia.CGRect rect = tuple.Item1.GetRect();
					BriroVia.CGRect rect2 = BriroVia.CGRect.Make(x2, y2, (float)obj.Width, rect.size.Height);
					this.StackedSurfaces[i] = new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect2), obj);
					return;
				}
			}
		}

		/// <summary>
		/// Only objects with flag 5726 are included, whether or not Surface is set. Each is a strip
		/// one unit tall, or its full Height when flag 5058 or 5810 is set.
		/// </summary>
		public System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> BuildStandingSurfaces()
		{
			if (this.StandingSurfaces != null)
			{
				return this.StandingSurfaces;
			}
			System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>> list = new System.Collections.Generic.List<System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>>();
			foreach (BriroVia.DHObject dhobject in this.Objects)
			{
				if (dhobject.BoolValue(ReadResourceString(5726)))
				{
					float x = (float)((double)dhobject.Center.X - (double)dhobject.Width / 2.0);
					float y = (float)((double)dhobject.Center.Y - (double)dhobject.Height / 2.0);
					float height = 1f;
					if (dhobject.BoolValue(ReadResourceString(5058)) || dhobject.BoolValue(ReadResourceString(5810)))
					{
						height = dhobject.Height;
					}
					BriroVia.CGRect rect = BriroVia.CGRect.Make(x, y, (float)dhobject.Width, height);
					list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect), dhobject));
				}
			}
			for (int i = 0; i < this.ExtraRects.Count; i++)
			{
				BriroVia.CGRect rect2 = this.ExtraRects[i].GetRect();
				list.Add(new System.Tuple<BriroVia.Wrappers.RectValue, BriroVia.DHObject>(new BriroVia.Wrappers.RectValue(rect2), null));
			}
			this.StandingSurfaces = list;
			return list;
		}

		/// <summary>
		/// Collects all objects plus everything each returns for key 5660, then handles each one
		/// with flag 5126 whose original room is this room. Its held objects with flag 5826 are
		/// destroyed. The rest are dropped: those back in their original room are reset and
		/// re-initialised, and the others keep their room position. The container itself is then
		/// destroyed.
		/// </summary>
		public void RefreshHeldObjects()
		{
			List<BriroVia.DHObject> items = new System.Collections.Generic.List<BriroVia.DHObject>(this.GetAllObjects());
			foreach (BriroVia.DHObject dhobject in this.GetAllObjects())
			{
				Collections2.ObjectList objectsOn = dhobject.GetObjectsOn(ReadResourceString(5660)) as Collections2.ObjectList;
				foreach (Conversion.ObjectItem objectItem in objectsOn)
				{
					items.Add((BriroVia.DHObject)objectItem);
				}
			}
			foreach (BriroVia.DHObject item in items)
			{
				if (item.BoolValue(ReadResourceString(5126)))
				{
					if (item.GetOriginalRoom() == this)
					{
						Collections2.ObjectList result = new Collections2.ObjectList(new Conversion.ObjectItem[0]);
						foreach (BriroVia.DHObject dhobject3 in item.AllHeldObjects())
						{
							if (dhobject3.BoolValue(ReadResourceString(5826)))
							{
								dhobject3.Destroy();
							}
							else
							{
								item.Drop(dhobject3);
								if (dhobject3.Room == dhobject3.GetOriginalRoom())
								{
									dhobject3.Reset();
									result.Add(dhobject3);
								}
								else
								{
									// Converts a dropped object's position to room coordinates.
									// With a holder at centre (300, 200) and size 100x50, a held
									// centre of (10, 5) becomes (260, 180).
									float num = (float)dhobject3.Center.X + (float)item.Center.X - item.Width / 2f;
									float num2 = (float)dhobject3.Center.Y + (float)item.Center.Y - item.Height / 2f;
									dhobject3.Center = new CocosSharp.CCPoint(num, num2);
								}
							}
						}
						foreach (Conversion.ObjectItem objectItem2 in result)
						{
							((BriroVia.DHObject)objectItem2).initHeldObjects();
						}
						item.Destroy();
					}
					else
					{
						// A flagged object from another room is left untouched, and only a message
						// is written.
						Console.WriteLine(ReadResourceString(5844));
					}
				}
			}
		}

		/// <summary>
		/// RefreshHeldObjects runs first so existing containers are taken apart before fresh copies
		/// are made. Only the copies get initHeldObjects; this method only reads SavedHeldObjects.
		/// </summary>
		public void RestoreHeldObjects()
		{
			AppUtilities.AppHelper.InitLogging(ReadResourceString(5126));
			this.RefreshHeldObjects();
			if (this.SavedHeldObjects == null)
			{
				return;
			}
			Collections2.ObjectList copies = new Collections2.ObjectList(this.SavedHeldObjects.Count);
			foreach (Conversion.ObjectItem objectItem in this.SavedHeldObjects)
			{
				BriroVia.DHObject saved = (BriroVia.DHObject)objectItem;
				copies.Add(saved.Copy());
			}
			foreach (Conversion.ObjectItem objectItem2 in copies)
			{
				((BriroVia.DHObject)objectItem2).initHeldObjects();
			}
		}

		/// <summary>
		/// Returns a fixed 710 when DeviceEnvironment.IsLoaded is true. Otherwise it returns the
		/// scaled height minus 20, so Height 768 gives 748.
		/// </summary>
		public int GetMenuHeight()
		{
			if (App.Sync.DeviceEnvironment.IsLoaded)
			{
				return 710;
			}
			int result = (int)this.Height - 20;
			return result;
		}

		/// <summary>
		/// Reads the keys that Plist writes. SavedHeldObjects and AllObjects must be set before
		/// LoadSettings and the adds; AddObject clears the caches. Unlike the constructor, this
		/// does not call initHeldObjects on the added objects.
		/// </summary>
		public void InitWithPlist(Storage.PropertyBag p)
		{
			Collections2.ObjectList injections = (Collections2.ObjectList)App.Sync.DeviceEnvironment.FromPlistValue(p.ObjectForKey(ReadResourceString(5108)));
			Storage.PropertyBag info = (Storage.PropertyBag)App.Sync.DeviceEnvironment.FromPlistValue(p.ObjectForKey(ReadResourceString(5622)));
			this.SetSource(ExtensionMethods.MyExtensions.Copy(info));
			this.Config = App.Sync.DeviceEnvironment.GetInstance();
			this.AllObjects = new System.Collections.Generic.List<BriroVia.DHObject>();
			this.SavedHeldObjects = App.Sync.DeviceEnvironment.FromPlistValue(p.ObjectForKey(ReadResourceString(5634))) as Collections2.ObjectList;
			this.LoadSettings();
			using (System.Collections.Generic.IEnumerator<Conversion.ObjectItem> enumerator = injections.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BriroVia.DHObject dhobject = (BriroVia.DHObject)enumerator.Current;
					this.AddObject(dhobject);
				}
			}
		}

		/// <summary>
		/// The four serializer overrides write nothing for a room; Plist is how a room's state is
		/// produced.
		/// </summary>
		internal override void ToXml(System.Text.StringBuilder builder, int level)
		{
		}

		internal override void ToBinary(BinaryPlist.BinaryOutput output)
		{
		}

		internal override void ToASCII(System.Text.StringBuilder builder, int level)
		{
		}

		internal override void ToASCIIGnuStep(System.Text.StringBuilder builder, int level)
		{
		}

		/// <summary>
		/// Two rooms are equal only when they are the same instance.
		/// </summary>
		public override bool Equals(Conversion.ObjectItem other)
		{
			return this == other;
		}
	}
}
