/*
 * Plays a looping background sound for an object view and moves object views between holding
 * relationships. PlayBackgroundSound keeps one looping SoundEffect2 per view and reuses it when
 * the same normalized file name is asked for again. Hold attaches another view to this one at a
 * named part. It first settles moving objects the incoming view holds, then displaces whatever
 * already sits on that part, records the hold in the model, positions the view and calls Holders
 * methods found by name through reflection. StartMoving reverses this: it moves a held view to the
 * room view, drops it in the model and runs the matching Holders methods.
 */
using System;
using System.IO;
using System.Reflection;
using Audio;
using Behaviors;
using CocosSharp;
using Collections2;
using Conversion;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Rooms;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class ObjectView : ViewSprite
    {
        /// <summary>
        /// Returns null for a null name. Otherwise it strips directory and extension and appends a
        /// resource suffix, so "x/step.wav" and "step.ogg" give the same key.
        /// </summary>
        public SoundEffect2 PlayBackgroundSound(string file)
        {
            if (file == null)
                return null;

            file = Path.GetFileNameWithoutExtension(file);
            file += ResourceStrings.ReadResourceString(32220);
            if (BackgroundSound != null)
            {
                if (file.IsEqualToString(BackgroundSoundFile))
                {
                    BackgroundSound.Play();
                    return BackgroundSound;
                }
            }

            StopBackgroundSound();
            BackgroundSoundFile = file;
            var audio = new SoundEffect2();
            audio.LoadFile(file);
            audio.SetNumberOfLoops(-1f);
            audio.SetEnableRate(true);
            audio.Play();
            BackgroundSound = audio;
            return BackgroundSound;
        }
        /// <summary>
        /// Stops the sound but keeps the instance and its file name, so a later request for the
        /// same name replays this instance.
        /// </summary>
        public void StopBackgroundSound()
        {
            if (BackgroundSound == null)
                return;
            BackgroundSound.Stop();
        }
        public void ToggleVideo()
        {
        }
        /// <summary>
        /// Depth-first search that checks each child before descending into it. Subviews that are
        /// not ObjectViews are skipped and not searched. Returns null when no match is found.
        /// </summary>
        public ObjectView FindObjectView(DHObject ob)
        {
            foreach (var child in GetSubviews())
            {
                if (!(child is ObjectView))
                    continue;
                if (((ObjectView)child).Object == ob)
                    return (ObjectView)child;
                var ov = ((ObjectView)child).FindObjectView(ob);
                if (ov != null)
                    return ov;
            }
            return null;
        }
        public void Hold(ObjectView thingview, string part)
        {
            var follow = new GhostFollowClosure();
            follow.View = thingview;
            var method = (MethodInfo)null;

            thingview.SetLogicalPosition(ConvertPointFrom(thingview.GetLogicalPosition(), thingview.FindParentView()));

            if (thingview.Object.Holding != null)
            {
                // A Holding value is a single DHObject or an ObjectList, and both are turned into
                // a list. Lists are copied, so DropFrom and HoldOn inside the loop cannot change
                // what is being iterated.
                foreach (var obn in thingview.Object.Holding.Keys)
                {
                    var item = thingview.Object.Holding.ObjectForKey(obn);
                    var list = new ObjectList(Array.Empty<ObjectItem>());
                    if (item is DHObject)
                        list.Add(item);
                    else if (item is ObjectList)
                        list = ((ObjectList)item).Copy();

                    foreach (DHObject held in list)
                    {
                        // Only held objects that are still moving are settled: they are dropped,
                        // held again on the same part, then stopped.
                        if (!held.Moving)
                            continue;
                        thingview.Object.DropFrom(held, obn);
                        thingview.Object.HoldOn(held, obn);
                        held.StopMoving();

                        var heldView = thingview.FindObjectView(held);
                        if (heldView.GetIsHidden())
                        {
                            var roomView = thingview.RoomView.FindObjectViewByObject(held);
                            if (roomView.Ghost != null)
                            {
                                roomView.Ghost.GhostOf = null;
                                roomView.Ghost.RemoveFromSuperview();
                                roomView.Ghost = null;
                            }
                        }

                        heldView.SetLogicalPosition(held.Center);
                        if (heldView.Ghost != null)
                        {
                            heldView.Ghost.GhostOf = null;
                            heldView.Ghost.RemoveFromSuperview();
                            heldView.Ghost = null;
                        }
                        heldView.SetIsHidden(false);
                        heldView.SetTouchEnabled(true);
                    }
                }
            }

            // If the part is already occupied, the current occupant is displaced first.
            if (Object.HasPart(part) && Object.GetObjectOn(part) != null)
            {
                var stuckon = FindObjectView(Object.GetObjectOn(part));
                // The occupant's Position_state is saved and restored around Drop so that dropping
                // does not lose it.
                if (stuckon.Object.Moving)
                {
                    var y = stuckon.Object.Position_state.Copy();
                    stuckon.Object.held_by.Drop(stuckon.Object);
                    stuckon.Object.Position_state = y;
                }
                else
                {
                    if (stuckon.Ghost != null)
                    {
                        stuckon.Ghost.GhostOf = null;
                        stuckon.Ghost.RemoveFromSuperview();
                        stuckon.Ghost = null;
                        stuckon.SetLogicalPosition(stuckon.Object.Center);
                        stuckon.SetTouchEnabled(true);
                        stuckon.SetIsHidden(false);
                    }

                    // Converts the occupant's position into room view coordinates before it is
                    // dropped.
                    stuckon.SetLogicalPosition(ComputeConvertedPoint(stuckon.GetLogicalPosition(), RoomView));

                    // Each non-moving child that has a ghost is replaced by that ghost. The ghost
                    // is converted into the occupant's coordinates and added where the child view
                    // was.
                    foreach (var child in stuckon.GetSubviews())
                    {
                        if (!(child is ObjectView))
                            continue;
                        var chn = (ObjectView)child;
                        if (chn.Ghost == null)
                            continue;
                        if (chn.Object.Moving)
                            continue;
                        var ghost = chn.Ghost;
                        ghost.NormalizeItemKeys();
                        chn.Ghost = null;
                        ghost.SetLogicalPosition(ghost.FindParentView().ComputeConvertedPoint(ghost.GetLogicalPosition(), stuckon));
                        chn.RemoveFromSuperview();
                        stuckon.AddSubview(ghost);
                        ghost.GhostOf = null;
                    }

                    Drop(stuckon);

                    // For this one part the occupant is moved 60 to the side, and a matching
                    // string value picks the left side. With the occupant at x=200 it lands at
                    // x=140 (or 260), at this view's y and 30 above the surface. Its motion state
                    // is then cleared.
                    if (part.IsEqualToString(ResourceStrings.ReadResourceString(10824)))
                    {
                        var offset = Object.StringValue(ResourceStrings.ReadResourceString(10824)).IsEqualToString(ResourceStrings.ReadResourceString(13354)) ? -60 : 60;
                        stuckon.Object.PlaceAtMinz(new CCPoint(stuckon.GetLogicalPosition().X + offset, GetLogicalPosition().Y), stuckon.Object.SurfaceElevation + 30f);
                        stuckon.Object.Position_state = "";
                        stuckon.Object.Drop_position_state = "";
                        stuckon.Object.Vector_x = 0;
                        stuckon.Object.Vector_y = 0;
                    }
                    else
                    {
                        stuckon.Object.PlaceAtMinz(new CCPoint(stuckon.GetLogicalPosition().X, stuckon.GetLogicalPosition().Y), Object.SurfaceElevation);
                    }

                    stuckon.UpdatePosition();
                }
            }

            // The index is reset to 0. StartMoving raises it to 400000 or 200000.
            Object.HoldOn(thingview.Object, part);
            thingview.Presenter.Index = 0;
            AddSubview(thingview);
            thingview.UpdateImage();

            // For a part the object does not define, a Holders method named after the part with
            // its first letter capitalized is invoked with this view, for example "hand" calls
            // "Hand". Nothing runs if no such method exists.
            if (!Object.HasPart(part))
            {
                thingview.Object.Center = thingview.GetLogicalPosition();
                method = typeof(Holders).GetMethod(char.ToUpper(part[0]) + part.Substring(1));
                if (method != null)
                    method.Invoke(null, new[] { this });
            }
            else
            {
                var rect = Object.GetRectFor(part).GetRect();

                // For this part the held object rests on the rectangle's bottom edge. With minY
                // 100 and height 40 its center y is 120. Other parts are centered vertically,
                // minus a numeric offset.
                if (part.IsEqualToString(ResourceStrings.ReadResourceString(39856)))
                {
                    thingview.Object.Center = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMinY(rect) +
                    thingview.Object.Height / 2f);
                }
                else
                {
                    thingview.Object.Center = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMidY(rect) -
                        (float)thingview.Object.NumberValue(ResourceStrings.ReadResourceString(41092)));
                }
            }

            // Ghost views are used only when this object is held by a holder with a nonzero flag
            // and is not moving. The ghost is scaled by 1.2 and followed for 0.3.
            if (Object.Held && Object.held_by.NumberValue(ResourceStrings.ReadResourceString(39670)) != 0 && !Object.Moving)
            {
                CreateHoldingGhostViews();
                if (thingview.Ghost != null)
                {
                    thingview.Ghost.SetUniformBaseScale(1.2f);
                    ViewSprite.RunAnimation(0.3, follow.Update);
                }
            }
            else if (!part.IsEqualToString(ResourceStrings.ReadResourceString(10824)))
            {
                thingview.UpdatePosition();
            }

            // The held object's named Holders method is invoked with the held view.
            var name = thingview.Object.StringValue(ResourceStrings.ReadResourceString(11138));
            if (name != null)
            {
                method = typeof(Holders).GetMethod(char.ToUpper(name[0]) + name.Substring(1));
                if (method != null)
                    method.Invoke(null, new[] { thingview });
            }

            ObjectPager.Instance.SelectObject(Object);
        }

        public void StartMoving()
        {
            var method = (MethodInfo)null;

            // Clears ForFetcher on every descendant ObjectView, but not on this view itself.
            if (ForFetcher)
            {
                foreach (var child in CollectDescendants())
                {
                    if (child is ObjectView)
                        ((ObjectView)child).ForFetcher = false;
                }
            }

            if (Object.Held)
            {
                // The position is captured in the old parent's space before AddObjectView moves
                // the view, then converted so it stays in place on screen.
                var point = GetLogicalPosition();
                var parent = FindParentView();

                RoomView.AddObjectView(this);

                SetLogicalPosition(parent.ComputeConvertedPoint(point, FindParentView()));

                Presenter.Index = 400000;

                // The holder and part are read before Drop, which removes the relation.
                var holder = Object.held_by;
                var which = Object.held_by.WhereHolding(Object);

                Object.held_by.Drop(Object);

                // Mirrors the part call in Hold by invoking the part's Holders method on the
                // former parent view.
                if (parent is ObjectView)
                {
                    method = typeof(Holders).GetMethod(char.ToUpper(which[0]) + which.Substring(1));
                    if (method != null)
                        method.Invoke(null, new[] { parent });
                }

                var name = Object.StringValue(ResourceStrings.ReadResourceString(11138));
                if (name != null)
                {
                    method = typeof(Holders).GetMethod(char.ToUpper(name[0]) + name.Substring(1));
                    if (method != null)
                        method.Invoke(null, new[] { this });
                }

                // For holders of this type, the moving object itself is updated and selected
                // instead of its holder.
                if (holder.IsType(ResourceStrings.ReadResourceString(10800)))
                    holder = Object;

                holder.Updated();

                ObjectPager.Instance.SelectObject(holder);

                UpdateImage();
            }

            // Runs whether or not the object was held.
            Object.StartMoving();

            // When this flag is set the method returns early, keeping any index set above;
            // otherwise the index becomes 200000.
            if (Object.BoolValue(ResourceStrings.ReadResourceString(8252)))
                return;

            Presenter.Index = 200000;
        }

    }
}
