/*
 * Builds the ambulance's on-screen layout and toggles its siren flag. Ambulance_init removes the
 * car when a device setting is off. Otherwise, on the first pass it resets the car's stored object
 * list, mutes the shared siren effect, and centres the body subview. It then gives each named
 * descendant part a fixed position, scale and Index, storing most parts on the car under
 * TempObject keys. If a car flag is set, it finally swaps the two parts stored under keys 14838
 * and 14970. Toggle_siren flips a boolean on the object that holds the siren, using the same
 * resource key (15554) that names the siren audio effect.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using AudioPlayback;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using static ExtensionMethods.MyExtensions;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Reads the current value of the 15554 flag on the holder and writes back its negation, so
        /// each call alternates between true and false.
        /// </summary>
        public static void Toggle_siren(ObjectView siren)
        {
            DHObject sim = siren.Object.held_by;
            sim.BoolValue(Strings.ReadResourceString(15554), !sim.Bool(Strings.ReadResourceString(15554)));
        }

        public static void Ambulance_init(ObjectView car)
        {
            // The setting is treated as false when absent, so a car is only laid out on devices
            // where 7046 is explicitly enabled.
            if (!DeviceEnvironment.IsEnabledWithDefault(Strings.ReadResourceString(7046), false))
            {
                // Removing the view and returning skips all setup, including creating the siren
                // effect.
                car.RemoveFromSuperview();
                return;
            }

            // TempObject 14838 is only assigned in the part loop below, so a null value marks a
            // car whose parts have not yet been arranged.
            if (car.Object.TempObject(Strings.ReadResourceString(14838)) == null)
            { // First setup of this car
                Conversion.ObjectItem items = car.Object.ObjectValue(Strings.ReadResourceString(14852));
                // A marker means no list is stored yet, so a new ObjectList (constructed with 51)
                // replaces it and is written back under the same key; an existing list is emptied
                // instead.
                if (items is Attachments.ObjectMarker)
                {
                    items = new Collections2.ObjectList(51);
                    car.Object.ObjectValue(Strings.ReadResourceString(14852), items);
                }
                else
                {
                    ((Collections2.ObjectList)items).Clear();
                }

                // The test is strictly greater: a centre Y of 620 sets value 8220 to 1 and resets
                // the base scale to 1, while exactly 500 changes neither.
                if (car.Object.Center.Y > 500f)
                {
                    car.Object.ValueValue(Strings.ReadResourceString(8220), 1d);
                    car.SetUniformBaseScale(1f);
                }
            }

            // Siren sound starts muted
            AudioPlayer siren_sound = car.RoomView.GetOrCreateEffect(Strings.ReadResourceString(15554), true);
            // The effect is fetched or created under the same key that Toggle_siren flips, and its
            // volume is zeroed on every init, not only the first.
            siren_sound.Volume = 0f;

            ObjectView body = null;
            // Only direct subviews are searched for the body. If several match name 15568, the
            // last one found becomes body.
            foreach (ObjectView subview in car.GetSubviews())
            {
                if (subview == null)
                    continue;
                if (!IsEqualToString(subview.Object.Name, Strings.ReadResourceString(15568)))
                    continue;

                // X is half the car's width and Y is half the body's own height, so a car 480 wide
                // with a body 200 high centres the body at (240, 100).
                subview.Object.Center = new CCPoint(car.Object.Width / 2f, subview.Object.Height / 2f);
                body = subview;
                subview.SetLogicalPosition(subview.Object.Center);
                subview.SetUsesRenderTexture(true);
            }

            // The descendants are copied into a new list before iterating, because later branches
            // move parts under body with AddSubview, which changes the hierarchy being walked.
            foreach (ViewSprite node in new List<ViewSprite>(car.CollectDescendants()))
            {
                // Only ObjectView nodes carry an Object name to match, so other sprites are
                // skipped.
                if (!(node is ObjectView))
                    continue;
                ObjectView part = node as ObjectView;

                if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15600)))
                {
                    part.Object.Center = new CCPoint(360f, 260f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(14838), part);
                    part.SetUniformBaseScale(0.9f);
                    part.Presenter.Index = 190;
                    // This part and the 15636 part are re-parented into body, so they depend on
                    // body having been found above. The remaining parts stay where they are.
                    body.AddSubview(part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15636)))
                {
                    part.Object.Center = new CCPoint(405f, 215f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(14970), part);
                    part.SetUniformBaseScale(0.8f);
                    part.Presenter.Index = 170;
                    body.AddSubview(part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15672)))
                {
                    part.Object.Center = new CCPoint(210f, 167f);
                    part.SetLogicalPosition(part.Object.Center);
                    // A negative ScaleX mirrors the part horizontally while keeping the same 0.7
                    // size as ScaleY.
                    car.Object.TempObject(Strings.ReadResourceString(15718), part);
                    ((CCNode)part).ScaleY = 0.7f;
                    ((CCNode)part).ScaleX = -0.7f;
                    part.Presenter.Index = 170;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15728)))
                {
                    part.Object.Center = new CCPoint(222f, 160f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(15766), part);
                    // This part keeps its existing scale; only its position and Index are set.
                    part.Presenter.Index = 180;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15784)))
                {
                    part.Object.Center = new CCPoint(170f, 100f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(15138), part);
                    part.SetUniformBaseScale(0.85f);
                    part.Presenter.Index = 181;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15816)))
                {
                    part.Object.Center = new CCPoint(98f, 301f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(15182), part);
                    // The Index values fall into bands: 170–190 for the parts placed on the body,
                    // 800000, 800200, 800400 and 800800 for the rest. Parts sharing a band share
                    // the same Index.
                    part.Presenter.Index = 800000;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15854)))
                {
                    part.Object.Center = new CCPoint(440f, 305f);
                    part.SetLogicalPosition(part.Object.Center);
                    car.Object.TempObject(Strings.ReadResourceString(15224), part);
                    part.Presenter.Index = 800000;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15240)))
                {
                    // The 15240 part is positioned but not stored under any TempObject key, so
                    // later code cannot look it up on the car this way.
                    part.Object.Center = new CCPoint(65f, 127f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800000;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15262)))
                {
                    part.Object.Center = new CCPoint(375f, 120f);
                    // Only the position changes here; Index and scale stay as they were.
                    part.SetLogicalPosition(part.Object.Center);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15282)))
                {
                    part.Object.Center = new CCPoint(34f, 110f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800000;
                    car.Object.TempObject(Strings.ReadResourceString(15308), part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15892)))
                {
                    part.Object.Center = new CCPoint(375f, 41f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800200;
                    // From here on, several parts are stored under their own name string as the
                    // TempObject key, rather than under a separate key as above.
                    car.Object.TempObject(Strings.ReadResourceString(15892), part);
                    part.SetUniformBaseScale(1.5f);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15908)))
                {
                    part.Object.Center = new CCPoint(406f, 21f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800000;
                    car.Object.TempObject(Strings.ReadResourceString(15908), part);
                    part.SetUniformBaseScale(1.5f);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15924)))
                {
                    part.Object.Center = new CCPoint(128f, 41f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800000;
                    car.Object.TempObject(Strings.ReadResourceString(15924), part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15940)))
                {
                    part.Object.Center = new CCPoint(315f, 39f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800000;
                    car.Object.TempObject(Strings.ReadResourceString(15940), part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15956)))
                {
                    part.Object.Center = new CCPoint(410f, 60f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800400;
                    car.Object.TempObject(Strings.ReadResourceString(15956), part);
                    part.SetUniformBaseScale(0.8f);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15972)))
                {
                    part.Object.Center = new CCPoint(426f, 46f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800200;
                    car.Object.TempObject(Strings.ReadResourceString(15972), part);
                    part.SetUniformBaseScale(0.8f);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(15988)))
                {
                    part.Object.Center = new CCPoint(156f, 38f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800200;
                    car.Object.TempObject(Strings.ReadResourceString(15988), part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(16004)))
                {
                    part.Object.Center = new CCPoint(294f, 40f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800200;
                    car.Object.TempObject(Strings.ReadResourceString(16004), part);
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(16020)))
                {
                    part.Object.Center = new CCPoint(345f, 40f);
                    part.SetLogicalPosition(part.Object.Center);
                    // The 16020 and 16060 parts get the highest Index, 800800, but are not stored
                    // on the car.
                    part.Presenter.Index = 800800;
                }
                else if (IsEqualToString(part.Object.Name, Strings.ReadResourceString(16060)))
                {
                    part.Object.Center = new CCPoint(140f, 40f);
                    part.SetLogicalPosition(part.Object.Center);
                    part.Presenter.Index = 800800;
                }
            }

            // When the 13354 flag is false, layout ends here and the two stored parts keep the
            // positions given above.
            if (!car.Object.Bool(Strings.ReadResourceString(13354)))
                return;

            // Swap position, scale and draw order of the two stored parts
            ObjectView first = (ObjectView)car.Object.TempObject(Strings.ReadResourceString(14838));
            // Both reads rely on the parts named 15600 and 15636 having been found in the loop,
            // since only those branches store keys 14838 and 14970.
            ObjectView second = (ObjectView)car.Object.TempObject(Strings.ReadResourceString(14970));

            // The first part's Index, position and scale are saved before it is overwritten. The
            // Index goes through a float and is cast back to int when assigned.
            float z_order = first.Presenter.Index;
            CCPoint position = first.GetLogicalPosition();
            // Only the X base scale is read. This matches the uniform scaling set earlier for
            // these two parts.
            float scale = first.GetBaseScaleX();

            // With the values from the loop, first moves from (360, 260), scale 0.9, Index 190 to
            // (405, 215), scale 0.8, Index 170.
            first.SetLogicalPosition(second.GetLogicalPosition());
            first.SetUniformBaseScale(second.GetBaseScaleX());
            first.Presenter.Index = second.Presenter.Index;

            // Second receives the saved values, ending at (360, 260) with Index 190 and scale 0.9,
            // which completes the exchange.
            second.SetLogicalPosition(position);
            second.Presenter.Index = (int)z_order;
            second.SetUniformBaseScale(scale);
        }
    }
}
