/*
 * Handles where a scene object sits: placing it at a point, dropping it onto a surface found in
 * its room, fitting it to a rail on its holder, and keeping a short trail of recent movement
 * samples. PlaceAtMinz sets Center and Depth and clamps X at room edges that have no neighbouring
 * tile. It then calls MoveToSurface, which asks the room for a surface below the bottom-centre
 * point and derives SurfaceElevation and Depth from it. StartMoving, StoreMovingPosition and
 * StopMoving share the moving flag, positionTrail and positionTrailFlag. The remaining methods
 * answer lookups from the holding, Wearing, parts and image dictionaries.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using AppUtilities;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using ExtensionMethods;
using BriroVia.Points;
using BriroVia.Wrappers;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class DHObject : Conversion.ObjectItem
	{
		/// <summary>
		/// The value is stored only when it differs from the current one after conversion to float,
		/// so changes smaller than float precision are dropped. On a change, StoreState runs before
		/// the write, the key is marked dirty, and the object is passed to ObjectHandlers.
		/// </summary>
		public void NumberValue(string key, double val)
		{
			if (val == (float)NumberValue(key)) return;

			StoreState();
			values.SetObjectForKey(val, key);
			DirtyValues.Add(key);
			ObjectHandlers.ProcessDHObject(this);
		}

		/// <summary>
		/// Returns a copy of the first holding key whose slot is this object or a list containing
		/// it. It returns null when nothing is held or no slot matches.
		/// </summary>
		public string WhereHolding(DHObject thing)
		{
			if (holding == null) return null;

			foreach (string k in holding.Keys)
			{
				if (holding.ObjectForKey(k) == thing)
					return k.Copy();
				if (holding.ObjectForKey(k) is Collections2.ObjectList
					&& ((Collections2.ObjectList)holding.ObjectForKey(k)).Contains(thing))
					return k.Copy();
			}
			return null;
		}

		public CCPoint GetBottomCenterPoint()
		{
			// Y is offset by half the scaled height; for example, centre Y 100, height 40 and
			// scale 1.5 give Y 130.
			return new CCPoint(center.X, center.Y + height / 2.0f * (float)NumberValue("scale"));
		}

		/// <summary>
		/// Y comes from the holder's slope. When the slope is positive it is (holderWidth - X) *
		/// slope, otherwise X * -slope, minus 3. For example, width 200, X 50 and slope 0.5 give Y
		/// 72. With a holder hscale of 0, the centre is floored, and 0.5 is added on each axis
		/// whose integer size is odd, so the edges fall on whole pixels. Scale is then 1 + hscale
		/// times the relative distance from the right edge (wscale 0) or the left edge. For
		/// example, hscale 0.4 and X 50 of 200 give 1.3.
		/// </summary>
		public void SetPositionOnRail()
		{
			DHObject o = held_by;
			if (o == null) return;

			float slope = (float)o.NumberValue(StringResources.ReadResourceString(40354));
			float b;
			if (slope > 0)
				b = (o.Width - Center.X) * slope;
			else
				b = Center.X * -slope;
			Center = new CCPoint(Center.X, b - 3);

			double d = o.NumberValue("hscale");
			if (d == 0)
			{
				float a = 0, f = 0;
				if ((int) Width % 2 == 1) a = 0.5f;
				if ((int) Height % 2 == 1) f = 0.5f;
				Center = new CCPoint((float)Math.Floor((double)Center.X) + a, (float)Math.Floor((double)Center.Y) + f);
			}

			if (o.NumberValue("wscale") == 0)
				NumberValue("scale", 1 + d * ((o.Width - Center.X) / o.Width));
			else
				NumberValue("scale", 1.0 + d * (Center.X / o.Width));
		}

		public void PurgeStoredViews()
		{
			// The keys are copied first so entries can be removed while looping.
			foreach (string k in new List<string>(values.Keys))
			{
				if (values[k]?.ToObject() is ObjectView)
					values.Remove(k);
			}
			tempvalues.Clear();
		}

		public DHObject MoveToSurface()
		{
			return MoveToSurface(0f);
		}

		/// <summary>
		/// Returns null when the object is not movable or no surface is found. risen is the
		/// pre-move centre lowered by rise; it is captured before Center is overwritten.
		/// </summary>
		public DHObject MoveToSurface(float minz)
		{
			if (!movable) return null;

			Tuple<CCPoint, DHObject> ret = Room.FindSurfaceAtLevel(this, GetBottomCenterPoint(), minz);
			CCPoint p = ret.Item1;
			CCPoint risen = new CCPoint(Center.X, (float)Center.Y - (float)NumberValue("rise"));
			float y_rock = p.Y - height / 2 * (float)NumberValue("scale");
			Center = new CCPoint(p.X, y_rock);
			DHObject surface = ret.Item2;

			if (surface == null)
			{
				// Without a surface, depth is the bottom Y plus this object's z_rise.
				Depth = GetBottomCenterPoint().Y;
				Depth += (float)NumberValue("z_rise");
				return null;
			}

			int offset = 0;
			int margin = (int)surface.NumberValue(StringResources.ReadResourceString(40402));
			if (margin > 0)
			{
				// A random offset in the margin band shifts the object down. For example, margin
				// 10 and random 23 give a shift of 3, and offset becomes 7.
				offset = AppHelper.NextRandomValue() % margin;
				Center = new CCPoint(Center.X, Center.Y + offset);
				offset = margin - offset;
			}

			// Heavy surfaces take elevation from this object's own bottom; others inherit the
			// surface's elevation.
			if (surface.BoolValue("heavy"))
				SurfaceElevation = GetBottomCenterPoint().Y - offset;
			else
				SurfaceElevation = surface.SurfaceElevation - offset;

			// These add to the Depth already set, which PlaceAtMinz assigns before calling here.
			Depth += (float)NumberValue("z_rise");
			Depth += (float)surface.NumberValue("z_rise");

			// If the old risen position lies inside the margin band, it is kept and depth is
			// recomputed. For example, y_rock 100, risen Y 104 and margin 10 give depth 6 below
			// the surface elevation.
			if (margin > 0 && risen.Y >= y_rock && risen.Y <= y_rock + margin)
			{
				Center = new CCPoint(risen.X, risen.Y);
				float depth = margin - (Center.Y - y_rock);
				Depth = surface.SurfaceElevation - depth;
				Depth += (float)NumberValue("z_rise");
				Depth += (float)surface.NumberValue("z_rise");
			}

			return surface;
		}

		/// <summary>
		/// Gravity is turned off and the object is detached from its surface while it is dragged.
		/// </summary>
		public void StartMoving()
		{
			moving = true;
			Position_state = StringResources.ReadResourceString(5902);
			BoolValue("allow_gravity", false);
			OnSurface = null;
			positionTrail.Clear();
			positionTrailFlag = false;
		}

		public void StopMoving()
		{
			moving = false;
			// Velocity and the trail are reset only when there is no animator or the move
			// animation is in use.
			if (Animator_method == null || BoolValue("using_move_anim"))
			{
				vector_y = vector_x = 0;
				positionTrail.Clear();
				positionTrailFlag = false;
			}
			// The position state is cleared only if it still holds the value StartMoving set.
			if (Position_state.IsEqualToString(StringResources.ReadResourceString(5902)))
			{
				Position_state = "";
			}
		}

		/// <summary>
		/// Appends a sample of point, time, speed and unit direction. A sample is skipped when no
		/// time has passed or the point is unchanged. For example, last (0,0) 0.5 s ago and new
		/// (3,4) give speed 10 and direction (0.6, 0.8).
		/// </summary>
		public void StoreMovingPosition(CCPoint p)
		{
			positionTrailFlag = false;
			double speed = 0;
			double dx = 0;
			double dy = 0;

			if (positionTrail.Count > 0)
			{
				Collections2.ObjectList last = positionTrail[positionTrail.Count - 1];
				TimeSpan elapsed = DateTime.Now.Subtract(((Clocks.ClockSource)last[1]).GetTime());
				if (elapsed.TotalSeconds == 0) return;

				CCPoint p1 = ((PointValue)last[0]).GetPoint();
				dx = p.X - p1.X;
				dy = p.Y - p1.Y;
				double distance = Math.Sqrt(dx * dx + dy * dy);
				if (distance == 0) return;

				speed = distance / elapsed.TotalSeconds;
				dx /= distance;
				dy /= distance;
			}

			Collections2.ObjectList d = new Collections2.ObjectList(new Conversion.ObjectItem[]
				{
					new PointValue(p),
					Conversion.ObjectItem.FromObject(ObjectTime().Value),
					Conversion.ObjectItem.ToDoubleObject(speed),
					Conversion.ObjectItem.ToDoubleObject(dx),
					Conversion.ObjectItem.ToDoubleObject(dy)
				});
			positionTrail.Add(d);
			// At most five samples are kept; the oldest is dropped.
			if (positionTrail.Count <= 5) return;
			positionTrail.RemoveAt(0);
		}

		public DHObject PlaceAt(CCPoint point)
		{
			return PlaceAtMinz(point, 0);
		}

		public DHObject PlaceAtMinz(CCPoint point, float minz)
		{
			moving = false;
			Center = point;
			// A positive stored depth value wins over the bottom Y.
			if ((float)NumberValue(StringResources.ReadResourceString(5174)) > 0)
			{
				Depth = (float)NumberValue(StringResources.ReadResourceString(5174));
			}
			else
			{
				Depth = GetBottomCenterPoint().Y;
			}

			// When this flag is set, edge clamping and surface search are skipped.
			if (BoolValue(StringResources.ReadResourceString(8252))) return null;

			// X is clamped to half the width only where no neighbouring tile exists. For example,
			// width 40 and X 10 give X 20.
			if (Center.X < width / 2)
			{
				if (DeviceEnvironment.GetInstance().FindNeighborTile(Room, -1, 0) == null)
				{
					Center = new CCPoint(width / 2, Center.Y);
				}
			}

			if (Center.X > Room.GetWidth() - width / 2)
			{
				if (DeviceEnvironment.GetInstance().FindNeighborTile(Room, 1, 0) == null)
				{
					Center = new CCPoint(Room.GetWidth() - width / 2, Center.Y);
				}
			}

			DHObject m = MoveToSurface(minz);
			// Rise subtracted inside MoveToSurface is added back afterwards.
			if ((float)NumberValue("rise") != 0)
			{
				Center = new CCPoint(Center.X, Center.Y + (float)NumberValue("rise"));
			}
			OnSurface = m;
			return m;
		}

		public string CurrentImageFile()
		{
			// The base file can be overridden by a per-state entry, which can in turn be
			// overridden by a state+position_state entry. ObjectMarker marks a missing entry.
			string file = StringValue("image_file") ?? StringValue(StringResources.ReadResourceString(5206));
			var images = values["dic_images"] as Storage.PropertyBag;
			if (images == null) return file;

			object current = images[state];
			if (!(current is Attachments.ObjectMarker))
				file = current.ToString();

			object positioned = images[state + position_state];
			if (!(positioned is Attachments.ObjectMarker))
				return positioned.ToString();

			return file;
		}

		public string CurrentOverlayImageFile()
		{
			// Same precedence as CurrentImageFile, applied to overlay keys.
			string file = StringValue("overlay_image_file");
			var images = values["overlay_dic_images"] as Storage.PropertyBag;
			if (images == null) return file;

			object current = images[state];
			if (!(current is Attachments.ObjectMarker))
				file = current.ToString();

			object positioned = images[state + position_state];
			if (!(positioned is Attachments.ObjectMarker))
				return positioned.ToString();

			return file;
		}

		public bool HasInteraction() { return interactions.Count > 0; }
		public bool HasPart(string part) { return GetRectFor(part) != null; }

		public RectValue GetRectFor(string part)
		{
			RectValue Rd;
			if (parts.TryGetValue(part, out Rd) == false) return null;
			return Rd;
		}

		public RectValue GetRectForFetcher(string part, bool fetcher)
		{
			// The fetcher flag reads defaultparts instead of parts.
			if (fetcher == false) return GetRectFor(part);
			if (defaultparts.TryGetValue(part, out RectValue Rd) == false) return null;
			return Rd;
		}

		public DHObject GetObjectOn(string part)
		{
			if (holding == null) return null;

			object o = holding.ObjectForKey(part);
			// For a list slot, only its first element is returned.
			if (o is Collections2.ObjectList)
			{
				return (DHObject)((Collections2.ObjectList)o)[0];
			}
			if (o is DHObject)
			{
				return (DHObject)o;
			}
			return null;
		}

		public Conversion.ObjectItem GetObjectsOn(string part)
		{
			if (holding != null)
			{
				Conversion.ObjectItem o = holding.ObjectForKey(part);
				if (o is Collections2.ObjectList)
				{
					return (Collections2.ObjectList)o;
				}
				if (o is DHObject)
				{
					return o;
				}
			}

			// An empty list is returned instead of null.
			return new Collections2.ObjectList(new Conversion.ObjectItem[] { });
		}

		/// <summary>
		/// Depth-first: each held object is followed by everything it holds in turn.
		/// </summary>
		public List<DHObject> AllHeldObjects()
		{
			List<DHObject> objs = new List<DHObject>();
			if (holding == null) return objs;

			foreach (string k in holding.Keys)
			{
				object o = holding.ObjectForKey(k);
				if (o is DHObject)
				{
					objs.Add((DHObject)o);
					objs.AddRange(((DHObject)o).AllHeldObjects());
				}
				else if (o is Collections2.ObjectList)
				{
					foreach (DHObject oo in (Collections2.ObjectList)o)
					{
						objs.Add(oo);
						objs.AddRange(oo.AllHeldObjects());
					}
				}
			}

			return objs;
		}

		public List<DHObject> AllWornObjects()
		{
			List<DHObject> objs = new List<DHObject>();
			if (Wearing == null) return objs;

			foreach (string k in Wearing.Keys)
			{
				// Only directly worn objects are returned; what they hold or wear is not included.
				objs.Add((DHObject)Wearing[k]);
			}

			return objs;
		}
	}
}
