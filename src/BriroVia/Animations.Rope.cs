/*
 * Runs one step of a rope built from chained physics bodies. It finds the rope's base object by a
 * name stored on the start object and builds the physics first if the base has no body yet. The
 * base's held and moving state then decides how its mouse joint pulls it and whether the rope's
 * fixtures act as sensors. Next it walks the chain from the start body back through each body's
 * joints, setting sensor flags, surface elevation and draw order on every link. View points become
 * physics units by dividing by 90 and flipping Y against the room height.
 */
using App.Sync;
using Box2D.Common;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using CocosSharp;
using System;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        public static void Rope(ObjectView rope_start)
        {
            // The base is looked up by the string stored under "base" on the start object; if no
            // view has that name, nothing changes.
            ObjectView obj1 = rope_start.RoomView.FindObjectViewByName(rope_start.Object.String("base"));
            if (obj1 == null)
                return;

            if (obj1.B2Body == null)
            {
                // Setup runs only while the base has no body, and a failed setup skips the rest of
                // the step.
                if (!Rope_init(rope_start, obj1))
                    return;
            }
            if (rope_start.B2Body == null)
                return;

            bool sensor = false;
            if (rope_start.Object.Held)
            {
                // A held start body is moved to its view position, for example point (450, 180) in
                // a room 900 high gives physics (5, 8), and takes its rotation from its
                // grandparent view.
                CCPoint start_pos = rope_start.RoomView.ConvertPointFrom(rope_start.Object.Center, rope_start.GetParentView());
                float start_x = start_pos.X / 90f;
                float start_y = (obj1.Object.Room.GetHeight() - start_pos.Y) / 90f;
                rope_start.B2Body.SetTransform(new b2Vec2(start_x, start_y), rope_start.GetParentView().GetParentView().GetRotationAngle());
            }
            bool start_flag = rope_start.Object.Bool(ResourceStrings.ReadResourceString(17976));

            if (obj1.Object.Held && !obj1.Object.Moving)
            {
                DHObject holder = obj1.Object.Held_by;
                // If the holder is itself held by an object of the checked type, the base is
                // dropped and the step ends before any physics update.
                if (holder != null && holder.Held_by != null && holder.Held_by.IsType(ResourceStrings.ReadResourceString(18010)))
                {
                    ((ObjectView)obj1.GetParentView()).Drop(obj1);
                    return;
                }

                sensor = true;
                CCPoint held_pos = obj1.RoomView.ConvertPointFrom(obj1.Object.Center, obj1.GetParentView());
                // The mouse joint is kept under the temporary key "mojo"; here it follows the held
                // position with a force of at least 300.
                Box2D.Dynamics.Joints.b2MouseJoint mj1 = (Box2D.Dynamics.Joints.b2MouseJoint)obj1.Object.TempObject("mojo");
                if (mj1 != null)
                {
                    mj1.SetTarget(new b2Vec2(held_pos.X / 90f, (obj1.Object.Room.GetHeight() - held_pos.Y) / 90f));
                    if (mj1.GetMaxForce() < 300f)
                        mj1.SetMaxForce(300);
                }
                obj1.B2Body.SetFixedRotation(true);
                // The holder's value is in degrees and becomes radians, so 90 gives π/2.
                obj1.B2Body.SetTransform(obj1.B2Body.Position, (float)(obj1.Object.Held_by.Value(ResourceStrings.ReadResourceString(18030)) / 180d * Math.PI));

                if (!rope_start.Object.Bool(ResourceStrings.ReadResourceString(18054)))
                {
                    Box2D.Dynamics.Joints.b2JointEdge joint = rope_start.B2Body.JointList;
                    // The first joint edge may not be the revolute joint, in which case the next
                    // edge is used.
                    if (!(joint.Joint is b2RevoluteJoint))
                        joint = joint.Next;

                    // The squared reaction force measures how hard the rope pulls.
                    b2Vec2 vec2 = ((b2RevoluteJoint)joint.Joint).GetReactionForce(1f);
                    float strain = vec2.LengthSquared;
                    float creak = obj1.Object.Value(ResourceStrings.ReadResourceString(18090));
                    float last_strain = obj1.Object.Value(ResourceStrings.ReadResourceString(18128));
                    // When the last and current strain together exceed 20, the creak counter
                    // rises; from 6 through 30 the effect shows, and at 31 the effect is removed,
                    // the base is dropped and the counter resets. Otherwise the counter drops by
                    // 2, so 3 becomes 1, then 0, and the effect is removed.
                    if (last_strain + strain > 20d)
                    {
                        creak++;
                        if (creak > 5f && creak <= 30f)
                            obj1.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(18138), true);
                        if (creak > 30f)
                        {
                            obj1.RoomView.RemoveEffect(ResourceStrings.ReadResourceString(18138));
                            ((ObjectView)obj1.GetParentView()).Drop(obj1);
                            creak = 0f;
                        }
                    }
                    else
                    {
                        creak -= 2f;
                        if (creak < 0f)
                        {
                            creak = 0f;
                            obj1.RoomView.RemoveEffect(ResourceStrings.ReadResourceString(18138));
                        }
                    }
                    obj1.Object.ValueValue(ResourceStrings.ReadResourceString(18128), strain);
                    obj1.Object.ValueValue(ResourceStrings.ReadResourceString(18090), creak);
                }

                // This cancels the parent's scale, so a parent at scale 2 gives the base 0.5.
                if (!obj1.Object.Bool(ResourceStrings.ReadResourceString(18156)))
                    obj1.SetUniformBaseScale(1f / obj1.GetParentView().GetBaseScaleX());
            }
            else if (obj1.Object.Moving || start_flag)
            {
                sensor = true;
            }
            else
            {
                // A resting base gets its joint force released and its rotation freed. If it sits
                // above the stored top value, it is pulled back to 100 view units below that top
                // with a force of 60.
                Box2D.Dynamics.Joints.b2MouseJoint mj1 = (Box2D.Dynamics.Joints.b2MouseJoint)obj1.Object.TempObject("mojo");
                mj1.SetMaxForce(0f);
                obj1.B2Body.SetFixedRotation(false);
                CCPoint pos = obj1.RoomView.ConvertPointFrom(obj1.GetLogicalPosition(), obj1.GetParentView());
                if (pos.Y > obj1.Object.Value(ResourceStrings.ReadResourceString(18178)))
                {
                    sensor = true;
                    float x1 = pos.X / 90f;
                    float y1 = (obj1.Object.Room.GetHeight() - (obj1.Object.Value(ResourceStrings.ReadResourceString(18178)) - 100f)) / 90f;
                    mj1.SetTarget(new b2Vec2(x1, y1));
                    mj1.SetMaxForce(60f);
                }
            }

            // The base is set to dynamic on every step, whatever branch ran above.
            obj1.B2Body.SetType(b2BodyType.b2_dynamicBody);

            float top_y = obj1.Object.Value(ResourceStrings.ReadResourceString(18178));
            float elevation = 0f;
            int cnt = 1;
            ObjectView next = rope_start;
            // The walk starts at the start body. It stops when a body's first joint names that
            // same body as body A, which marks the end of the chain.
            while(next != null)
            {
                Box2D.Dynamics.b2Fixture fixture = next.B2Body.FixtureList;
                while(fixture != null)
                {
                    if (start_flag && next == rope_start)
                    {
                        // On the start body under its flag, fixtures are sensors only while the
                        // base is held and either the holder is not of the checked type or the
                        // start's center Y is below 1.
                        fixture.IsSensor = obj1.Object.Held && (!obj1.Object.Held_by.IsType(ResourceStrings.ReadResourceString(18194)) || rope_start.Object.Center.Y < 1f);
                    }
                    else
                    {
                        fixture.IsSensor = sensor;
                        // Without sensor mode, a link above the top value still becomes a sensor
                        // on its own.
                        if (!sensor && next.GetLogicalPosition().Y > top_y)
                            fixture.IsSensor = true;
                    }
                    fixture = fixture.Next;
                }

                if (next != rope_start)
                {
                    // Elevation is worked out once, at the first link after the start, then reused
                    // for later links and clamped; the maximum applies only when it is positive.
                    if (elevation == 0f)
                    {
                        if (obj1.Object.Held)
                        {
                            elevation = obj1.Object.SurfaceElevation - 5f;
                            if (obj1.Object.Held_by.Bool(ResourceStrings.ReadResourceString(18226)) || rope_start.Object.Bool(ResourceStrings.ReadResourceString(18226)))
                            {
                                elevation = obj1.Object.SurfaceElevation + 5f;
                                if (obj1.Object.Held_by.Moving)
                                    elevation = obj1.GetParentView().Presenter.Index / 200 + 1;
                            }
                        }
                        else if (obj1.Object.Moving)
                        {
                            elevation = 1050f;
                        }
                        else
                        {
                            elevation = rope_start.Object.SurfaceElevation;
                        }

                        float min_elevation = rope_start.Object.Value(ResourceStrings.ReadResourceString(16356));
                        float max_elevation = rope_start.Object.Value(ResourceStrings.ReadResourceString(18256));
                        if (elevation < min_elevation)
                            elevation = min_elevation;
                        if (max_elevation > 0f && elevation > max_elevation)
                            elevation = max_elevation;
                    }
                    next.Object.SurfaceElevation = elevation;
                    if (next == obj1 && obj1.Object.Moving)
                        next.Object.SurfaceElevation = 1050f;
                }

                // Draw order is 200 per elevation unit plus a running count, so elevation 3 at
                // count 2 gives 602; the start body is raised another 150.
                next.Presenter.Index = (int)(200f * next.Object.SurfaceElevation + cnt);
                cnt++;
                if (next == rope_start)
                    next.Presenter.Index += 150;

                Box2D.Dynamics.Joints.b2JointEdge edge = next.B2Body.JointList;
                ObjectView prev = null;
                while (prev == null && edge.Joint != null)
                {
                    prev = (ObjectView)edge.Joint.GetBodyA().UserData;
                    edge = edge.Next;
                }

                if (prev == next)
                    next = null;
                else
                    next = prev;
            }
        }
        public static void Clearrope(ObjectView rope)
        {
            // The rope is destroyed when the cached object named by the stored value is in a
            // different room from the rope.
            string xx = rope.Object.StringValue("Who_am_I_attached_to");
            if(DeviceEnvironment.GetCachedObject2(xx).Room != rope.Object.Room) { 
                rope.Destroy();
            }
        }
    }
}
