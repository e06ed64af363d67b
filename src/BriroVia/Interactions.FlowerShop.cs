/*
 * Static interaction handlers on the partial Interactions class. Most take a dragged view and a
 * target view and return whether the drop was accepted, and their rejecting checks run before any
 * Hold or state change, so a false return leaves both views as they were. An accepted drop usually
 * attaches the item to the target under a slot key with Hold, sets its Center in the target's
 * local coordinates, refreshes its image or position, and starts an effect named by a resource
 * string. Some handlers pass follow-up work to small state objects whose methods are given as
 * animation callbacks. Two void methods end what their matching handlers start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;

using Collections2;
using ExtensionMethods;
using Effects2;
using Easing;
using AppUtilities;
using DelayedCallbacks;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
namespace BriroVia
{
	internal partial class Interactions
	{
        /// <summary>
        /// Accepts only items of either of two types that are not flagged by a bool, and only when
        /// the bag is not held by a holder of a given type and the drop point lies at or below half
        /// the bag's height. Once the item is held, the method returns true whether or not the lift
        /// below runs.
        /// </summary>
        public static bool Fs_put_in_bag(ObjectView item, ObjectView bag)
        {
            // The bag is wrapped in a slot so that DropInteraction can reach it later through
            // Parent.LinkedView.
            BagSlotState slot = new BagSlotState();
            slot.LinkedView = bag;
            if (!item.Object.IsType(ResourceStrings.ReadResourceString(13538)) && !item.Object.IsType(ResourceStrings.ReadResourceString(27602)))
            {
                return false;
            }
            if (item.Object.Bool(ResourceStrings.ReadResourceString(10836)))
            {
                return false;
            }
            if (slot.LinkedView.Object.Held && slot.LinkedView.Object.Held_by.IsType(ResourceStrings.ReadResourceString(16428)))
            {
                return false;
            }
            CCPoint position = item.GetLogicalPosition();
            // The item's position is converted from its parent view's coordinates into the bag's,
            // so it can be compared with the bag's height. For example, with a bag height of 80, a
            // local Y above 40 is refused.
            CCPoint point = item.FindParentView().ComputeConvertedPoint(position, slot.LinkedView);
            if (point.Y > slot.LinkedView.Object.Height / 2)
            {
                return false;
            }
            // After Hold, every Center assigned below is local to the bag.
            slot.LinkedView.Hold(item, ResourceStrings.ReadResourceString(19142));
            item.SetUniformBaseScale(0.8f);
            // This is a right-edge clamp with a 5-unit margin. For example, with a bag width of
            // 100, an item width of 30 and a center of 95, the right edge is 110, which is more
            // than 95, so the center becomes 100 - 15 - 5 = 80. The Y of 0 set here is replaced a
            // few lines later.
            if (item.Object.Center.X + item.Object.Width / 2 > slot.LinkedView.Object.Width - 5)
            {
                item.Object.Center = new CCPoint(slot.LinkedView.Object.Width - item.Object.Width / 2 - 5, 0);
            }
            // The left test uses a 5-unit margin but the item is moved to a 10-unit one. For
            // example, with a width of 30, a center X of 12 is less than 20, so it becomes 25.
            if (item.Object.Center.X < item.Object.Width / 2 + 5)
            {
                item.Object.Center = new CCPoint(item.Object.Width / 2 + 10, 0);
            }
            item.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(27716), false);
            // The base Y is 25 minus half the height, plus NextRandomValue() % 6. For a height of
            // 40 and a non-negative random value, this gives 5 to 10.
            item.Object.Center = new CCPoint(item.Object.Center.X, 25 - item.Object.Height / 2 + AppHelper.NextRandomValue() % 6);
            // When the bottom edge would fall below -15, Y is rebuilt from the frame height
            // instead. For example, a frame height of 60 gives 18 to 23.
            if (item.Object.Center.Y - item.Object.Height / 2 < -15)
            {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.GetFrameRect().Size.Height / 2 - 12 + AppHelper.NextRandomValue() % 6);
            }
            // Items taller than 100 are lowered by 15, and items shorter than 20 are lowered by 5.
            if (item.Object.Height > 100)
            {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 15);
            }
            if (item.Object.Height < 20)
            {
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 5);
            }
            item.UpdatePosition();
            // When the slot already holds at least the bag's capacity value, or the bag is moving,
            // the item stays in the bag and no lift is started.
            if ((slot.LinkedView.Object.GetObjectsOn(ResourceStrings.ReadResourceString(19142)) as ObjectList).Count >= slot.LinkedView.Object.Value(ResourceStrings.ReadResourceString(27736)) || slot.LinkedView.Object.Moving)
            {
                return true;
            }
            // If the bag is held by a holder of another type, touch is turned off on the bag. The
            // holder's view is then found, and a 1.5-second ease-out animation runs with
            // RaiseObject and Execute passed as its callbacks.
            if (slot.LinkedView.Object.Held && slot.LinkedView.Object.Held_by.IsType(ResourceStrings.ReadResourceString(5042)))
            {
                DropInteraction drop = new DropInteraction();
                drop.Parent = slot;
                drop.Parent.LinkedView.SetTouchEnabled(false);
                drop.View = drop.Parent.LinkedView.RoomView.FindObjectViewByObject(drop.Parent.LinkedView.Object.Held_by);
                ViewSprite.RunAnimationCore(1.5, 0d, EaseType.EaseOut, new Action(drop.Parent.RaiseObject), new Action<bool>(drop.Execute));
            }
            return true;
        }
        /// <summary>
        /// This handler never refuses. It destroys the money view first and then plays the dispense
        /// animation on the target.
        /// </summary>
        public static bool Gumball(ObjectView money, ObjectView gumball)
        {
            money.Destroy();
            Animations.Ps_gumball_dispense(gumball);
            return true;
        }
        /// <summary>
        /// The slot refuses when it already holds more than 2 objects. Counts of 0, 1 or 2 are
        /// accepted, so the slot ends with at most 3.
        /// </summary>
        public static bool Fs_put_in_bucket(ObjectView flower, ObjectView bucket)
        {
            if (!flower.Object.IsType(ResourceStrings.ReadResourceString(30940)))
            {
                return false;
            }
            if ((bucket.Object.Holding.ObjectForKey(ResourceStrings.ReadResourceString(22540)) as ObjectList).Count > 2)
            {
                return false;
            }
            bucket.Hold(flower, ResourceStrings.ReadResourceString(22540));
            // Movement is stopped and the position state is changed before UpdateImage and
            // UpdatePosition, so the redraw uses the new state. Setting Index to 1 fixes the
            // flower's draw order inside the bucket.
            flower.Object.StopMoving();
            flower.Object.Position_state = ResourceStrings.ReadResourceString(25808);
            flower.UpdateImage();
            flower.UpdatePosition();
            bucket.PlaySound();
            flower.Presenter.Index = 1;
            return true;
        }
        /// <summary>
        /// The bag is returned only if nothing is on its slot and it lies near the dispenser on
        /// both axes. The vertical limit comes from a value on the dispenser, and the horizontal
        /// limit is a third of the bag's width; for example, a width of 90 allows an X offset of up
        /// to 30. On success, a 0.3-second animation runs Animate and then Remove.
        /// </summary>
        public static bool Fs_put_bag_back(ObjectView bag, ObjectView dispenser)
        {
            BagReturnState state = new BagReturnState();
            state.Target = bag;
            state.Source = dispenser;
            if ((state.Target.Object.GetObjectsOn(ResourceStrings.ReadResourceString(19142)) as ObjectList).Count > 0)
            {
                return false;
            }
            if (Math.Abs(state.Target.GetLogicalPosition().Y - state.Source.GetLogicalPosition().Y) > state.Source.Object.Value(ResourceStrings.ReadResourceString(30958)))
            {
                return false;
            }
            else if (Math.Abs(state.Target.GetLogicalPosition().X - state.Source.GetLogicalPosition().X) > state.Target.Object.Width / 3)
            {
                return false;
            }
            else
            {
                ViewSprite.RunAnimationWithCallback(0.3, new Action(state.Animate), new Action<bool>(state.Remove));
            }
            return true;
        }
        /// <summary>
        /// This handler does no checks and always accepts. Center Y is set to 18 minus half the
        /// height; for example, a height of 20 gives 8. The position state is cleared before
        /// UpdateImage so that the image reflects the cleared state.
        /// </summary>
        public static bool Fs_put_on_scales(ObjectView item, ObjectView scales)
        {
            scales.Hold(item, ResourceStrings.ReadResourceString(27902));
            item.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(30986), false);
            item.Object.Center = new CCPoint(item.Object.Center.X, 18 - item.Object.Height/2);
            item.Object.Position_state = "";
            item.UpdateImage();
            item.UpdatePosition();
            return true;
        }
        /// <summary>
        /// Refuses when the holder's position state equals a given string or when its slot already
        /// holds something, so only one item is held at a time.
        /// </summary>
        public static bool Hold_money(ObjectView Object, ObjectView subject)
        {
            if (Object.Object.Position_state.IsEqualToString(ResourceStrings.ReadResourceString(23248)))
            {
                return false;
            }
            if((Object.Object.GetObjectsOn(ResourceStrings.ReadResourceString(31002)) as ObjectList).Count > 0)
            {
                return false;
            }
            Object.Hold(subject, ResourceStrings.ReadResourceString(31002));
            // Each axis subtracts its own random value from 0 to 5, which jitters the item by up
            // to 3 either way. For example, a width of 20 gives an X of 8 to 13.
            // SetLogicalPosition then moves the view directly to the new Center.
            subject.Object.Center = new CCPoint(subject.Object.Width / 2 + 3 - (AppHelper.NextRandomValue() % 6), subject.Object.Height / 2 + 3 - (AppHelper.NextRandomValue() % 6));
            subject.SetLogicalPosition(subject.Object.Center);
            return true;
        }
        public static bool Hold_xray(ObjectView xray, ObjectView holder)
        {
            // The X-ray's X, converted into the holder's space, must lie between 0 and the
            // holder's width inclusive; otherwise the drop is refused.
            CCPoint position = xray.FindParentView().ComputeConvertedPoint(xray.GetLogicalPosition(), holder);
            if(position.X < 0)
            {
                return false;
            }
            else if (position.X > holder.Object.Width)
            {
                return false;
            }
            holder.Hold(xray, ResourceStrings.ReadResourceString(31016));
            xray.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31030), false);
            xray.Object.BoolValue(ResourceStrings.ReadResourceString(10746),false);
            // The left test allows half the width minus 3, but the item is moved to half the width
            // plus 3. For example, with a width of 40, a center of 15 is less than 17, so it
            // becomes 23. In every branch, Y is fixed at half the height plus 1.
            if (xray.Object.Center.X < xray.Object.Width / 2 + (-3))
            {
                xray.Object.Center = new CCPoint(xray.Object.Width / 2 + 3, xray.Object.Height / 2 + 1);
            }
            else if(xray.Object.Center.X + xray.Object.Width / 2 + 5 > holder.Object.Width)
            {
                xray.Object.Center = new CCPoint(holder.Object.Width - xray.Object.Width / 2 - 5, xray.Object.Height / 2 + 1);
            }
            else
            {
                xray.Object.Center = new CCPoint(xray.Object.Center.X, xray.Object.Height /2 + 1);
            }
            xray.UpdatePosition();
            return true;
        }
        public static bool Return_phone(ObjectView phone, ObjectView view)
        {
            // The view that was dropped on is used only to find a holder by name in the room, so
            // the phone ends up on that holder wherever it was dropped.
            ObjectView holder = view.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(23714)) as ObjectView;
            holder.Hold(phone, ResourceStrings.ReadResourceString(31050));
            view.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31078), false);
            phone.StopSound();
            // This removes the same effect key that Return_payphone removes.
            view.RoomView.RemoveEffect(ResourceStrings.ReadResourceString(23788));
            return true;
        }
        public static bool Return_payphone(ObjectView phone, ObjectView holder)
        {
            // Holds on the given holder under its own slot key and starts its own effect, then
            // stops the sound and removes the shared effect, as Return_phone does.
            holder.Hold(phone, ResourceStrings.ReadResourceString(31106));
            phone.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31126), false);
            phone.StopSound();
            phone.RoomView.RemoveEffect(ResourceStrings.ReadResourceString(23788));
            return true;
        }
        public static bool Return_balloon(ObjectView balloon, ObjectView holder)
        {
            // An object of the first type is held itself. For the second type, another view is
            // looked up by the name stored in one of the balloon's string properties, and that
            // view is held instead. Both use the same slot key, and any other type is refused.
            if (balloon.Object.IsType(ResourceStrings.ReadResourceString(18194)))
            {
                holder.Hold(balloon, ResourceStrings.ReadResourceString(23582));
                return true;
            }
            if (balloon.Object.IsType(ResourceStrings.ReadResourceString(23514)))
            {
                holder.Hold(balloon.RoomView.FindObjectViewByName(balloon.Object.String(ResourceStrings.ReadResourceString(17956))), ResourceStrings.ReadResourceString(23582));
                return true;
            }
            return false;
        }
        public static bool Return_stethoscope(ObjectView phone, ObjectView holder)
        {
            holder.Hold(phone, ResourceStrings.ReadResourceString(31156));
            return true;
        }
        public static bool Return_oxygen_mask(ObjectView phone, ObjectView holder)
        {
            // This uses the same slot key as Replace_iv_bag.
            holder.Hold(phone, ResourceStrings.ReadResourceString(23424));
            return true;
        }
        public static bool Replace_iv_bag(ObjectView bag, ObjectView holder)
        {
            // Whatever subview of the holder comes first, if any, is dropped before the new bag is
            // held. It is then placed at the holder's logical position and put down there.
            ObjectView temp = holder.GetSubviews().FirstOrDefault() as ObjectView;
            if (temp != null)
            {
                holder.Drop(temp);
            }
            holder.Hold(bag, ResourceStrings.ReadResourceString(23424));
            if (temp != null)
            {
                temp.SetLogicalPosition(holder.GetLogicalPosition());
                temp.Object.Center = temp.GetLogicalPosition();
                temp.PutDown();
            }
            return true;

        }
        public static bool Stethoscope(ObjectView person, ObjectView stethoscope)
        {
            if(stethoscope.GetIsHidden())
            {
                return false;
            }
            // The stethoscope's position is converted into the person's space and tested against a
            // 40 by 40 rectangle whose X is centered on the person. For example, a width of 60
            // gives X from 10 to 50, and the rectangle's origin Y is 90.
            CCPoint point = person.ConvertPointFrom(stethoscope.GetLogicalPosition(), stethoscope.FindParentView());
            CGRect circle;
            circle = CGRect.Make(person.Object.Width / 2 - 20, 90, 40, 40);
            if (CGRect.ContainsPoint(circle, point))
            {
                stethoscope.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31196), true);
                return true;
            }
            // A second rectangle, with origin Y 120, is tested only for one PersonType, and only
            // when a bool on one of that person's worn items is true.
            if (person.Object.PersonType.IsEqualToString(ResourceStrings.ReadResourceString(24668)))
            {
                if ((person.Object.Wearing[ResourceStrings.ReadResourceString(25476)] as DHObject).BoolValue(ResourceStrings.ReadResourceString(25492)))
                {
                    circle = CGRect.Make(person.Object.Width / 2 - 20, 120, 40, 40);
                    if (CGRect.ContainsPoint(circle, point))
                    {
                        stethoscope.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31196), true);
                        return true;
                    }
                }
            }
            return false;
        }
        public static void Stethoscope_stop(ObjectView stethoscope)
        {
            // The effect is fetched with the same key and flag that Stethoscope uses, and then
            // stopped.
            stethoscope.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(31196), true).Stop();
        }
        /// <summary>
        /// This checks the same type as Return_syringe, but on the underlying objects, without
        /// touching any view.
        /// </summary>
        public static bool Return_syringe_test(DHObject Object, DHObject subject)
        {
            if (!Object.IsType(ResourceStrings.ReadResourceString(31218)))
            {
                return false;
            }
            return true;
        }
        public static bool Return_syringe(ObjectView syringe, ObjectView box)
        {
            if (!syringe.Object.IsType(ResourceStrings.ReadResourceString(31218)))
            {
                return false;
            }
            syringe.Object.Position_state = ResourceStrings.ReadResourceString(5902);
            syringe.UpdateImage();
            syringe.Object.Center = new CCPoint(box.GetLogicalPosition().X, box.GetLogicalPosition().Y + 10);
            // Setting the elevation one below the box's and making Index equal to elevation × 200
            // places the syringe under the box. For example, an elevation of 3 gives 600.
            syringe.Object.SurfaceElevation = box.Object.SurfaceElevation - 1;
            syringe.Presenter.Index = (int)syringe.Object.SurfaceElevation * 200;
            // Wide syringes are scaled down to a width of 50 and shown at half opacity. For
            // example, a width of 80 gives a scale of 0.625, while narrower syringes keep their
            // size and opacity.
            if(syringe.Object.Width > 50)
            {
                float temp = 50f / syringe.Object.Width;
                syringe.SetUniformBaseScale(temp);
                syringe.SetNormalizedOpacity(0.5f);
            }
            box.PlaySound();
            // The syringe is destroyed through DelayedCallback after 0.25, once the box sound has
            // started.
            new DelayedCallback<ObjectView>(syringe.Destroy, 0.25f);
            return true;
        }
        /// <summary>
        /// Refuses a person who is held, a person of a given type, or one whose converted position
        /// lies outside the bed's content bounds. On success, it sets a bool and runs a 0.3-second
        /// animation.
        /// </summary>
        public static bool Hospital_bed_hover(ObjectView person, ObjectView bed)
        {
            BedHoverState hover = new BedHoverState();
            hover.Target = person;
            if (hover.Target.Object.Held)
            {
                return false;
            }
            if (hover.Target.Object.IsType(ResourceStrings.ReadResourceString(5678)))
            {
                return false;
            }
            CCPoint position = bed.ConvertPointFrom(hover.Target.GetLogicalPosition(), hover.Target.FindParentView());
            if (!CGRect.ContainsPoint(bed.GetContentBounds(), position))
            {
                return false;
            }
            hover.Target.Object.BoolValue(ResourceStrings.ReadResourceString(31236), true);
            ViewSprite.RunAnimation(0.3, new Action(hover.Animate));
            return true;
        }

        /// <summary>
        /// Clears the bool set by Hospital_bed_hover. If the person is still moving, their base
        /// scale is set to 1.1.
        /// </summary>
        public static void Hospital_bed_hover_stop(ObjectView person)
        {
            if (person.Object.Moving)
            {
                person.SetUniformBaseScale(1.1f);
            }
            person.Object.BoolValue(ResourceStrings.ReadResourceString(31236), false);
        }

    }
}
