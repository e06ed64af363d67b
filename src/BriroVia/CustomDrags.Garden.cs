/*
 * Touch handlers for garden objects, each taking a TouchHandler and branching on its phase; all
 * three always return true. Wheel turns the touched view's angle toward the finger and keeps the
 * running angle, the last angle and a clamped spin delta in the object's numeric values. Carrot
 * and Pick_flower let a downward drag pull an object free once its growth value reaches 0.6, then
 * spawn a reset copy; Pick_flower also trims the oldest flowers when there are more than twenty.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using App.Sync;
using AppUtilities;
using Audio;
using AudioPlayback;
using Effects2;
using Input;
using Nb4W4rDicAHvwKk6dq7;
using Rooms;
using Easing;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia {
	using TouchPhase = global::TouchPhase.TouchPhase;
	internal partial class CustomDrags {
		public static bool Wheel(TouchHandler touch) {
			ObjectView view = (ObjectView)touch.TargetView;
			var obj = view.Object;
			var roomView = view.RoomView;

			// The background sound is created on first touch and muted on every call, whatever the
			// phase.
			SoundEffect2 sound = view.BackgroundSound;
			if (sound == null) sound = view.PlayBackgroundSound(StringTable.ReadResourceString(14562));
			sound.SetVolume(0f);

			if (touch.GetPhase() == TouchPhase.Began) {
				// Zeroes the spin value that Ended later sets to the last clamped delta.
				obj.ValueValue(StringTable.ReadResourceString(11036), 0d);
				var start = view.GetLogicalPosition();
				var finish = touch.GetLocationInView(roomView);
				double X = finish.X - start.X;
				double Y = finish.Y - start.Y;
				// Avoids dividing by zero when the finger is level with the view's position.
				if (Y == 0) Y = 0.00001;
				X /= Y;
				// Angle from the vertical: for dx=10, dy=10, X=1 and Z=-π/4; for dy=-10, X=-1 and
				// Z=π/4+π, so both half-planes are told apart.
				double Z = -System.Math.Atan(X);
				if (Y < 0) Z += System.Math.PI;
				obj.ValueValue(StringTable.ReadResourceString(33676), Z);
			}
			else if (touch.GetPhase() == TouchPhase.Moved) {
				var start = view.GetLogicalPosition();
				var finish = touch.GetLocationInView(roomView);
				double X = finish.X - start.X;
				double Y = finish.Y - start.Y;
				if (Y == 0) Y = 0.00001;
				X /= Y;
				double Z = -System.Math.Atan(X);
				if (Y < 0) Z += System.Math.PI;

				// Delta against the angle stored at Began or the previous Moved, so each step adds
				// only the new turn.
				double dZ = Z - obj.Value(StringTable.ReadResourceString(33676));

				// The running angle takes the unclamped delta; only the stored spin value below is
				// clamped.
				obj.ValueValue(StringTable.ReadResourceString(11022), obj.Value(StringTable.ReadResourceString(11022)) + dZ);
				obj.ValueValue(StringTable.ReadResourceString(33676), Z);

				// Clamps the stored delta to ±0.3 radians, so a delta of 0.5 is stored as 0.3.
				float limit = 0.3f;
				if (dZ > limit) dZ = limit;
				if (dZ < -limit) dZ = -limit;
				obj.ValueValue(StringTable.ReadResourceString(14542), dZ);
				// The running angle is in radians and the view rotation in degrees.
				view.SetRotationAngle((float)(obj.Value(StringTable.ReadResourceString(11022)) * 180 / System.Math.PI));
			}
			else if (touch.GetPhase() == TouchPhase.Ended || touch.GetPhase() == TouchPhase.Cancelled) {
				obj.ValueValue(StringTable.ReadResourceString(11036), (double)obj.Value(StringTable.ReadResourceString(14542)));
			}

			return true;
		}

		public static bool Carrot(TouchHandler touch) {
			var context = new CarrotContext();
			context.View = (ObjectView)touch.TargetView;
			var roomView = context.View.RoomView;
			float dY;

			if (touch.GetPhase() == TouchPhase.Began)
			{
				// Starts the effect only for objects whose growth value is at least 0.6.
				if (context.View.Object.Value(StringTable.ReadResourceString(8220)) >= 0.6)
				{
					roomView.GetOrCreateEffect(StringTable.ReadResourceString(18138), true);
				}
			}
			else if (touch.GetPhase() == TouchPhase.Moved)
			{
				context.Point = touch.GetLocationInView(roomView);
				var current = touch.GetPreviousLocationInView(roomView);
				// A tenth of the vertical finger step; any upward step ends this call without
				// moving the view.
				dY = (context.Point.Y - current.Y) / 10f;
				if (dY > 0f)
				{
					return true;
				}
				if (context.View.Object.Value(StringTable.ReadResourceString(8220)) < 0.6)
				{
					// Below 0.6 the view only jitters sideways around its centre and does not
					// drop.
					dY = 0;
				}
				context.View.SetLogicalPosition(new CCPoint(context.View.Object.Center.X + AppHelper.NextRandomValue() % 4 - 2f, context.View.GetLogicalPosition().Y + dY));
				// Pulls free once the view is more than 40 units below the stored base value plus
				// half its height; for a base of 100 and height 20 that is below Y=70.
				if (context.View.Object.Value(StringTable.ReadResourceString(33702)) + context.View.Object.Height / 2f - context.View.GetLogicalPosition().Y > 40f)
				{
					context.View.Object.StartMoving();
					context.View.Presenter.Index = 200000;
					ViewSprite.RunAnimationCore(0.2, 0d, EaseType.EaseOut, context.Move, null);
					context.View.Object.StringValue(StringTable.ReadResourceString(10788), null);
					context.View.Object.StringValue(StringTable.ReadResourceString(11436), null);
					// Stops the effect started at Began before playing the next one.
					AudioPlayer eatSound = roomView.GetOrCreateEffect(StringTable.ReadResourceString(18138), true);
					if (eatSound != null)
					{
						eatSound.Stop();
					}
					roomView.GetOrCreateEffect(StringTable.ReadResourceString(33720), true);
					context.View.Object.BoolValue(StringTable.ReadResourceString(17426), false);
					DHObject copy = context.View.Object.Copy();
					copy.Reset();
					// The copy starts at 0.3, below the 0.6 that the drag checks, with its
					// timestamp set to now.
					copy.ValueValue(StringTable.ReadResourceString(8220), 0.3);
					copy.ObjectValue(StringTable.ReadResourceString(12420), DateTime.UtcNow);
					roomView.MarkLayoutDirty();
				}
			}
			else if (touch.GetPhase() == TouchPhase.Ended || touch.GetPhase() == TouchPhase.Cancelled)
			{
				AudioPlayer eatSound = roomView.GetOrCreateEffect(StringTable.ReadResourceString(18138), true);
				if (eatSound != null)
				{
					eatSound.Stop();
				}
			}
			return true;
		}

		public static bool Pick_flower(TouchHandler touch) {
			var context = new FlowerContext();
			context.View = (ObjectView)touch.TargetView;
			var roomView = context.View.RoomView;

			if (touch.GetPhase() == TouchPhase.Began) {
				return true;
			}
			else if (touch.GetPhase() == TouchPhase.Moved) {
				context.Point = touch.GetLocationInView(roomView);
				var current = touch.GetPreviousLocationInView(roomView);
				float dY = (context.Point.Y - current.Y) / 10f;
				if (dY > 0f) {
					return true;
				}
				// Same 0.6 gate as Carrot, but the detach distance here is 15 units instead of 40.
				if (context.View.Object.Value(StringTable.ReadResourceString(8220)) < 0.6) {
					dY = 0f;
				}
				context.View.SetLogicalPosition(new CCPoint(context.View.Object.Center.X + AppHelper.NextRandomValue() % 4 - 2f, context.View.GetLogicalPosition().Y + dY));

				if (context.View.Object.Value(StringTable.ReadResourceString(33702)) + context.View.Object.Height / 2f - context.View.GetLogicalPosition().Y > 15f) {
					context.View.Object.StartMoving();
					context.View.Presenter.Index = 200000;
					// Centres the anchor before the detach animation.
					context.View.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.5f));
					ViewSprite.RunAnimationCore(0.2, 0d, EaseType.EaseOut, context.Move, null);
					context.View.Object.StringValue(StringTable.ReadResourceString(10788), null);
					context.View.Object.StringValue(StringTable.ReadResourceString(11436), null);
					roomView.GetOrCreateEffect(StringTable.ReadResourceString(33720), true);
					DHObject src = context.View.Object.Copy();
					src.Reset();
					src.ValueValue(StringTable.ReadResourceString(8220), 0.3);
					src.ObjectValue(StringTable.ReadResourceString(12420), DateTime.UtcNow);
					roomView.RequestRedraw();

					var list = new List<object>(DeviceEnvironment.GetInstance().FindObjectsOfType(StringTable.ReadResourceString(27886)).GetArray());
					// Sorted with DateComparer; beyond twenty items the one at index 1 is removed.
					list.Sort(DateComparer.Default.CompareObjects);
					if (list.Count > 20)
					{
						var holder = new FlowerHolder();
						DHObject dHObject = (DHObject)list[1];
						holder.View = roomView.FindObjectViewByObject(dHObject);
						// With no view on screen the object is destroyed at once; otherwise a
						// half-second animation removes it through the holder's callbacks.
						if (holder.View == null)
						{
							dHObject.Destroy();
						}
						else
						{
							ViewSprite.RunAnimationWithCallback(0.5, holder.Remove, holder.HandleDestroyed);
						}
					}
				}
			}
			else if (touch.GetPhase() == TouchPhase.Ended || touch.GetPhase() == TouchPhase.Cancelled) {
				// On release or cancel the view snaps back to the object's centre.
				context.View.SetLogicalPosition(new CCPoint(context.View.Object.Center.X, context.View.Object.Center.Y));
			}
			return true;
		}
	}
}
