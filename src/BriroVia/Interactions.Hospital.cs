/*
 * Each method here decides what happens when one object is released onto or hovers over another in
 * the hospital scenes, such as putting people in beds, fitting masks, injecting, hanging items on
 * hooks, or filling trays, baskets and coffee machines. The ObjectView methods return true when
 * they accept the pair and change state: they reparent with Hold or Drop, set Position_state or
 * State, then refresh with UpdateImage or UpdatePosition. The methods ending in _test take bare
 * DHObjects and only answer whether a placement is allowed. The PersonHoverOn flag, set by the
 * hover methods, gates both bed placements.
 */
using CocosSharp;
using Microsoft.Xna.Framework;
using System;
using ExtensionMethods;
using Collections2;
using Conversion;
using AppUtilities;
using App.Sync;
using DelayedCallbacks;
using Effects2;
using Storage;

namespace BriroVia
{
    partial class Interactions
    {

        // ============================================================================
        // ============================================================================
        // ============================================================================

        public static bool Hospital_room_bed_hover (ObjectView person, ObjectView bed)
        {

            CCPoint person_hand_position;

            HoverInteraction hover = new HoverInteraction ();
            hover.Target = person;

            if (hover.Target.Object.Held)
                return false;

            // The person's logical position is converted into the bed's coordinate space, so it
            // can be tested against the bed's content bounds below.
            person_hand_position = bed.ConvertPointFrom (hover.Target.GetLogicalPosition (), hover.Target.FindParentView ());

            if (!CGRect.ContainsPoint (bed.GetContentBounds (), person_hand_position))
                return false;

            // Setting this flag is what lets Put_in_hospital_bed and Put_in_hospital_room_bed
            // accept the person afterwards; Hospital_room_bed_hover_stop clears it.
            hover.Target.Object.BoolValue ("PersonHoverOn", true);

            // A doctor still counts as hovering but returns before the 0.3 second hover animation
            // runs.
            if (hover.Target.Object.PersonType.IsEqualToString ("Doctor"))
                return true;

            ViewSprite.RunAnimation (0.3, new Action (hover.Animate));

            return true;

        }



        public static void Hospital_room_bed_hover_stop (ObjectView person)
        {

            // Only a person who is still moving gets the 1.1 base scale back.
            if (person.Object.Moving)
                person.SetUniformBaseScale (1.1f);

            person.Object.BoolValue ("PersonHoverOn", false);

        }



        public static bool Mask (ObjectView person, ObjectView mask)
        {

            CCPoint mask_position;
            CGRect mask_node;

            if (person.Object.PersonType.IsEqualToString ("Doctor"))
                return false;

            if (person.Object.IsType ("PatientAwake"))
                return false;

            // The mask is accepted only when its position, in the person's space, is within 40
            // units horizontally and 20 vertically of the centre of the person's MaskNode
            // rectangle.
            mask_position = person.ConvertPointFrom (mask.GetLogicalPosition (), mask.FindParentView ());
            mask_node = person.Object.GetRectFor ("MaskNode").GetRect ();

            if (Math.Abs (CGRect.GetMidY (mask_node) - mask_position.Y) > 20)
                return false;

            if (Math.Abs (CGRect.GetMidX (mask_node) - mask_position.X) > 40)
                return false;

            mask.Object.Position_state = "OnFace";
            mask.UpdateImage ();

            person.Hold (mask, "MaskNode");
            mask.Object.Position_state = "OnFace";

            mask.UpdatePosition ();

            return true;

        }



        public static bool Oxygen_mask (ObjectView person, ObjectView mask)
        {

            CCPoint mask_position = person.ConvertPointFrom (mask.GetLogicalPosition (), mask.FindParentView ());

            // For a person 100 wide, X must lie between 40 and 60, and Y must lie between 20 and
            // 90.
            if (mask_position.X < person.Object.Width / 2 - 10)
                return false;

            if (mask_position.X > person.Object.Width / 2 + 10)
                return false;

            if (mask_position.Y > 90)
                return false;

            if (mask_position.Y < 20)
                return false;

            person.Hold (mask, "MaskNode");

            mask.Object.Position_state = "OnFace";

            mask.UpdateImage ();
            mask.UpdatePosition ();

            return true;

        }



        public static bool Put_file_on_bed (ObjectView file, ObjectView bed)
        {

            bed.Hold (file, "FileOnBed");
            file.PlayDropSound ();

            return true;

        }



        public static bool Put_in_hospital_bed (ObjectView person, ObjectView bed)
        {

            if (!person.Object.Bool ("PersonHoverOn"))
                return false;

            // Only the first object in the PersonOnBed slot is checked; any current occupant is
            // dropped and shifted 50 units right to make room.
            DHObject bed_object = ((ObjectList) bed.Object.GetObjectsOn ("PersonOnBed"))[0] as DHObject;

            if (bed_object != null)
            {
                ObjectView bed_object_view = bed.FindObjectView (bed_object);
                bed.Drop (bed_object_view);
                bed_object_view.Object.Center = new CCPoint (bed_object_view.Object.Center.X + 50, bed_object_view.Object.Center.Y);
            }

            bed.Hold (person, "PersonOnBed");

            // For a nonnegative random value the speed falls between 45 and 64; for example, 107
            // gives 107 % 20 = 7, plus 45 = 52.
            bed.Object.ValueValue ("PersonOnBedAnimationSpeed", AppHelper.NextRandomValue () % 20 + 45);

            return true;

        }



        public static bool Put_in_hospital_room_bed (ObjectView person, ObjectView bed)
        {

            if (!person.Object.Bool ("PersonHoverOn"))
                return false;

            DHObject bed_object = ((ObjectList) bed.Object.GetObjectsOn ("PersonOnBed"))[0] as DHObject;

            if (bed_object != null)
            {
                ObjectView bed_object_view = bed.FindObjectView (bed_object);
                bed.Drop (bed_object_view);
                bed_object_view.Object.Center = new CCPoint (bed_object_view.Object.Center.X + 50, bed_object_view.Object.Center.Y);
            }

            bed.Hold (person, "PersonOnBed");

            bed.Object.ValueValue ("PersonOnBedAnimationSpeed", AppHelper.NextRandomValue () % 20 + 45);

            return true;

        }



        public static bool Hold_patient_file (ObjectView file, ObjectView holder)
        {

            // A holder takes at most one patient file; a second file is refused.
            if (holder.Object.GetObjectOn ("PatientFile") != null)
                return false;

            holder.Hold (file, "PatientFile");

            file.PlayDropSound ();

            return true;

        }



        public static bool Stamp_prescription (ObjectView paper, ObjectView stamp)
        {

            // Stamping works only on paper with an empty Position_state and a stamp whose Vector_y
            // is at least 5.
            if (!paper.Object.Position_state.IsEqualToString (""))
                return false;

            if (stamp.Object.Vector_y < 5)
                return false;

            stamp.RoomView.GetOrCreateEffect ("StampOnPaperEnd", true);
            paper.Object.State = "StampOnPaperEnd";

            paper.UpdateImage ();

            return true;

        }



        public static bool Inject (ObjectView person, ObjectView syringe)
        {

            CCPoint patch_position;
            int i;

            if (!syringe.Object.State.IsEqualToString (""))
                return false;

            // The point (0, syringe height) in the syringe's own space is mapped into the person,
            // giving the spot tested against the person's opaque pixels.
            patch_position = person.ConvertPointFrom (new CCPoint (0, syringe.Object.Height), syringe);

            // Moving at speed 100 or more, or leaving the person's opaque area, resets the Grade
            // counter to 0.
            if (syringe.Object.MovingSpeed () >= 100 || person.IsTransparentAtXAndY ((int) patch_position.X, (int) patch_position.Y))
            {
                syringe.Object.ValueValue ("Grade", 0);
                return false;
            }

            i = (int) syringe.Object.Value ("Grade");
            i ++;

            // Each accepted call raises Grade by one. Starting from 0, fifty calls store 1 to 50,
            // and the next call (i = 51) switches the syringe to BackToOrigin without storing 51.
            if (i <= 50)
            {
                syringe.Object.ValueValue ("Grade", i);
                return true;
            }

            syringe.Object.State = "BackToOrigin";

            syringe.UpdateImage ();
            return true;

        }



        public static bool Hold_balloon (ObjectView file, ObjectView bed)
        {

            bed.Hold (file, "FileOnBed");

            // The held item's centre Y is set to half the bed's height.
            file.Object.Center = new CCPoint (file.Object.Center.X, bed.Object.Height / 2 - 0);

            return true;

        }



        public static bool Put_baby_in_crib (ObjectView person, ObjectView bed)
        {

            DHObject bed_object;

            // The crib accepts only a person whose PersonType is "Doctor", and only while that
            // person's position lies inside the crib frame converted to room coordinates.
            if (!person.Object.PersonType.IsEqualToString ("Doctor"))
                return false;

            if (!CGRect.ContainsPoint (bed.RoomView.ConvertRect (bed.GetFrameRect (), bed.FindParentView ()), person.GetLogicalPosition ()))
                return false;

            bed_object = ((ObjectList) bed.Object.GetObjectsOn ("PersonOnBed"))[0] as DHObject;

            if (bed_object != null)
            {
                ObjectView bed_object_view;

                bed_object_view = bed.FindObjectView (bed_object);
                // The previous occupant's Position_state is cleared before dropping, so it no
                // longer keeps the BabyInCrib state.
                bed_object_view.Object.Position_state = "";
                bed.Drop (bed_object_view);
                bed_object_view.Object.Center = new CCPoint (bed_object_view.Object.Center.X + 50, bed_object_view.Object.Center.Y);
            }

            bed.Hold (person, "PersonOnBed");
            person.Object.Position_state = "BabyInCrib";
            person.UpdateImage ();

            return true;

        }



        public static bool Hang_on_hook (ObjectView Object, ObjectView hook)
        {

            ObjectList already_on_hook;

            // Only Role or Hook objects can hang, and each kind has its own place on the hook.
            if (!Object.Object.IsType ("Role") && !Object.Object.IsType ("Hook"))
                return false;

            already_on_hook = hook.Object.GetObjectsOn ("Hook") as ObjectList;

            if (already_on_hook != null && already_on_hook.Count > 0)
            {

                foreach (ObjectItem item_on_hook in already_on_hook)
                {

                    DHObject Role_on_Hook = item_on_hook as DHObject;

                    if (Role_on_Hook == null)
                        continue;

                    // Only an item of the same kind as the incoming one is displaced; an item of
                    // the other kind stays on the hook.
                    bool same_type = (Role_on_Hook.IsType ("Hook") && Object.Object.IsType ("Hook"))
                                     || (Role_on_Hook.IsType ("Role") && Object.Object.IsType ("Role"));

                    if (!same_type)
                        continue;

                    ObjectView view = hook.FindObjectView (Role_on_Hook);

                    // The item's position is converted to room coordinates before Drop, so it
                    // stays where it was on screen, and it is then placed at the lowest z for that
                    // spot.
                    view.SetLogicalPosition (view.RoomView.ConvertPointFrom (view.GetLogicalPosition (), view.FindParentView ()));

                    hook.Drop (view);

                    view.Object.PlaceAtMinz (view.GetLogicalPosition (), 0);
                    view.UpdatePosition ();

                }

            }

            hook.Hold (Object, "Hook");

            // Every successful hang creates or fetches the InfusionLeak effect in the room.
            hook.RoomView.GetOrCreateEffect ("InfusionLeak", false);

            return true;

        }



        public static bool Hospital_bed_tray_place_test (DHObject item, DHObject bag)
        {

            // A bed tray cannot be placed inside another bed tray; everything else is allowed.
            if (item.IsType ("BedTray"))
                return false;

            return true;

        }



        public static bool Hospital_bed_tray_place (ObjectView item, ObjectView bag)
        {

            // Horizontal velocity is zeroed so the item does not keep sliding once it is in the
            // bag.
            item.Object.Vector_x = 0;

            bag.Hold (item, "Bag");

            item.Object.Position_state = "";

            item.UpdateImage ();
            item.PlayDropSound ();

            // The centre Y is -height/2 + 35 + BagOffset. For example, height 40 and offset 0 give
            // -20 + 35 = 15.
            item.Object.Center = new CCPoint (item.Object.Center.X, - item.Object.Height / 2 + 35 + item.Object.Value ("BagOffset"));

            item.UpdatePosition ();

            return true;

        }



        public static bool Hospital_place_in_basket_test (DHObject fruit, DHObject basket)
        {

            // A fruit fits only the basket whose FruitName string equals the fruit's Name.
            if (fruit.Name.IsEqualToString (basket.String ("FruitName")))
                return true;

            return false;

        }



        public static bool Hospital_place_in_basket (ObjectView fruit, ObjectView basket)
        {

            if (!fruit.Object.Name.IsEqualToString (basket.Object.String ("FruitName")))
                return false;

            // The fruit is moved to the basket's top edge, drawn one elevation below the basket,
            // shrunk to 0.85, and destroyed 0.25 seconds later.
            fruit.Object.Center = new CCPoint (basket.GetLogicalPosition ().X, basket.GetLogicalPosition ().Y - basket.Object.Height / 2);

            fruit.Object.SurfaceElevation = basket.Object.SurfaceElevation - 1;

            fruit.SetUniformBaseScale (0.85f);

            fruit.PlayDropSound ();

            new DelayedCallback<ObjectView> (fruit.Destroy, 0.25f);

            return true;

        }



        public static bool Hold_coffee_vend_cup (ObjectView cup, ObjectView vend)
        {

            DHObject cup_on_vend;

            // Two cup types are accepted, and the machine holds only one cup at a time in its
            // Coffee slot.
            if (!cup.Object.IsType ("CoffeeCup") && !cup.Object.IsType (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (24194)))
                return false;

            cup_on_vend = vend.Object.GetObjectOn ("Coffee") as DHObject;

            if (cup_on_vend != null)
                return false;

            vend.Hold (cup, "Coffee");

            if (cup.Object.IsType (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (24194)))
            {
                // The second cup type sits 4 units higher, and its logical position is synced with
                // the new centre.
                cup.Object.Center = new CCPoint (cup.Object.Center.X, cup.Object.Center.Y + 4);
                cup.SetLogicalPosition (cup.Object.Center);
            }

            cup.PlayDropSound ();

            return true;

        }



        public static bool Return_tray (ObjectView tray, ObjectView holder)
        {

            if (!tray.Object.IsType ("Tray"))
                return false;

            holder.Hold (tray, "RestorationCabinetInside");

            tray.PlayDropSound ();
            // After Hold, the tray's stored centre is refreshed from its logical position.
            tray.Object.Center = tray.GetLogicalPosition ();

            return true;

        }

        // ============================================================================

        public static bool Sit_in_ride_test (DHObject person, DHObject surface)
        {

            bool status = false;

            // The ride's device object is looked up through the surface's DeviceName string.
            DHObject device = DeviceEnvironment.GetCachedObject2 (surface.String ("DeviceName"));

            status = true;

            PropertyBag device_plist;

            // A device without PlistInfo lets any person sit.
            if ((device_plist = (PropertyBag) device.ObjectValue ("PlistInfo")) == null)
                return status;

            // When PlistInfo is present, the person's PersonType is used as a key, and that
            // entry's boolean decides.
            status = device_plist.ObjectForKey (person.PersonType).BoolValue ();

            return status;

        }

    }
}
