/*
 * Builds a jointed Box2D rope between a start view and an end view, and updates a hair dryer's
 * sound and image from its state. Rope_init collects segment objects, either from what the start
 * object's holder holds or by a name search, and creates hidden segments when none exist. It then
 * gives the start, each segment and the end physics bodies and chains them with motorised revolute
 * joints. It also attaches a zero-force mouse joint to the end body and can make a separately
 * named anchor body static. Hairdryer is a per-call update that returns early when the dryer is
 * held or moving.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.Dynamics.Joints;
using Box2D.Dynamics;
using Box2D.Common;
using Box2D.Collision;
using App.Sync;
using AppUtilities;
using Audio;
using Behaviors;
using Collections2;
using Conversion;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Storage;
using Rooms;
namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Returns false when no usable segment view is found, before any body or joint is created.
        /// Otherwise it returns true after building the start–segments–end chain in the start
        /// body's world.
        /// </summary>
        public static bool Rope_init(ObjectView rope_start, ObjectView rope_end)
        {
            PhysicsLayer rope_room = rope_start.RoomView;
            // Segment objects are found by the end object's name plus a suffix read from
            // resources, and newly created segments get this same name.
            string rope_queueName = rope_end.Object.Name + RedK47D6Q0EhlUjlpLq.ReadResourceString(18290);
            List<DHObject> rope_list = rope_start.Object.Room.FindAllByName(rope_queueName);
            string relationship = null;
            // When the start object is held, relationship is where its holder holds it, and
            // segments come from that holding slot instead of the name search.
            if (rope_start.Object.Held_by != null)
            {
                relationship = rope_start.Object.Held_by.WhereHolding(rope_start.Object);
            }
            if (relationship != null)
            {
                ObjectItem heldObjects = rope_start.Object.Held_by.GetObjectsOn(relationship);
                ObjectList heldList;
                // GetObjectsOn can give a single DHObject or an ObjectList, so a single object is
                // wrapped in a one-item list before the loop below.
                if (heldObjects is DHObject)
                {
                    AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(18302) + rope_start.Object.Held_by.Name + RedK47D6Q0EhlUjlpLq.ReadResourceString(18352) + relationship + RedK47D6Q0EhlUjlpLq.ReadResourceString(18368) + ((DHObject)heldObjects).Name);
                    heldList = new ObjectList(1);
                    heldList.Add(heldObjects);
                }
                else
                {
                    heldList = (ObjectList)heldObjects;
                }
                rope_list = new List<DHObject>();
                foreach (ObjectItem tobj in heldList)
                {
                    rope_list.Add((DHObject)tobj);
                }
                // The start and end share the holder's slot with the segments, so they are taken
                // out to leave only segments.
                rope_list.Remove(rope_start.Object);
                rope_list.Remove(rope_end.Object);
            }
            // The segment count is read as a number and truncated to an int.
            int rope_count = (int)rope_start.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(18390));
            string rope_type = rope_start.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(18410));
            if (rope_type == null)
            {
                // If the first type key has no string, the type is read from a second key instead.
                rope_type = rope_start.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
            }
            // On this branch the type is swapped and the count halved by integer division, so 7
            // becomes 3.
            if (DeviceEnvironment.GetOne() < 2 && rope_type.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(18422)))
            {
                rope_type = RedK47D6Q0EhlUjlpLq.ReadResourceString(18454);
                rope_count /= 2;
            }
            // New segments are made only when none were found. One property bag is reused for
            // every segment, so they all get the same name, type and settings.
            if (rope_list.Count == 0)
            {
                PropertyBag rope_parms = new PropertyBag();
                rope_parms.SetObjectForKey(rope_queueName, RedK47D6Q0EhlUjlpLq.ReadResourceString(14264));
                rope_parms.SetValueForKey(ObjectItem.ToNumberValue(0L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5290));
                rope_parms.SetValueForKey(ObjectItem.ToNumberValue(0L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5296));
                rope_parms.SetValueForKey(ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(5090));
                rope_parms.SetValueForKey(ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(18474));
                rope_parms.SetValueForKey(ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(18514));
                rope_parms.SetObjectForKey(rope_type, RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
                // When the end object has a Uid, two extra keys are set, one of them holding that
                // Uid.
                if (rope_end.Object.Uid != null)
                {
                    rope_parms.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(18544), RedK47D6Q0EhlUjlpLq.ReadResourceString(11436));
                    rope_parms.SetObjectForKey(rope_end.Object.Uid, RedK47D6Q0EhlUjlpLq.ReadResourceString(18268));
                }
                for (int i = 0; i < rope_count; i++)
                {
                    DHObject rope_mark = new DHObject(rope_parms, rope_start.Object.Room);
                    rope_mark.Hidden = true;
                    rope_start.Object.Room.AddObject(rope_mark);
                    // Held segments are also held under the start's relationship and get a
                    // hand-made view in the start's parent view with interactions turned off.
                    if (relationship != null)
                    {
                        rope_start.Object.Held_by.HoldOn(rope_mark, relationship);
                        ObjectView ropeView = new ObjectView(rope_mark);
                        rope_start.FindParentView().AddSubview(ropeView);
                        ropeView.InteractionsDisabled = true;
                    }
                    rope_list.Add(rope_mark);
                }
                if (relationship != null)
                {
                    // After creating held segments, the start is marked updated, and the holder's
                    // own holder, if there is one, is selected in the pager.
                    rope_start.Object.Updated();
                    DHObject rope_holderOfHolder = rope_start.Object.Held_by.Held_by;
                    if (rope_holderOfHolder != null)
                    {
                        ObjectPager.Instance.SelectObject(rope_holderOfHolder);
                    }
                }
                else
                {
                    // Unheld segments get a single view refresh for the room after all of them are
                    // added.
                    rope_room.UpdateObjectViews();
                }
            }
            // The check uses only the first segment. It runs even when segments were found rather
            // than created.
            if (rope_list.Count == 0 || rope_room.FindObjectViewByObject(rope_list[0]) == null)
            {
                AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(18566));
                return false;
            }
            // The start is put at index 0 so the loop from index 1 walks the segments in order,
            // with each one joined to the body before it.
            rope_list.Insert(0, rope_start.Object);
            rope_room.CreateBody(rope_start);
            // A static start body keeps the top of the chain fixed in place.
            rope_start.B2Body.SetType(b2BodyType.b2_staticBody);
            for (b2Fixture fixture = rope_start.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
            {
                b2Filter filter = default(b2Filter);
                // Under Box2D filtering, category 1 with mask 2 stops the start and the segments
                // from colliding with each other. They still collide with category-2 fixtures such
                // as the anchor set up at the end.
                filter.maskBits = 2;
                filter.categoryBits = 1;
                fixture.SetFilterData(filter);
            }
            // With the motor speed left at its default, each joint's motor resists rotation up to
            // this torque, so it acts as joint friction.
            float rope_jointMaxTorque = rope_start.Object.Value("rope_jointMaxTorque");
            ObjectView rope_previous = rope_start;
            for (int i = 1; i < rope_list.Count; i++)
            {
                ObjectView rope_segment;
                if (relationship == null)
                {
                    rope_segment = rope_room.FindObjectViewByObject(rope_list[i]);
                }
                else
                {
                    // Held segments are looked up in the start's parent view and all placed at the
                    // fixed point (80, 800).
                    rope_segment = ((ObjectView)rope_start.FindParentView()).FindObjectView(rope_list[i]);
                    rope_segment.Object.Center = new CCPoint(80f, 800f);
                    rope_segment.SetLogicalPosition(rope_segment.Object.Center);
                }
                // This is (Height × list count) squared. For Height 20 and 5 entries it is 100²,
                // or 10000. Each pass overwrites the value, so the last segment's height decides
                // it.
                int rope_area = (int)(rope_segment.Object.Height * rope_list.Count * (rope_segment.Object.Height * rope_list.Count));
                rope_start.Object.ValueValue("rope_jointNum", rope_area);
                rope_segment.Object.SurfaceElevation = 600f;
                rope_segment.InteractionsDisabled = true;
                rope_room.CreateBody(rope_segment);
                // Unrotated segments are moved onto the start body's position at angle 0 before
                // being jointed.
                if (rope_segment.Object.Rotation == 0d)
                {
                    b2Vec2 startPosition = rope_start.B2Body.Position;
                    rope_segment.B2Body.SetTransform(new b2Vec2(startPosition.x, startPosition.y), 0f);
                }
                b2RevoluteJointDef segmentJointDef = new b2RevoluteJointDef();
                segmentJointDef.BodyA = rope_segment.B2Body;
                segmentJointDef.BodyB = rope_previous.B2Body;
                segmentJointDef.CollideConnected = false;
                // The joint links the previous body's bottom to this segment's top. For a height
                // of 33, the offset is (33 − 3) / 2 / 90 ≈ 0.167 on each side.
                segmentJointDef.localAnchorB.Set(0f, -(rope_previous.Object.Height - 3f) / 2f / 90f);
                segmentJointDef.localAnchorA.Set(0f, (rope_segment.Object.Height - 3f) / 2f / 90f);
                segmentJointDef.enableMotor = true;
                segmentJointDef.maxMotorTorque = rope_jointMaxTorque;
                rope_start.B2Body.World.CreateJoint(segmentJointDef);
                // The previous view is advanced here, so the next segment, or finally the end, is
                // jointed to this segment.
                rope_previous = rope_segment;
                for (b2Fixture fixture = rope_segment.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
                {
                    b2Filter filter = default(b2Filter);
                    filter.maskBits = 2;
                    filter.categoryBits = 1;
                    fixture.SetFilterData(filter);
                    fixture.Friction = 0.9f;
                    fixture.Restitution = 0.1f;
                }
                rope_segment.B2Body.LinearDamping = 1f;
            }
            // The end body hangs from the bottom of the last segment, or from the start itself
            // when the list holds only the start.
            rope_room.CreateBody(rope_end);
            b2RevoluteJointDef revoluteJointDef = new b2RevoluteJointDef();
            revoluteJointDef.BodyA = rope_end.B2Body;
            revoluteJointDef.BodyB = rope_previous.B2Body;
            revoluteJointDef.CollideConnected = false;
            revoluteJointDef.localAnchorB.Set(0f, -(rope_previous.Object.Height - 3f) / 2f / 90f);
            float anchor_x = rope_end.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(18636));
            float anchor_y = rope_end.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(18658));
            // If anchor_y is zero, both anchors are replaced even when anchor_x was set. For Width
            // 43 and Height 52, both become 20, so localAnchorA is about (−0.222, −0.222).
            if (anchor_y == 0f)
            {
                anchor_x = (rope_end.Object.Width - 3f) / 2f;
                anchor_y = (rope_end.Object.Height - 12f) / 2f;
            }
            revoluteJointDef.localAnchorA.Set(-anchor_x / 90f, -anchor_y / 90f);
            revoluteJointDef.enableMotor = true;
            revoluteJointDef.maxMotorTorque = rope_jointMaxTorque;
            rope_start.B2Body.World.CreateJoint(revoluteJointDef);
            b2BodyDef bodyDef = new b2BodyDef();
            b2World world = rope_end.B2Body.World;
            // The mouse joint needs a second body, and a default body def gives a static body at
            // the origin.
            b2Body mouse_body = world.CreateBody(bodyDef);
            b2MouseJointDef mouseJointDef = new b2MouseJointDef();
            mouseJointDef.BodyA = mouse_body;
            mouseJointDef.BodyB = rope_end.B2Body;
            mouseJointDef.target.Set(rope_end.B2Body.Position.x, rope_end.B2Body.Position.y);
            // With maxForce 0 the joint pulls on the end body with no force until the value is
            // raised. Its target starts at the end body's current position.
            mouseJointDef.maxForce = 0f;
            mouseJointDef.frequencyHz = 60f;
            b2MouseJoint m_mouseJoint = (b2MouseJoint)world.CreateJoint(mouseJointDef);
            // The joint is stored on the end object under the key "mojo" so other code can reach
            // it later.
            rope_end.Object.TempObject("mojo", m_mouseJoint);
            // The anchor view's name is read from the start object's "rope_start" string. The
            // anchor step is skipped if no such view exists.
            ObjectView ropeView_start = rope_room.FindObjectViewByName(rope_start.Object.String("rope_start"));
            if (ropeView_start != null)
            {
                rope_room.CreateBody(ropeView_start);
                ropeView_start.B2Body.SetType(b2BodyType.b2_staticBody);
                for (b2Fixture fixture = ropeView_start.B2Body.FixtureList; fixture != null; fixture = fixture.Next)
                {
                    fixture.Friction = 100f;
                    b2Filter filter = default(b2Filter);
                    // Category 2 matches the rope's mask of 2, and mask 65535 accepts every
                    // category, so rope fixtures collide with this static anchor. Its friction of
                    // 100 strongly resists sliding against it.
                    filter.categoryBits = 2;
                    filter.maskBits = 65535;
                    fixture.SetFilterData(filter);
                }
            }
            return true;
        }
        /// <summary>
        /// Each call does at most one of these: nothing while held, a sound fade-in while moving,
        /// or an image update while at rest.
        /// </summary>
        public static void Hairdryer(ObjectView dryer)
        {
            if (dryer.Object.Held)
            {
                return;
            }
            if (dryer.Object.Moving)
            {
                // Volume rises by 0.04 per call while it is below 1, so a fade from 0 takes 25
                // calls.
                if (dryer.BackgroundSound != null && dryer.BackgroundSound.GetVolume() < 1)
                {
                    SoundEffect2 dryer_musicPlayer = dryer.BackgroundSound;
                    dryer_musicPlayer.SetVolume(dryer_musicPlayer.GetVolume() + 0.04f);
                }
                return;
            }
            // At rest, an x position below 380 clears the position state, and any other x sets it
            // to "hair3". The image is then refreshed to match.
            if (dryer.GetLogicalPosition().X < 380)
            {
                dryer.Object.Position_state = "";
            }
            else
            {
                dryer.Object.Position_state = "hair3";
            }
            dryer.UpdateImage();
        }
    }
}
