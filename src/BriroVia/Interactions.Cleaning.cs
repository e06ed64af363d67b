/*
 * Interaction handlers for pairs of room object views, each returning a Boolean to its caller.
 * Spray_clean throttles spraying through a countdown kept in StatusKey.Value, then spawns a smoke
 * puff and a small soap view on the glass. Put_in_closet, Put_in_microwave and Toy_box decide
 * whether one view gets held by another. The straw methods attach a straw to a cup under the
 * "ic_straw" group. Pay hands a PaymentContext to timed animations.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Collections2;
using Effects2;
using Easing;
using AppUtilities;
using Nb4W4rDicAHvwKk6dq7;
using Storage;
using LookUpString = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class Interactions
    {
        public static bool Spray_clean(ObjectView spray, ObjectView glass)
        {
            var clone = new ScaleViewAction();
            DHObject soap;
            PropertyBag package;
            CCPoint point;
            int count;

            // While First_grab is false, the counter throttles sprays. A fast move (speed above
            // 800) or a counter below 1 resets it to 30 and returns. Otherwise it is decremented,
            // and only a result of 1 or less goes on to spray. Example: 3 becomes 2 and returns; 2
            // becomes 1 and sprays; 0 resets to 30.
            if (spray.Object.Bool(StatusKey.First_grab) == false)
            {
                spray.Object.StoreMovingPosition(spray.GetLogicalPosition());
                count = (int) spray.Object.Value(StatusKey.Value);
                if (spray.Object.MovingSpeed() > 800)
                {
                    spray.Object.ValueValue(StatusKey.Value, 30);
                    return true;
                }

                if (count < 1)
                {
                    spray.Object.ValueValue(StatusKey.Value, 30);
                    return true;
                }

                count--;
                spray.Object.ValueValue(StatusKey.Value, count);
                if (count > 1) return true;
            }

            // More than three subviews on the glass blocks further soap, yet the call still
            // reports true.
            if (glass.GetSubviews().Count > 3) return true;

            if (spray.Object.Bool(StatusKey.First_grab) == false)
            {
                spray.PlaySound();
            }

            // After a spray the counter restarts at 100 and First_grab is cleared, so later calls
            // run the countdown branch from 100.
            spray.Object.ValueValue(StatusKey.Value, 100);
            spray.Object.BoolValue(StatusKey.First_grab, false);

            soap = Animations.CreateSmokePuff(spray);
            spray.RoomView.FindObjectViewByObject(soap).SetNormalizedOpacity(0.85f);
            soap.StringValue(StatusKey.Text, "");

            package = new PropertyBag();
            point = glass.ConvertPointFrom(spray.GetLogicalPosition(), spray.FindParentView());

            // The soap lands 50 units to the side named by Position_state and, after the next
            // step, 30 lower. The puff drifts the same way with Vector_x of plus or minus 5.
            if (spray.Object.Position_state.IsEqualToString("left"))
            {
                soap.Vector_x = 5f;
                point.X += 50f;
            }
            else
            {
                soap.Vector_x = -5f;
                point.X -= 50f;
            }

            point.Y -= 30f;

            ExtensionMethods.MyExtensions.SetObjectForKey(package, "spray_soap", "actions");
            ExtensionMethods.MyExtensions.SetObjectForKey(package, "spray_soap", LookUpString.ReadResourceString(2658));
            ExtensionMethods.MyExtensions.SetObjectForKey(package, LookUpString.ReadResourceString(30494), LookUpString.ReadResourceString(5206));
            ExtensionMethods.MyExtensions.SetObjectForKey(package, DateTime.UtcNow, "timestamp");

            // The soap object is built from the bag in the glass's room. Its view starts at 0.1
            // opacity, half scale and a random angle, and ApplyScale then runs over 0.1.
            var f = new DHObject(package, glass.Object.Room);
            clone.ScaledView = new ObjectView(f);
            glass.AddSubview(clone.ScaledView);
            clone.ScaledView.SetNormalizedOpacity(0.1f);
            f.Center = point;
            clone.ScaledView.SetLogicalPosition(point);
            clone.ScaledView.SetUniformBaseScale(0.5f);
            clone.ScaledView.SetRotationAngle(AppHelper.NextRandomValue() % 360);
            ViewSprite.RunAnimation(0.1, clone.ApplyScale);
            return true;
        }

        public static Boolean Put_in_closet(ObjectView thing, ObjectView surface)
        {
            // A thing is rejected if its frame's max Y exceeds the surface's, if it is held, if
            // its converted X falls outside 0 to the surface width, or if it is taller than the
            // surface.
            if (CGRect.GetMaxY(surface.GetFrameRect()) < CGRect.GetMaxY(thing.GetFrameRect())) return false;
            if (thing.Object.Bool(StatusKey.Held)) return false;
            var point = surface.ConvertPointFrom(thing.GetLogicalPosition(), thing.FindParentView());
            if (point.X < 0) return false;
            if (point.X > surface.Object.Width) return false;
            if (thing.Object.Height > surface.Object.Height) return false;
            surface.Hold(thing, "Closet_candidates");
            thing.PlayDropSound();
            return true;
        }

        public static Boolean Put_in_microwave_test(DHObject fruit, DHObject surface)
        {
            // Only fruit can pass, and only when the In1_items group is null or empty; any
            // non-fruit returns false.
            if (fruit.IsType(ObjectType.Fruit))
            {
                var fruitCount =
                    surface.GetObjectsOn(ItemsGrouping.In1_items) as ObjectList;

                if (fruitCount == null) return true;
                if (fruitCount.Count == 0) return true;
            }

            return false;
        }

        public static Boolean Put_in_microwave(ObjectView thing, ObjectView surface)
        {
            surface.Hold(thing, ItemsGrouping.In1_items);
            thing.PlayDropSound();
            // After the hold, the center is set to half the surface width with Y of 0.
            thing.Object.Center = new CCPoint(surface.Object.Width / 2f, 0f);
            return true;
        }

        public static Boolean Toy_box(ObjectView Object, ObjectView subject)
        {
            // The drop sound plays on every call, including the early returns.
            Object.PlayDropSound();

            if (Object.Object.Animator_method == null) return true;
            if (Object.Object.Animator_method.IsEqualToString("")) return true;

            // Capture happens only when Vector_squared is under 100 and the absolute Vector_x is
            // under 10. The object is then held in Objects_in and placed half its height below
            // zero. This path alone returns false.
            if (Object.Object.Vector_squared < 100)
            {
                if (Math.Abs(Object.Object.Vector_x) < 10)
                {
                    subject.Hold(Object, StatusKey.Objects_in);
                    Object.SetLogicalPosition(new CocosSharp.CCPoint(Object.Object.Center.X, -Object.Object.Height / 2f));
                }
                else return true;
            }
            else return true;

            Object.Object.Center = Object.GetLogicalPosition();
            Object.Object.Vector_y = 0;

            return false;
        }

        public static Boolean Ic_straw_in_cup(ObjectView cup, ObjectView straw)
        {
            // A cup accepts one straw, and refuses one while it is held by "Table area".
            if (((ObjectList) cup.Object.GetObjectsOn("ic_straw")).Count > 0) return false;
            if (cup.Object.Held == true)
            {
                if (cup.Object.Held_by.Name.IsEqualToString("Table area")) return false;
            }
            cup.Hold(straw, "ic_straw");
            straw.Object.BoolValue(StatusKey.Drinkable, true);
            Holders.Straw(cup);
            return true;
        }

        public static Boolean Ic_straw_on_cup_test(DHObject straw, DHObject cup)
        {
            if (((ObjectList) cup.GetObjectsOn("ic_straw")).Count > 0) return false;
            if (straw.Name.IsEqualToString("ic_straw") == false) return false;
            return true;
        }

        public static Boolean Ic_straw_on_cup(ObjectView straw, ObjectView cup)
        {
            if (((ObjectList) cup.Object.GetObjectsOn("ic_straw")).Count > 0) return false;
            if (straw.Object.Name.IsEqualToString("ic_straw") == false) return false;
            // The result of Ic_straw_in_cup is ignored, so true is returned even when the
            // table-area check refuses the straw.
            Ic_straw_in_cup(cup, straw);
            straw.Object.Center = straw.GetLogicalPosition();
            return true;
        }

        public static Boolean Pay(ObjectView till, ObjectView money)
        {
            var payment = new PaymentContext();
            payment.MovingView = money;
            payment.AnimatedView = till;
            // The money is raised 5 above the till's surface elevation.
            payment.MovingView.Object.SurfaceElevation = payment.AnimatedView.Object.SurfaceElevation + 5f;
            payment.AnchorView = payment.AnimatedView.RoomView.FindObjectViewByName("anime_sprite_$_count");

            // For a Grabable till, the money aligns to the anchor over 0.5 and then fades.
            // Otherwise Ps_till runs first, then Animate with arguments 1 and 0.3, ending in
            // DestroyView.
            if (payment.AnimatedView.Object.Bool(StatusKey.Grabable))
            {
                ViewSprite.RunAnimationCore(0.5, 0d, EaseType.EaseOut, payment.AlignToAnchor, payment.StartFade);
            }
            else
            {
                Animations.Ps_till(payment.AnimatedView);
                ViewSprite.RunAnimationCore(1d, 0.3, EaseType.EaseOut, payment.Animate, payment.DestroyView);
            }

            return true;
        }
    }
}
