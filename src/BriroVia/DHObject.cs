/*
 * Holds a scene object's state: its room, position and bounding rectangle, hold and surface links,
 * behaviour flags and several property bags. The setters for Moving, Open, Center, OverFetcher and
 * State call StoreState before writing the new value. All of them except Moving then pass the
 * object to ObjectHandlers.ProcessDHObject. Objects link into chains through held_by, and
 * SurfaceElevation and HitPriority walk such a chain. Setting Center keeps rect, BottomY and TopY
 * in step with width and height.
 */
using System.Collections.Generic;
using CocosSharp;
using Serilog;
using System;
using Android.Renderscripts;
using Android.Graphics;
using ExtensionMethods;
using Actions;
using Frames;
using Levels;
using Notification;
using BriroVia.Wrappers;
using PropertyBag = Storage.PropertyBag;

namespace BriroVia
{
	partial class DHObject : Conversion.ObjectItem
	{
		public Room2 Room
		{
			get { return _room; }
			// The room is always stored, but originalRoomId takes only the Priority of the first
			// non-null room. Zero means unset, so a room whose Priority is 0 leaves it open for a
			// later assignment.
			set
			{
				_room = value;
				if (originalRoomId == 0)
				{
					if (value != null)
						originalRoomId = value.Priority;
				}
			}
		}

		protected Room2 _room;

		protected int originalRoomX;
		protected int originalRoomY;

		protected bool movable;
		protected bool surface;
		protected bool stackable;
		protected bool holdable;

		public bool changed;

		public bool door;
		public bool open;

		protected bool initialisingFlag;
		public int Tempid;
		public int ObjectId;
		public int Copyofid;
		private int originalRoomId;
		protected string _initHeldByUid;
		protected string _initHeldWhere;
		protected CCPoint _initHeldPos;
		private static object debugdoodah;
		protected Dictionary<string, object> tempvalues;
		private float hitPriority;
		private string position_state;
		private string drop_position_state;
		private string state;
		private bool _destroyed;
		private int objectSyncVal;
		private string pendingState;

		private string uuidValue;

		public string Uuid {
		  set {
				uuidValue = value;
		  } get {
			  return uuidValue;
		  }
		}

		protected PropertyBag values;
		protected PropertyBag startValues;
		public PropertyBag GetStartValues()
		{
			// Hands out the result of startValues.Copy() instead of the stored bag itself.
			return startValues.Copy();
		}

		private PropertyBag lastStateValues;
		public PropertyBag LastStateDictionary { get { return lastStateValues; } private set { lastStateValues = value; } }
		public HashSet<string> DirtyValues { get; private set; }
		public HashSet<string> DirtyValuesSave { get; private set; }

		private bool newObjectFlag;
		public bool newObject { get { return newObjectFlag; } set { newObjectFlag = value; } }

		protected string name;
		protected string soundFile;
		protected string imageFile;
		protected PropertyBag types;
		protected List<ConfigData> interactions;

		public string animation_name;

		public string Animator_method
		{
			get
			{

				return StringValue("animator_method");
			}
		}

		private SpriteCache imageState;
		public SpriteCache Image { get { return imageState; } private set { imageState = value; } }

		public bool Movable { get { return movable; } }
		public bool Surface { get { return surface; } }
		public bool Stackable { get { return stackable; } }

		protected float vector_x;
		protected float vector_y;
		protected float vector_squared;

		/// <summary>
		/// The getter returns the object's own Depth when nothing holds it. Otherwise it walks
		/// held_by to the outermost holder and returns that holder's "flying" number if it is
		/// nonzero, else the holder's Depth. For example, a cup on a tray carried by a player with
		/// flying 0 and Depth 5 reports 5. The setter writes only Depth, so a held object reads
		/// back its holder's value, not the one just set.
		/// </summary>
		protected float Depth; public float SurfaceElevation {
		get {
				var holder = held_by;
				if (holder == null) return Depth; else
				{
					while (holder.held_by != null)
					{
						holder = holder.held_by;
					}
					if (holder.NumberValue("flying") != 0)
						return (float)holder.NumberValue("flying"); else return holder.Depth;

				}
		} set {
				Depth = value;
		  }
		}
		protected float theta;

		protected DateTime? MPCtime;

		protected CGRect rect;
		protected CCPoint center;
		protected float ground_position;

		protected CCPoint originalCenter;

		/// <summary>
		/// A held object ranks above its holder chain. h starts at 1 and gains one per holder. Held
		/// by A, which is held by B, h becomes 3, giving hitPriority + 3.
		/// </summary>
		public float HitPriority
		{
			get
			{
				if (held_by == null)
					return hitPriority;

				int h = 1;
				var x = held_by;
				while (x != null)
				{
					h++;
					x = x.held_by;
				}
				return hitPriority + h;
			}
			set
			{
				hitPriority = value;
			}
		}

		protected List<Collections2.ObjectList> positionTrail;

		protected bool positionTrailFlag;
		protected double positionTrailSpeed;
		protected Motion.MotionVector positionTrailVector;

	    protected float width, height;

	    protected bool moving;
		protected bool overFetcher;

		public bool Moving
		{
			set
			{
				// Returns early for an unchanged value, so StoreState runs only on a real change.
				if (moving == value) return;
				StoreState();
				moving = value;
			}
			get
			{
				return moving;
			}
		}

		protected PropertyBag holding;
		protected IDictionary<string, RectValue> parts;
		protected IDictionary<string, RectValue> defaultparts;

		private bool hiddenFlag;
		public bool Hidden { get { return hiddenFlag; } set { hiddenFlag = value; } }

		private DHObject heldByObject;

		/// <summary>
		/// This setter only assigns the field; it does not call StoreState or ProcessDHObject.
		/// </summary>
		public DHObject held_by
		{
			get { return heldByObject; }
			set
			{
				 heldByObject = value;
			}
		}
		public DHObject Held_by { get { return held_by; } set { held_by = value; } }

		public bool Open
		{
			get { return open; }
			set
			{
				if (value == open) return;
				// StoreState runs before open changes, so the stored state holds the previous
				// value.
				StoreState();
				open = value;
				ObjectHandlers.ProcessDHObject(this);
			}
		}

		public CGRect Rect { get { return rect; } }

		private DHObject onSurfaceObject;
		public DHObject OnSurface { get { return onSurfaceObject; } set { onSurfaceObject = value; } }

		private float bottomYValue;
		public float BottomY { get { return bottomYValue; } private set { bottomYValue = value; } }

		private float topYValue;
		public float TopY { get { return topYValue; } private set { topYValue = value; } }

		public string SoundFile { get { return soundFile; } }

		public string ImageFile { get { return imageFile; } }

		public CCPoint Center
		{
			get { return center; }
			set
			{
				// The rect is rebuilt around the new center using the current width and height.
				// For center (100,50) at 20x10, the origin is (90,45), BottomY is GetMaxY = 55 and
				// TopY is GetMinY = 45.
				if (value.Equals(center)) return;
				StoreState();
				center = value;
				rect = CGRect.Make(center.X - width / 2, center.Y - height / 2, width, height);
				BottomY = CGRect.GetMaxY(rect);
				TopY = CGRect.GetMinY(rect);
				ObjectHandlers.ProcessDHObject(this);
			}
		}
		public float Width { get { return width; } }
		public float Height { get { return height; } }
		public string Name { get { return name; } }

		private string uidValue;
		public string Uid { get { return uidValue; } private set { uidValue = value; } }

		public List<ConfigData> Interactions
		{
			get
			{
				return interactions;
			}
		}
		public bool Holdable { get { return holdable; } }

		public PropertyBag Holding
		{
			get { return holding; }
		}

		private bool hatFlag;
		private bool glassesFlag;
		public bool Hat { get { return hatFlag; } private set { hatFlag = value; } }
		public bool Glasses { get { return glassesFlag; } private set { glassesFlag = value; } }

		public bool OverFetcher
		{
			get { return overFetcher; }
			// There is no equality check, so StoreState and ProcessDHObject run on every
			// assignment. For a "player" the value is also pushed to the object from
			// GetObjectOn("cub"), whose own setter repeats these steps.
			set
			{
				StoreState();
				overFetcher = value;
				if (IsType("player"))
				{
					var foo = GetObjectOn("cub");
					if (foo != null)
						foo.OverFetcher = value;
				}
				ObjectHandlers.ProcessDHObject(this);
			}
		}

		private float rotationValue;

		public float Vector_x { get { return vector_x; } set { vector_x = value; } }
		public float Vector_y { get { return vector_y; } set { vector_y = value; } }
		public float Rotation { get { return rotationValue; } set { rotationValue = value; } }
		/// <summary>
		/// The getter recomputes the squared length from vector_x and vector_y. The setter writes
		/// vector_squared, which this getter never reads.
		/// </summary>
		public float Vector_squared { get { return vector_x * vector_x + vector_y * vector_y; } set { vector_squared = value; } }

		private PropertyBag wearingValues;
		public PropertyBag Wearing { get { return wearingValues; } private set { wearingValues = value; } }

		private bool needsFetcherFlag;
		public bool NeedsFetcherUpdate { get { return needsFetcherFlag; } set { needsFetcherFlag = value; } }

		public string State
		{
			get { return state; }
			set
			{
				// An equal string, as judged by IsEqualToString, returns before StoreState.
				// Otherwise the stored value is value.Copy().
				if (value.IsEqualToString(State)) return;
				StoreState();
				state = value.Copy();
				ObjectHandlers.ProcessDHObject(this);
			}
		}
	}
}
