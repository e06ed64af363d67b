/*
 * Touch-drag handlers for hospital-room objects, each taking a TouchHandler and branching on its
 * phase (Began, Moved, Ended or Cancelled) before returning a bool. The physics handlers steer a
 * b2MouseJoint kept on the object through TempObject. They map touch points into joint targets by
 * dividing by 90 and flipping y against the room's content height. The other handlers write named
 * values and flags on objects, or move a view within its parent. A slice handler copies an object
 * into the room and hands it to its holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.Common;
using Box2D.Dynamics.Joints;
using CocosSharp;
using Input;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class CustomDrags { 
		/// <summary>
		/// Shared static map from a string key to a touch handler with the same signature as the
		/// methods below.
		/// </summary>
		public static Dictionary<string, Func<TouchHandler, bool>> DelegateCache = new Dictionary<string, Func<TouchHandler, bool>>();

		/// <summary>
		/// Drags the body with its mouse joint at a max force of 100, lower than the 300 Otoscope
		/// uses.
		/// </summary>
		public static bool Oxygen_mask(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			var body = view.B2Body;
			if (body == null)
				return false;
			// The touch point is taken in room-view coordinates so it can be converted to
			// joint-target units below.
			var location = touch.GetLocationInView(view.RoomView);
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Began)
			{
				view.Object.StartMoving();
				if (view.Object.Held)
					view.StartMoving();
				body.SetAwake(true);
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				joint.SetMaxForce(100f);
				var x = location.X / 90f;
				// Flips y because the room's y grows downward here while the target's grows
				// upward. With height 600 and a touch at (180, 100), the target is (2,
				// (600-100+40)/90 = 6).
				var y = (view.RoomView.GetContentBounds().Size.Height - location.Y + 40f) / 90f;
				joint.SetTarget(new b2Vec2(x, y));
				// Rotation is locked and reset to zero while dragging, so the object stays upright
				// under the joint.
				body.SetFixedRotation(true);
				body.SetTransform(body.Position, 0f);
				return true;
			}
			if (phase == TouchPhase.TouchPhase.Moved)
			{
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				var x = location.X / 90f;
				var y = (view.RoomView.GetContentBounds().Size.Height - location.Y + 40f) / 90f;
				joint.SetTarget(new b2Vec2(x, y));
				return false;
			}
			if (phase == TouchPhase.TouchPhase.Ended || phase == TouchPhase.TouchPhase.Cancelled)
			{
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				// Setting max force to zero lets the joint stop pulling without removing it, so
				// the next Began can reuse it.
				joint.SetMaxForce(0f);
				body.SetFixedRotation(false);
				view.Object.StopMoving();
				return false;
			}
			return true;
		}

		public static bool Otoscope(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			var body = view.B2Body;
			if (body == null)
				return false;
			var location = touch.GetLocationInView(view.RoomView);
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Began)
			{
				view.Object.StartMoving();
				if (view.Object.Held)
					view.StartMoving();
				body.SetAwake(true);
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				joint.SetMaxForce(300f);
				var x = location.X / 90f;
				var y = (view.RoomView.GetContentBounds().Size.Height - location.Y + 40f) / 90f;
				joint.SetTarget(new b2Vec2(x, y));
				body.SetFixedRotation(true);
				body.SetTransform(body.Position, 0f);
				return true;
			}
			if (phase == TouchPhase.TouchPhase.Moved)
			{
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				var x = location.X / 90f;
				var y = (view.RoomView.GetContentBounds().Size.Height - location.Y + 40f) / 90f;
				joint.SetTarget(new b2Vec2(x, y));
				return false;
			}
			if (phase == TouchPhase.TouchPhase.Ended || phase == TouchPhase.TouchPhase.Cancelled)
			{
				var joint = (b2MouseJoint)view.Object.TempObject(Localization.ReadResourceString(15344));
				joint.SetMaxForce(0f);
				body.SetFixedRotation(false);
				// Only a release with logical Y under 500 turns the object and its name-suffixed
				// parts into solid, elevated bodies.
				if (view.GetLogicalPosition().Y < 500f)
				{
					var name = string.Concat(view.Object.Name, Localization.ReadResourceString(18290));
					// The parts are found by the object's name plus a suffix, and the object
					// itself is added so it is updated the same way.
					var parts = view.Object.Room.FindAllByName(name);
					parts.Add(view.Object);
					foreach (var part in parts)
					{
						var partView = view.RoomView.FindObjectViewByObject(part);
						for (var fixture = partView.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
							fixture.IsSensor = false;
						part.SurfaceElevation = 450f;
						// Draw order follows elevation: 450 gives an index of 200 * 450 = 90000.
						partView.Presenter.Index = 200 * (int)part.SurfaceElevation;
					}
				}
				view.Object.StopMoving();
				return false;
			}
			return true;
		}

		public static bool Xray_machine_top(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			// The touch is redirected to the view stored on the object, and every value below is
			// written to that view's object.
			view = view.Object.TempObject(Localization.ReadResourceString(25080)) as ObjectView;
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Began)
			{
				// Stores how far the touch lies from the object's horizontal centre, e.g. a touch
				// at x 70 on a width of 100 gives 20.
				view.Object.ValueValue(Localization.ReadResourceString(25166), touch.GetLocationInView(view).X - view.Object.Width / 2d);
				view.Object.ValueValue(Localization.ReadResourceString(25192), 0d);
				view.Object.ValueValue(Localization.ReadResourceString(25148), 0d);
			}
			else if (phase == TouchPhase.TouchPhase.Moved)
			{
				// While moving, the touch X is taken in the parent's coordinates and not the
				// object's own.
				view.Object.ValueValue(Localization.ReadResourceString(25130), (double)touch.GetLocationInView(view.FindParentView()).X);
			}
			else if (phase == TouchPhase.TouchPhase.Cancelled || phase == TouchPhase.TouchPhase.Ended)
			{
				view.Object.ValueValue(Localization.ReadResourceString(25130), 0d);
			}
			return true;
		}

		public static bool Xray_machine(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Began)
			{
				// Like the top handler but also records the vertical offset from centre.
				view.Object.ValueValue(Localization.ReadResourceString(25166), touch.GetLocationInView(view).X - view.Object.Width / 2d);
				view.Object.ValueValue(Localization.ReadResourceString(25192), touch.GetLocationInView(view).Y - view.Object.Height / 2d);
			}
			else if (phase == TouchPhase.TouchPhase.Moved)
			{
				view.Object.ValueValue(Localization.ReadResourceString(25130), (double)touch.GetLocationInView(view.FindParentView()).X);
				view.Object.ValueValue(Localization.ReadResourceString(25148), (double)touch.GetLocationInView(view.FindParentView()).Y);
			}
			else if (phase == TouchPhase.TouchPhase.Cancelled || phase == TouchPhase.TouchPhase.Ended)
			{
				view.Object.ValueValue(Localization.ReadResourceString(25130), 0d);
				// The effect is faded over half a second only if that value was above zero at
				// release, and the value is then reset.
				if (view.Object.Value(Localization.ReadResourceString(25218)) > 0f)
					view.RoomView.GetOrCreateEffect(Localization.ReadResourceString(25242), true).FadeOut(0.5f);
				view.Object.ValueValue(Localization.ReadResourceString(25218), 0d);
				// Release also silences the looping background sound.
				view.BackgroundSound.SetVolume(0f);
			}
			return true;
		}

		public static bool Xray_bed_button(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Began)
			{
				var bed = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(25382));
				// One flag stays true only while the button is pressed, and the other is inverted
				// once per press.
				bed.Object.BoolValue(Localization.ReadResourceString(24932), true);
				bed.Object.BoolValue(Localization.ReadResourceString(24954), !bed.Object.Bool(Localization.ReadResourceString(24954)));
			}
			if (phase == TouchPhase.TouchPhase.Cancelled || phase == TouchPhase.TouchPhase.Ended)
			{
				var bed = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(25382));
				bed.Object.BoolValue(Localization.ReadResourceString(24932), false);
			}
			return true;
		}

		public static bool Plasticcup(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			var phase = touch.GetPhase();
			if (phase == TouchPhase.TouchPhase.Ended || phase == TouchPhase.TouchPhase.Cancelled)
			{
				// On release the object's string value is chosen by whether a value is above 10.
				// The handler returns false in every phase.
				if (view.Object.Value(Localization.ReadResourceString(13824)) > 10f)
					view.Object.StringValue(Localization.ReadResourceString(13698), Localization.ReadResourceString(34130));
				else
					view.Object.StringValue(Localization.ReadResourceString(13698), Localization.ReadResourceString(34176));
			}
			return false;
		}

		public static bool Dogbasket(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			// Uses the ghost view when one exists, so the rest acts on the view that is drawn
			// while dragging.
			if (view.Ghost != null)
				view = view.Ghost;
			var basket = view.Object.GetObjectOn(Localization.ReadResourceString(10824));
			var phase = touch.GetPhase();
			// Began only does work when something is on the basket. It removes the view and adds
			// it back to the same parent.
			if (phase == TouchPhase.TouchPhase.Began && basket != null)
			{
				var parent = view.FindParentView();
				view.RemoveFromSuperview();
				parent.AddSubview(view);
				return true;
			}
			// Cancelled and a missing basket both end here, so only Ended with a basket reaches
			// the drop code.
			if (phase != TouchPhase.TouchPhase.Ended || basket == null)
				return false;
			var superview = view.FindParentView();
			view.RemoveFromSuperview();
			superview.AddSubview(view);
			view.Object.StopMoving();
			view.UpdateImage();
			// Keeps the stored centre Y but takes X from where the view now is, then places the
			// object and refreshes the view.
			view.Object.Center = new CCPoint(view.GetLogicalPosition().X, view.Object.Center.Y);
			view.Object.PlaceAt(view.Object.Center);
			view.UpdatePosition();
			view.PlayDropSound();
			return true;
		}

		public static bool Pizza(TouchHandler touch)
		{
			var view = (ObjectView)touch.TargetView;
			// Slices are only taken from a resting pizza held by an ObjectView parent of the
			// required type.
			if (view.Object.Moving)
				return false;
			var box = view.FindParentView() as ObjectView;
			if (box == null)
				return false;
			if (!view.Object.Held_by.IsType(Localization.ReadResourceString(34212)))
				return false;
			var count = (int)box.Object.Value(Localization.ReadResourceString(26880));
			// An empty box returns true without creating a slice.
			if (count == 0)
				return true;
			if (touch.GetPhase() != TouchPhase.TouchPhase.Began)
				return false;
			var holder = (ObjectView)view.FindParentView();
			count--;
			holder.Object.ValueValue(Localization.ReadResourceString(26880), (double)count);
			// The box's state shows the remaining count, e.g. 3 becomes 2 and the state "2", which
			// picks the image.
			holder.Object.State = count.ToString();
			holder.UpdateImage();
			// The new slice is a copy of this object. It is added both as a view and as an object
			// in the room before the holder takes it.
			var slice = view.Object.Copy();
			var sliceView = new ObjectView(slice);
			holder.RoomView.AddObjectView(sliceView);
			holder.RoomView.Target.AddObject(slice);
			holder.Hold(sliceView, Localization.ReadResourceString(34234));
			// Clearing the state and redrawing shows the pizza without the taken slice.
			view.Object.State = "";
			view.UpdateImage();
			view.RoomView.GetOrCreateEffect(Localization.ReadResourceString(34248), false);
			return false;
		}
	}
}
