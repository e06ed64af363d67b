/*
 * Drop handlers for supermarket and fruit-stall scenes. Each one takes the dropped view and the
 * target view, and either refuses the drop by returning false or attaches the dropped object to
 * the target, then adjusts its scale, elevation, position and image and returns true. The _test
 * methods take DHObject models and run only the type, size and held-by checks, changing nothing.
 * Where a view handler shares the name, it repeats those checks and may add position checks.
 * Handlers call Hold before writing Object.Center, then refresh through UpdatePosition or
 * UpdateImage.
 */
using System;
using CocosSharp;
using System.Xml.Linq;
using Microsoft.AppCenter.Crashes;
using ExtensionMethods;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Cs_put_in_bag(ObjectView item, ObjectView bag)
        {
            // The float action is built before any check, but it only runs if the drop fills the
            // bag below.
            FloatUpAction float_up = new FloatUpAction();
            float_up.FloatingView = bag;
            if (!item.Object.IsType("customer"))
            {
                return false;
            }
            if (bag.Object.Held && bag.Object.Held_by.IsType("person"))
            {
                return false;
            }
            CCPoint position = item.GetLogicalPosition();

            // The drop point is converted into bag coordinates, so with a bag height of 100 any
            // drop whose Y is above 50 is refused.
            CCPoint p = item.FindParentView().ComputeConvertedPoint(position, bag);
            if (p.Y > bag.Object.Height / 2) { return false; }
            bag.Hold(item, "belt");
            item.ScaleY = 0.6f;
            // Clamps the item horizontally inside the bag: the right margin is 5, while a left
            // edge under 5 is pushed to 10. For example, with bag width 200, item width 40 and X
            // 190, the right edge 210 exceeds 195, so X becomes 175. Y is zeroed here and replaced
            // on the line after the effect call.
            if (item.Object.Center.X + item.Object.Width / 2 > bag.Object.Width - 5)
            {
                item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Width / 2 - 5, 0);
            }
            if (item.Object.Center.X < item.Object.Width / 2 + 5)
            {
                item.Object.Center = new CCPoint(item.Object.Width / 2 + 10, 0);
            }
            item.RoomView.GetOrCreateEffect("in_trolley", false);
            // Y uses the height scaled by 0.6 to match ScaleY, minus 32, plus NextRandomValue() %
            // 6, which is 0–5 for a non-negative value.
            item.Object.Center = new CCPoint(item.Object.Center.X, (item.Object.Height * 0.6f) / 2 - 32 + AppUtilities.AppHelper.NextRandomValue() % 6);
            item.UpdateImage();
            item.UpdatePosition();
            Collections2.ObjectList on_belt = bag.Object.GetObjectsOn("belt") as Collections2.ObjectList;
            if (on_belt != null)
            {
                // Once the belt holds at least the bag's "in_bag" count, a bag that is stationary
                // and held by an "item" gets touch disabled. It then runs a 1.5 s QuadIn animation
                // of MoveUp that ends in UpdateDrop with the holder's view. The drop returns true
                // either way.
                if (on_belt.Count >= bag.Object.Value("in_bag"))
                {
                    if (!bag.Object.Moving && bag.Object.Held && bag.Object.Held_by.IsType("item"))
                    {
                        BagCallbackContext callback = new BagCallbackContext();
                        callback.FloatAction = float_up;
                        bag.SetTouchEnabled(false);
                        callback.ItemView = bag.RoomView.FindObjectViewByObject(bag.Object.Held_by);
                        Effects2.ViewSprite.RunAnimationCore(1.5, 0, Easing.EaseType.QuadIn, float_up.MoveUp, callback.UpdateDrop);
                    }
                }
            }
            return true;
        }

        public static bool Fs_place_in_basket_test(DHObject fruit, DHObject basket)
        {
            if (fruit.IsType("fruit"))
            {
                return true;
            }
            return false;
        }

        public static bool Fs_place_in_basket(ObjectView fruit, ObjectView basket)
        {
            // The tag is the Name of the basket's first subview's object, so the basket must have
            // at least one subview and it must be an ObjectView.
            string fruit_tag = ((ObjectView)basket.GetSubviews()[0]).Object.Name;
            if (!fruit.Object.IsType("fruit"))
            {
                return false;
            }
            // A fruit whose name differs from the tag is still accepted, but it only shrinks to
            // 0.8 and sits 2 above the basket's elevation.
            if (!fruit_tag.IsEqualToString(fruit.Object.Name))
            {
                fruit.SetUniformBaseScale(0.8f);
                fruit.Object.SurfaceElevation = basket.Object.SurfaceElevation + 2;
                return true;
            }
            // A matching fruit is centred on the basket's X, half the basket height below its Y,
            // one elevation level under it and at half scale. It is destroyed after 0.25 s.
            fruit.Object.Center = new CCPoint(basket.GetLogicalPosition().X, basket.GetLogicalPosition().Y - basket.Object.Height / 2);
            fruit.Object.SurfaceElevation = basket.Object.SurfaceElevation - 1;
            fruit.SetUniformBaseScale(0.5f);

            new DelayedCallbacks.DelayedCallback<ObjectView>(delegate { fruit.Destroy(); }, 0.25f);
            return true;
        }

        public static bool Fs_put_in_juicer_test(DHObject fruit, DHObject bag)
        {
            if (fruit.String("picture") == null) return false;
            if (!fruit.IsType("fruit")) return false;
            return true;
        }

        public static bool Fs_put_in_juicer(ObjectView fruit, ObjectView juicer)
        {
            // The context is filled before the checks: the fruit is the sliding view and the
            // juicer is the text view.
            JuicerContext juice = new JuicerContext();
            juice.SlideView = fruit;
            juice.TextView = juicer;
            if (!fruit.Object.IsType("fruit"))
            {
                return false;
            }
            if (fruit.Object.String("picture") == null)
            {
                return false;
            }
            Animations.Bother_dog(juicer);
            // The slide target is the juicer's horizontal centre, 10 below its origin, expressed
            // in the fruit's parent coordinates.
            juice.TargetPosition = fruit.FindParentView().ConvertPointFrom(new CCPoint(juicer.Object.Width / 2, -10), juicer);
            // Marks the fruit as animating and clears its elevation, position state and presenter
            // index before the 0.15 s slide. The slide applies positions and then calls
            // StartSlide.
            fruit.Animating = true;
            fruit.Object.SurfaceElevation = 0;
            fruit.Object.Position_state = "";
            fruit.Presenter.Index = 0;
            Effects2.ViewSprite.RunAnimationCore(0.15, 0, Easing.EaseType.QuadInOut, juice.ApplyPosition, juice.StartSlide);
            return true;
        }

        /// <summary>
        /// Accepts only customers that are not moving left, meaning Vector_x is zero or positive.
        /// </summary>
        public static bool Sm_scan(ObjectView item, ObjectView beep)
        {
            ScanContext scan = new ScanContext();
            if (!item.Object.IsType("customer"))
            {
                return false;
            }
            if (item.Object.Vector_x < 0)
            {
                return false;
            }
            DateTime entered = DateTime.UtcNow;
            // Once "scanned" is set, later drops return true without replaying the scan or sound.
            // Sm_scan_stop clears the flag.
            if (beep.Object.Bool("scanned"))
            {
                return true;
            }
            // Records the flag and the UTC time at which the scan began on the scanner object.
            beep.Object.BoolValue("scanned", true);
            beep.Object.ObjectValue("entered", entered);
            // The "door" object's view is found through the room. Its actions are stopped and it
            // is made fully opaque before the 0.2 s scan animation runs StartScan and then
            // OnScanDone.
            DHObject before = App.Sync.DeviceEnvironment.ObjectIndex["door"];
            scan.ScanView = item.RoomView.FindObjectViewByObject(before);
            scan.ScanView.StopAllActions();
            scan.ScanView.SetNormalizedOpacity(1);
            Effects2.ViewSprite.RunAnimationCore(0.2, 0, Easing.EaseType.Quad, scan.StartScan, scan.OnScanDone);
            beep.PlaySound();
            return true;
        }

        /// <summary>
        /// Clears "scanned" on the object that this view is interacting with, which lets Sm_scan
        /// run its animation again.
        /// </summary>
        public static void Sm_scan_stop(ObjectView Object)
        {
            Object.InteractingWith.Object.BoolValue("scanned", false);
        }

        /// <summary>
        /// Anything taller than 100 must be an "item", nothing taller than 255 fits, and a bag held
        /// by a person refuses everything. A customer 150 high is refused, while an item 200 high
        /// passes.
        /// </summary>
        public static bool Sm_put_in_trolley_test(DHObject item, DHObject bag)
        {
            if (item.Height > 100)
            {
                if (!item.IsType("item")) return false;
            }
            if (item.Height > 255) { return false; }
            if (bag.Held && bag.Held_by.IsType("person")) return false;
            return true;
        }

        public static bool Sm_put_in_trolley(ObjectView item, ObjectView bag)
        {
            if (item.Object.Height > 100)
            {
                if (!item.Object.IsType("item")) {
                    return false; 
                }
            }
            if (item.Object.Height > 255)
            {
                return false;
            }
            if (bag.Object.Held && bag.Object.Held_by.IsType("person"))
            {
                return false;
            }
            CCPoint p = item.FindParentView().ComputeConvertedPoint(item.GetLogicalPosition(), bag);
            // Items need a converted X between 20 and the bag width. Other objects need a left
            // edge (X minus half width) of at least 35.
            if (item.Object.IsType("item"))
            {
                if (p.X < 20)
                {
                    return false;
                }
                if (p.X > bag.Object.Width)
                {
                    return false;
                }
            }
            else if (p.X - item.Object.Width / 2 < 35)
            {
                return false;
            }
            // For every object, the top edge (Y plus half height) must not rise above 150 in bag
            // coordinates.
            if (p.Y + item.Object.Height / 2 > 150)
            {
                return false;
            }
            // Attaches the item under a slot name read with ReadResourceString.
            bag.Hold(item, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22482));
            if (item.Object.IsType("customer"))
            {
                item.Object.Position_state = "";
                item.UpdateImage();
            }
            item.SetUniformBaseScale(0.95f);
            // Items keep their centre within 65 and width-35. Other objects keep their left edge
            // at 35 or more and their right edge at width-25 or less. Y is temporarily zero.
            if (item.Object.IsType("item"))
            {
                if (item.Object.Center.X > bag.Object.Width - 35)
                {
                    item.Object.Center = new CCPoint(bag.Object.Width - 35, 0);
                }
                if (item.Object.Center.X < 65)
                {
                    item.Object.Center = new CCPoint(65, 0);
                }
            }
            else
            {
                if (item.Object.Center.X + item.Object.Width / 2 > bag.Object.Width - 25)
                {
                    item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Width / 2 - 25, 0);
                }
                if (item.Object.Center.X < item.Object.Width / 2 + 35)
                {
                    item.Object.Center = new CCPoint(item.Object.Width / 2 + 35, 0);
                }
            }
            item.PlayDropSound();
            // Dims to 0.6 opacity the view whose name is stored in one of the bag's string
            // properties.
            item.RoomView.FindObjectViewByName(bag.Object.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13698))).SetNormalizedOpacity(0.6f);
            // n is NextRandomValue() % 21, which is 0–20 for a non-negative value. It lifts the
            // item's centre to -height/2 + 105 + n and also becomes the presenter index. For
            // example, with height 80 and n 7, Y becomes 72 and the index becomes 7.
            float n = AppUtilities.AppHelper.NextRandomValue() % 21;
            item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2 + 105 + n);
            item.Presenter.Index = (int)n;
            item.UpdatePosition();
            return true;
        }

        public static bool Sm_rollers_place_test(DHObject item, DHObject bag)
        {
            if (item.IsType("item") && item.Height > 140) { return false; }
            return true;
        }

        public static bool Sm_rollers_place(ObjectView item, ObjectView bag)
        {
            // A tall item, over 140 high, is nudged up 2 and refused.
            if (item.Object.IsType("item") && item.Object.Height > 140)
            {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y + 2);
                return false;
            }
            // Stops horizontal motion before attaching, so the object no longer drifts once it is
            // on the rollers.
            item.Object.Vector_x = 0;
            bag.Hold(item, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(30902));
            item.Object.Position_state = "";
            item.UpdateImage();
            item.PlayDropSound();
            item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2);
            return true;
        }

        public static bool Sm_conveyer_place_test(DHObject item, DHObject bag)
        {
            if (item.IsType("item") && item.Height > 140)
            {
                return false;
            }
            return true;
        }

        public static bool Sm_conveyer_place(ObjectView item, ObjectView bag)
        {
            float n;
            if (item.Object.IsType("item") && item.Object.Height > 140)
            {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y + 2);
                return false;
            }
            // The same resource string is written to the console and used as the Hold slot name.
            System.Console.WriteLine(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(30920));
            item.Object.Vector_x = 0;
            bag.Hold(item, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(30920));
            item.Object.Position_state = "";
            item.UpdateImage();
            item.PlayDropSound();
            // n is NextRandomValue() % 20, which is 0–19 for a non-negative value. It offsets the
            // centre above -height/2 and is reused as the presenter index.
            n = AppUtilities.AppHelper.NextRandomValue() % 20;
            item.Object.Center = new CCPoint(item.Object.Center.X, -item.Object.Height / 2 + n);
            item.UpdatePosition();
            item.Presenter.Index = (int)n;
            return true;
        }

        /// <summary>
        /// Only milk or cereal cartons qualify, and only when the bag is not held by a person.
        /// </summary>
        public static bool Fs_put_in_bag_test(DHObject item, DHObject bag)
        {
            if (item.IsType("milk carton") || item.IsType("cereal carton")) {
                if (bag.Held && bag.Held_by.IsType("person"))
                {
                    return false;
                }
            } else
            {
                return false;
            }
            return true;
        }
    }
}
