/*
 * Touch handlers that drag room objects in custom ways, each taking a TouchHandler and switching
 * on its phase. Clerk moves an object freely, Po_drawer slides a drawer along a short diagonal
 * track, Drinking_fountain starts and stops a water emitter, and Seesaw pulls a Box2D body with a
 * mouse joint. State that must last from one phase to the next is kept on the dragged object's
 * Object, for example the resist flag or the joint. Each began call must come before the moved and
 * ended calls that read that state.
 */
using System;
using BriroVia;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Common;

using Input;
using Gameplay;
using Effects2;
using ExtensionMethods;

namespace BriroVia
{
	partial class CustomDrags
	{
		// custom drags
		public static bool Clerk(TouchHandler touch)
		{
			// Phases other than began and moved fall through to the final return false.
			ObjectView me = (ObjectView)touch.TargetView;
			float dx = 0, dy = 0;
			switch (touch.GetPhase())
			{
				case TouchPhase.TouchPhase.began:
					me.Object.StartMoving();
					return true;
				case TouchPhase.TouchPhase.moved:
					HomeLayer layer = (HomeLayer)me.RoomView.FindParentView();
					CCPoint p = touch.GetLocationInView(layer), p0 = touch.GetPreviousLocationInView(layer);
					dx = p.X - p0.X;
					dy = p.Y - p0.Y;
					me.SetLogicalPosition (new CCPoint(me.GetLogicalPosition().X + dx, me.GetLogicalPosition().Y + dy));
					me.Object.Center = me.GetLogicalPosition();
					me.Object.Vector_x = dx;
					me.Object.Vector_y = dy;
					CCPoint center = me.GetLogicalPosition();
					// The holder returned by MoveToSurface is not used here.
					DHObject holder = me.Object.MoveToSurface(me.Object.Value (pp.Default.A1_product_overlay));
					// Y is read after MoveToSurface and before Center is reset to the dragged
					// point, so it feeds only the draw order. With y = 0.5 and height 0.2, Index
					// becomes 200 * 0.6 = 120.
					float y = me.Object.Center.Y;
					me.Object.Center = center;
					me.Presenter.Index = (int)(200 * (y + me.Object.Height / 2));
					return true;
			}
			return false;
		}

		public static bool Po_drawer(TouchHandler touch) {
			ObjectView me = (ObjectView)touch.TargetView;
			// When the touched view is not at index 0, the last sibling with index 0 gets the
			// touch instead.
			if (me.Presenter.Index != 0) {
				foreach (ViewSprite sibling in me.FindParentView().GetSubviews()) {
					ObjectView drawer = (ObjectView)sibling;
					if (drawer.Presenter.Index == 0) {
						me = drawer;
					}
				}
			}
			CCPoint p = touch.GetLocationInView(me.RoomView), p0 = touch.GetPreviousLocationInView(me.RoomView);
			float dy = 0;
			switch (touch.GetPhase()) {
				case TouchPhase.TouchPhase.began:
					me.Object.StartMoving();
					// The flag stays true only if no moved phase follows, so ended can tell a tap
					// from a drag.
					me.Object.BoolValue(pp.Default.A1_resist_on_state, true);
					return true;
				case TouchPhase.TouchPhase.moved:
					me.Object.BoolValue(pp.Default.A1_resist_on_state, false);
					dy = p.Y - p0.Y;
					// X moves opposite to dy, so the drawer slides along a 45-degree diagonal.
					float yy = me.Object.Center.Y + dy;
					float xx = me.Object.Center.X - dy;
					// With bottom 100 and height 40, min is 120 and Y is clamped to 120..138; each
					// limit also pins X to its matching end of the track.
					int min = (int)(me.Object.Value (pp.Default.A1_bottom) + me.Object.Height / 2);
					if (yy < min) {
						yy = min;
						xx = me.Object.Value (pp.Default.A1_left) + me.Object.Width / 2;
					}
					if (yy > min + 18) {
						yy = min + 18;
						xx = me.Object.Value (pp.Default.A1_left) + me.Object.Width / 2 - 18;
					}
					me.Object.Center = new CCPoint (xx, yy);
					me.SetLogicalPosition (me.Object.Center);
					return true;

				case TouchPhase.TouchPhase.ended:
				case TouchPhase.TouchPhase.cancelled:
					// After a drag, the drawer stays where it was let go.
					if (!me.Object.Bool (pp.Default.A1_resist_on_state)) {
						return false;
					}
					int y = (int)(me.Object.Value (pp.Default.A1_bottom) + me.Object.Height / 2);
					int x = (int)(me.Object.Value (pp.Default.A1_left) + me.Object.Width / 2);
					// On a tap, a drawer within 7 of the closed Y opens by 18 on both axes;
					// otherwise it snaps closed. Both targets are truncated to ints.
					if (me.Object.Center.Y - y < 7) {
						x = x - 18;
						y = y + 18;
					}
					me.Object.Center = new CCPoint (x, y);
					me.UpdatePosition ();
					return false;
			}
			return false;
		}

		public static bool Drinking_fountain (TouchHandler touch)
		{
			ObjectView me = (ObjectView)touch.TargetView;
			// The last ParticleEmitter subview of the named water object is the one driven.
			ObjectView sub_object = (ObjectView)me.RoomView.FindObjectViewByName (pp.Default.A1_water);
			ParticleEmitter emitter = null;
			foreach (ViewSprite d in sub_object.GetSubviews()) {
				if (d is ParticleEmitter) {
					emitter = (ParticleEmitter)d;
				}
			}
			switch (touch.GetPhase()) {
				case TouchPhase.TouchPhase.began:
					emitter.Start();
					break;
				case TouchPhase.TouchPhase.moved:
					break;
				case TouchPhase.TouchPhase.ended:
				case TouchPhase.TouchPhase.cancelled:
					emitter.Stop();
					break;
			}
			// Every phase reports the touch as handled.
			return true;
		}

		public static bool Seesaw(TouchHandler touch) {
			DragContext2 context = new DragContext2 ();
			context.View = (ObjectView)touch.TargetView;
			ObjectView seesaw = context.View.FindParentView().FindParentView() as ObjectView;
			// If the grandparent view is not the expected seesaw object, the drop, joint and
			// center values are cleared and the touch is refused.
			if (seesaw == null || !seesaw.Object.Name.IsEqualToString (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (34044))) {
				context.View.Object.Drop_position_state = "";
				context.View.Object.ObjectValue (pp.Default.A1_joint, null);
				context.View.Object.StringValue (pp.Default.A1_center, null);
				return false;
			}
			b2Body body = seesaw.B2Body;
			b2World world = body.World;
			b2MouseJoint joint;
			context.Point = touch.GetLocationInView(context.View.RoomView);
			switch (touch.GetPhase())
			{
				case TouchPhase.TouchPhase.began:
					context.View.Object.StartMoving();
					context.View.Object.Position_state = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (13334) + ((ObjectView)context.View.FindParentView()).Object.String (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (10824));
					context.View.UpdateImage ();
					b2BodyDef groundDef = new b2BodyDef();
					b2Body ground = world.CreateBody (groundDef);
					b2MouseJointDef jointDef = new b2MouseJointDef ();
					jointDef.BodyA = ground;
					jointDef.BodyB = body;
					// Touch points are divided by 90 and Y is measured from the room's top. For
					// example, (180, 100) in a room 500 high targets (2, 4.44).
					jointDef.target.Set (context.Point.X / 90, (context.View.RoomView.GetContentBounds().Size.Height - context.Point.Y) / 90);
					jointDef.maxForce = 350;
					jointDef.frequencyHz = 60;
					b2MouseJoint newJoint = (b2MouseJoint)world.CreateJoint (jointDef);
					// The joint is kept on the object so that later phases can move and destroy
					// it.
					context.View.Object.TempObject (pp.Default.A1_joint, newJoint);
					return true;
				case TouchPhase.TouchPhase.moved:
					joint = (b2MouseJoint)context.View.Object.TempObject (pp.Default.A1_joint);
					float targetX = context.Point.X / 90;
					float targetY = (context.View.RoomView.GetContentBounds().Size.Height - context.Point.Y) / 90;
					joint.SetTarget (new b2Vec2 (targetX, targetY));
					CCPoint position = context.View.FindParentView().ComputeConvertedPoint(context.View.GetLogicalPosition(), context.View.RoomView);
					// Past a squared distance of 20000 (about 141 units) between the touch and the
					// view, the joint breaks. The object is then dropped, moved into the room view
					// and animated toward the touch.
					if ((position.X - context.Point.X) * (position.X - context.Point.X) + (position.Y - context.Point.Y) * (position.Y - context.Point.Y) > 20000) {
						world.DestroyJoint (joint);
						context.View.Object.Held_by.Drop (context.View.Object);
						context.View.Object.StartMoving();
						context.View.SetLogicalPosition (context.View.RoomView.ConvertPointFrom (context.View.GetLogicalPosition(), context.View.FindParentView()));
						context.View.RoomView.AddSubview (context.View);
						// A large index draws the freed object above its siblings.
						context.View.Presenter.Index = 200000;
						ViewSprite.RunAnimation (0.3, new Action (context.Move));
						context.View.Object.Drop_position_state = "";
						context.View.Object.ObjectValue (pp.Default.A1_joint, null);
						context.View.Object.StringValue (pp.Default.A1_center, null);
					}
					return true;

				case TouchPhase.TouchPhase.ended:
				case TouchPhase.TouchPhase.cancelled:
					// The joint is destroyed when the touch ends or is cancelled, and its stored
					// value is cleared.
					joint = (b2MouseJoint)context.View.Object.TempObject (pp.Default.A1_joint);
					world.DestroyJoint (joint);
					context.View.Object.ObjectValue (pp.Default.A1_joint, null);
					context.View.Object.StopMoving();
					return true;
			}
			return true;
		}
	}
}
