/*
 * Static handlers act on objects in a room scene: each takes an ObjectView and changes its object,
 * its view, its parent or other views in the room. Most look up objects and views by
 * resource-string keys, and several return early when the object is not held or its parent does
 * not match. Init_lollipops keeps a container stocked with random copies of template objects.
 * Take_lollipop calls it after a lollipop is taken, then trims the lowest-keyed matching objects
 * in the room. Sit_person defers itself once through a DelayedCallback before seating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriroVia;
using CocosSharp;
using ExtensionMethods;
using AppUtilities;
using App.Particles.Spark;
using App.Sync;
using Collections2;
using DelayedCallbacks;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Timing;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class Animations
	{
		/// <summary>
		/// Acts only when the cup is held by a parent view whose object name matches; it then
		/// resets the rotation, plays the parent's sound, re-enables touch on one earlier object
		/// and runs the cup's animator.
		/// </summary>
		public static void Take_cup(ObjectView cup)
		{
			if (!cup.Object.Held)
			{
				return;
			}
			var view = (ObjectView)cup.Parent;
			if (!view.Object.Name.IsEqualToString(ResourceStrings.ReadResourceString(20438)))
			{
				return;
			}
			cup.SetRotationAngle(0f);
			((ObjectView)cup.Parent).PlaySound();
			var dHObject = view.Object;
			// Moving objects are removed from a copy, not from the list being enumerated.
			var list = ((ObjectList)dHObject.GetObjectsOn(ResourceStrings.ReadResourceString(20078))).Copy();
			using (var enumerator = ((ObjectList)dHObject.GetObjectsOn(ResourceStrings.ReadResourceString(20078))).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DHObject current = (DHObject)enumerator.Current;
					if (current.Moving)
					{
						list.Remove(current);
					}
				}
			}
			// The flag stays true unless the first remaining object's view is hidden; a hidden
			// first entry is skipped, so two objects are needed instead of one.
			bool flag = true;
			if (list.Count > 0)
			{
				DHObject item2 = list[0] as DHObject;
				ObjectView firstView = ((ObjectView)cup.Parent).FindObjectView(item2);
				if (firstView.GetIsHidden())
				{
					flag = false;
				}
			}
			int count = list.Count;
			if (count < (flag ? 1 : 2))
			{
				return;
			}
			ObjectView objectView = null;
			// Walks from the first visible entry up to the cup and keeps the last view before it;
			// with entries A, B, cup and A visible, B's view gets touch enabled. If the cup is
			// first, no view does.
			for (int i = flag ? 0 : 1; i < list.Count; i++)
			{
				DHObject item = list[i] as DHObject;
				if (item == cup.Object)
				{
					break;
				}
				objectView = view.FindObjectView(item);
			}
			if (objectView != null)
			{
				objectView.SetTouchEnabled(true);
			}
			GameClock.GetInstance().RunAnimator(cup, cup.Object.Animator_method);
		}

		/// <summary>
		/// Picks a pair of named views for Interactions.Hold_on_tray and Hold_tray, falling back to
		/// a second and then a third pair when the first tray view is already held.
		/// </summary>
		public static void Setup_finished_tray(ObjectView holder)
		{
			ObjectView objView2 = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20462));
			ObjectView objView = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20476));
			if (objView2 == null || objView == null)
			{
				return;
			}
			if (objView2.Object.Held)
			{
				objView2 = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20510));
				objView = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20524));
				// When the second candidate exists and is free, a further named view is placed on
				// it before the shared calls below; otherwise the third pair replaces both.
				if (objView2 != null && !objView2.Object.Held)
				{
					ObjectView objView3 = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20606));
					Interactions.Hold_on_tray(objView3, objView2);
				}
				else
				{
					objView2 = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20558));
					objView = holder.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20572));
				}
			}
			Interactions.Hold_on_tray(objView, objView2);
			Interactions.Hold_tray(objView2, holder);
		}

		/// <summary>
		/// Hides every template object on the view and disables touch on it, then adds random
		/// copies to a second slot until that slot holds eight.
		/// </summary>
		public static void Init_lollipops(ObjectView view)
		{
			ObjectList list = view.Object.GetObjectsOn(ResourceStrings.ReadResourceString(20294)) as ObjectList;
			// Without templates there is nothing to copy, and the modulo below would divide by
			// zero.
			if (list.Count == 0)
			{
				return;
			}
			for (int i = 0; i < list.Count; i++)
			{
				DHObject dHObject = list[i] as DHObject;
				ObjectView objectView3 = view.FindObjectView(dHObject);
				objectView3.SetIsHidden(true);
				objectView3.SetTouchEnabled(false);
			}
			ObjectList list2 = view.Object.GetObjectsOn(ResourceStrings.ReadResourceString(16428)) as ObjectList;
			int num = list2.Count;
			// Counting starts from the current slot size, so five existing entries mean three
			// copies are added.
			while (num < 8)
			{
				DHObject value = list[AppHelper.NextRandomValue() % list.Count] as DHObject;
				DHObject dHObject2 = value.Copy();
				ObjectView objectView4 = new ObjectView(dHObject2);
				view.Hold(objectView4, ResourceStrings.ReadResourceString(16428));
				// The x position is half the view's width plus (random % 20) - 10, and the y
				// position starts at -20.
				objectView4.Object.Center = new CCPoint(view.Object.Width / 2f + AppHelper.NextRandomValue() % 20 - 10f, -20f);
				objectView4.SetLogicalPosition(objectView4.Object.Center);
				dHObject2.Position_state = ResourceStrings.ReadResourceString(19354);
				objectView4.UpdateImage();
				num++;
			}
		}

		public static void Take_lollipop(ObjectView item)
		{
			if (!item.Object.Held)
			{
				return;
			}
			ObjectView objectView = (ObjectView)item.Parent;
			if (!objectView.Object.IsType(ResourceStrings.ReadResourceString(16428)))
			{
				return;
			}
			item.Object.StartMoving();
			item.RoomView.GetOrCreateEffect(item.Object.String(ResourceStrings.ReadResourceString(20266)), false);
			Init_lollipops((ObjectView)item.Parent);
			// All room objects of this type, sorted by the shared game key so the lowest keys are
			// trimmed first.
			List<DHObject> list = (from e in (IEnumerable<DHObject>)item.RoomView.Target.FindAllByType(ResourceStrings.ReadResourceString(20620))
				orderby SortKeys.Shared.GameKey2(e)
				select e).ToList();
			// Trims the list to 15, so 18 found means the first three go. Objects without a view
			// are destroyed at once, and the rest go through a 0.5 animation with
			// LollipopAnimation's callbacks.
			while (list.Count > 15)
			{
				var d = new LollipopAnimation();
				DHObject first = list[0];
				d.view = item.RoomView.FindObjectViewByObject(first);
				if (d.view == null)
				{
					first.Destroy();
				}
				else
				{
					ViewSprite.RunAnimationWithCallback(0.5, d.FadeOutAndDestroy, d.DestroyView);
				}
				list.RemoveAt(0);
			}
		}

		/// <summary>
		/// Holds the object in the view named by one of its own string properties. The boolean set
		/// afterwards stops later calls from holding it again.
		/// </summary>
		public static void Start_in_locker(ObjectView thing)
		{
			ObjectView objectView = thing.RoomView.FindObjectViewByName(thing.Object.String(ResourceStrings.ReadResourceString(20640)));
			if (objectView != null && !thing.Object.Bool(ResourceStrings.ReadResourceString(20656)))
			{
				objectView.Hold(thing, ResourceStrings.ReadResourceString(20694));
				thing.Object.BoolValue(ResourceStrings.ReadResourceString(20656), true);
			}
		}

		public static void Sit_person(ObjectView seat)
		{
			var roomView = seat.RoomView;
			ObjectView objectView = null;
			if (roomView != null)
			{
				objectView = roomView.FindObjectViewByName(seat.Object.String(ResourceStrings.ReadResourceString(20724)));
			}
			if (objectView == null)
			{
				return;
			}
			// The first call only sets this flag and calls itself again after 0.1 seconds. A later
			// call seats the person, and a second flag stops any further seating.
			if (!objectView.Object.Bool(ResourceStrings.ReadResourceString(20748)))
			{
				objectView.Object.BoolValue(ResourceStrings.ReadResourceString(20748), true);
				new DelayedCallback<ObjectView>(Sit_person, seat, 0.1f);
				return;
			}
			if (objectView.Object.Bool(ResourceStrings.ReadResourceString(20784)))
			{
				return;
			}
			objectView.Sit(seat);
			objectView.Object.BoolValue(ResourceStrings.ReadResourceString(20784), true);
		}

		/// <summary>
		/// Starts listening on the microphone. When the recorder is not ready, it stores the last
		/// recording's duration and timestamps on the mic object, changes its state and redraws it.
		/// </summary>
		public static void Record_announcement(ObjectView mic)
		{
			DeviceEnvironment audioRecorder = DeviceEnvironment.GetInstance();
			audioRecorder.ListenMicrophone();
			if (audioRecorder.IsReady)
			{
				return;
			}
			mic.Object.ValueValue(ResourceStrings.ReadResourceString(20816), audioRecorder.getLastRecordingDuration());
			mic.Object.ObjectValue(ResourceStrings.ReadResourceString(20830), DateTime.UtcNow);
			mic.Object.ObjectValue(ResourceStrings.ReadResourceString(20830), DateTime.UtcNow.AddSeconds(0.5));
			mic.Object.State = ResourceStrings.ReadResourceString(12184);
			mic.UpdateImage();
		}

		/// <summary>
		/// Adds a particle emitter only when no subview already is one, so repeated calls don't
		/// stack emitters.
		/// </summary>
		public static void Drinking_fountain_init(ObjectView view)
		{
			ParticleEmitter particleEmitter = null;
			foreach (object subview in view.GetSubviews())
			{
				if (subview is ParticleEmitter)
				{
					particleEmitter = (ParticleEmitter)subview;
				}
			}
			if (particleEmitter == null)
			{
				particleEmitter = new ParticleEmitter(view.GetContentBounds());
				view.AddSubview(particleEmitter);
				// Particles start at x 1, five units below the top of the content bounds.
				particleEmitter.StartAtParticle(new CCPoint(1f, view.GetContentBounds().Size.Height - 5f), typeof(SparkView), 20, 0.5f, ResourceStrings.ReadResourceString(14436));
			}
		}

		public static void Nothing(ObjectView view)
		{
		}

		public static void Reverse(ObjectView view)
		{
			// A negative x scale mirrors the view horizontally.
			view.ScaleX = -1f;
		}
	}
}
