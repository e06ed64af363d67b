/*
 * Touch-drag behaviours for a shopping bag, trolley, phone and wheelchair. Each static method
 * takes a TouchHandler, branches on its phase, moves the touched ObjectView and keeps the model
 * object's Center in step, then returns a flag to the caller. The bag's drag depends on how many
 * items are on it. The trolley and wheelchair follow the finger in HomeLayer coordinates and drop
 * onto a surface. The phone is pulled through a Box2D mouse joint.
 */
using System;
using System.Collections.Generic;
using AppUtilities;
using AudioPlayback;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using CocosSharp;
using Effects2;
using Gameplay;
using Input;
using Rooms;
using static ExtensionMethods.MyExtensions;
using static Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Phase = TouchPhase.TouchPhase;

namespace BriroVia
{
	partial class CustomDrags
	{

		/// <summary>
		/// The bag moves freely while its item count is within range; otherwise it stretches in
		/// place and, once pulled far enough, snaps back to rest.
		/// </summary>
		public static bool Shoppingbag (TouchHandler touch)
		{
			CenterSnapper snapper = new CenterSnapper ();
			snapper.View = (ObjectView)touch.TargetView;
			PhysicsLayer room_view = snapper.View.RoomView;
			// The ghost view is used from here on, but room_view was read from the touched view
			// before the switch.
			if (snapper.View.Ghost != null)
				snapper.View = snapper.View.Ghost;
			ObjectView m = snapper.View;
			string surface = ReadResourceString (19142);
			if (m.Object.Name.IsEqualToString (ReadResourceString (31382)))
				surface = ReadResourceString (27676);
			// Number of objects currently on the chosen surface; it sets how heavy the drag feels.
			int count = ((Collections2.ObjectList)m.Object.GetObjectsOn (surface)).Count;
			int minimum = (int)m.Object.Value (ReadResourceString (33436));
			int maximum = (int)m.Object.Value (ReadResourceString (27736));
			// With count in [minimum, maximum), a move drags the bag directly, slower the fuller
			// it is.
			if (touch.GetPhase () == Phase.Moved && count >= minimum && count < maximum) {
				CCPoint touch_point = touch.GetLocationInView (room_view);
				CCPoint touch_prev = touch.GetPreviousLocationInView (room_view);
				// Rebases count so it is 1 at minimum, e.g. minimum 2 and count 4 give 3.
				count = count - minimum + 1;
				float x = touch_point.Y - touch_prev.Y;
				float y = (touch_point.X - touch_prev.X) / (1f + count / 5f);
				// Downward deltas are damped by 1 + count/2 (3 gives 2.5). Upward deltas are
				// damped by 1 + count only while the touch is less than 40 above the bag.
				if (x < 0f) {
					x /= 1f + count / 2f;
				} else if (touch.GetLocationInView (m.FindParentView ()).Y < m.GetLogicalPosition ().Y + 40f) {
					x /= 1 + count;
				}
				m.SetLogicalPosition (new CCPoint (m.GetLogicalPosition ().X + y, m.GetLogicalPosition ().Y + x));
				m.Object.Center = m.GetLogicalPosition ();
				// The room recomputes the stacked surface after the bag's Center changes.
				m.Object.Room.UpdateStackedSurface (m.Object);
				return true;
			}
			// Falls through here when the phase is not Moved or the count is out of range; a
			// moving, held or not-full bag declines the touch.
			if (m.Object.Moving)
				return false;
			if (((Collections2.ObjectList)m.Object.GetObjectsOn (surface)).Count < maximum)
				return false;
			if (m.Object.Held)
				return false;
			if (touch.GetPhase () == Phase.Began)
				m.RoomView.GetOrCreateEffect (ReadResourceString (18138), true);
			if (touch.GetPhase () == Phase.Moved) {
				CCPoint touch_point = touch.GetLocationInView (room_view);
				CCPoint touch_prev = touch.GetPreviousLocationInView (room_view);
				// The vertical delta is divided by 3 plus a random remainder, giving a jittery
				// tug. The scale squashes with the offset, e.g. 90 units off gives ScaleX 0.9 and
				// ScaleY 1.1.
				float y = (touch_point.Y - touch_prev.Y) / (3 + AppHelper.NextRandomValue () % 10);
				float x = (touch_point.X - touch_prev.X) / 5f;
				((CCNode)m).ScaleX = 1f - Math.Abs (m.GetLogicalPosition ().Y - m.Object.Center.Y) / 900f;
				((CCNode)m).ScaleY = 1f + Math.Abs (m.GetLogicalPosition ().Y - m.Object.Center.Y) / 900f;
				m.SetLogicalPosition (new CCPoint (m.GetLogicalPosition ().X + x, m.GetLogicalPosition ().Y + y));
			}
			double offset_y = m.GetLogicalPosition ().Y - m.Object.Center.Y;
			double offset_x = m.GetLogicalPosition ().X - m.Object.Center.X;
			// Squared distance; 2500 means 50 units, so the bag stays stretched until pulled past
			// that or the touch ends.
			double distance = offset_x * offset_x + offset_y * offset_y;
			if (!(distance > 2500d) && touch.GetPhase () != Phase.Cancelled && touch.GetPhase () != Phase.Ended)
				return true;

			// Fetches the effect started at Began and stops it.
			AudioPlayer sound = m.RoomView.GetOrCreateEffect (ReadResourceString (18138), true);
			if (sound != null)
				sound.Stop ();
			ViewSprite parent = m.FindParentView ();
			m.RemoveFromSuperview ();
			parent.AddSubview (m);
			// Keeps the dragged X but the model's old Y, places the object there and snaps the
			// view over 0.1.
			m.Object.Center = new CCPoint (m.GetLogicalPosition ().X, m.Object.Center.Y);
			m.Object.PlaceAt (m.Object.Center);
			ViewSprite.RunAnimation (0.1, snapper.Snap);
			m.RoomView.GetOrCreateEffect (ReadResourceString (34106), false);
			return true;
		}

		/// <summary>
		/// Began starts the object moving. Moved shifts it by the touch delta, stores that delta as
		/// its vector, and drops it onto the surface named by its value while keeping the dragged
		/// X. Other phases return false.
		/// </summary>
		public static bool Trolley (TouchHandler touch)
		{
			ObjectView m = (ObjectView)touch.TargetView;
			HomeLayer layer = (HomeLayer)m.RoomView.FindParentView ();
			if (touch.GetPhase () == Phase.Began) {
				m.Object.StartMoving ();
				return true;
			} else if (touch.GetPhase () == Phase.Moved) {
				CCPoint tp = touch.GetLocationInView (layer);
				CCPoint td = touch.GetPreviousLocationInView (layer);
				float x = (tp.X - td.X);
				float y = (tp.Y - td.Y);
				m.SetLogicalPosition (new CCPoint (m.GetLogicalPosition ().X + x, m.GetLogicalPosition ().Y + y));
				m.Object.Center = m.GetLogicalPosition ();
				m.Object.Vector_x = x;
				m.Object.Vector_y = y;
				CCPoint position = m.GetLogicalPosition ();
				m.Object.MoveToSurface (m.Object.Value (ReadResourceString (16356)));
				m.SetLogicalPosition (new CCPoint (position.X, m.Object.Center.Y));
				// Draw order follows the bottom edge, e.g. Center.Y 300 and Height 100 give 70000.
				m.Presenter.Index = 200 * (int)(m.Object.Center.Y + m.Object.Height / 2f);
				return true;
			} else
				return false;
		}

		/// <summary>
		/// Returns false without a body. Other phases than the four handled return true.
		/// </summary>
		public static bool Phone (TouchHandler touch)
		{
			ObjectView m = (ObjectView)touch.TargetView;
			b2Body boyd = m.B2Body;
			if (boyd == null)
				return false;
			CCPoint touch_point = touch.GetLocationInView (m.RoomView);
			if (touch.GetPhase () == Phase.Began) {
				m.Object.ValueValue (ReadResourceString (23766), 0d);
				if (m.Object.Held && m.Object.Held_by.IsType (ReadResourceString (23714)))
					m.PlaySound ();
				m.Object.StartMoving ();
				if (m.Object.Held)
					m.StartMoving ();
				if (boyd != null) {
					boyd.SetAwake (true);
					b2MouseJoint d = (b2MouseJoint)m.Object.TempObject (ReadResourceString (15344));
					d.SetMaxForce (300f);
					float x = touch_point.X / 90f;
					// Converts to world units at 90 per unit with Y flipped, e.g. height 900 and
					// touch Y 400 give 540/90 = 6.
					float y = (m.RoomView.GetContentBounds ().Size.Height - touch_point.Y + 40f) / 90f;
					b2Vec2 mouseWorld = new b2Vec2 (x, y);
					d.SetTarget (mouseWorld);
					boyd.SetFixedRotation (true);
					boyd.SetTransform (boyd.Position, 0f);
				}
				return true;
			} else if (touch.GetPhase () == Phase.Moved) {
				b2MouseJoint d = (b2MouseJoint)m.Object.TempObject (ReadResourceString (15344));
				float x = touch_point.X / 90f;
				float y = (m.RoomView.GetContentBounds ().Size.Height - touch_point.Y + 40f) / 90f;
				b2Vec2 position = new b2Vec2 (x, y);
				d.SetTarget (position);
				return true;
			} else if (touch.GetPhase () == Phase.Ended || touch.GetPhase () == Phase.Cancelled) {
				b2MouseJoint t = (b2MouseJoint)m.Object.TempObject (ReadResourceString (15344));
				// Zero max force stops the joint pulling, and rotation is freed again.
				t.SetMaxForce (0f);
				boyd.SetFixedRotation (false);
				// Dropped below Y 500, the phone and every object named with the suffix become
				// solid and get elevation 450, i.e. index 90000.
				if (m.GetLogicalPosition ().Y < 500f) {
					string add_to = m.Object.Name + ReadResourceString (18290);
					List<DHObject> obs = m.Object.Room.FindAllByName (add_to);
					obs.Add (m.Object);
					foreach (DHObject ob in obs) {
						ObjectView ov = m.RoomView.FindObjectViewByObject (ob);
						b2Fixture fix = ov.B2Body.FixtureList;
						while (fix != null) {
							fix.IsSensor = false;
							fix = fix.Next;
						}
						ob.SurfaceElevation = 450f;
						ov.Presenter.Index = 200 * (int)ob.SurfaceElevation;
					}
				}
				m.Object.StopMoving ();
				return false;
			} else
				return true;
		}

		/// <summary>
		/// Works like Trolley but skips surface snapping when the flag is set.
		/// </summary>
		public static bool Wheelchair (TouchHandler touch)
		{
			ObjectView m = (ObjectView)touch.TargetView;
			HomeLayer layer = (HomeLayer)m.RoomView.FindParentView ();
			if (touch.GetPhase () == Phase.Began) {
				m.StartMoving ();
				return true;
			} else if (touch.GetPhase () == Phase.Moved) {
				CCPoint touch_point = touch.GetLocationInView (layer);
				CCPoint touch_diff = touch.GetPreviousLocationInView (layer);
				float x = touch_point.X - touch_diff.X;
				float y = touch_point.Y - touch_diff.Y;
				m.SetLogicalPosition (new CCPoint (m.GetLogicalPosition ().X + x, m.GetLogicalPosition ().Y + y));
				m.Object.Center = m.GetLogicalPosition ();
				m.Object.Vector_x = x;
				m.Object.Vector_y = y;
				if (m.Object.Bool (ReadResourceString (32098))) {
					// The flag case draws the chair far above the 200-per-unit depth order used
					// below.
					m.Presenter.Index = 400000;
				} else {
					m.Object.MoveToSurface (0f);
					float surface_y = m.Object.Center.Y;
					// Wheels turn with X (mod 360) only while the view is no more than 5 below the
					// surface Y.
					if (surface_y - 5f < m.GetLogicalPosition ().Y) {
						foreach (ObjectView wheel in m.GetSubviews ()) {
							if (wheel == null)
								continue;
							if (wheel.Object.Name.IsEqualToString (ReadResourceString (13252)) || wheel.Object.Name.IsEqualToString (ReadResourceString (13288)))
								wheel.SetRotationAngle ((int)m.GetLogicalPosition ().X % 360);
						}
					}
					m.Presenter.Index = 200 * (int)(m.Object.Center.Y + m.Object.Height / 2f);
				}
				// Restores Center to the view position after MoveToSurface, so the surface Y only
				// affects the wheel test and draw order.
				m.Object.Center = m.GetLogicalPosition ();
				return true;
			} else
				return false;
		}
	}
}
