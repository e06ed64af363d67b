/*
 * Handles the ice-cream interactions. Ic_scoop makes a new flavored scoop object and puts it in a
 * scooper's hold. Ic_fill_cone moves that scoop onto a cone once position, speed and capacity
 * checks pass. Ic_return_cone puts an empty cone back onto a holder. The test methods only check
 * object types, and Ic_put_straw_back starts a fade that returns a bag to its dispenser. Each
 * method returns a bool: false means the interaction is refused, and true means it was handled,
 * even when nothing was created.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Ic_scoop(ObjectView Object, ObjectView subject)
        {
            // Refuses when the scooper, converted into the subject's room view, is below Y 440, or
            // when its origin lies left of the subject. This limits scooping to one area.
            if ((Object.FindParentView().ComputeConvertedPoint(Object.GetLogicalPosition(), subject.RoomView).Y < 440))
                return false;
            if ((Object.ComputeConvertedPoint(new CCPoint(0, 0), subject).X < 0))
                return false;
            // A downward speed outside 1 to 4, or a scoop already held, ends the interaction as
            // handled without making a second scoop. For example, Vector_y 0 or 5 returns true
            // here.
            if ((Object.Object.Vector_y <= 0))
            {
                return true;
            }
            if ((Object.Object.Vector_y > 4))
            {
                return true;
            }
            if ((Object.GetSubviews().Count != 0))
            {
                return true;
            }
            // The flavor is read from the subject, stored on the new scoop and spliced into
            // several of its property strings, so each flavor gets its own names.
            string flavorKey = RedK47D6Q0EhlUjlpLq.ReadResourceString(30584);
            string flavor = subject.Object.String(flavorKey);
            Storage.PropertyBag parameters = new Storage.PropertyBag();
            parameters.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30552) + flavor, RedK47D6Q0EhlUjlpLq.ReadResourceString(14264));
            parameters.SetObjectForKey("player", RedK47D6Q0EhlUjlpLq.ReadResourceString(2658));
            parameters.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30604) + flavor + RedK47D6Q0EhlUjlpLq.ReadResourceString(30642), RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
            parameters.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(28892), RedK47D6Q0EhlUjlpLq.ReadResourceString(28922));
            parameters.SetValueForKey(Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(28950));
            parameters.SetValueForKey(Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(5826));
            parameters.SetValueForKey(Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(10746));
            parameters.SetValueForKey(Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(28110));
            parameters.SetValueForKey(Conversion.ObjectItem.ToNumberValue(-10L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5290));
            parameters.SetValueForKey(Conversion.ObjectItem.ToNumberValue(-10L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5296));
            // A nested bag holds one entry per scoop state. Each value joins the same prefix, the
            // flavor and a suffix, so "filled" and the other states select flavor-specific values.
            Storage.PropertyBag parameters_1 = new Storage.PropertyBag();
            parameters_1.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30604) + flavor + RedK47D6Q0EhlUjlpLq.ReadResourceString(11892), "filled");
            parameters_1.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30604) + flavor + RedK47D6Q0EhlUjlpLq.ReadResourceString(30682), RedK47D6Q0EhlUjlpLq.ReadResourceString(22636));
            parameters_1.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30604) + flavor + RedK47D6Q0EhlUjlpLq.ReadResourceString(30698), RedK47D6Q0EhlUjlpLq.ReadResourceString(22592));
            parameters_1.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30604) + flavor + RedK47D6Q0EhlUjlpLq.ReadResourceString(30714), RedK47D6Q0EhlUjlpLq.ReadResourceString(22060));
            parameters.SetObjectForKey(parameters_1, RedK47D6Q0EhlUjlpLq.ReadResourceString(29022));
            // A single-entry list adds an interaction record named "ic_scoop" to the new object's
            // definition.
            Storage.PropertyBag parameters_2 = new Storage.PropertyBag();
            parameters_2.SetObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(30730), RedK47D6Q0EhlUjlpLq.ReadResourceString(5868));
            parameters_2.SetObjectForKey("ic_scoop", RedK47D6Q0EhlUjlpLq.ReadResourceString(5978));
            parameters_2.SetValueForKey(Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(5902));
            Collections2.ObjectList list = new Collections2.ObjectList(1);
            list.Add(parameters_2);
            parameters.SetObjectForKey(list, RedK47D6Q0EhlUjlpLq.ReadResourceString(30740));
            // The object is added to the room model before its view is made and added to the room
            // view, so the view has a registered object to show.
            DHObject scoop_dho = new DHObject(parameters, Object.Object.Room);
            Object.Object.Room.AddObject(scoop_dho);
            scoop_dho.StringValue(flavorKey, flavor);
            ObjectView scoop = new ObjectView(scoop_dho);
            Object.RoomView.AddObjectView(scoop);
            // Places the scoop 4 units below the top of the scooper, given by Object.Height minus
            // 4 in the scooper's own coordinates, converted into room-view coordinates.
            scoop.SetLogicalPosition(Object.RoomView.ConvertPointFrom(new CCPoint(0, Object.Object.Height - 4), Object));
            // Ic_fill_cone and Ic_scoop_stop later find the scoop as the scooper's subview.
            Object.Hold(scoop, "Both");
            Object.UpdateImage();
            scoop.UpdatePosition();
            Object.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(29974), true);
            Object.RoomView.GetOrCreateEffect("play_sound", false);
            return true;
        }
        /// <summary>
        /// Sets "play_sound" only while the scooper still holds a scoop, and clears "destroying" in
        /// every case.
        /// </summary>
        public static bool Ic_scoop_stop(ObjectView Object)
        {
            if ((Object.GetSubviews().Count > 0))
            {
                Object.Object.BoolValue("play_sound", true);
            }
            Object.Object.BoolValue("destroying", false);
            return true;
        }
        /// <summary>
        /// The answer depends only on whether the first object is an "ic_cone".
        /// </summary>
        public static bool Ic_scoop_rest_test(DHObject Object, DHObject subject)
        {
            if ((Object.IsType("ic_cone")))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool Ic_scoop_rest(ObjectView Object, ObjectView subject)
        {
            if ((Object.Object.IsType("ic_cone")))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// When a player is passed as the cone, the player becomes the object that must touch the
        /// scoop, and the cone is taken to be the player's parent view.
        /// </summary>
        public static bool Ic_fill_cone(ObjectView cone, ObjectView scoop)
        {
            FlipScaleYAction flip = new FlipScaleYAction();
            flip.TargetView = scoop;
            ObjectView topper = cone;
            if ((cone.Object.IsType("player")))
            {
                if ((cone.FindParentView() != scoop))
                {
                    topper = cone;
                    cone = (ObjectView)cone.FindParentView();
                }
            }
            if ((!cone.Object.IsType("ic_cone")))
            {
                return false;
            }
            if ((!cone.GetTouchEnabled()))
            {
                return false;
            }
            if ((scoop.GetSubviews().Count == 0))
            {
                return false;
            }
            // Refuses when the cone already has more than 3 subviews, so it takes a fourth but not
            // a fifth.
            if ((cone.GetSubviews().Count > 3))
            {
                return false;
            }
            // The scooper must be moving at speed 80 or less and have a Vector_y of at least 1 for
            // the scoop to land.
            if ((scoop.Object.MovingSpeed() > 80))
            {
                return false;
            }
            if ((scoop.Object.Vector_y < 1))
            {
                return false;
            }
            ObjectView lastscoop = scoop.GetSubviews()[0] as ObjectView;
            // Both points are converted into the cone's room view before comparing. The cone must
            // not sit below the held scoop.
            if ((cone.FindParentView().ComputeConvertedPoint(cone.GetLogicalPosition(), cone.RoomView).Y < lastscoop.FindParentView().ComputeConvertedPoint(lastscoop.GetLogicalPosition(), cone.RoomView).Y))
            {
                return false;
            }
            if ((!lastscoop.IntersectsWith(topper)))
            {
                return false;
            }
            // The cone must have no state set, so a cone in any other state refuses the scoop.
            if ((!ExtensionMethods.MyExtensions.IsEqualToString(cone.Object.State, "")))
            {
                return false;
            }
            // Drops the scoop, then puts it back at its stored Center before the cone holds it in
            // the "ic_cone" slot. It is then marked "filled" so its image changes.
            scoop.Drop(lastscoop);
            lastscoop.SetLogicalPosition(lastscoop.Object.Center);
            cone.Hold(lastscoop, "ic_cone");
            lastscoop.Object.State = "filled";
            lastscoop.UpdateImage();
            // Runs a 0.1-second QuadOut animation that flips the scooper's vertical scale.
            Effects2.ViewSprite.RunAnimationCore(0.1, 0, Easing.EaseType.QuadOut, flip.FlipScaleY, flip.StartFlipAnimation);
            // If the cone sits on an "ic_scoop" holder, that holder is flagged for a fetcher
            // update after gaining a scoop.
            DHObject holder = cone.Object.GetHolderOfType("ic_scoop");
            if ((holder != null))
            {
                holder.NeedsFetcherUpdate = true;
            }
            scoop.Object.BoolValue("play_sound", false);
            return true;
        }
        public static bool Ic_return_cone(ObjectView cone, ObjectView holder)
        {
            // Only the last object placed on the holder in the "ic_scoop" slot is checked for a
            // cone already resting on it.
            Collections2.ObjectList objects = holder.Object.GetObjectsOn("ic_scoop") as Collections2.ObjectList;
            DHObject holder2 = null;
            if ((objects != null))
            {
                if ((objects.Count > 0))
                {
                    holder2 = objects[(objects.Count - 1)] as DHObject;
                }
            }
            if ((!cone.Object.IsType("ic_cone")))
            {
                return false;
            }
            if ((holder2 != null))
            {
                if (((holder2.GetObjectsOn("ic_cone") as Collections2.ObjectList).Count > 0))
                {
                    return false;
                }
            }
            if (((ExtensionMethods.MyExtensions.IsEqualToString(cone.Object.State, "")) == false))
            {
                return false;
            }
            holder.Hold(cone, "ic_scoop");
            Holders.Coneholder(cone);
            // Center is taken from the logical position after Holders.Coneholder has run, so later
            // reads of Center get the held placement.
            cone.Object.Center = cone.GetLogicalPosition();
            return true;
        }
        public static bool Ic_put_straw_back(ObjectView bag, ObjectView dispenser)
        {
            DelayedFadeAction fade = new DelayedFadeAction();
            fade.FadeView = bag;
            fade.SourceView = dispenser;
            // Sets the position state to "top" and redraws before the 0.3-second fade, which then
            // runs RunFade and, when it finishes, OnDone.
            bag.Object.Position_state = "top";
            bag.UpdateImage();
            Effects2.ViewSprite.RunAnimationCore(0.3, 0, Easing.EaseType.Out, fade.RunFade, fade.OnDone);
            return true;
        }
        public static bool Cs_put_in_bag_test(DHObject item, DHObject bag)
        {
            if ((!item.IsType("straw")))
            {
                return false;
            }
            // Only straws are accepted. A bag held by a "hottdogcanvas" refuses them, and a bag
            // that is not held accepts them.
            if (((bag.Held == true) && (bag.Held_by.IsType("hottdogcanvas"))))
            {
                return false;
            }
            return true;
        }
    }
}
