/*
 * Touch-drag handlers for Box2D-backed objects: each takes a touch, gets the target view's body
 * and the b2MouseJoint kept in the object's temp data under "mouseJoint_mouse", and drives that
 * joint through the touch phases. Began wakes the body, gives the joint a max force, aims it at
 * the touch converted to world units and zeroes the body's angle; Moved only retargets; Ended or
 * Cancelled drops the force to zero and calls StopMoving. Handlers pass state to each other
 * through named object values such as "holdername", "stethoscope_hold" and "ball_socket". The two
 * stethoscope handlers finish by recording which of two sockets the drop point lies nearer to,
 * while Syringe reacts only to Began.
 */
using System;
using CocosSharp;
using Box2D.Dynamics;
using BriroVia;
using Box2D.Common;
using Box2D.Dynamics.Joints;
namespace BriroVia {partial class CustomDrags {
/// <summary>
/// Returns false at once when the view has no body, true for Began and for any unlisted phase, and
/// false after Moved, Ended and Cancelled.
/// </summary>
public static bool Balloon(Input.TouchHandler touch) {
ObjectView holderView = (ObjectView)touch.TargetView;
Box2D.Dynamics.b2Body holderBody = holderView.B2Body;
if (holderBody == null) return false;
CocosSharp.CCPoint location = touch.GetLocationInView(holderView.RoomView);
switch (touch.GetPhase()) {
case TouchPhase.TouchPhase.Began:
holderView.Object.StartMoving();
// StartMoving on the view only runs when the object reports itself held after its own StartMoving.
if (holderView.Object.Held) {
holderView.StartMoving();
}
// The partner is looked up by the name in this object's "holdername" string and skipped if not
// found. If the partner is held, its joint is raised to 4400 while this body is pulled with only
// 200, and stethoscope_hold is cleared.
ObjectView balloon_obj = holderView.RoomView.FindObjectViewByName(holderView.Object.String("holdername"));
if (balloon_obj != null) {
if (balloon_obj.Object.Held) {
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_balloon = (Box2D.Dynamics.Joints.b2MouseJoint)balloon_obj.Object.TempObject("mouseJoint_mouse");
joint_mouse_balloon.SetMaxForce(4400f);
holderView.Object.BoolValue("stethoscope_hold", false);
holderBody.SetFixedRotation(false);
}
}
holderBody.SetAwake(true);
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_holder = (Box2D.Dynamics.Joints.b2MouseJoint)holderView.Object.TempObject("mouseJoint_mouse");
joint_mouse_holder.SetMaxForce(200f);
// Screen to world: divide by 90 and flip Y against the room height with a 40 offset, e.g. height
// 900 and touch (180, 300) give (2, (900 - 300 + 40) / 90 ≈ 7.11).
float wpos_X_holder = location.X / 90.0f;
float wpos_Y_holder = (holderView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_holder = new b2Vec2(wpos_X_holder, wpos_Y_holder);
joint_mouse_holder.SetTarget(position_holder);
// Keeps the current position but sets the angle to 0, so each drag starts from an unrotated body.
holderBody.SetTransform(holderBody.Position, 0.0f);
return true;
case TouchPhase.TouchPhase.Moved:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_holder1 = (Box2D.Dynamics.Joints.b2MouseJoint)holderView.Object.TempObject("mouseJoint_mouse");
float wpos_X_holder1 = location.X / 90.0f;
float wpos_Y_holder1 = (holderView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_holder1 = new b2Vec2(wpos_X_holder1, wpos_Y_holder1);
joint_mouse_holder1.SetTarget(position_holder1);
return false;
case TouchPhase.TouchPhase.Ended:
case TouchPhase.TouchPhase.Cancelled:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_holder2 = (Box2D.Dynamics.Joints.b2MouseJoint)holderView.Object.TempObject("mouseJoint_mouse");
// Zero max force leaves the joint attached but stops it pulling, so the body is again moved only
// by the simulation.
joint_mouse_holder2.SetMaxForce(0);
// Sets stethoscope_hold back to true, the flag Began clears when the partner is held.
holderView.Object.BoolValue("stethoscope_hold", true);
ObjectView holder_obj = holderView.RoomView.FindObjectViewByName(holderView.Object.String("holdername"));
if (holder_obj != null) {
holder_obj.RoomView.RemoveEffect("stethoscopesocket");
// Resets a partner value, keyed by a resource string, to 0.
holder_obj.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(18090), 0d);
}
holderBody.SetFixedRotation(false);
holderView.Object.StopMoving();
return false;
}
return true;
}
public static bool Balloon_holder(Input.TouchHandler touch) {
ObjectView balloonView = (ObjectView)touch.TargetView;
Box2D.Dynamics.b2Body balloonBody = balloonView.B2Body;
if (balloonBody == null) return false;
CocosSharp.CCPoint location = touch.GetLocationInView(balloonView.RoomView);
switch (touch.GetPhase()) {
case TouchPhase.TouchPhase.Began:
balloonView.Object.StartMoving();
if (balloonView.Object.Held) {
balloonView.StartMoving();
}
balloonBody.SetAwake(true);
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_balloon = (Box2D.Dynamics.Joints.b2MouseJoint)balloonView.Object.TempObject("mouseJoint_mouse");
// A missing joint is tolerated in this handler: Began still returns true, and Moved and Ended skip
// the joint.
if (joint_mouse_balloon == null) return true;
joint_mouse_balloon.SetMaxForce(300f);
float wpos_X_balloon = location.X / 90.0f;
float wpos_Y_balloon = (balloonView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_balloon = new b2Vec2(wpos_X_balloon, wpos_Y_balloon);
joint_mouse_balloon.SetTarget(position_balloon);
// Rotation stays locked for the whole drag and is released at Ended or Cancelled.
balloonBody.SetFixedRotation(true);
balloonBody.SetTransform(balloonBody.Position, 0.0f);
return true;
case TouchPhase.TouchPhase.Moved:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_balloon1 = (Box2D.Dynamics.Joints.b2MouseJoint)balloonView.Object.TempObject("mouseJoint_mouse");
if (joint_mouse_balloon1 == null) return false;
float wpos_X_balloon1 = location.X / 90.0f;
float wpos_Y_balloon1 = (balloonView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_balloon1 = new b2Vec2(wpos_X_balloon1, wpos_Y_balloon1);
joint_mouse_balloon1.SetTarget(position_balloon1);
return false;
case TouchPhase.TouchPhase.Ended:
case TouchPhase.TouchPhase.Cancelled:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_balloon2 = (Box2D.Dynamics.Joints.b2MouseJoint)balloonView.Object.TempObject("mouseJoint_mouse");
if (joint_mouse_balloon2 != null) joint_mouse_balloon2.SetMaxForce(0);
balloonBody.SetFixedRotation(false);
balloonView.Object.StopMoving();
return false;
}
return true;
}
public static bool Stethoscope(Input.TouchHandler touch) {
ObjectView objectView = (ObjectView)touch.TargetView;
Box2D.Dynamics.b2Body object_body = objectView.B2Body;
if (object_body == null) return false;
CocosSharp.CCPoint location = touch.GetLocationInView(objectView.RoomView);
switch (touch.GetPhase()) {
case TouchPhase.TouchPhase.Began:
objectView.Object.StartMoving();
// h_obj is looked up by "holdername" but not read again in this phase.
ObjectView h_obj = objectView.RoomView.FindObjectViewByName(objectView.Object.String("holdername"));
object_body.SetAwake(true);
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint_mouse");
// The dragged body gets a max force of 200, as in Balloon, against 300 in Balloon_holder and
// Stethoscope_end.
joint_mouse_object.SetMaxForce(200f);
float wpos_X_object = location.X / 90.0f;
float wpos_Y_object = (objectView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_object = new b2Vec2(wpos_X_object, wpos_Y_object);
joint_mouse_object.SetTarget(position_object);
object_body.SetTransform(object_body.Position, 0.0f);
return true;
case TouchPhase.TouchPhase.Moved:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object1 = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint_mouse");
float wpos_X_object1 = location.X / 90.0f;
float wpos_Y_object1 = (objectView.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_object1 = new b2Vec2(wpos_X_object1, wpos_Y_object1);
joint_mouse_object1.SetTarget(position_object1);
return false;
case TouchPhase.TouchPhase.Ended:
case TouchPhase.TouchPhase.Cancelled:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object2 = (Box2D.Dynamics.Joints.b2MouseJoint)objectView.Object.TempObject("mouseJoint_mouse");
joint_mouse_object2.SetMaxForce(0);
objectView.Object.BoolValue("stethoscope_hold", true);
// Same release steps as Balloon's Ended case: restore stethoscope_hold, remove the
// "stethoscopesocket" effect and zero the keyed value on the named object.
ObjectView dest_obj = objectView.RoomView.FindObjectViewByName(objectView.Object.String("holdername"));
if (dest_obj != null) {
dest_obj.RoomView.RemoveEffect("stethoscopesocket");
dest_obj.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(18090), 0d);
}
objectView.Object.StopMoving();
// The socket choice below only runs when held_by reports itself held; otherwise the drop ends here
// with false.
if (!objectView.Object.held_by.Held) {
return false;
}
// Socket rects come from the object two steps up the Held_by chain, and the drop point is taken in
// the grandparent of this view.
CGRect ball_socket_rect = objectView.Object.Held_by.Held_by.GetRectFor("ball_socket").GetRect();
CGRect door_socket_rect = objectView.Object.Held_by.Held_by.GetRectFor("door_socket").GetRect();
CocosSharp.CCPoint stethoscope_end_pos = touch.GetLocationInView(objectView.FindParentView().FindParentView());
// Squared distances are enough because only their order matters, e.g. drop at (10, 0), ball centre
// (0, 0) and door centre (30, 0) give 100 against 400.
float ball_end_distance = (float)System.Math.Pow(stethoscope_end_pos.X - CGRect.GetMidX(ball_socket_rect), 2) + (float)System.Math.Pow(stethoscope_end_pos.Y - CGRect.GetMidY(ball_socket_rect), 2);
float door_end_distance = (float)System.Math.Pow(stethoscope_end_pos.X - CGRect.GetMidX(door_socket_rect), 2) + (float)System.Math.Pow(stethoscope_end_pos.Y - CGRect.GetMidY(door_socket_rect), 2);
// Stores true when the drop is strictly nearer the ball socket; a tie stores false.
objectView.Object.Held_by.BoolValue("ball_socket", ball_end_distance < door_end_distance);
return false;
}
return true;
}
public static bool Stethoscope_end(Input.TouchHandler touch) {
ObjectView v = (ObjectView)touch.TargetView;
Box2D.Dynamics.b2Body object_body = v.B2Body;
if (object_body == null) return false;
CocosSharp.CCPoint location = touch.GetLocationInView(v.RoomView);
switch (touch.GetPhase()) {
case TouchPhase.TouchPhase.Began:
v.Object.StartMoving();
object_body.SetAwake(true);
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object = (Box2D.Dynamics.Joints.b2MouseJoint)v.Object.TempObject("mouseJoint_mouse");
joint_mouse_object.SetMaxForce(300f);
float wpos_X_object = location.X / 90.0f;
float wpos_Y_object = (v.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_object = new b2Vec2(wpos_X_object, wpos_Y_object);
joint_mouse_object.SetTarget(position_object);
// Rotation is locked for the drag and unlocked again when the touch ends.
object_body.SetFixedRotation(true);
object_body.SetTransform(object_body.Position, 0.0f);
return true;
case TouchPhase.TouchPhase.Moved:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object1 = (Box2D.Dynamics.Joints.b2MouseJoint)v.Object.TempObject("mouseJoint_mouse");
float wpos_X_object1 = location.X / 90.0f;
float wpos_Y_object1 = (v.RoomView.GetContentBounds().Size.Height - location.Y + 40) / 90.0f;
Box2D.Common.b2Vec2 position_object1 = new b2Vec2(wpos_X_object1, wpos_Y_object1);
joint_mouse_object1.SetTarget(position_object1);
return false;
case TouchPhase.TouchPhase.Ended:
case TouchPhase.TouchPhase.Cancelled:
Box2D.Dynamics.Joints.b2MouseJoint joint_mouse_object2 = (Box2D.Dynamics.Joints.b2MouseJoint)v.Object.TempObject("mouseJoint_mouse");
joint_mouse_object2.SetMaxForce(0);
object_body.SetFixedRotation(false);
v.Object.StopMoving();
// Same socket choice as in Stethoscope but with no held check, so this step relies on Held_by and
// its own Held_by being set.
CGRect ball_socket_rect = v.Object.Held_by.Held_by.GetRectFor("ball_socket").GetRect();
CGRect door_socket_rect = v.Object.Held_by.Held_by.GetRectFor("door_socket").GetRect();
CocosSharp.CCPoint stethoscope_end_pos = touch.GetLocationInView(v.FindParentView().FindParentView());
float ball_end_distance = (float)System.Math.Pow(stethoscope_end_pos.X - CGRect.GetMidX(ball_socket_rect), 2) + (float)System.Math.Pow(stethoscope_end_pos.Y - CGRect.GetMidY(ball_socket_rect), 2);
float door_end_distance = (float)System.Math.Pow(stethoscope_end_pos.X - CGRect.GetMidX(door_socket_rect), 2) + (float)System.Math.Pow(stethoscope_end_pos.Y - CGRect.GetMidY(door_socket_rect), 2);
v.Object.Held_by.BoolValue("ball_socket", ball_end_distance < door_end_distance);
return false;
}
return true;
}
public static bool Syringe(Input.TouchHandler touch) {
ObjectView o = (ObjectView)touch.TargetView;
// Only the first contact does anything; every phase, including Began, returns false.
if (touch.GetPhase() != TouchPhase.TouchPhase.Began) {
return false;
}
// The syringe animation runs before the object is moved to the touch point.
Animations.Take_syringe(o);
CocosSharp.CCPoint t = touch.GetLocationInView(o.FindParentView());
// Places the object at the touch point in its parent view with Y reduced by 25 or by 40, depending
// on IsAlwaysTrue.
o.SetLogicalPosition(new CocosSharp.CCPoint(t.X, t.Y - (App.Sync.DeviceEnvironment.IsAlwaysTrue() ? 25 : 40)));
return false;
}
}
}
