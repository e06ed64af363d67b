/*
 * Scene actions for a science-lab room: doors, heat sources, a Bunsen burner, a Newton's cradle
 * and a mirror. GetAction finds these handlers by name through reflection. The Bunsen burner and
 * flame share one boolean flag on the flame object, and Heat tests that same flag. This lets a lit
 * flame warm movable objects resting near it. The cradle methods build Box2D bodies and joints
 * once in Newtons_cradle_init, then switch those bodies between static and dynamic.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Collision.Shapes;
using Box2D.Common;
using System.Reflection;
using ExtensionMethods;
using AudioPlayback;
using AppUtilities;
using GamePlacement;
using App.Sync;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Turns an action name into a handler by capitalising its first letter, e.g. "bunsen"
        /// becomes Bunsen. It then looks up a static method of this class with one ObjectView
        /// parameter and a void return.
        /// </summary>
        public static Action<ObjectView> GetAction(string action)
        {
            Action<ObjectView> act;
            if (!DelegateCache.TryGetValue(action, out act))
            {
                MethodInfo methodInfo = typeof(Animations).GetMethod(action.Substring(0, 1).ToUpper() + action.Substring(1), new Type[] { typeof(ObjectView) });
               
                if (methodInfo != null && methodInfo.ReturnType == typeof(void))
                   act = (Action<ObjectView>) Delegate.CreateDelegate(typeof(Action<ObjectView>), methodInfo);
                
                // The cache also stores a null delegate when no matching method exists, so a
                // failed lookup is not retried and callers must expect null.
                DelegateCache[action] = act;
            }
            return act;
        }

        public static void Entrance(object info) 
        {
            DeviceEnvironment environment = DeviceEnvironment.GetInstance();
            // Anything that is not an ObjectView is ignored.
            if (!(info is ObjectView))
                return;

            ActorState door = new ActorState();
            door.Screen = info as ObjectView;

            if (door.Screen.Object.State.IsEqualToString("open"))
            {
                GameScene.Trace();
                return;
            }
            else if (door.Screen.Object.State.IsEqualToString("try_open"))
            {
                // A door in the "try_open" state shows a named view at zero opacity and fades it
                // in over 0.4 seconds instead of opening.
                ButtonFadeStep step = new ButtonFadeStep();
                step.Touch = door;
                step.Target = step.Touch.Screen.RoomView.FindObjectViewByName(StringResources.ReadResourceString(11934));
                step.Target.SetIsHidden(false);
                step.Target.SetNormalizedOpacity(0f);
                ViewSprite.RunAnimation(0.4, new Action(step.FadeIn));
                return;
            }

            DHObject key = door.Screen.RoomView.Target.FindObjectByName(door.Screen.Object.StringValue(StringResources.ReadResourceString(11950)));
            // A door whose named key object exists but is not open stays shut. A missing key does
            // not block it.
            if (key != null && !key.Open)
                return;

            door.Button = door.Screen.RoomView.FindObjectViewByName(StringResources.ReadResourceString(11980));
            if (door.Button != null)
                door.Button.SetNormalizedOpacity(0.5f);

            // A zero value picks a neighbouring tile from two coordinates; any other value is used
            // as a floor level, together with a second number.
            if (door.Screen.Object.NumberValue(StringResources.ReadResourceString(12012)) == 0)
            {
                door.Item = environment.FindNeighborTile(door.Screen.Object.Room, (int)door.Screen.Object.NumberValue(StringResources.ReadResourceString(12106)), (int)door.Screen.Object.NumberValue(StringResources.ReadResourceString(12148)));
            }
            else
            {
                door.Item = environment.FindFloorByLevel((int)door.Screen.Object.NumberValue(StringResources.ReadResourceString(12012)), (int)door.Screen.Object.NumberValue(StringResources.ReadResourceString(12062)));
            }

            // Runs a 0.1-second no-op animation, then calls door.OnTouchFinished. The no-op
            // delegate is created on first use and reused afterwards.
            ViewSprite.RunAnimationWithCallback(0.1, SortKeys.OnPlain ?? (SortKeys.OnPlain = new Action(SortKeys.Shared.Ignore)), new Action<bool>(door.OnTouchFinished));
        }

        public static void Ovenheat(ObjectView oven)
        {
            // The oven only heats while its object is hidden.
            if (oven.Object.Hidden) Heat(oven);
        }

        /// <summary>
        /// Marks every movable, non-moving object view whose frame overlaps this one and whose
        /// surface elevation lies within 2 below to 5 above it. For example, a stove at 100 affects
        /// objects from 98 to 105. Child object views of each marked object get the same mark.
        /// </summary>
        public static void Heat(ObjectView stove)
        {
            if (stove.Object.BoolValue(StringResources.ReadResourceString(12184)))
            {
                // The stove frame is converted into room coordinates so it can be compared with
                // the frames of the room's other subviews.
                var rect = stove.RoomView.ConvertRect(stove.GetFrameRect(), stove.FindParentView());

                foreach (var child in stove.RoomView.GetSubviews())
                {
                    if (stove == child) continue;
                    if (child is ObjectView)
                    {
                        ObjectView obj = (ObjectView)child;
                        if (obj.Object.Movable && !obj.Object.Moving && obj.Object.SurfaceElevation >= stove.Object.SurfaceElevation - 2f && obj.Object.SurfaceElevation <= stove.Object.SurfaceElevation + 5f && CGRect.IntersectsRect(obj.GetFrameRect(), rect))
                        {
                            obj.Object.NumberValue(StringResources.ReadResourceString(12192), 1);

                            foreach (var sub in obj.GetSubviews())
                            {
                                if (sub is ObjectView)
                                    ((ObjectView)sub).Object.NumberValue(StringResources.ReadResourceString(12192), 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the flame flag and plays the burner sound. Lighting loops the sound at full
        /// volume and creates the transition effect. Turning the burner off stops looping and
        /// silences it.
        /// </summary>
        public static void Bunsen(ObjectView bunsen)
        {
            AudioPlayer sound = bunsen.PlaySound();
            ObjectView flame = bunsen.RoomView.FindObjectViewByName("flame");

            if (!flame.Object.BoolValue(StringResources.ReadResourceString(12184)))
            {
                flame.Object.BoolValue(StringResources.ReadResourceString(12184), true);
                sound.Looping = true;
                sound.Volume = 1f;
                bunsen.RoomView.GetOrCreateEffect("bunsen_transition", false);
            }
            else
            {
                flame.Object.BoolValue(StringResources.ReadResourceString(12184), false);
                sound.Looping = false;
                sound.Volume = 0f;
            }

        }

        public static void Bunsen_flame(ObjectView flame)
        {
            // While the flag is off, the flame stays fully transparent.
            if (!flame.Object.BoolValue(StringResources.ReadResourceString(12184)))
            {
                flame.SetNormalizedOpacity(0f);
                return;
            }

            // The anchor is set to the top centre, so random vertical scaling keeps the top edge
            // in place.
            flame.Presenter.ApplyAnchor(new CCPoint(0.5f, 1f));
            // If the random value gives a remainder of 0 to 4, opacity falls between 0.5 and 0.9.
            // Vertical scale falls between 0.75 and 1.15, and horizontal scale between 1.0 and
            // 1.2.
            flame.SetNormalizedOpacity(0.5f + AppHelper.NextRandomValue() % 5 / 10f);
            ((CCNode)flame).ScaleY = 0.75f + AppHelper.NextRandomValue() % 5 / 10f;
            ((CCNode)flame).ScaleX = 1f + AppHelper.NextRandomValue() % 5 / 20f;
            // A lit flame also heats whatever sits over it.
            Heat(flame);
        }

        /// <summary>
        /// Pairs strings[i] with balls[i] by list order, so there must be at least as many balls as
        /// strings. The cradle body is made static as the fixed frame.
        /// </summary>
        public static void Newtons_cradle_init(ObjectView cradle)
        {
            List<DHObject> strings = cradle.Object.Room.FindAllByName("newtons_string");
            List<DHObject> balls = cradle.Object.Room.FindAllByName("newtons_ball");
            cradle.RoomView.CreateBody(cradle);
            cradle.B2Body.SetType(b2BodyType.b2_staticBody);

            b2Vec2 positionCradle = cradle.B2Body.Position;
            float ballWidthDivisor = 18.35f;
            ObjectView ball, String;
            b2RevoluteJointDef revJointDef;
            float modifier;

            for (int i = 0; i < strings.Count; i++)
            {
                ball = cradle.RoomView.FindObjectViewByObject(balls[i]) as ObjectView;
                String = cradle.RoomView.FindObjectViewByObject(strings[i]) as ObjectView;
                // Spaces strings 18.35 apart, starting at the cradle's left edge, then divides by
                // 90 like every length here. For a cradle 110 wide, string 0 sits at -55/90 ≈
                // -0.611 and string 2 at (-55 + 36.7)/90 ≈ -0.203.
                modifier = (-(cradle.Object.Width / 2f) + i * ballWidthDivisor) / 90.0f;

                String = Newtons_cradle_create(cradle, ball, String);

                String.B2Body.SetTransform(new b2Vec2(modifier + positionCradle.x, positionCradle.y), 0);
                // Each ball is placed one unit below its string's position.
                ball.B2Body.SetTransform(new b2Vec2(modifier + positionCradle.x, positionCradle.y - 1f), 0);

                revJointDef = new b2RevoluteJointDef();
                revJointDef.BodyA = String.B2Body;
                revJointDef.BodyB = cradle.B2Body;
                revJointDef.CollideConnected = false;
                // Pins the top end of the string (half its height above its centre) to the cradle
                // at that string's horizontal offset.
                revJointDef.localAnchorA.Set(0, String.Object.Height / 2.0f / 90.0f);
                revJointDef.localAnchorB.Set(modifier, 0);
                revJointDef.enableLimit = true;
                // Limits the swing to ±1.3962634 radians, about 80 degrees each way.
                revJointDef.lowerAngle = -1.3962634f;
                revJointDef.upperAngle = 1.3962634f;

                cradle.B2Body.World.CreateJoint(revJointDef);
            }
        }

        /// <summary>
        /// Freezes every string and ball by making them static. The bodies must already exist from
        /// Newtons_cradle_init.
        /// </summary>
        public static void MPC_newtons_cradle(ObjectView cradle)
        {
            List<DHObject> strings = cradle.Object.Room.FindAllByName("newtons_string");
            List<DHObject> balls = cradle.Object.Room.FindAllByName("newtons_ball");
            

            for (int i = 0; i < strings.Count; i++)
            {
                ObjectView String = cradle.RoomView.FindObjectViewByObject(strings[i]) as ObjectView;
                ObjectView ball = cradle.RoomView.FindObjectViewByObject(balls[i]) as ObjectView;
                String.B2Body.SetType(b2BodyType.b2_staticBody);
                ball.B2Body.SetType(b2BodyType.b2_staticBody);
            }

        }

        /// <summary>
        /// Makes the strings and balls dynamic again, so they swing under the joints made at init.
        /// </summary>
        public static void Newtons_cradle(ObjectView cradle)
        {
            List<DHObject> strings = cradle.Object.Room.FindAllByName("newtons_string");
            List<DHObject> balls = cradle.Object.Room.FindAllByName("newtons_ball");
            ObjectView ball, String;

            for (int i = 0; i < strings.Count; i++)
            {
                ball = cradle.RoomView.FindObjectViewByObject(balls[i]) as ObjectView;
                String = cradle.RoomView.FindObjectViewByObject(strings[i]) as ObjectView;
                String.B2Body.SetType(b2BodyType.b2_dynamicBody);
                ball.B2Body.SetType(b2BodyType.b2_dynamicBody);
            }
        }

        public static ObjectView Newtons_cradle_create(ObjectView cradle, ObjectView ball, ObjectView String)
        {
            b2Body body;
            b2CircleShape circleShape;
            b2FixtureDef fixtureDef;
            b2WeldJointDef wjointdef;
            b2BodyDef bodyDef;

            // The string body comes from the room view. The ball body is built by hand in the same
            // world.
            cradle.RoomView.CreateBody(String);

            bodyDef = new b2BodyDef();
            bodyDef.type = b2BodyType.b2_dynamicBody;
            CCPoint posBall = ball.GetLogicalPosition();
            // Screen Y grows downward, so Y is flipped against the room height before scaling by
            // 1/90.
            bodyDef.position.Set(posBall.X / 90.0f, (cradle.Object.Room.GetHeight() - posBall.Y) / 90.0f);
            bodyDef.userData = ball;  // save ball to simulation environment
            body = String.B2Body.World.CreateBody(bodyDef);

            circleShape = new b2CircleShape();
            circleShape.Radius = ball.Object.Width / 2.0f / 90.0f;

            fixtureDef = new b2FixtureDef();
            fixtureDef.shape = circleShape;
            fixtureDef.density = 30;
            fixtureDef.friction = 0f;
            // Restitution above 1 adds a little energy on each collision. The linear damping set
            // below slows the bodies over time.
            fixtureDef.restitution = 1.02f;
            body.CreateFixture(fixtureDef);
            body.SetType(b2BodyType.b2_dynamicBody);
            body.LinearDamping = 0.2f;

            ball.B2Body = body;

            wjointdef = new b2WeldJointDef();
            wjointdef.BodyA = ball.B2Body;
            wjointdef.BodyB = String.B2Body;
            wjointdef.CollideConnected = false;
            wjointdef.localAnchorA.Set(0, 0);
            // Welds the ball's centre to the bottom end of the string, half its height below the
            // string's centre.
            wjointdef.localAnchorB.Set(0, -String.Object.Height / 2.0f / 90.0f);
            String.B2Body.World.CreateJoint(wjointdef);

            // The ball's elevation and draw index are set just above the string's, so the ball
            // draws over the string.
            ball.Object.SurfaceElevation = 311;
            String.Object.SurfaceElevation = 310;
            ball.Presenter.Index = 62200;
            String.Presenter.Index = 62000;

            return String;
        }

        /// <summary>
        /// Turns off touch on the mirror, then runs its Mirror action once.
        /// </summary>
        public static void Mirror_init(ObjectView mirror)
        {
            mirror.SetTouchEnabled(false);
            Mirror(mirror);
        }
    }
}
