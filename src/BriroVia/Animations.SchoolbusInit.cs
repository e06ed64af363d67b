/*
 * Sets up a vehicle view and the passenger figures inside it. If a device setting is off, the view
 * is removed and nothing else runs. The first pass resets a rider list. It then mutes an effect,
 * anchors the named bus subview at an offset, and moves named descendant figures to fixed
 * coordinates. Six of those figures are seated in the bus and stored in temp slots on the object.
 * When a flag on the object is set, the front and back rows trade position, scale and draw order.
 */
using System.Collections.Generic;
using App.Sync;
using Attachments;
using CocosSharp;
using Collections2;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Schoolbus_init(ObjectView car)
        {
            // The setting defaults to false when absent, so the vehicle stays only when it is
            // explicitly enabled.
            if (!DeviceEnvironment.IsEnabledWithDefault(RedK47D6Q0EhlUjlpLq.ReadResourceString(7010), false))
            {
                car.RemoveFromSuperview();
                return;
            }

            // Seat fills slot 14838 below, so this block runs only until a figure has been stored
            // there for this object.
            if (car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14838)) == null)
            {
                object riders = car.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14852));
                // A marker value is replaced by a new list with argument 51 and stored back. Any
                // other value is cast to ObjectList and emptied.
                if (riders is ObjectMarker)
                {
                    riders = new ObjectList(51);
                    car.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14852), riders);
                }
                else
                {
                    ((ObjectList) riders).Clear();
                }

                // An object centred at y 600 gets value 1 and base scale 1. One at exactly 500 is
                // left alone.
                if (car.Object.Center.Y > 500f)
                {
                    car.Object.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), 1d);
                    car.SetUniformBaseScale(1f);
                }
            }

            var player = car.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(12740), true);
            // The effect is fetched or created, and its volume is then forced to zero.
            player.Volume = 0f;

            ObjectView bus = null;
            // The bus centre is half its size minus these offsets. A 400 by 200 bus is centred at
            // (220, 180).
            var offsetX = -20f;
            var offsetY = -80f;

            // Only direct subviews are checked. If several carry the bus name, the last one
            // becomes the bus.
            foreach (ViewSprite subview in car.GetSubviews())
            {
                var view = subview as ObjectView;
                if (view == null)
                {
                    continue;
                }

                if (ExtensionMethods.MyExtensions.IsEqualToString(view.Object.Name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15446)))
                {
                    view.Object.Center = new CCPoint(view.Object.Width / 2f - offsetX, view.Object.Height / 2f - offsetY);
                    bus = view;
                    view.SetLogicalPosition(view.Object.Center);
                    view.SetUsesRenderTexture(true);
                }
            }

            // Places a figure and reparents it into the bus when one was found, then shifts it by
            // the offsets. For example, (60, 225) becomes (40, 145). The figure is stored under
            // the temp key, and its scale and draw index are set.
            void Seat(ObjectView figure, CCPoint center, int key, float scale, int zOrder)
            {
                figure.Object.Center = center;
                figure.SetLogicalPosition(figure.Object.Center);
                if (bus != null)
                {
                    bus.AddSubview(figure);
                    figure.SetLogicalPosition(new CCPoint(figure.GetLogicalPosition().X + offsetX,
                        figure.GetLogicalPosition().Y + offsetY));
                }

                car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(key), (object) figure);
                figure.SetUniformBaseScale(scale);
                figure.Presenter.Index = zOrder;
            }

            // The loop walks a copied list, so figures moved into the bus during the loop do not
            // change the sequence being walked.
            var descendants = new List<ViewSprite>((IEnumerable<ViewSprite>) car.CollectDescendants());
            foreach (var descendant in descendants)
            {
                var figure = descendant as ObjectView;
                if (figure == null)
                {
                    continue;
                }

                var name = figure.Object.Name;
                if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(14884)))
                {
                    // Front row: y 225, scale 0.8, index 190, with x at 60, 150 and 250.
                    Seat(figure, new CCPoint(60f, 225f), 14838, 0.8f, 190);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(14908)))
                {
                    Seat(figure, new CCPoint(150f, 225f), 14932, 0.8f, 190);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(14946)))
                {
                    Seat(figure, new CCPoint(250f, 225f), 14970, 0.8f, 190);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(14984)))
                {
                    // Back row: y 180, scale 0.75, index 170, so it is smaller and drawn below the
                    // front row.
                    Seat(figure, new CCPoint(80f, 180f), 15008, 0.75f, 170);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15478)))
                {
                    Seat(figure, new CCPoint(180f, 180f), 15502, 0.75f, 170);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15516)))
                {
                    Seat(figure, new CCPoint(280f, 180f), 15540, 0.75f, 170);
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15156)))
                {
                    // This figure is not put in the bus. It is enlarged to 1.15 and given index
                    // 800000 so it draws above the seated figures.
                    figure.Object.Center = new CCPoint(125f, 325f);
                    figure.SetLogicalPosition(figure.Object.Center);
                    car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15182), (object) figure);
                    figure.SetUniformBaseScale(1.15f);
                    figure.Presenter.Index = 800000;
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15198)))
                {
                    // Same high draw index as the previous figure, but its scale is left
                    // unchanged.
                    figure.Object.Center = new CCPoint(505f, 334f);
                    figure.SetLogicalPosition(figure.Object.Center);
                    car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15224), (object) figure);
                    figure.Presenter.Index = 800000;
                }
                else if (ExtensionMethods.MyExtensions.IsEqualToString(name, RedK47D6Q0EhlUjlpLq.ReadResourceString(15262)))
                {
                    // Only repositioned. It is not stored in a slot.
                    figure.Object.Center = new CCPoint(525f, 120f);
                    figure.SetLogicalPosition(figure.Object.Center);
                }
            }

            // Without the flag, the seating above is final.
            if (!car.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)))
            {
                return;
            }

            // Exchanges logical position, draw index and scale. The X base scale is read and
            // applied uniformly.
            void SwapSeats(ObjectView first, ObjectView second)
            {
                var zOrder = first.Presenter.Index;
                var position = first.GetLogicalPosition();
                var scale = first.GetBaseScaleX();
                first.SetLogicalPosition(second.GetLogicalPosition());
                first.SetUniformBaseScale(second.GetBaseScaleX());
                first.Presenter.Index = second.Presenter.Index;
                second.SetLogicalPosition(position);
                second.Presenter.Index = zOrder;
                second.SetUniformBaseScale(scale);
            }

            // These slots were written by Seat, either in this call or in an earlier one.
            var frontLeft = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14838)) as ObjectView;
            var frontMiddle = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14932)) as ObjectView;
            var frontRight = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14970)) as ObjectView;
            var backLeft = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15008)) as ObjectView;
            var backMiddle = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15502)) as ObjectView;
            var backRight = car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15540)) as ObjectView;

            // With the seat values above, the front-left figure ends at the back-left spot with
            // scale 0.75 and index 170, and the back-left figure takes 0.8 and 190.
            SwapSeats(frontLeft, backLeft);
            SwapSeats(frontMiddle, backMiddle);
            SwapSeats(frontRight, backRight);
        }
    }
}
