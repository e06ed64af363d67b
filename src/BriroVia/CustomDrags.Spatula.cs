/*
 * Drag handlers for individual objects, each taking a TouchHandler and branching on the touch
 * phase (Began, Moved, Ended or Cancelled) to move an ObjectView and update its model. Doll and
 * Spatula move the view by the finger's frame-to-frame delta, then derive surface elevation, state
 * and presenter draw order from the new position. Hairdryer steers a Box2D body through a mouse
 * joint kept as the object's "mouseJoint" temp object: it sets the joint's force on Began, moves
 * its target on Moved and zeroes the force on release. Spatula keeps its "drag" and
 * "clerkDidntMove" flags on the object between calls.
 */
using System;
using CocosSharp;
using Input;
using Gameplay;
using ExtensionMethods;
using BriroVia;
using DragPhase = TouchPhase.TouchPhase;

namespace BriroVia
{
	partial class CustomDrags
	{
		public static bool Doll(TouchHandler touch)
		{
			ObjectView objectView = touch.TargetView as ObjectView;

			if (touch.GetPhase() == DragPhase.Began)
			{
				objectView.StartMoving();
				objectView.Object.Center = objectView.GetLogicalPosition();
				// The object is lifted 20 units on pickup, before UpdatePosition applies the
				// change to the view.
				objectView.Object.Center = new CCPoint(objectView.Object.Center.X, objectView.Object.Center.Y-20);
				objectView.UpdatePosition();
				return true;
			}

			if (touch.GetPhase() != DragPhase.Moved)
				return false;
			
			HomeLayer layer = (HomeLayer)objectView.RoomView.FindParentView();
			CCPoint point = touch.GetLocationInView(layer);
			CCPoint previous = touch.GetPreviousLocationInView(layer);
			float vectorX = point.X - previous.X;
			float vectorY = point.Y - previous.Y;
			// Adding the delta instead of snapping to the finger keeps the offset at which the
			// object was grabbed.
			objectView.SetLogicalPosition(new CCPoint(objectView.GetLogicalPosition().X + vectorX, objectView.GetLogicalPosition().Y + vectorY));

			objectView.Object.Center = objectView.GetLogicalPosition();
			objectView.Object.Vector_x = vectorX;
			objectView.Object.Vector_y = vectorY;

			// Elevation comes from the top edge. For example, Center.Y 400 and Height 100 give z
			// 100, which is below both 160 and 110, so elevation becomes 100+100+200 = 400. A z of
			// 180 stays 180, and a z of 250 becomes 1200.
			float z = objectView.Object.Center.Y + objectView.Object.Height/2f - 350f;
			objectView.Object.SurfaceElevation = z;
			if(z < 160)
				objectView.Object.SurfaceElevation += 100;
			if(z < 110)
				objectView.Object.SurfaceElevation += 200;
			if (z > 200)
				objectView.Object.SurfaceElevation = 1200;

			// X of 850 falls between the two limits and clears the state to an empty string.
			if(objectView.Object.Center.X > 865 && z < 90)
				objectView.Object.State = "changable";
			else if(objectView.Object.Center.X < 840)
				objectView.Object.State = "neutral";
			else
				objectView.Object.State = "";

			objectView.UpdateImage();
			// Draw order scales with elevation, so an elevation of 400 gives an index of 80000.
			objectView.Presenter.Index = (int)(200*objectView.Object.SurfaceElevation);
			
			return true;
		}
		
		public static bool Hairdryer(TouchHandler touch)
		{
			ObjectView objectView = touch.TargetView as ObjectView;
			Box2D.Dynamics.b2Body body = objectView.B2Body;

			CCPoint point;

			if (touch.GetPhase() == DragPhase.Began) 
			{
				objectView.Object.StartMoving();
				point = touch.GetLocationInView(objectView.RoomView);

				if (body != null)
				{
					body.SetAwake(true);
					Box2D.Dynamics.Joints.b2MouseJoint mouseJoint = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint");
					mouseJoint.SetMaxForce(300);
				}
			}
		
			// On release the force drops to zero so the joint stops pulling, and the body's angle
			// resets to 0.
			if (touch.GetPhase() == DragPhase.Ended || touch.GetPhase() == DragPhase.Cancelled)
			{
				objectView.StopBackgroundSound();
				objectView.RoomView.GetOrCreateEffect("neutral", false);
				if (objectView.Object.Held)
					objectView.StartMoving();
				
				if (body != null)
				{
					body.SetFixedRotation(false);

					Box2D.Dynamics.Joints.b2MouseJoint mouseJoint = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint");
					mouseJoint.SetMaxForce(0);

					body.SetTransform(body.Position, 0);
				}
				
			}
			
			// Only Moved goes on to retarget the joint; Began and release return false after their
			// setup.
			if (touch.GetPhase() == DragPhase.Moved)
			{
				point = touch.GetLocationInView(objectView.RoomView);
				if (body != null)
					body.SetFixedRotation(true);
			}
			else
				return false;

			// View points become Box2D units by dividing by 90, with Y flipped against the content
			// height plus 40. For example, height 768 and point (450, 300) give (5, 5.64).
			float dX = point.X/90;
			float dY = (objectView.RoomView.GetContentBounds().Size.Height - point.Y + 40f)/90;
			Box2D.Common.b2Vec2 target = new Box2D.Common.b2Vec2(dX, dY);

			Box2D.Dynamics.Joints.b2MouseJoint newMouse = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint");
			newMouse.SetTarget(target);
			
			return true;
		}
		
		public static bool Spatula(TouchHandler touch)
		{
			ObjectView clerk = touch.TargetView as ObjectView;
			double speed = 1.2;
			int length = 90;

			// With a ghost present, all of the following work applies to the ghost.
			if (clerk.Ghost != null)
				clerk = clerk.Ghost;

			int height = 0;
			string aim = null;
			if (clerk.InteractingWith != null)
			{
				aim = clerk.InteractingWith.Object.String("name");
				// The target's "cakeSpatulaHeight" shifts every vertical threshold below.
				height = (int)clerk.InteractingWith.Object.Value("cakeSpatulaHeight");
			}

			string name = null;
			if (clerk.GetSubviews().Count > 0)
			{
				ObjectView subview = clerk.GetSubviews()[0] as ObjectView;
				name = subview.Object.String("name");
			}

			CCPoint converted = clerk.FindParentView().ComputeConvertedPoint(clerk.GetLogicalPosition(), clerk.RoomView);

			// Carrying an item named like the target while moving upward clears the "didn't move"
			// flag.
			if (aim != null && MyExtensions.IsEqualToString(aim, name) && clerk.Object.Vector_y > 0)
				clerk.Object.BoolValue("clerkDidntMove", false);

			bool matches = false;
			if (!clerk.Object.Bool("clerkDidntMove") && (name == null || MyExtensions.IsEqualToString(aim, name)))
				matches = true;

			if (matches && clerk.Object.Bool("drag"))
			{
				int obj = (int)clerk.Object.Value("height");
				if (obj == 0)
					obj = 544;
				clerk.Object.SurfaceElevation = obj;
			}
			else
				clerk.Object.SurfaceElevation = 2000f;
			// The cast applies before the multiplication, so an elevation of 544 gives 108800.
			clerk.Presenter.Index = (int)clerk.Object.SurfaceElevation * 200;

			if (touch.GetPhase() == DragPhase.Began)
			{
				clerk.StartMoving();
				clerk.SetUniformBaseScale((float)speed);
				clerk.Object.Position_state = "neutral";
				clerk.UpdateImage();
			}

			// Ended and Cancelled return false, and any other phase returns true without moving.
			if (touch.GetPhase() != DragPhase.Moved && touch.GetPhase() != DragPhase.Began)
			{
				if (touch.GetPhase() == DragPhase.Cancelled || touch.GetPhase() == DragPhase.Ended)
					return false;
				return true;
			}

			CCPoint point = touch.GetLocationInView(clerk.RoomView);
			CCPoint point2 = touch.GetPreviousLocationInView(clerk.RoomView);

			bool dragged = false;
			float vectorY = point.Y - point2.Y;
			float vectorX = point.X - point2.X;
			clerk.Object.Vector_x = vectorX;
			clerk.Object.Vector_y = vectorY;

			// With height 0, the band is 320 to 400 in converted coordinates.
			if (matches && converted.Y > 320 - height && converted.Y < 400 - height && aim != null)
			{
				if (name == null && vectorY > 0 && converted.Y < 340 - height)
					clerk.Object.BoolValue("drag", true);

				if (clerk.Object.Bool("drag"))
				{
					// Above 340 both divisions apply: Y is divided by 12 and X by 6, so a delta of
					// 12 becomes 1. Moving down with the finger at or above 500-height drops
					// vertical motion.
					if (vectorY > 0 || touch.GetLocationInView(clerk.RoomView).Y < 500 - height)
					{
						if (converted.Y > 320 - height)
						{
							vectorY /= 3f;
							vectorX /= 2f;
						}
						if (converted.Y > 340 - height)
						{
							vectorY /= 4f;
							vectorX /= 3f;
						}
					}
					else
						vectorY = 0;
					dragged = true;
				}
			}

			clerk.SetLogicalPosition(new CCPoint(clerk.GetLogicalPosition().X + vectorX, clerk.GetLogicalPosition().Y + vectorY));

			// Inside this range the Y position is pinned to 346-height.
			if (matches && dragged && clerk.GetLogicalPosition().Y > 346 - height && clerk.GetLogicalPosition().Y < 500 - height && clerk.GetLogicalPosition().X < 111500)
				clerk.SetLogicalPosition(new CCPoint(clerk.GetLogicalPosition().X, 346 - height));

			if (dragged)
				return true;

			CCPoint location = touch.GetLocationInView(clerk.FindParentView());
			// The follow point sits 90 units plus half the object's height below the finger.
			location = new CCPoint(location.X, location.Y - length - clerk.Object.Height/2f);

			double distance = Math.Pow(location.X - clerk.GetLogicalPosition().X, 2) + Math.Pow(location.Y - clerk.GetLogicalPosition().Y, 2);

			// The distance is squared, so the object stays put only while that value is between
			// 8100 and 8200.
			if (distance > length * length + 100 || distance < length * length)
				clerk.SetLogicalPosition(location);

			return true;
		}

		public static bool Fork(TouchHandler touch)
		{
			DragState state = new DragState();
			return false;
		}

		public static bool Clerk_hack(TouchHandler touch)
		{
			ObjectView objectView = touch.TargetView as ObjectView;
			if (touch.GetPhase() == DragPhase.Began)
			{
				objectView.Object.StartMoving();
				// Began clears the clerk index and drop state; every other phase returns false.
				objectView.Object.StringValue("clerkIndex", null);
				objectView.Object.Drop_position_state = "";
				return true;
			}
			return false;
		}
	}
}
