using System;
using CocosSharp;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Android.Content.Res;
using Actions;
using App.Sync;
using AppUtilities;
using AudioPlayback;
using Easing;
using Effects2;
using Timing;

namespace BriroVia
{
    partial class Animations
    {
        static public void Gravity(ObjectView objectView)
        {
            var objView = objectView;
            DHObject obj = objView.Object;
            GravityContext context = new GravityContext();
            context.Target = objView;
            context.Sprite = obj;

            ObjectView personView = null;
            ObjectView cursor3 = null;

            ObjectView bedView = null;

            bool changedHeadX = false;
            bool with_view = false;
            double time;

            if (obj.IsType("bed"))
            {
                bedView = objView;
                with_view = true;
                DHObject head = bedView.Object.GetObjectOn("head");
                ObjectView headView = null;
                foreach(ObjectView view in bedView.GetSubviews())
                {
                    if(view == null)
                    {
                        continue;
                    }
                    if(view.Object == head)
                    {
                        headView = view;
                    } 
                    else if(view.Object.Name.Equals("head_cursor"))
                    {
                        personView = view;
                    }
                    else if(view.Object.Name.Equals("bottom_cursor"))
                    {
                        cursor3 = view;
                    }
                }
                if (headView != null)
                {
                    headView.Object.Position_state = "on_bed_" + bedView.Object.StringValue("head");
                    headView.UpdateImage();
                }
                if (bedView.Object.Vector_x < 0)
                {
                    bedView.Object.State = "left";
                }
                if (bedView.Object.Vector_x > 0)
                {
                    bedView.Object.State = "";
                }
                if (bedView.Object.State.Equals(""))
                {
                    //right
                    bedView.Object.StringValue("head", "left");
                    bedView.Object.NumberValue("x", 99);

                    if(head != null)
                    {
                        head.Position_state = "on_bedleft";

                        headView?.SetRotationAngle(-12);

                        if (headView != null && (headView.Object.PersonType.Equals("male") || headView.Object.PersonType.Equals("futanari")))
                        {
                            bedView.Object.NumberValue("x", 124);
                        }
                    }
                    
                    personView.Object.Center = new CCPoint(55, 131);
                    cursor3.Object.Center = new CCPoint(89, 102);
                }
                else
                {
                    //left
                    bedView.Object.StringValue("head", "left");
                    bedView.Object.NumberValue("x", bedView.Object.Width - 99);
                    if (head != null)
                    {
                        head.Position_state = "on_bedright";
                        if (headView != null && (headView.Object.PersonType.Equals("male") || headView.Object.PersonType.Equals("futanari")))
                        {
                            bedView.Object.NumberValue("x", bedView.Object.Width - 124);
                        }

                        headView?.SetRotationAngle(12);
                    }

                    personView.Object.Center = new CCPoint(bedView.Object.Width - 55, 131);
                    cursor3.Object.Center = new CCPoint(bedView.Object.Width - 89, 102);
                }
                if(headView != null)
                {
                    headView.Object.Center = new CCPoint((float)bedView.Object.NumberValue("x"), headView.Object.Center.Y);
                    headView.SetLogicalPosition(headView.Object.Center);
                    headView.UpdateImage();

                    headView.Presenter.Index = 0;
                }

                bedView.UpdateImage();    

                personView.SetLogicalPosition(personView.Object.Center);
                cursor3.SetLogicalPosition(cursor3.Object.Center);

                cursor3.SetUniformBaseScale(0.85f);
                cursor3.Presenter.Index = -10;
                personView.Presenter.Index = 1000;

                foreach (ObjectView that in objView.FindParentView().GetSubviews())
                {
                    if (that != objView && that.Object.Height > 100 && that.Object.IsType("surface") && !that.Object.IsType("construction"))
                    {
                        if (!that.IntersectsWith(objView))
                        {
                            continue;
                        }

                        float headBot = objView.GetFrameRect().origin.Y + objView.GetFrameRect().size.Height;
                        float thatBot = that.GetFrameRect().origin.Y + that.GetFrameRect().size.Height;

                        int falloffDistance = (int)that.Object.NumberValue("falloff");
                        int falloffUpperDistance = 80;

                        if (falloffDistance == 0)
                        {
                            falloffDistance = 27;
                        }
                        
                        if (headBot - thatBot < falloffUpperDistance && thatBot - headBot < falloffDistance)
                        {
                            if (bedView.Object.State.Equals("") && objView.GetFrameRect().origin.X > that.GetFrameRect().origin.X + that.GetFrameRect().size.Width / 2f)
                            {
                                //right
                                if (!that.Object.Movable && obj.Vector_x < 0)
                                {
                                    obj.Vector_x = - 0.5f * obj.Vector_x;
                                }
                                if (that.Object.Vector_x >= 0 && obj.Vector_x >= 0 && obj.Vector_x < that.Object.Vector_x * 0.9)
                                {
                                    obj.Vector_x = that.Object.Vector_x * 1.5f;
                                    changedHeadX = true;
                                }
                                if (that.Object.Vector_x >= 0 && obj.Vector_x < 0)
                                {
                                    obj.Vector_x = (4 * obj.Vector_x + that.Object.Vector_x) / 5;
                                }
                            }

                            if (bedView.Object.State.Equals("left") && objView.GetFrameRect().origin.X + objView.GetFrameRect().size.Width / 2f < that.GetFrameRect().origin.X)
                            {
                                //left
                                if (that.Object.Vector_x <= 0 && obj.Vector_x <= 0 && obj.Vector_x > that.Object.Vector_x * 0.9)
                                {
                                    obj.Vector_x = that.Object.Vector_x * 1.5f;
                                    changedHeadX = true;
                                }
                                if (that.Object.Vector_x <= 0 && obj.Vector_x > 0)
                                {
                                    obj.Vector_x =  (4 * obj.Vector_x + that.Object.Vector_x) / 5;
                                }
                                if (that.Object.Movable)
                                {
                                    continue;
                                }
                                if (obj.Vector_x > 0)
                                {
                                    obj.Vector_x = - 0.5f * obj.Vector_x;
                                }

                            }
                        }
                    }
                }
            }
            
            if(!obj.Moving && (obj.IsHeld || obj.Hidden))
                return;

            time = GameClock.GetDeltaTime() / (double)(1 / 60f);

            if(with_view)
            {
                personView.SetRotationAngle((int)bedView.GetLogicalPosition().X % 360);
                cursor3.SetRotationAngle((int)bedView.GetLogicalPosition().X % 360);
            }

            CCPoint oldCenter = obj.Center;

            if(with_view)
                obj.Center = new CCPoint(obj.Center.X, obj.Center.Y - 30);
            DHObject surfaceObject = obj.MoveToSurface();
            if (with_view)
                obj.Center = new CCPoint(obj.Center.X, obj.Center.Y + 30);
            float z = obj.Center.Y;
            float minZ = (float)obj.NumberValue("minZ");
            if (z < oldCenter.Y)
            {
                if (obj.BoolValue("held"))
                {
                    if (obj.IsType("tightwall"))
                    {
                        obj.Center = oldCenter;
                        return;
                    }
                }
            }
            float alpha = 1;
            int roomHeight = objView.RoomView.GetTopDepthAt(objView.GetLogicalPosition());
            if (!obj.BoolValue("held") && roomHeight != 0 && obj.SurfaceElevation < roomHeight + 2)
            {
                if (with_view)
                    obj.Center = new CCPoint(obj.Center.X, obj.Center.Y - 30);
                obj.MoveToSurface(roomHeight);
                if (with_view)
                    obj.Center = new CCPoint(obj.Center.X, obj.Center.Y + 30);
                z = obj.Center.Y + 3;

                obj.SurfaceElevation = roomHeight + 2;

                objView.Presenter.Index = (int)(obj.SurfaceElevation*200);
            }

            if (surfaceObject != null)
            {
                if (surfaceObject.NumberValue("alpha") != 0)
                {
                    float lowAlpha = (float)surfaceObject.NumberValue("alpha");
                    float highAlpha = (float)surfaceObject.NumberValue("alpha2");
                    float topOfSurface = surfaceObject.Center.Y - surfaceObject.Height / 2;
                    alpha = lowAlpha + (obj.SurfaceElevation - topOfSurface) / surfaceObject.Height * (highAlpha - lowAlpha);
                }
            }


            objView.SetUniformBaseScale(alpha);

            obj.NumberValue("alpha", alpha);

            if (surfaceObject == null)
            {
                if (minZ > 0 && minZ > z)
                {
                    z = (float)minZ;
                    obj.SurfaceElevation = z;
                }
            }
            else if (surfaceObject.Movable)
            {
                obj.SurfaceElevation = surfaceObject.SurfaceElevation + 1;
            }



            obj.Center = oldCenter;
            obj.Vector_x = (float)(obj.Vector_x * Math.Pow (.95, time));
            if (obj.Vector_x < .1 && obj.Vector_x > -.1)
            {
                obj.Vector_x = 0;
            }

            if (obj.Vector_y >= 0 && obj.Vector_y < 2 && obj.Center.Y + obj.Vector_y < z && (obj.Center.Y + obj.Vector_y > z -  2))
            {
                obj.Vector_y = 0;
                obj.Center = new CCPoint(obj.Center.X, z);
            }

            if (obj.Center.Y + obj.Vector_y >= z)
            {
                if (surfaceObject != null && surfaceObject.BoolValue("bounce") && obj.Vector_y > 13f)
                {
                    float bounciness = (float)surfaceObject.NumberValue("bounciness");						
                    if (bounciness == 0)
                    {
                        bounciness = .9f;
                    }
                    obj.Vector_y = -obj.Vector_y*bounciness;
                    obj.Vector_x = AppHelper.NextRandomValue() % 10 - 5;
                    AudioPlayer soundInteraction = objView.RoomView.GetOrCreateEffect("play_random_sound", false);
                    soundInteraction.Volume = (float)Math.Sqrt(obj.Vector_squared)/50;
                    soundInteraction.Position = 0.85f + (float)(AppHelper.NextRandomValue() % 10 / 200d);
                    foreach (var interaction in surfaceObject.Interactions)
                    {
                        if (interaction.GetIsEnabled())
                        {
                            var a = typeof(BriroVia.Interactions)
                            .GetMethod(interaction.GetName().Substring(0, 1).ToUpper() + interaction.GetName().Substring(1));

                            if (a != null)
                            {
                                var result = (bool)(a
                                        .Invoke(null, new[] { objView, objView.RoomView.FindObjectViewByObject(surfaceObject) }));
                            }
                        }
                    }
                    objView.Object.OnSurface = surfaceObject;
                } else
                {
                    float landingSpeed = obj.Vector_y;
                    obj.Center = new CCPoint(obj.Center.X, z);
                    obj.Vector_y = 0;

                    if (!obj.BoolValue("held"))
                    {
                        if (obj.StringValue("onSurfaceAudio") != null)
                        {
                            if(Math.Abs(landingSpeed) > 5) {
                                objView.PlayDropSound();
                            }
                        }
                        obj.BoolValue("held", true);

                        if (surfaceObject != null)
                        {


                            foreach (var interaction in surfaceObject.Interactions)
                            {
                                if (interaction.GetIsEnabled())
                                {
                                    var a = typeof(BriroVia.Interactions)
                                    .GetMethod(interaction.GetName().Substring(0, 1).ToUpper() + interaction.GetName().Substring(1));

                                    if (a != null)
                                    {
                                        var result = (bool)(a
                                                .Invoke(null, new[] { objView, objView.RoomView.FindObjectViewByObject(surfaceObject) }));
                                        if (result)
                                        {

                                            if (objView.Object.IsHeld)
                                            {
                                                if (obj.Surface)
                                                {
                                                    obj.Room.UpdateStackedSurface(obj);
                                                }
                                                return;
                                            }

                                        }
                                    }
                                }
                            }
                            objView.Object.OnSurface = surfaceObject;

                        }
                        else
                        {
                            objView.Object.OnSurface = null;
                        }
                    }
                }

                float friction = bedView == null ? 0.8f : 0.98f;
                if (obj.NumberValue("friction") != 0)
                {
                    friction = (float)obj.NumberValue("friction");
                }

                obj.Vector_x = (float)(obj.Vector_x * Math.Pow(friction, time));
            }
            else
            {
                obj.Vector_y += (float)Math.Pow(1.3f, time);
                obj.BoolValue("held", false);
                objView.Object.OnSurface = null;
            }

            if (obj.Center.X + obj.Width / 2 > obj.Room.GetWidth())
            {
                if (changedHeadX && obj.Vector_x > 0 && DeviceEnvironment.GetInstance().FindNeighborTile(obj.Room, (int)(obj.Room.GetWidth() / 1024), 0) != null)
                {
                    objView.SetTouchEnabled(false);
                    GameClock.GetInstance().Detach(objView);
                    ViewSprite.RunAnimationCore(1d, 0d, EaseType.Linear, new Action(context.MoveOffRight), new Action<bool>(context.RemoveRight));
                    obj.Room.MoveObjectTo(obj, DeviceEnvironment.GetInstance().FindNeighborTile(obj.Room, (int)(obj.Room.GetWidth() / 1024), 0));
                    obj.Center = new CCPoint(obj.Width, obj.Center.Y);
                    return;
                }
                else if (obj.Center.X > obj.Room.GetWidth() + 1)
                {
                    obj.Vector_x = obj.Vector_x - 3;
                }
            }
            if (obj.Center.X < obj.Width / 2)
            {
                if (changedHeadX && obj.Vector_x < 0 && DeviceEnvironment.GetInstance().FindNeighborTile(obj.Room, -1, 0) != null)
                {
                    objView.SetTouchEnabled(false);
                    GameClock.GetInstance().Detach(objView);
                    ViewSprite.RunAnimationCore(1d, 0d, EaseType.Linear, new Action(context.MoveOffLeft), new Action<bool>(context.RemoveLeft));
                    obj.Room.MoveObjectTo(obj, DeviceEnvironment.GetInstance().FindNeighborTile(obj.Room, -1, 0));
                    obj.Center = new CCPoint(obj.Room.GetWidth() - obj.Width, obj.Center.Y);
                    return;
                }
                else if (obj.Center.X < 1)
                {
                    obj.Vector_x = obj.Vector_x + 3;
                }
            }
            if (obj.Center.Y > obj.Room.GetMenuHeight())
            {
                obj.Vector_y = obj.Vector_y - 2;
            }

            if (obj.BoolValue("face_motion"))
            {
                if (obj.Vector_x < 0)
                {
                    objView.ScaleX = -Math.Abs(objView.ScaleX);
                } else if (obj.Vector_x != 0)
                {
                    objView.ScaleX = Math.Abs(objView.ScaleX);
                }
            }

            float oldX = obj.Center.X;
            obj.Center = new CCPoint((float)(obj.Center.X + obj.Vector_x * time), (float)(obj.Center.Y + obj.Vector_y * time));
            if (float.IsNaN(obj.Center.X))
            {
                obj.Center = new CCPoint(oldX, obj.Center.Y);
            }

            if (obj.Vector_squared == 0)
            {
                float xOff = 0f;
                float yOff = 0f;
                if(((int)obj.Width % 2)==1)
                {
                    xOff = 0.5f;
                }
                if (((int)obj.Height % 2) == 1)
                {
                    yOff = 0.5f;
                }

                obj.Center = new CCPoint((float)Math.Floor(obj.Center.X)+xOff, (float)Math.Floor(obj.Center.Y)+yOff);
            }

            bool moving = obj.Moving;
            if (!moving)
            {
                foreach (DHObject otherObj in obj.AllHeldObjects())
                {
                    if (otherObj.Moving)
                    {
                        moving = true;
                    }
                }
            }

            if (!moving)
            {
                objView.Presenter.Index = (int)(obj.SurfaceElevation*200);
            }

            objView.SetLogicalPosition(new CCPoint(obj.Center.X, obj.Center.Y + (obj.Value("verticalOffset"))));

            if (oldCenter.Equals(obj.Center))
            {
                return;
            }

            if (!moving && obj.Surface) {
                obj.Room.UpdateStackedSurface (obj);
            }

            if (obj.GetObjectOn ("head")?.Surface ?? false) {
                obj.Room.UpdateStackedSurface (obj.GetObjectOn ("head"));
            }

            if (obj.GetObjectOn ("base")?.Surface ?? false) {
                obj.Room.UpdateStackedSurface (obj.GetObjectOn ("base"));
            }
        }

        static public void Blanket_init_purple(ObjectView view)
        {
            ObjectView purple_blanket = view.RoomView.FindObjectViewByName ("blanket_purple");
            if (purple_blanket != null) {
                view.AddSubview (purple_blanket);
                purple_blanket.SetLogicalPosition (new CCPoint (view.GetContentBounds().size.Width - purple_blanket.GetFrameRect().size.Width / 2,
                    view.GetContentBounds().size.Height / 2));
                view.Presenter.ApplyAnchor (new CCPoint(0.5f, 1.0f));
                view.SetLogicalPosition (new CCPoint (view.GetLogicalPosition().X,
                    view.GetLogicalPosition().Y + view.GetContentBounds().size.Height / 2));
            }
        }
        
        static public void Blanket_init_blue(ObjectView view)
        {
            ObjectView blue_blanket = view.RoomView.FindObjectViewByName ("blanket_blue");
            if(blue_blanket != null) {
                view.AddSubview (blue_blanket);
                blue_blanket.SetLogicalPosition (new CCPoint (view.GetContentBounds().size.Width - blue_blanket.GetFrameRect().size.Width / 2,
                    view.GetContentBounds().size.Height / 2));
                view.Presenter.ApplyAnchor (new CCPoint (0.5f, 1.0f));
                view.SetLogicalPosition (new CCPoint (view.GetLogicalPosition().X,
                    view.GetLogicalPosition().Y + view.GetContentBounds().size.Height / 2));
            }
        }
    }
}
