/*
 * Interaction handlers that lay people on ambulance and X-ray beds, put them to sleep, wake them,
 * hang umbrellas and mark a tube as used. The view handlers take the acting view and its target,
 * and their bool result reports whether the interaction was accepted; the two *_test methods run
 * the same kind of check on bare DHObject models. Every handler keeps its state in the object's
 * Position_state string and calls UpdateImage after changing it. The bed handlers share one
 * sequence: evict the first object already on the bed, Hold the person, set the pose and Center,
 * hide the person's subviews and raise Presenter.Index.
 */
using System.Collections.Generic;
using System.Linq;
using AppUtilities;
using Behaviors;
using CocosSharp;
using Collections2;
using Effects2;
using ExtensionMethods;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Lie_in_ambulance(ObjectView person, ObjectView bed)
        {
            // The person's logical position is converted from its parent's space into the bed's
            // space, so the drop point, not the person's frame, decides whether the bed was hit.
            if (!CGRect.ContainsPoint(bed.GetContentBounds(), bed.ConvertPointFrom(person.GetLogicalPosition(), person.GetParentView())))
            {
                return false;
            }
            if (person.Object.IsType(k.pet))
            {
                return false;
            }
            // Only the first object found under k.bed is evicted; if the result is not an
            // ObjectList, nothing is evicted.
            var onBed = bed.Object.GetObjectsOn(k.bed) as ObjectList;
            if (onBed != null && onBed.Count > 0)
            {
                var box = onBed[0] as DHObject;
                var boxView = bed.FindObjectView(box);
                bed.Drop(boxView);
                // For a non-negative random value X lands in 500..699, so a random value of 1234
                // gives 534. A box of height 100 gets Y = 720 - 50 = 670.
                CCPoint bedPoint = new CCPoint(500 + AppHelper.NextRandomValue() % 200, 720 - box.Height / 2);
                box.Center = bedPoint;
                boxView.SetLogicalPosition(box.Center);
                // Makes the evicted object's subviews visible again, undoing the hiding done when
                // it was laid down.
                foreach (var x in boxView.GetSubviews())
                {
                    x.SetNormalizedOpacity(1.0f);
                }
            }
            // Holding under k.bed lets the GetObjectsOn(k.bed) lookup above find this person, so
            // the next person dropped on the bed evicts them.
            bed.Hold(person, k.bed);
            person.Object.Position_state = k.Lie;
            person.Object.Drop_position_state = "";
            if (person.Object.PersonType.IsEqualToString(k.Patient))
            {
                // A patient's k.Lie is overwritten with k.Sleep before UpdateImage, so the image
                // follows the final state.
                person.Object.Position_state = k.Sleep;
                person.UpdateImage();
                // For width 60 and height 100 this gives Center (18, 55). The other branch would
                // give (-2, 70).
                person.Object.Center = new CCPoint(person.Object.Width / 2 - 12, 105 - person.Object.Height / 2);
            }
            else
            {
                person.UpdateImage();
                person.Object.Center = new CCPoint(person.Object.Width / 2 - 32, 120 - person.Object.Height / 2);
            }
            // Copies the model's new Center into the view. Without this the view would stay where
            // it was dropped.
            person.SetLogicalPosition(person.Object.Center);
            person.SetUniformBaseScale(1.0f);

            // Hides every subview while lying down. Wakeup and the eviction step make them visible
            // again.
            foreach (var x in person.GetSubviews())
            {
                x.SetNormalizedOpacity(0.0f);
            }
            person.Presenter.Index = 10;
            return true;
        }
        public static bool Return_umbrella(ObjectView umbrella, ObjectView holder)
        {
            if (!umbrella.Object.IsType(k.Umbrella))
            {
                return false;
            }
            // A drop is accepted only when the umbrella's Y is not greater than the holder's Y;
            // equal Y values pass.
            if (umbrella.GetLogicalPosition().Y > holder.GetLogicalPosition().Y)
            {
                return false;
            }
            holder.Hold(umbrella, k.Umbrella_holder);
            return true;
        }
        public static bool Lie_on_xray_bed(ObjectView person, ObjectView subject)
        {
            if (person.Object.IsType(k.pet))
            {
                return false;
            }
            // This test uses the person's raw logical position against the subject's frame, with
            // no coordinate conversion.
            if (!CGRect.ContainsPoint(subject.GetFrameRect(), person.GetLogicalPosition()))
            {
                return false;
            }
            // The bed is found by name in the room, so the subject that was hit can be a different
            // view from the bed that receives the person.
            var xrayBed = subject.RoomView.FindObjectViewByName(k.X_ray_bed);
            var onXRay = xrayBed.Object.GetObjectsOn(k.xraybed) as ObjectList;
            if (onXRay != null && onXRay.Count > 0)
            {
                var box = onXRay[0] as DHObject;
                var boxView = xrayBed.FindObjectView(box);
                xrayBed.Drop(boxView);
                CCPoint xrayPoint = new CCPoint(500 + AppHelper.NextRandomValue() % 200, 720 - box.Height / 2);
                box.Center = xrayPoint;
                boxView.SetLogicalPosition(box.Center);
                foreach (var j in boxView.GetSubviews())
                {
                    j.SetNormalizedOpacity(1.0f);
                }
            }
            // The key matches the GetObjectsOn(k.xraybed) lookup, so this person is evicted by the
            // next one laid here.
            xrayBed.Hold(person, k.xraybed);
            person.Object.Drop_position_state = "";
            if (person.Object.PersonType.IsEqualToString(k.Patient))
            {
                person.Object.Position_state = k.Sleep;
                person.UpdateImage();

                // For width 60, height 100 and bed height 200 this gives Center (110, 75).
                person.Object.Center = new CCPoint(person.Object.Width / 2 + 80, xrayBed.Object.Height - person.Object.Height / 2 - 25);
            }
            else
            {
                person.Object.Position_state = k.Lie;
                person.UpdateImage();
                person.Object.Center = new CCPoint(person.Object.Width / 2 + 22, xrayBed.Object.Height - person.Object.Height / 2);
            }

            person.UpdateImage();
            person.SetLogicalPosition(person.Object.Center);
            foreach (var j in person.GetSubviews())
            {
                j.SetNormalizedOpacity(0.0f);
            }
            person.Presenter.Index = 10;
            return true;
        }
        public static bool No_sleep_test(DHObject Object, DHObject subject)
        {
            // Only an exact k.Not_Sleep state rejects. Any other state, including an empty one,
            // passes.
            if (Object.Position_state.IsEqualToString(k.Not_Sleep))
            {
                return false;
            }
            return true;
        }
        public static bool No_sleep(ObjectView Object, ObjectView subject)
        {
            return true;
        }
        public static bool Sleep_only_test(DHObject Object, DHObject subject)
        {
            // Passes only objects of type k.anesthesiabed whose Position_state is non-empty.
            if (Object.IsType(k.anesthesiabed))
            {
                if (Object.Position_state.IsEqualToString(""))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        public static bool Sleep_only(ObjectView Object, ObjectView subject)
        {
            return Sleep(Object, subject);
        }
        /// <summary>
        /// Every path returns true. The three early returns leave the object untouched: not
        /// k.anesthesiabed, already k.Sleep, or a nurse or doctor at the anesthesia machine.
        /// </summary>
        public static bool Sleep(ObjectView Object, ObjectView subject)
        {
            // Records whether any item was detached, so the update and redraw below run once
            // rather than per item.
            bool indexPath = false;
            if (!Object.Object.IsType(k.anesthesiabed))
            {
                return true;
            }
            if (Object.Object.Position_state.IsEqualToString(k.Sleep))
            {
                return true;
            }
            if (subject.Object.Name.IsEqualToString(k.Anesthesia_Machine))
            {
                if (Object.Object.PersonType.IsEqualToString(k.Nurse) || Object.Object.PersonType.IsEqualToString(k.Doctor))
                {
                    return true;
                }
            }
            foreach (var itemView in Object.GetSubviews())
            {
                itemView.SetNormalizedOpacity(1.0f);
            }
            // The loop runs over a copy of the subview list because Drop removes children while
            // the loop is running.
            foreach (var view in new List<ViewSprite>(Object.GetSubviews()))
            {
                var itemView = view as ObjectView;
                if (itemView == null)
                {
                    continue;
                }
                // Oxygen filters stay attached to the sleeper; every other object subview is
                // detached.
                if (itemView.Object.IsType(k.oxygenfilter))
                {
                    continue;
                }
                // The item's position is converted into room space before Drop, so it keeps its
                // place on screen after leaving its parent.
                itemView.SetLogicalPosition(subject.RoomView.ConvertPointFrom(itemView.GetLogicalPosition(), itemView.GetParentView()));
                Object.Drop(itemView);

                // The item keeps its X but takes the sleeper's Y.
                itemView.Object.PlaceAt(new CCPoint(itemView.GetLogicalPosition().X, Object.GetLogicalPosition().Y));
                itemView.UpdatePosition();
                itemView.UpdateImage();
                // Draw order example: SurfaceElevation 0.5 and an oxygenfilter_pos value of 3 give
                // 0.5*200+3 = 103.
                itemView.Presenter.Index = (int)(itemView.Object.SurfaceElevation * 200 + itemView.Object.Value(k.oxygenfilter_pos));

                indexPath = true;
            }
            if (indexPath)
            {
                Object.Object.Updated();
                Object.Object.NeedsFetcherUpdate = true;
                ObjectPager.Instance.RequestRedraw();
            }
            Object.Object.Position_state = k.Sleep;
            Object.UpdateImage();
            if (subject.Object.Name.IsEqualToString(k.Anesthesia_Machine))
            {
                // Beside the anesthesia machine the sleeper is moved to 15 units right of the
                // machine's X, and its Y does not change.
                Object.Object.Center = new CCPoint(subject.GetLogicalPosition().X + 15f, Object.GetLogicalPosition().Y);
            }
            if (Object.Object.IsType(k.pet))
            {
                // Copies the subject's k.anesthesiabed_oxygenfilter_is value into the object's
                // k.anesthesiabed_oxygenfilter_ison. This runs only for objects that are both
                // k.anesthesiabed and k.pet.
                Object.Object.ValueValue(k.anesthesiabed_oxygenfilter_ison, (double)subject.Object.Value(k.anesthesiabed_oxygenfilter_is));
            }
            return true;
        }
        /// <summary>
        /// Does the same state change and machine placement as the end of Sleep for k.pet objects,
        /// but detaches no items. It returns true even when it skips.
        /// </summary>
        public static bool Petsleep(ObjectView Object, ObjectView subject)
        {
            if (!Object.Object.IsType(k.pet))
            {
                return true;
            }
            if (Object.Object.Position_state.IsEqualToString(k.Sleep))
            {
                return true;
            }
            Object.Object.Position_state = k.Sleep;
            Object.UpdateImage();

            if (subject.Object.Name.IsEqualToString(k.Anesthesia_Machine))
            {
                Object.Object.Center = new CCPoint(subject.GetLogicalPosition().X + 15f, Object.GetLogicalPosition().Y);
            }
            return true;
        }
        public static bool Liedown(ObjectView Object, ObjectView subject)
        {
            // Unlike Sleep, this returns false when it skips: the name is neither k.Patient_Bed
            // nor k.Doctor_Bed, or the object is already asleep.
            if (!Object.Object.Name.IsEqualToString(k.Patient_Bed))
            {
                if (!Object.Object.Name.IsEqualToString(k.Doctor_Bed))
                {
                    return false;
                }
            }

            if (Object.Object.Position_state.IsEqualToString(k.Sleep))
            {
                return false;
            }
            // Vector_x is zeroed before the object switches to k.Sleep.
            Object.Object.Vector_x = 0.0f;
            Object.Object.Position_state = k.Sleep;
            Object.UpdateImage();
            return true;
        }
        public static bool Wakeup(ObjectView Object, ObjectView subject)
        {
            // Contains rather than equality, so any state whose text includes k.Sleep wakes. The
            // method returns true whether or not it woke anything.
            if (Object.Object.Position_state.Contains(k.Sleep))
            {
                Object.Object.Position_state = k.Wakeup;
                Object.Object.Drop_position_state = "";
                Object.UpdateImage();
                foreach (var itemView in Object.GetSubviews())
                {
                    itemView.SetNormalizedOpacity(1.0f);
                }
            }
            return true;
        }
        public static bool Put_in_tube(ObjectView Object, ObjectView subject)
        {
            // The tube stays k.Occupied until Put_in_tube_stop resets its state to empty. The
            // sound is played on the acting object, not on the tube.
            subject.Object.Position_state = k.Occupied;

            subject.UpdateImage();
            Object.PlaySound();
            return true;
        }
        public static void Put_in_tube_stop(ObjectView subject)
        {
            subject.Object.Position_state = "";

            subject.UpdateImage();
        }
    }
}
