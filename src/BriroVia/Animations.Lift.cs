/*
 * Runs a two-floor lift whose shared state sits on one cached controller object, found through
 * each view's object string. Call_lift and Lift_change_floor close the doors, set a flag and a
 * direction marker, and schedule Lift_move with a DelayedCallback. Lift_move flips the 0/1 floor
 * value and carries movable objects on the platform from the origin room to the destination room.
 * It then clears the flag and schedules Lift_open_door two seconds later. Lift_doors eases two
 * door panels using the frame delta time, and the signal methods blink arrows from the marker and
 * the wall clock.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using Behaviors;
using CocosSharp;
using DelayedCallbacks;
using ExtensionMethods;
using Levels;
using Nb4W4rDicAHvwKk6dq7;
using Timing;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Handles a call from a floor: the lift either travels toward the caller or, if it is
		/// already on that floor, opens its doors.
		/// </summary>
		public static void Call_lift(ObjectView cv)
		{
			DHObject dhobject = DeviceEnvironment.GetCachedObject2(cv.Object.String(StringResources.ReadResourceString(20864)));
			// While this flag is set, the lift is between Lift_move and Lift_open_door, so calls
			// are ignored.
			if (dhobject.Bool(StringResources.ReadResourceString(5902)))
			{
				return;
			}
			int num = (int)dhobject.Value(StringResources.ReadResourceString(5058));
			// The lift's 0/1 floor value is compared with the floor stored on the calling view's
			// object.
			if (num != cv.Object.Value(StringResources.ReadResourceString(21036)))
			{
				if (dhobject.Bool(StringResources.ReadResourceString(21058)))
				{
					return;
				}
				// Setting the flag first makes repeated calls return early until Lift_move clears
				// it.
				dhobject.BoolValue(StringResources.ReadResourceString(21058), true);
				dhobject.BoolValue(StringResources.ReadResourceString(20980), false);
				// A nonzero calling floor picks one marker string, and floor 0 picks the other;
				// the signal methods read this marker.
				if (cv.Object.Value(StringResources.ReadResourceString(21036)) != 0f)
				{
					dhobject.StringValue(StringResources.ReadResourceString(21088), StringResources.ReadResourceString(21152));
				}
				else
				{
					dhobject.StringValue(StringResources.ReadResourceString(21088), StringResources.ReadResourceString(21140));
				}
				// Lift_move runs after a 2 second delay and returns without moving if the flag was
				// cleared in the meantime.
				new DelayedCallback<DHObject>(new Action<DHObject>(Animations.Lift_move), dhobject, 2f);
				return;
			}
			// On the lift's own floor, the pending state and marker are reset instead.
			dhobject.BoolValue(StringResources.ReadResourceString(21058), false);
			dhobject.StringValue(StringResources.ReadResourceString(21088), "");
			dhobject.BoolValue(StringResources.ReadResourceString(5902), false);
			// The effect and sound play only when the doors go from closed to open, not on every
			// repeated call.
			if (!dhobject.Bool(StringResources.ReadResourceString(20980)))
			{
				cv.RoomView.GetOrCreateEffect(StringResources.ReadResourceString(21110), false);
				ObjectView objectByName = cv.RoomView.FindObjectViewByName(StringResources.ReadResourceString(20888));
				objectByName.StopSound();
				objectByName.PlaySound();
			}
			dhobject.BoolValue(StringResources.ReadResourceString(20980), true);
		}

		/// <summary>
		/// Moves both door panels a fraction of their remaining distance on each call, scaled by
		/// elapsed time.
		/// </summary>
		public static void Lift_doors(ObjectView v)
		{
			DHObject dhobject = DeviceEnvironment.GetCachedObject2(v.Object.String(StringResources.ReadResourceString(20864)));
			bool doorsOpen = dhobject.Bool(StringResources.ReadResourceString(20980));
			ObjectView objectByName = v.RoomView.FindObjectViewByName(StringResources.ReadResourceString(20888));
			// The doors are treated as open only when the viewed room is the floor the lift is on.
			if (doorsOpen)
			{
				int currentFloor = (int)dhobject.Value(StringResources.ReadResourceString(5058));
				DeviceEnvironment environment = DeviceEnvironment.GetInstance();
				Room2 lowerFloor = environment.FindFloorByLevel((int)dhobject.Value(StringResources.ReadResourceString(21000)), (int)dhobject.Value(StringResources.ReadResourceString(21018)));
				// A view of the lower-floor room counts as floor 0, and any other view counts as
				// floor 1.
				int viewedFloor = v.RoomView.Target != lowerFloor ? 1 : 0;
				if (currentFloor != viewedFloor)
				{
					doorsOpen = false;
				}
			}
			ObjectView objectByName2 = v.RoomView.FindObjectViewByName(StringResources.ReadResourceString(20914));
			// Open moves the first panel to minus half its width, and closed moves it to plus half
			// its width.
			float target = doorsOpen ? (-objectByName2.Object.Width / 2f) : (objectByName2.Object.Width / 2f);
			float num2 = objectByName2.Object.Center.X;
			// The step is 1/80 of the remaining gap: with the panel at 50 and the target at -50,
			// the step is -1.25.
			float step = (target - num2) / 80f;
			// Steps under 1 in size are quadrupled, so a gap of 40 gives 0.5 * 4 = 2, which keeps
			// the final approach from crawling.
			if (Math.Abs(step) < 1d)
			{
				step *= 4f;
			}
			// The render texture stays on while a panel is still moving or the doors are open.
			objectByName.SetUsesRenderTexture(step != 0f | doorsOpen);
			// The step is scaled to a 20 ms frame, so a 40 ms frame moves twice as far.
			float num = (float)GameClock.GetDeltaTime() / 0.02f;
			num2 += step * num;
			objectByName2.Object.Center = new CCPoint(num2, objectByName2.Object.Center.Y);
			objectByName2.SetLogicalPosition(objectByName2.Object.Center);
			ObjectView objectByName3 = objectByName2.RoomView.FindObjectViewByName(StringResources.ReadResourceString(20946));
			// The second panel's target is measured from the first panel's width, adding 1.5 of
			// its own widths when open and half when closed.
			target = doorsOpen ? (objectByName2.Object.Width + 1.5f * objectByName3.Object.Width) : (objectByName2.Object.Width + objectByName3.Object.Width / 2f);
			num2 = objectByName3.Object.Center.X;
			step = (target - num2) / 80f;
			if (Math.Abs(step) < 1d)
			{
				step *= 4f;
			}
			num = (float)GameClock.GetDeltaTime() / 0.02f;
			num2 += step * num;
			objectByName3.Object.Center = new CCPoint(num2, objectByName3.Object.Center.Y);
			objectByName3.SetLogicalPosition(objectByName3.Object.Center);
		}

		/// <summary>
		/// Handles a lift button: it closes the doors and schedules travel unless a move is already
		/// pending.
		/// </summary>
		public static void Lift_change_floor(ObjectView button)
		{
			DHObject dhobject = DeviceEnvironment.GetCachedObject2(button.Object.String(StringResources.ReadResourceString(20864)));
			if (dhobject.Bool(StringResources.ReadResourceString(21058)))
			{
				return;
			}
			dhobject.BoolValue(StringResources.ReadResourceString(21058), true);
			dhobject.BoolValue(StringResources.ReadResourceString(20980), false);
			// A button value of 1 selects the same marker that Call_lift uses for a call from
			// floor 0.
			if (button.Object.Value(StringResources.ReadResourceString(5058)) == 1f)
			{
				dhobject.StringValue(StringResources.ReadResourceString(21088), StringResources.ReadResourceString(21140));
			}
			else
			{
				dhobject.StringValue(StringResources.ReadResourceString(21088), StringResources.ReadResourceString(21152));
			}
			// Whether the touch was local is stored on the controller next to the travel state.
			dhobject.BoolValue(StringResources.ReadResourceString(21160), button.MPCisLocalTouch);
			// A button press waits 4 seconds before moving, while a floor call waits 2.
			new DelayedCallback<DHObject>(new Action<DHObject>(Animations.Lift_move), dhobject, 4f);
			ObjectView objectView = button.RoomView.FindObjectViewByName(StringResources.ReadResourceString(20888));
			objectView.StopSound();
			objectView.PlaySound();
		}

		/// <summary>
		/// Performs the floor change, moving the lift's contents and possibly the player's room.
		/// </summary>
		public static void Lift_move(DHObject liftController)
		{
			// A cleared flag means the pending travel was cancelled, so nothing moves.
			if (!liftController.Bool(StringResources.ReadResourceString(21058)))
			{
				return;
			}
			liftController.BoolValue(StringResources.ReadResourceString(5902), true);
			DeviceEnvironment environment = DeviceEnvironment.GetInstance();
			Room2 lowerFloor = environment.FindFloorByLevel((int)liftController.Value(StringResources.ReadResourceString(21000)), (int)liftController.Value(StringResources.ReadResourceString(21018)));
			Room2 upperFloor = environment.FindFloorByLevel((int)liftController.Value(StringResources.ReadResourceString(21184)), (int)liftController.Value(StringResources.ReadResourceString(21202)));
			int num5 = (int)liftController.Value(StringResources.ReadResourceString(5058));
			// Origin is read before the toggle and destination after it: from floor 0, origin is
			// lower, the value becomes 1, and destination is upper.
			Room2 origin = (num5 == 0) ? lowerFloor : upperFloor;
			num5 = 1 - num5;
			liftController.ValueValue(StringResources.ReadResourceString(5058), (double)num5);
			Room2 destination = (num5 == 0) ? lowerFloor : upperFloor;
			DHObject dhobject = liftController.Room.FindObjectByName(StringResources.ReadResourceString(21220));
			// The named object's left and right edges and top edge bound the area whose objects
			// ride along.
			float num = dhobject.Center.X - dhobject.Width / 2f;
			float num2 = dhobject.Center.X + dhobject.Width / 2f;
			float num3 = dhobject.Center.Y + dhobject.Height / 2f;
			// A copy is enumerated, so the loop is unaffected if MoveObjectTo changes
			// origin.Objects.
			foreach (DHObject dhobject2 in new List<DHObject>(origin.Objects))
			{
				if (dhobject2.Movable && dhobject2.SurfaceElevation <= num3 && dhobject2.Center.X >= num && dhobject2.Center.X <= num2)
				{
					origin.MoveObjectTo(dhobject2, destination);
				}
			}
			// A player viewing the destination sees the arrivals after the views refresh and
			// redraw.
			if (DeviceEnvironment.Options.CurrentRoom.Target == destination)
			{
				DeviceEnvironment.Options.CurrentRoom.UpdateObjectViews();
				ObjectPager.Instance.RequestRedraw();
			}
			// A player viewing the origin is moved to the destination room with the lift.
			if (DeviceEnvironment.Options.CurrentRoom.Target == origin)
			{
				DeviceEnvironment.Options.PlaceTileAt(destination, 0, false);
			}
			// Clearing the flag lets new calls and button presses schedule travel again.
			liftController.BoolValue(StringResources.ReadResourceString(21058), false);
			new DelayedCallback<DHObject>(new Action<DHObject>(Animations.Lift_open_door), liftController, 2f);
		}

		/// <summary>
		/// Finishes travel by opening the doors and clearing the marker and the flag that Lift_move
		/// set.
		/// </summary>
		public static void Lift_open_door(DHObject liftController)
		{
			liftController.BoolValue(StringResources.ReadResourceString(20980), true);
			liftController.StringValue(StringResources.ReadResourceString(21088), "");
			liftController.BoolValue(StringResources.ReadResourceString(5902), false);
			DeviceEnvironment.Options.CurrentRoom.GetOrCreateEffect(StringResources.ReadResourceString(21110), false);
			ObjectView objectByName = DeviceEnvironment.Options.CurrentRoom.FindObjectViewByName(StringResources.ReadResourceString(20888));
			// The current room may not contain the sound object, so it is looked up and
			// null-checked.
			if (objectByName != null)
			{
				objectByName.StopSound();
				objectByName.PlaySound();
			}
		}

		/// <summary>
		/// Shows this arrow only while the doors are closed and the marker matches one value,
		/// blinking it by the clock.
		/// </summary>
		public static void Lift_signal_down(ObjectView arrow)
		{
			DHObject dhobject = DeviceEnvironment.GetCachedObject2(arrow.Object.String(StringResources.ReadResourceString(20864)));
			if (dhobject.Bool(StringResources.ReadResourceString(20980)) || !dhobject.String(StringResources.ReadResourceString(21088)).IsEqualToString(StringResources.ReadResourceString(21140)))
			{
				arrow.SetIsHidden(true);
				return;
			}
			DateTime utcNow = DateTime.UtcNow;
			// The arrow is visible for milliseconds 0 to 400 of each second and hidden for the
			// rest.
			if (utcNow.Millisecond <= 400)
			{
				arrow.SetIsHidden(false);
				return;
			}
			arrow.SetIsHidden(true);
		}

		/// <summary>
		/// Blinks an arrow for any non-null marker while the doors are closed, using the phase
		/// opposite to Lift_signal_down.
		/// </summary>
		public static void Lift_signal(ObjectView arrow)
		{
			DHObject dhobject = DeviceEnvironment.GetCachedObject2(arrow.Object.String(StringResources.ReadResourceString(20864)));
			if (dhobject.Bool(StringResources.ReadResourceString(20980)) || dhobject.String(StringResources.ReadResourceString(21088)) == null)
			{
				arrow.SetIsHidden(true);
				return;
			}
			// Arrows whose own value is 0 are hidden for one marker, and arrows whose value is 1
			// are hidden for the other.
			if (dhobject.String(StringResources.ReadResourceString(21088)).IsEqualToString(StringResources.ReadResourceString(21152)) && arrow.Object.Value(StringResources.ReadResourceString(5058)) == 0f)
			{
				arrow.SetIsHidden(true);
				return;
			}
			if (dhobject.String(StringResources.ReadResourceString(21088)).IsEqualToString(StringResources.ReadResourceString(21140)) && arrow.Object.Value(StringResources.ReadResourceString(5058)) == 1f)
			{
				arrow.SetIsHidden(true);
				return;
			}
			DateTime utcNow = DateTime.UtcNow;
			// This arrow is hidden for milliseconds 0 to 400 and shown for the rest of each
			// second.
			if (utcNow.Millisecond <= 400)
			{
				arrow.SetIsHidden(true);
				return;
			}
			arrow.SetIsHidden(false);
		}
	}
}
