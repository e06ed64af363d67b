/*
 * Touch-drag handlers for the ice cream scene, each taking a TouchHandler and returning a bool
 * from the touch phase. Tray slides an object held by "cRV_A10" sideways and picks its State from
 * where it sits across the room. Mop sets a position state from vertical position and horizontal
 * speed, and plays a sound when that state changes. Ic_scoop follows the finger with an offset, or
 * damps the movement into a throw when near a target band. Both Tray and Ic_scoop keep data
 * between phases in the object's named string and bool values ("food", "up", "can").
 */
using System;
using Android.Content.Res;
using CocosSharp;
using Android.Util;
using ExtensionMethods;
using Android.Runtime;
using System.Runtime.CompilerServices;
using static ExtensionMethods.MyExtensions;
using Android.Animation;
using Input;
using Effects2;
using Easing;
using Gameplay;

namespace BriroVia
{
    internal partial class CustomDrags
    {
        public static bool Tray(TouchHandler touch)
        {
            DragContext3 context = new DragContext3();
            ObjectView obj = (ObjectView)touch.TargetView;
            context.View = obj;
            DHObject held_by = obj.Object.Held_by;
            // Only objects currently held by the holder named "cRV_A10" are handled; anything else
            // returns false before any phase work.
            if (held_by == null || !ExtensionMethods.MyExtensions.IsEqualToString(held_by.Name, "cRV_A10"))
            {
                return false;
            }
            context.Point = touch.GetLocationInView(obj.RoomView);
            CCPoint previous = touch.GetPreviousLocationInView(obj.RoomView);
            switch (touch.GetPhase())
            {
                case TouchPhase.TouchPhase.Start:
                    // The State from before the drag is kept under "food" so End or Cancel can
                    // restore it after the Move phase has overwritten State.
                    string p_state = obj.Object.State;
                    if (p_state != null)
                    {
                        obj.Object.StringValue("food", p_state);
                    }
                    obj.Object.StartMoving();
                    return true;
                case TouchPhase.TouchPhase.Move:
                    // Only the horizontal finger movement is applied, so the object slides along
                    // the holder without changing height.
                    float delta = context.Point.X - previous.X;
                    obj.Object.Center = new CCPoint(obj.Object.Center.X + delta, obj.Object.Center.Y);
                    obj.SetLogicalPosition(obj.Object.Center);
                    // The object leaves the holder when the finger is more than 50 units above or
                    // below it, or when it passes either end of the holder (x below 0 or above the
                    // holder's Width).
                    if (Math.Abs(obj.GetLogicalPosition().Y - touch.GetLocationInView(obj.FindParentView()).Y) > 50f
                        || obj.GetLogicalPosition().X < 0.0f
                        || obj.GetLogicalPosition().X > held_by.Width)
                    {
                        obj.Object.Held_by.Drop(obj.Object);
                        // The point is converted from the parent view's coordinates into the room
                        // view's before the view is added to the room view, so it keeps its place
                        // on screen.
                        obj.SetLogicalPosition(obj.RoomView.ConvertPointFrom(obj.GetLogicalPosition(), obj.FindParentView()));
                        obj.RoomView.AddSubview(obj);
                        obj.Presenter.Index = 200000;
                        ViewSprite.RunAnimation(0.3D, context.Pulse);
                        return false;
                    }

                    // Gives the object's x as a fraction of the room view width; for example x 300
                    // in a 1000-wide room gives 0.3, which selects "jump_l".
                    float rate_plate = obj.FindParentView().ComputeConvertedPoint(obj.GetLogicalPosition(), obj.RoomView).X / obj.RoomView.GetFrameRect().Size.Width;
                    if (rate_plate < 0.2)
                    {
                        obj.Object.State = "eating";
                    }
                    else if (rate_plate < 0.4)
                    {
                        obj.Object.State = "jump_l";
                    }
                    else if (rate_plate < 0.6)
                    {
                        obj.Object.State = "";
                    }
                    else if (rate_plate < 0.8)
                    {
                        obj.Object.State = "jump_r";
                    }
                    else
                    {
                        obj.Object.State = "";
                    }
                    obj.UpdateImage();
                    return true;
                case TouchPhase.TouchPhase.End:
                case TouchPhase.TouchPhase.Cancel:
                    // The saved "food" value is restored and then cleared, so the next Start saves
                    // a new value.
                    string stored = obj.Object.String("food");
                    if (stored != null)
                    {
                        obj.Object.State = stored;
                        obj.UpdateImage();
                    }
                    obj.Object.StringValue("food", null);
                    return false;
                default:
                    return false;
            }
        }
        //Dragging a MOP through
        public static bool Mop(TouchHandler touch)
        {
            // Only the Move phase does work; every phase returns false.
            ObjectView obj = (ObjectView)touch.TargetView;
            switch (touch.GetPhase())
            {
                case TouchPhase.TouchPhase.Move:
                    break;
                default:
                    return false;
            }
            // The old state is copied before it is overwritten so the sound check below can tell
            // whether the state changed.
            var state = ExtensionMethods.MyExtensions.Copy(obj.Object.Position_state);
            // Above y 450, a horizontal speed beyond 3 in either direction picks a jump state by
            // its sign; every other case is "down".
            if (obj.GetLogicalPosition().Y > 450 && obj.Object.Vector_x > 3f)
            {
                obj.Object.Position_state = "jump_r";
            }
            else if (obj.GetLogicalPosition().Y > 450 && obj.Object.Vector_x < -3f)
            {
                obj.Object.Position_state = "jump_l";
            }
            else
            {
                obj.Object.Position_state = "down";
            }
            if (Math.Abs(obj.Object.Vector_x) > 3f && !obj.SoundPlaying && !ExtensionMethods.MyExtensions.IsEqualToString(state, obj.Object.Position_state))
            {
                var effect = obj.PlaySound();
                effect.Position = 1f;
                // "loop" is flipped on each play, so successive sounds switch between starting at
                // 0.7 and starting at 1.
                var oldbool = !obj.Object.Bool("loop");
                if (oldbool)
                {
                    effect.Position = 0.7f;
                }
                obj.Object.BoolValue("loop", oldbool);
            }
            obj.UpdateImage();
            return false;
        }

        public static bool Ic_scoop(TouchHandler touch)
        {
            PointSetter context = new PointSetter();
            ObjectView obj = (ObjectView)touch.TargetView;
            // When a ghost exists, the ghost is moved and checked in place of the touched view.
            if (obj.Ghost != null) obj = obj.Ghost;
            context.View = obj;
            string tool_inside = null;
            // tool_inside is the "dirt" value of the object being interacted with, and item_inside
            // is the "dirt" value of the first subview; both stay null when there is no such
            // object.
            if (obj.InteractingWith != null) tool_inside = obj.InteractingWith.Object.String("dirt");
            string item_inside = null;
            if (obj.GetSubviews().Count > 0)
            {
                ObjectView item = obj.GetSubviews()[0] as ObjectView;
                item_inside = item.Object.String("dirt");
            }
            CCPoint numericalD = obj.FindParentView().ComputeConvertedPoint(obj.GetLogicalPosition(), obj.RoomView);
            if (tool_inside != null)
            {
                // Moving upward while the tool and item values match clears "up", which allows the
                // lower elevation below.
                if(ExtensionMethods.MyExtensions.IsEqualToString(tool_inside, item_inside) && obj.Object.Vector_y > 0)
                {
                    obj.Object.BoolValue("up",false);
                }
            }
            bool can_throw = false;
            // Elevation 621 and throwing are allowed only when "up" is false, the view is left of
            // x 500 and below y 451 in room coordinates, and it holds no item or one that matches
            // the tool; otherwise elevation is 2000.
            if (obj.Object.Bool("up")) obj.Object.SurfaceElevation = 2000;
            else if (numericalD.X < 500&& numericalD.Y<451)
            {
                if(item_inside != null && !ExtensionMethods.MyExtensions.IsEqualToString(tool_inside,item_inside))
                {
                    obj.Object.SurfaceElevation = 2000;
                }
                else
                {
                    obj.Object.SurfaceElevation = 621;
                    can_throw = true;
                }

            }
            else obj.Object.SurfaceElevation = 2000; //reset
            // Draw order follows elevation: 2000 gives index 400000 and 621 gives 124200.
            obj.Presenter.Index = (int)obj.Object.SurfaceElevation * 200; //resort
            var cont = (HomeLayer)obj.RoomView.FindParentView();
            if (touch.GetPhase() == TouchPhase.TouchPhase.Start)
            {
                obj.StartMoving();
                obj.SetUniformBaseScale(1.2f);
            }
            switch (touch.GetPhase())
            {
                case TouchPhase.TouchPhase.Start:
                case TouchPhase.TouchPhase.Move:
                    {
                        CCPoint  currentp= touch.GetLocationInView(obj.RoomView);
                        CCPoint firstp = touch.GetPreviousLocationInView(obj.RoomView);
                        bool throw_not_drag = false;
                        // The vector from the previous touch point to the current one is stored on
                        // the object as its speed and also used as this step's movement.
                        float throwy = currentp.Y - firstp.Y;
                        float throwx = currentp.X - firstp.X;
                        obj.Object.Vector_x = throwx;
                        obj.Object.Vector_y = throwy;
                        if (can_throw) //throw
                        {

                            if (numericalD.Y > 420 && numericalD.Y < 500 && tool_inside != null)
                            {
                                if(item_inside == null || ExtensionMethods.MyExtensions.IsEqualToString(tool_inside,item_inside))
                                {

                                        // "can" is only set to true here, after an upward movement
                                        // inside the band.
                                        if(throwy > 0)
                                        {
                                        obj.Object.BoolValue("can", true);
                                    }

                                    if (obj.Object.Bool("can"))
                                    {
                                        if(throwy > 0 || touch.GetLocationInView(obj.RoomView).Y < 600)
                                        {
                                            // Within this branch numericalD.Y is always above 420,
                                            // so the first damping always applies, and above 440
                                            // both apply; for example throwy 24 and throwx 12
                                            // become 8 and 6, then 2 and 2.
                                            if (numericalD.Y > 420)
                                            {
                                                throwy /= 3;
                                                throwx /= 2;
                                            }
                                            if (numericalD.Y > 440)
                                            {
                                                throwy /= 4;
                                                throwx /= 3;
                                            }
                                        }
                                        else
                                        {
                                            // A downward movement with the touch at or above y 600
                                            // is dropped vertically, while the horizontal part is
                                            // still applied.
                                            throwy = 0;
                                        }
                                            
                                            throw_not_drag = true;
                                    }


                                }

                            }

                        }
                        // throw + drag
                        obj.SetLogicalPosition(new CCPoint(obj.GetLogicalPosition().X + throwx, obj.GetLogicalPosition().Y + throwy));
                        if(can_throw && throw_not_drag)
                        {
                            // After a throw, a view that lands between y 450 and 500 left of x 500
                            // is held at y 450.
                            if(obj.GetLogicalPosition().Y > 450 && obj.GetLogicalPosition().Y < 500 && obj.GetLogicalPosition().X < 500)
                            {
                                obj.SetLogicalPosition(new CCPoint(obj.GetLogicalPosition().X, 450));
                            }
                        }

                        if (!throw_not_drag)
                        {
                            
                            context.Point = touch.GetLocationInView(obj.FindParentView());
                            int clip_size = 90;

                            // The target is the touch point lowered by 90 plus half the object's
                            // height, so the view hangs below the finger.
                            context.Point = new CCPoint(context.Point.X, context.Point.Y - clip_size - obj.Object.Height / 2);
                            // dist is the squared distance; only gaps between 90 and about 90.55
                            // units (squared 8100 to 8200) leave the view where it is.
                            float dist = (float)(Math.Pow(context.Point.X - obj.GetLogicalPosition().X,2) + Math.Pow(context.Point.Y - obj.GetLogicalPosition().Y, 2));
                            if (dist > (clip_size * clip_size) + 100|| dist < (clip_size * clip_size) )
                                {
                                // On Start the jump to the target is animated over 0.2 seconds
                                // through context.Apply, and break skips the immediate snap.
                                if (touch.GetPhase() == TouchPhase.TouchPhase.Start)
                                {
                                    ViewSprite.RunAnimationCore(0.2, 0, EaseType.End, context.Apply, null);
                                    break;
                                }
                                obj.SetLogicalPosition(context.Point);
                            }
                            
                        }

                        break;

                    }
                case TouchPhase.TouchPhase.End:
                case TouchPhase.TouchPhase.Cancel:
                    // End and Cancel return false; Start and Move leave the switch and return
                    // true.
                    return false;
            }

            return true;

        }

    }

}
