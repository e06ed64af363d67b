/*
 * Static interaction handlers that react when one object view is dropped on, dragged over or
 * released from another, or that decide whether a touch point should count for an object. Drop
 * handlers convert a point from one view's coordinates into the target's, test it against bounds
 * or size rules, then hold the item under a named slot, move it or change its z order. The subview
 * checks compare a point against fixed thresholds. Animated handlers build a small state or action
 * object, set its view, and pass its Execute method to ViewSprite.RunAnimation. Most handlers
 * change the model's Position_state and then call UpdateImage so the picture follows the new
 * state.
 */
using System;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Effects2;
using Easing;
using Collections2;
using Attachments;
using App.Sync;

namespace BriroVia
{
    partial class Interactions
    {

        /// <summary>
        /// Non-books only play the drop sound. A book's Position_state comes from the subject's
        /// "type" string: a drawer gives "closed", a bookshelf gives "open", and any other subject
        /// gives "338". Every path returns true.
        /// </summary>
        public static bool Open_book(ObjectView Object, ObjectView subject)
        {
            if (!Object.Object.IsType("book"))
            {
                Object.PlayDropSound();
                return true;
            }
            if (subject.Object.String("type").IsEqualToString("drawer"))
            {
                Object.Object.Position_state = "closed";
            }else{
                if (subject.Object.String("type").IsEqualToString("bookshelf"))
                {
                    Object.Object.Position_state = "open";
                }
                else
                {
                    Object.Object.Position_state = "338";
                }
            }
            Object.UpdateImage();
            return true;
        }

        /// <summary>
        /// Returns true and changes neither view.
        /// </summary>
        public static bool Null(ObjectView ob1, ObjectView ob2)
        {
            return true;
        }

        public static bool Drag_doll(ObjectView doll, ObjectView floor)
        {
           // Takes the point half a frame height above the doll's logical position and converts it
           // from the doll's parent view into floor space. For example, position (100,50) with
           // frame height 80 gives (100,90) before conversion.
           CCPoint p = doll.FindParentView().ComputeConvertedPoint(new CCPoint(doll.GetLogicalPosition().X, doll.GetLogicalPosition().Y + doll.GetFrameRect().Size.Height / 2f), floor);
            if (!CGRect.ContainsPoint(floor.GetContentBounds(), p)) {
                return false;
            }
            doll.Object.StringValue("z_index", "150");
            
            doll.SetUniformBaseScale(1f);
            return true;
        }



        /// <summary>
        /// If the object is moving, its State is cleared, the image is refreshed and the z_index
        /// value is set to null; otherwise z_index becomes "0". Both paths set Presenter.Index to
        /// 200000.
        /// </summary>
        public static bool Drag_doll_stop(ObjectView Object)
        {
            if(Object.Object.Moving){
                Object.Object.State = "";
                Object.UpdateImage();
                Object.Object.StringValue("z_index", null);
            }else{
                Object.Object.StringValue("z_index", "0");
            }

            Object.Presenter.Index = 200000;
            return true;
        }


        public static bool Place_doll(ObjectView doll, ObjectView house)
        {
            CCPoint p = doll.FindParentView().ComputeConvertedPoint(new CCPoint(doll.GetLogicalPosition().X, doll.GetLogicalPosition().Y + doll.GetFrameRect().Size.Height / 2f), house);
            if (CGRect.ContainsPoint(house.GetContentBounds(), p)) {
                // The draw index is 200 times SurfaceElevation, truncated to an int: an elevation
                // of 0.75 gives 150, and 1.2 gives 240.
                doll.Presenter.Index = (int)(200f * doll.Object.SurfaceElevation);
                doll.Object.Position_state = "closet";
                doll.SetUniformBaseScale(1f);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Things of type thing, unknown_type or doll, attached things and things with a B2Body are
        /// refused before any state changes.
        /// </summary>
        public static bool Locker_surface(ObjectView thing, ObjectView surface)
        {
            if (thing.Object.IsType("thing") || thing.Object.IsType("unknown_type") || thing.Object.IsType("doll"))
            {
                return false;
            }
            if (thing.Object.Bool("attached"))
            {
                return false;
            }
            if (thing.B2Body != null)
            {
                return false;
            }

            // The state is saved and cleared so the fit test runs with the neutral image. Each
            // failure path below restores the saved state and refreshes the image.
            string save = thing.Object.Position_state.Copy();
            thing.Object.Position_state = "";
            thing.UpdateImage();

            bool fits = true;

            // The position is converted into surface space, and X must lie between 0 and the
            // surface width, both ends included.
            CCPoint p = surface.ConvertPointFrom(thing.GetLogicalPosition(), thing.FindParentView());
            if (p.X > surface.Object.Width)
            {
                fits = false;
            }
            if (p.X < 0)
            {
                fits = false;
            }
            // 90% of the thing's height may exceed the surface height by at most 20. With a
            // surface height of 100, a thing of height 133 gives 119.7 and fits, while one of
            // height 134 gives 120.6 and fails.
            if (thing.Object.Height * 0.9 > surface.Object.Height + 20f)
            {
                fits = false;
            }
            // With a surface width of 100, a thing of width 123 gives 99.63 and fits, while one of
            // width 124 gives 100.44 and fails.
            if (thing.Object.Width * 0.81 > surface.Object.Width)
            {
                fits = false;
            }

            if (!fits)
            {
                thing.Object.Position_state = save;
                thing.UpdateImage();
                return false;
            }

            surface.Hold(thing, "on_locker");
            thing.PlayDropSound();
            return true;
        }

        /// <summary>
        /// A new state object is made on each call. The animation is queued only while the brush is
        /// moving and its rotation is exactly 0, so no new one is queued while the brush is
        /// rotated. The method returns true whenever the brush is moving, even if no animation is
        /// queued.
        /// </summary>
        public static bool Over_makeup(ObjectView makeup, ObjectView brush)
        {
            MakeupState state = new MakeupState();
            state.RotatingView = brush;
            if (state.RotatingView.Object.Moving){
                if (state.RotatingView.GetRotationAngle() == 0f)
                {
                    ViewSprite.RunAnimation(0.2, state.Execute);
                }
                return true;
            }
            return false;

        }


        public static void Over_makeup_stop(ObjectView subject)
        {
            OverMakeupStopState state = new OverMakeupStopState();
            state.ResetView = subject;
            ViewSprite.RunAnimation(0.2, state.Execute);
        }


        /// <summary>
        /// handle_bottom is handle_y plus half the drawer height, truncated. If the drawer's center
        /// Y is less than 5 above it, every point is refused: handle_y 10 and height 60 give 40,
        /// and a center Y of 44 is refused. Otherwise points with Y below 15 always count.
        /// </summary>
        public static bool Drawer_subview_check(ObjectView drawer, CCPoint p)
        {
            int handle_bottom = (int)(drawer.Object.Value("handle_y") + drawer.Object.Height / 2f);
            if (drawer.Object.Center.Y - handle_bottom < 5f)
            {
                return false;
            }
            if (p.Y < 15f)
            {
                return true;
            }
            // Whenever this call returns true, this branch returns in every case, so the 60-point
            // band below applies only when it returns false.
            if (DeviceEnvironment.IsAlwaysTrue())
            {
                if (drawer.Object.Center.Y - handle_bottom > 10f)
                {
                    if (p.Y < 40f)
                    {
                        return true;
                    }
                }
                return false;
            }
            if (drawer.Object.Center.Y - handle_bottom > 10f)
            {
                if (p.Y < 60f)
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// These checks use strict comparisons, so a point at exactly Y 40 is refused.
        /// </summary>
        public static bool Bag_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 40f)
            {
                return true;
            }
            return false;
        }

        public static bool Plate_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 20f)
            {
                return true;
            }
            return false;
        }

        public static bool Toaster_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 25f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bread whose state is in_toaster or toasted never counts. Otherwise only points with X
        /// above 50 count.
        /// </summary>
        public static bool Bread_subview_check(ObjectView bag, CCPoint p)
        {
            if (bag.Object.Position_state.IsEqualToString("in_toaster"))
            {
                return false;
            }
            if (bag.Object.Position_state.IsEqualToString("toasted"))
            {
                return false;
            }
            if (p.X > 50f)
            {
                return true;
            }
            return false;
        }

        public static bool Wheelchair_subview_check(ObjectView chair, CCPoint p)
        {
            if (p.Y < 80f)
            {
                return true;
            }
            return false;
        }

        public static bool Car_subview_check(ObjectView chair, CCPoint p)
        {
            if (p.Y < 120f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A point counts only when both Y is below 20 and X is below 167.
        /// </summary>
        public static bool Bumpercar_subview_check(ObjectView chair, CCPoint p)
        {
            if (p.Y < 20f)
            {
                if (p.X < 167f)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Any point with Y below 75 counts. Above that, only points with X at least 180 and Y
        /// below 205 count: (100,100) is refused and (200,100) is accepted.
        /// </summary>
        public static bool Ambulance_subview_check(ObjectView chair, CCPoint p)
        {
            if (p.Y < 75f)
            {
                return true;
            }
            if (p.X < 180f)
            {
                return false;
            }
            if (p.Y < 205f)
            {
                return true;
            }
            return false;
        }

        public static bool Schoolbus_subview_check(ObjectView chair, CCPoint p)
        {
            if (p.Y < 180f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The band depends on the bag's height: a height of 120 accepts Y below 80.
        /// </summary>
        public static bool Schoolbag_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < bag.Object.Height - 40f)
            {
                return true;
            }
            return false;
        }

        public static bool Mopbucket_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 70f)
            {
                return true;
            }
            return false;
        }

        public static bool Tray_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 24f)
            {
                return true;
            }
            return false;
        }

        public static bool Vase_subview_check(ObjectView bag, CCPoint p)
        {
            if (p.Y < 2f)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Each call moves a plate's Center down 8. Every path returns true, whether or not the
        /// object is a plate.
        /// </summary>
        public static bool Plate_hack(ObjectView Object, ObjectView subject)
        {
            if (Object.Object.IsType("plate"))
            {
                Object.Object.Center = new CCPoint(Object.Object.Center.X, Object.Object.Center.Y - 8);
                return true;
            }
            return true;
        }

        /// <summary>
        /// The drop sound plays for every object. A plate with any subviews returns early with its
        /// state unchanged. An empty plate becomes "empty", is refreshed and is moved down 2.
        /// </summary>
        public static bool Plate_stand(ObjectView Object, ObjectView subject)
        {
            Object.PlayDropSound();
            if (Object.Object.IsType("plate"))
            {
                if (Object.GetSubviews().Count > 0)
                {
                    return true;
                }
                Object.Object.Position_state = "empty";
                Object.UpdateImage();
                Object.Object.Center = new CCPoint(Object.Object.Center.X, Object.Object.Center.Y - 2);
            }
            return true;
        }


        /// <summary>
        /// Holds the bowl under "on_mixer" with no checks and always returns true.
        /// </summary>
        public static bool Mixer_bowl_hold(ObjectView bowl, ObjectView mixer)
        {
            mixer.Hold(bowl, "on_mixer");
            bowl.PlayDropSound();
            return true;
        }

        /// <summary>
        /// Refused when the shaker is interacting with a different view, or is held by something
        /// that is not a doll. The action is built before these checks.
        /// </summary>
        public static bool Salt(ObjectView food, ObjectView shaker)
        {
            NegateViewRotationAction action = new NegateViewRotationAction();
            action.NegatingView = shaker;

            if (shaker.InteractingWith != null && shaker.InteractingWith != food)
            {
                return false;
            }
            if (shaker.Object.Held && !shaker.Object.Held_by.IsType("doll"))
            {
                return false;
            }
            // Sound plays only when Vector_y is negative and the previous saliva value is
            // positive. Saliva is then overwritten with the current Vector_y. For example, with a
            // stored 3 and Vector_y of -2, sound plays and -2 is stored; a next call with -1 makes
            // no sound.
            if (shaker.Object.Vector_y < 0)
            {
                if (shaker.Object.Value("saliva") > 0)
                {
                    shaker.PlaySound();
                }
            }
            shaker.Object.ValueValue("saliva", (double)shaker.Object.Vector_y);
            ViewSprite.RunAnimation(0.3, action.Execute);
            return true;
        }


        public static void Salt_stop(ObjectView shaker)
        {
            SaltStopState state = new SaltStopState();
            state.ZeroingView = shaker;
            ViewSprite.RunAnimation(0.3, state.Execute);
        }

        /// <summary>
        /// Accepts types salmon and butter, or the name "armor". The food is centered at X 18 and Y
        /// equal to the pot height minus a quarter of the food height: a pot of 40 and food of 16
        /// give (18,36). A 0.3 ease-out animation then runs CenterAndShrink, followed by
        /// OnFinished.
        /// </summary>
        public static bool Put_in_pot(ObjectView food, ObjectView pot)
        {
            CenterAndDestroyAction action = new CenterAndDestroyAction();
            action.ViewToCenter = food;

            if (food.Object.IsType("salmon") || food.Object.Name.IsEqualToString("armor") || food.Object.IsType("butter"))
            {
                pot.PlaySound();
                pot.Hold(food, "in_pot");
                food.Object.Center = new CCPoint(18, pot.Object.Height - (food.Object.Height / 4f));
                ViewSprite.RunAnimationCore(0.3, 0, EaseType.EaseOut, action.CenterAndShrink, action.OnFinished);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Requests the room effect and always returns false.
        /// </summary>
        public static bool Garden_splash(ObjectView v1, ObjectView v2)
        {
            v1.RoomView.GetOrCreateEffect("splashed_crosswalk", false);
            return false;
        }


        public static bool Bread_in_toaster(ObjectView bread, ObjectView toaster)
        {
            // The bread's top edge is converted into toaster space. Bread whose top is above half
            // the toaster height is refused: with a toaster height of 60, a top of 31 fails and 30
            // passes.
            CCPoint top = bread.ComputeConvertedPoint(new CCPoint(0, bread.Object.Height), toaster);
            
            if (top.Y > toaster.Object.Height / 2f)
            {
                return false;
            }
            string position;
            CCPoint bread_position;
            float z_index;
            // The first free slot wins: in_toaster at (26,7) with index -10, then in_toaster_2 at
            // (32,5) with index -30. With both slots taken, nothing is held.
            if (((ObjectList)toaster.Object.GetObjectsOn("in_toaster")).Count <= 0)
            {
                position = "in_toaster";
                bread_position = new CCPoint(26, 7);
                z_index = -10;
            }
            else if (((ObjectList)toaster.Object.GetObjectsOn("in_toaster_2")).Count <= 0)
            {
                position = "in_toaster_2";
                bread_position = new CCPoint(32, 5);
                z_index = -30;
            }
            else
            {
                return false;
            }

            toaster.Hold(bread, position);
            // When the toaster's "bread" value is not an ObjectMarker, the slot is raised by 13,
            // so (26,7) becomes (26,20).
            if (!(toaster.Object.ObjectValue("bread") is ObjectMarker))
            {
                bread_position = new CCPoint(bread_position.X, bread_position.Y + 13);
            }
            // The same point is set as both the view's logical position and the model's Center.
            bread.SetLogicalPosition(bread_position);
            bread.Object.Center = bread_position;
            bread.Presenter.Index = (int)z_index;
            bread.SetTouchEnabled(true);
            return true;
        }


        /// <summary>
        /// The drop sound plays for every object, and books are set to closed and refreshed.
        /// </summary>
        public static bool Bookshelf(ObjectView Object, ObjectView subject)
        {
            Object.PlayDropSound();
            if (Object.Object.IsType("book"))
            {
                Object.Object.Position_state = "closed";
                Object.UpdateImage();
            }
            return true;
        }

        /// <summary>
        /// Returns true for any pair.
        /// </summary>
        public static bool Bookshelf_test(DHObject Object, DHObject subject)
        {
            
            return true;
        }


        /// <summary>
        /// Only crayons pass this test.
        /// </summary>
        public static bool Return_pencil_test(DHObject Object, DHObject subject)
        {
            if (Object.IsType("crayon"))
            {
                return true;
            }
            return false;
        }

    }
}
