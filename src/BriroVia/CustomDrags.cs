using System;
using CocosSharp;
using Box2D.Dynamics;
using Box2D.Dynamics.Joints;
using Box2D.Common;
using Input;
using TouchInput;
using Notification;
using App.Rendering;
using App.Sync;
using AppUtilities;
using ExtensionMethods;

namespace BriroVia
{
    using TouchPhase = global::TouchPhase.TouchPhase;
    // custom made functions that the user can call

    internal partial class CustomDrags
    {
        public static bool DoDrag(string action, TouchHandler touch)
        {
            Func<TouchHandler, bool> f = null;

            if (!DelegateCache.TryGetValue(action, out f))
            {
                var method = typeof(CustomDrags).GetMethod(action.Substring(0, 1).ToUpper() + action.Substring(1), new Type[] { typeof(TouchHandler) });
                if (method != null)
                    f = (Func<TouchHandler, bool>)Delegate.CreateDelegate(typeof(Func<TouchHandler, bool>), method);

                DelegateCache[action] = f;
            }

            if (f == null)
                return false;

            return f(touch);

        }

        public static bool Physics(TouchHandler touch)
        {
            var targetObject = (ObjectView)touch.TargetView;
            b2Body groundBody = targetObject.B2Body;
            b2World world = groundBody?.World;
            CCPoint location = touch.GetLocationInView(targetObject.RoomView);

            switch(touch.GetPhase())
            {
                case TouchPhase.Began:

                    if (groundBody != null)
                    {
                        var bd = new b2BodyDef();
                        b2Body mouseBody = world.CreateBody(bd);

                        var md = new b2MouseJointDef();

                        md.BodyA = mouseBody;
                        md.BodyB = groundBody;

                        md.target.Set(location.X / 90, (targetObject.RoomView.GetContentBounds().size.Height - location.Y) / 90);
                        md.maxForce = 300.0f;
                        md.frequencyHz = 60.0f * 1;

                        var mouseJoint = (b2MouseJoint)world.CreateJoint(md);

                        targetObject.Object.TempObject("mouseJoint", mouseJoint);
                    }

                    var handler = ObjectHandlers.GetSharedHandler();

                    if (handler != null && handler.IsActive)
                        targetObject.Object.StartMoving();

                    break;
                case TouchPhase.Moved:

                    var m = (b2MouseJoint)targetObject.Object.TempObject("mouseJoint");

                    float x = (location.X) / 90;
                    float y = (targetObject.RoomView.GetContentBounds().size.Height - location.Y) / 90;

                    b2Vec2 measurex = new b2Vec2(x, y);

                    m?.SetTarget(measurex);

                    break;

                case TouchPhase.Ended:
                case TouchPhase.Cancelled:

                    var joint = (b2MouseJoint)targetObject.Object.TempObject("mouseJoint");

                    world?.DestroyJoint(joint);

                    targetObject.Object.ObjectValue("mouseJoint", null);
                    targetObject.Object.StopMoving();
                    break;

                default:
                    break;
            }

            return true;
        }

        public static bool Draw(TouchHandler touch)
        {
            var targetObject = (ObjectView)touch.TargetView;

            if(touch.GetPhase() == TouchPhase.Began)
            {
                string linename = "line" + (AppHelper.NextRandomValue() % 3 + 1);
                targetObject.RoomView.GetOrCreateEffect(linename, false);

            }
            else if(touch.GetPhase() == TouchPhase.Moved)
            {
                var location1 = touch.GetLocationInView(targetObject);
                var location2 = touch.GetPreviousLocationInView(targetObject);

                RenderCanvas ld = targetObject.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14312)) as RenderCanvas;
                ld.DrawThickSegment(location2.X, location2.Y, location1.X, location1.Y);

                targetObject.GetSubviews()[0].Presenter.SetContent(ld.CaptureTexture());

            } else if (touch.GetPhase() == TouchPhase.Ended || touch.GetPhase() == TouchPhase.Cancelled)
            {
                var location1 = touch.GetLocationInView(targetObject);
                var location2 = touch.GetPreviousLocationInView(targetObject);

                RenderCanvas ld = (RenderCanvas)targetObject.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14312));
                ld.DrawThickSegment(location2.X, location2.Y, location1.X, location1.Y);

                targetObject.GetSubviews()[0].Presenter.SetContent(ld.CaptureTexture());
            }

            return true;
        }

        static bool Nusll(TouchHandler touch)
        {
            return true;
        }


        public static bool Snowball(TouchHandler touch)
        {
            var targetObject = (ObjectView)touch.TargetView;

            if (targetObject.Object.Moving)
                return false;

            if (targetObject.Object.State.IsEqualToString("frozen"))
                return false;

            if (!(DeviceEnvironment.MasterVolume > 0.8))
                return true;

            if (touch.GetPhase() != TouchPhase.Began)
                return true;

            var copiedObject = targetObject.Object.Copy();
            copiedObject.Center = targetObject.Object.Center;

            var copiedObjectView = new ObjectView(copiedObject);

            targetObject.RoomView.AddObjectView(copiedObjectView);
            copiedObjectView.SetLogicalPosition(targetObject.GetLogicalPosition());

            targetObject.Object.Bool("frozenby", true);
            targetObject.Object.State = "frozen";

            targetObject.UpdateImage();
            targetObject.SetLogicalPosition(touch.GetLocationInView(targetObject.RoomView));

            return false;
        }

        public static bool Globe(TouchHandler touch)
        {
            var targetObject = (ObjectView)touch.TargetView;

            var o = targetObject.Object;

            var screenCenter = targetObject.RoomView;

            var backgroundSound = targetObject.BackgroundSound;

            if(backgroundSound == null)
                backgroundSound = targetObject.PlayBackgroundSound("globe");

            backgroundSound.SetVolume(0f);

            switch(touch.GetPhase())
            {
                case TouchPhase.Began:

                    o.ValueValue("maxvolume", 0d);
                    o.ValueValue("volume", 0d);

                    break;

                case TouchPhase.Moved:

                    var loc1 = touch.GetLocationInView(screenCenter);
                    var loc2 = touch.GetPreviousLocationInView(screenCenter);

                    double xValue = loc1.X - loc2.X;

                    o.ValueValue("maxvolume", xValue);

                    double newvalue = o.Value("rotation") + xValue;
                    o.ValueValue("rotation", newvalue);

                    o.ValueValue("volume", 0.02);

                    break;

                case TouchPhase.Ended:
                case TouchPhase.Cancelled:

                    o.ValueValue("volume", (double)o.Value("maxvolume"));

                    break;
            }

            return true;
        }

        public static bool Blinds(TouchHandler touch)
        {

            var targetObject = (ObjectView)touch.TargetView;

            if (targetObject.Presenter.Index != 0)
            {
                foreach (ObjectView o in targetObject.GetParentView().GetSubviews())
                {
                    if (o.Presenter.Index == 0)
                        targetObject = o;
                }
            }

            var current = touch.GetLocationInView(targetObject.RoomView);
            var mouseLocation = touch.GetPreviousLocationInView(targetObject.RoomView);

            switch(touch.GetPhase())
            {
                case TouchPhase.Began:
                    targetObject.Object.StartMoving();
                    targetObject.RoomView.GetOrCreateEffect("Default", false);
                    return true;

                case TouchPhase.Moved:

                    var difference = current.Y - mouseLocation.Y;

                    float posY = targetObject.Object.Center.Y + difference;

                    if(posY < 20)
                        posY = 20;
                    else if(posY > targetObject.GetParentView().GetContentBounds().Size.Height)
                        posY = targetObject.GetParentView().GetContentBounds().Size.Height;

                    targetObject.Object.Center = new CCPoint(targetObject.Object.Center.X, posY);
                    targetObject.SetLogicalPosition(targetObject.Object.Center);
                    return true;

                default:
                    return false;
            }
        }

            
    }

}
