/*
 * Interaction handlers for object views. Each takes the acting view and usually a target view,
 * checks positions, flags and state strings, then changes object state, opacity or particle
 * emitters. Each returns true when it acted, except the stop handler for pouring, which returns
 * nothing. Pour and stop share the target's "Particle_running" flag, so the tilt animation starts
 * once per pour and is cleared when pouring ends. The hover and hover-stop pairs set and restore
 * the same Position_state and Drop_position_state fields.
 */
using System;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Storage;
using c = ExtensionMethods.MyExtensions;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class Interactions
    {
        /// <summary>
        /// Breaks an egg into a pan. If the pan is empty, it spawns a new contained object;
        /// otherwise it changes the state of what the pan already holds. The result is the egg's
        /// Moving flag, so an egg that was not moving is still broken but the call reports false.
        /// </summary>
        public static bool Break_egg(ObjectView pan, ObjectView egg)
        {
            // Only allow this interaction if the egg hasn't been already broken.
            if (!egg.Object.State.IsEqualToString(""))
            {
                return false;
            }

            // A moving egg only counts when Vector_y is at least 10 and Vector_x is at most 10: (x
            // 4, y 12) passes, while (x 4, y 8) and (x 15, y 12) are rejected.
            if (egg.Object.Moving)
            {
                if (egg.Object.Vector_y < 10)
                {
                    return false;
                }
                if (egg.Object.Vector_x > 10)
                {
                    return false;
                }
            }

            // If the pan is holding something, get it.
            ObjectView contains = null;
            // Only the first subview is treated as the pan's contents. If it is already in the
            // target state, breaking again would change nothing, so the call is refused before the
            // egg is touched.
            if (pan.GetSubviews().Count > 0)
            {
                contains = (ObjectView) pan.GetSubviews()[0];
                if (contains.Object.State.IsEqualToString(StringResources.ReadResourceString(28762)))
                {
                    return false;
                }
            }

            // The egg is flagged and re-stated before either branch runs, so both the spawn path
            // and the existing-contents path leave it broken.
            egg.Object.BoolValue(StringResources.ReadResourceString(17426), true);
            egg.Object.State = StringResources.ReadResourceString(17446);
            egg.UpdateImage();

            if (contains == null)
            {
                HeldObjectState held = new HeldObjectState();
                pan.StopBackgroundSound();

                pan.Object.StringValue(StringResources.ReadResourceString(13860), StringResources.ReadResourceString(28790));

                // The property bag describes the new object's keys, flags and starting position,
                // which DHObject is constructed from below.
                PropertyBag pContainedEgg = new PropertyBag();
                c.SetObjectForKey(pContainedEgg, StringResources.ReadResourceString(28816), StringResources.ReadResourceString(14264));
                c.SetObjectForKey(pContainedEgg, StringResources.ReadResourceString(28838), StringResources.ReadResourceString(2658));
                c.SetObjectForKey(pContainedEgg, StringResources.ReadResourceString(28862), StringResources.ReadResourceString(5206));
                c.SetObjectForKey(pContainedEgg, StringResources.ReadResourceString(28892), StringResources.ReadResourceString(28922));
                c.SetObjectForKey(pContainedEgg, StringResources.ReadResourceString(28936), StringResources.ReadResourceString(22636));
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToNumberValue(1L), StringResources.ReadResourceString(22608));
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToBoolValue(true), StringResources.ReadResourceString(5826));
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToBoolValue(true), StringResources.ReadResourceString(28950));
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToBoolValue(true), StringResources.ReadResourceString(10746));
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToBoolValue(true), StringResources.ReadResourceString(28110));
                // Set the position to be where the original egg was.
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToDoubleObject(egg.GetLogicalPosition().X), "X");
                c.SetValueForKey(pContainedEgg, Conversion.ObjectItem.ToDoubleObject(egg.GetLogicalPosition().Y), "Y");

                // The nested bag is stored under its own key inside the outer bag, so the new
                // object carries it as a sub-dictionary.
                PropertyBag innerBag = new PropertyBag();
                c.SetObjectForKey(innerBag, StringResources.ReadResourceString(28978), StringResources.ReadResourceString(28762));
                c.SetObjectForKey(pContainedEgg, innerBag, StringResources.ReadResourceString(29022));

                // The object is created in the pan's room and registered there before a view is
                // built for it, then added to the room view before the pan holds it.
                DHObject pRawObject = new DHObject(pContainedEgg, pan.Object.Room);
                pan.Object.Room.AddObject(pRawObject);

                held.View = new ObjectView(pRawObject);
                pan.RoomView.AddObjectView(held.View);
                pan.Hold(held.View, StringResources.ReadResourceString(28740));
                held.View.SetLogicalPosition(held.View.Object.Center);
                // The new view starts fully transparent, and held.Raise runs over an animation of
                // duration 1.
                held.View.SetNormalizedOpacity(0f);

                ViewSprite.RunAnimation(1d, held.Raise);
            }
            else
            {
                contains.Object.State = StringResources.ReadResourceString(28762);
                contains.UpdateImage();
            }

            pan.RoomView.RemoveEffect("Impact_Plop.aifc");

            return egg.Object.Moving;
        }

        /// <summary>
        /// Pouring only happens when the spout point lands inside the target's content bounds and
        /// the target has a particle emitter. Callers can invoke it repeatedly, since only the
        /// first call starts the tilt animation and every call moves the emitter source.
        /// </summary>
        public static bool Wateringcanpour(ObjectView Object, ObjectView subject)
        {
            CachedInstanceHolder pour = new CachedInstanceHolder();
            pour.Source = Object;
            pour.Subject = subject;
            // A flipped can pours from the other side, so the spout offset is +28 in X instead of
            // -63, with +10 in Y either way. A can at (100, 50) pours from (128, 60) flipped or
            // (37, 60) otherwise, before conversion into the target's coordinates.
            pour.Reverse = pour.Source.Object.Position_state.IsEqualToString("Flip");

            if (pour.Reverse)
            {
                pour.Position = pour.Source.FindParentView().ComputeConvertedPoint(
                    new CCPoint(pour.Source.GetLogicalPosition().X + 28f, pour.Source.GetLogicalPosition().Y + 10f),
                    pour.Subject);
            }
            else
            {
                pour.Position = pour.Source.FindParentView().ComputeConvertedPoint(
                    new CCPoint(pour.Source.GetLogicalPosition().X - 63f, pour.Source.GetLogicalPosition().Y + 10f),
                    pour.Subject);
            }

            if (!CGRect.ContainsPoint(pour.Subject.GetContentBounds(), pour.Position))
            {
                return false;
            }

            pour.Emitter = null;
            pour.Holder = pour.Subject;
            if (pour.Holder == null)
            {
                return false;
            }

            // The loop keeps overwriting the match, so the last ParticleEmitter among the subviews
            // is used.
            foreach (var sprite in pour.Holder.GetSubviews())
            {
                if (sprite is ParticleEmitter)
                {
                    pour.Emitter = (ParticleEmitter) sprite;
                }
            }

            if (pour.Emitter == null)
            {
                return false;
            }

            // The flag keeps the 0.3-second tilt animation, followed by Pour2, from restarting on
            // every repeated pour call.
            if (!pour.Holder.Object.Bool("Particle_running"))
            {
                ViewSprite.RunAnimationCore(0.3, 0d, Easing.EaseType.EaseInOut, pour.Tilt, pour.Pour2);
                pour.Holder.Object.BoolValue("Particle_running", true);
            }

            // The emitter source follows the spout on every call, even while the animation is
            // already running.
            pour.Emitter.Source(pour.Position);
            return true;
        }

        /// <summary>
        /// Ends a pour by setting the can's emission rate to 50 and running its hide action over
        /// 0.3 seconds. The target comes from InteractingWith, not from a parameter.
        /// </summary>
        public static void Wateringcanpour_stop(ObjectView Object)
        {
            HideViewAction hide = new HideViewAction();
            hide.ViewToHide = Object;
            hide.ViewToHide.Object.ValueValue("Emission_rate", 50);
            ViewSprite.RunAnimationCore(0.3, 0d, Easing.EaseType.EaseInOut, hide.Execute, null);

            ParticleEmitter foundEmitter = null;
            ObjectView TheChild = hide.ViewToHide.InteractingWith;
            if (TheChild != null)
                {
                    foreach (var child in TheChild.GetSubviews())
                    {
                        if (child is ParticleEmitter)
                        {
                            foundEmitter = (ParticleEmitter) child;
                        }
                    }

                    // The flag is cleared even if no emitter is found, so the next pour starts the
                    // tilt animation again.
                    TheChild.Object.BoolValue("Particle_running", false);

                    if (foundEmitter == null)
                    {
                        return;
                    }

                    foundEmitter.Stop();
                }
        }

        /// <summary>
        /// Restricts sleep hovering to objects whose PersonType is "Baby", then defers to
        /// Sleep_hover.
        /// </summary>
        public static bool Sleep_hover_crib(ObjectView Object, ObjectView subject)
        {
            if (!Object.Object.PersonType.IsEqualToString("Baby"))
            {
                return false;
            }

            return Sleep_hover(Object, subject);
        }

        public static bool Sleep_hover(ObjectView obview, ObjectView subject)
        {
            if (!obview.Object.Held)
            {
                // The target's frame is converted from its parent into room view coordinates
                // before testing it against the object's logical position.
                if (CGRect.ContainsPoint(subject.RoomView.ConvertRect(subject.GetFrameRect(), subject.FindParentView()), obview.GetLogicalPosition()))
                {
                    // Both position states get the same value, and hiding every subview makes only
                    // the object itself visible while it is over the target.
                    obview.Object.Position_state = StringResources.ReadResourceString(29100);
                    obview.Object.Drop_position_state = StringResources.ReadResourceString(29100);
                    {
                        foreach (var sprite in obview.GetSubviews())
                        {
                            sprite.SetNormalizedOpacity(0f);
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        public static bool Sleep_hover_crib_stop(ObjectView Object)
        {
            return Sleep_hover_stop(Object);
        }

        /// <summary>
        /// Restores the state only while the object is moving: Position_state goes back to its
        /// default and Drop_position_state is cleared, and subviews become fully opaque again.
        /// </summary>
        public static bool Sleep_hover_stop(ObjectView obview)
        {
            if (obview.Object.Moving)
            {
                obview.Object.Position_state = StringResources.ReadResourceString(5902);
                obview.Object.Drop_position_state = "";

                foreach (var sprite in obview.GetSubviews())
                {
                    sprite.SetNormalizedOpacity(1f);
                }

                return true;
            }

            return false;
        }

        public static bool Ambulance_hover(ObjectView obview, ObjectView subject)
        {
            if (!obview.Object.Held)
            {
                // Unlike Sleep_hover, this converts the object's position into the target's own
                // coordinates and tests it against the target's content bounds.
                if (CGRect.ContainsPoint(subject.GetContentBounds(), subject.ConvertPointFrom(obview.GetLogicalPosition(), obview.FindParentView())))
                {
                    // Objects of type "Dan" never take this hover.
                    if (obview.Object.IsType("Dan"))
                    {
                        return false;
                    }

                    DHObject Held_by = subject.Object.Held_by;
                    // When the holder of the target lacks this flag, the object is mirrored. Using
                    // the negative absolute value makes repeated calls stable: 1.2 becomes -1.2,
                    // and -1.2 stays -1.2.
                    if (!Held_by.Bool(StringResources.ReadResourceString(13354))) {
                        obview.ScaleX = -Math.Abs(obview.ScaleX);
                    }

                    obview.Object.Position_state = StringResources.ReadResourceString(29100);
                    obview.Object.Drop_position_state = StringResources.ReadResourceString(29100);

                    foreach (var child in obview.GetSubviews())
                    {
                        child.SetNormalizedOpacity(0f);
                    }

                    return true;
                }
            }

            return false;
        }

        public static bool Ambulance_hover_stop(ObjectView obview)
        {
            if (!obview.Object.Held)
            {
                // Sets a uniform base scale of 1.2 as the hover state is restored. Unlike
                // Sleep_hover_stop, this checks that the object is not held rather than that it is
                // moving.
                obview.SetUniformBaseScale(1.2f);
                obview.Object.Position_state = StringResources.ReadResourceString(5902);
                obview.Object.Drop_position_state = "";

                foreach (var child in obview.GetSubviews())
                {
                    child.SetNormalizedOpacity(1f);
                }

                return true;
            }

            return false;
        }
    }
}
