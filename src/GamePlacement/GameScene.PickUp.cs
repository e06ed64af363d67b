/*
 * Starts a touch on an object view in the game scene. It builds a DragState for the touched view,
 * detaches ghost copies and resets motion and interaction state. It then branches on what the
 * object is: objects taken from a pager lose their hold state and flagged held items, and doors
 * toggle and animate, possibly along with linked or opposing doors. A custom drag named on the
 * object may then take over and return early. Otherwise swinging objects, objects held by swinging
 * holders, or plain movable objects are set moving, and pager objects are moved into the current
 * room's target.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.OS;
using App.Sync;
using AppUtilities;
using Behaviors;
using CocosSharp;
using Effects2;
using Collections2;
using Timing;
using Input;
using Conversion;
using Microsoft.AppCenter.Crashes;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using BriroVia;
using Storage;
using Easing;
using Events;

namespace GamePlacement
{
    internal partial class GameScene
    {
        /// <summary>
        /// Touches whose target is not an ObjectView are ignored. drag carries the scene, touch,
        /// view and object, and its RefreshTransform and PositionNameplate methods are handed to
        /// RunAnimationCore later as animation callbacks.
        /// </summary>
        public void HandleInteraction(TouchEvent touchEvent)
        {
            DragState drag = new DragState();
            drag.Owner = this;
            drag.Layout = touchEvent.GetTouch() as TouchHandler;
            if (!(drag.Layout.TargetView is ObjectView))
            {
                return;
            }
            drag.View = (ObjectView)drag.Layout.TargetView;
            drag.Data = drag.View.Object;
            ObjectView view = drag.View;

            ObjectHandlers.GetSharedHandler();
            drag.IsLocked = false;
            AppHelper.InitLogging(RedK47D6Q0EhlUjlpLq.ReadResourceString(10730) + drag.Data.Name);

            // The touched view is itself a ghost: its object is dropped by its holder, and the
            // view it mirrors is unlinked and removed. The holder is then refreshed and selected
            // in the HUD.
            if (view.GhostOf != null)
            {
                view.NormalizeItemKeys();
                // held_by is saved before Drop because Updated and SelectObject need the holder
                // after the drop has happened.
                DHObject holder = view.Object.held_by;
                view.Object.held_by.Drop(view.Object);
                view.GhostOf.Ghost = null;
                view.GhostOf.RemoveFromSuperview();
                view.GhostOf = null;
                holder.Updated();
                HudLayer.SelectObject(holder);
            }
            else
            {
                // Each child ObjectView that has a ghost and whose object is not moving is swapped
                // for that ghost. The original is removed, and the ghost is re-parented under view
                // with its ghost link cleared.
                foreach (ViewSprite subview in view.GetSubviews())
                {
                    if (!(subview is ObjectView))
                    {
                        continue;
                    }
                    ObjectView original = (ObjectView)subview;
                    if (original.Ghost == null || original.Object.Moving)
                    {
                        continue;
                    }
                    ObjectView ghost = original.Ghost;
                    original.Ghost = null;
                    original.RemoveFromSuperview();
                    ghost.NormalizeItemKeys();
                    // The position is converted while FindParentView still returns the ghost's old
                    // parent, so the ghost keeps its place on screen after AddSubview moves it
                    // under view.
                    ghost.SetLogicalPosition(ghost.FindParentView().ComputeConvertedPoint(ghost.GetLogicalPosition(), view));
                    view.AddSubview(ghost);
                    ghost.GhostOf = null;
                }
            }

            // The sound is skipped when the flag read here is set or the object has the given
            // type.
            if (!drag.Data.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10746)) && !drag.Data.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
            {
                view.PlaySound();
            }
            view.ToggleVideo();
            // Velocity is zeroed so the grabbed object carries no earlier motion into the new
            // drag.
            drag.Data.Vector_x = 0f;
            drag.Data.Vector_y = 0f;
            view.InteractingWith = null;

            // A view whose grandparent is an ObjectPager is taken from the pager; this result
            // decides several branches below.
            bool isInPager = view.FindParentView().FindParentView() is ObjectPager;

            if (isInPager)
            {
                // An object still held in the pager has a flag cleared and is dropped by its
                // holder before anything else changes.
                if (view.Object.IsHeld)
                {
                    view.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10770), false);
                    drag.Data.held_by.Drop(view.Object);
                }
                drag.Data.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), 1d);
                if (drag.Data.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
                {
                    drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10788), (string)null);
                }

                // For objects of type 10800, the held items come from the object linked through
                // key 10824 instead of from the object itself.
                PropertyBag holding = drag.Data.Holding;
                if (drag.Data.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(10800)))
                {
                    holding = drag.Data.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(10824)).Holding;
                }
                if (holding != null)
                {
                    // The keys are copied into a new list because Drop can change holding while
                    // the loop runs.
                    foreach (string key in new List<string>(holding.Keys))
                    {
                        ObjectItem item = holding[key];
                        // A slot holds either a single DHObject, wrapped here so both cases share
                        // one loop, or an ObjectList; any other kind is skipped.
                        ObjectList items = item is DHObject ? new ObjectList(new ObjectItem[] { item }) : item as ObjectList;
                        if (items == null)
                        {
                            continue;
                        }
                        foreach (DHObject heldObject in items)
                        {
                            // Only held items with this flag go back to their original room and
                            // are released.
                            if (heldObject.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10836)))
                            {
                                heldObject.Room = heldObject.GetOriginalRoom();
                                heldObject.held_by.Drop(heldObject);
                            }
                        }
                    }
                }
            }

            // The object may name a handler that GameClock looks up by name. A missing handler is
            // ignored. A throwing handler is caught so the touch still completes, and it is
            // reported to App Center with the handler name only on Lollipop or newer.
            if (drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5868)) != null)
            {
                string handlerName = drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(5868));
                Action<ObjectView> handler = GameClock.GetAnimationByName(handlerName);
                try
                {
                    if (handler != null)
                    {
                        handler(view);
                    }
                }
                catch (Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add(RedK47D6Q0EhlUjlpLq.ReadResourceString(5868), handlerName);
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                    {
                        Crashes.TrackError(ex, properties, Array.Empty<ErrorAttachmentLog>());
                    }
                }
            }

            if (drag.Data.Movable)
            {
                DeviceEnvironment.SelectedObject = drag.Data;
            }

            // Doors toggle on every touch, play an open or close sound, animate, and may pull a
            // linked door and an opposing door with them.
            if (drag.Data.door)
            {
                string doorMode = drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10866));
                bool togglesPriority = doorMode != null && doorMode.Equals(RedK47D6Q0EhlUjlpLq.ReadResourceString(10880));
                if (togglesPriority)
                {
                    // Priority is chosen from the state before the toggle: an open door about to
                    // close gets 0, and a closed door about to open gets -10.
                    if (drag.Data.Open)
                    {
                        drag.Data.HitPriority = 0f;
                    }
                    else
                    {
                        drag.Data.HitPriority = -10f;
                    }
                }
                drag.Data.Open = !drag.Data.Open;

                if (drag.Data.SoundFile != null)
                {
                    if (drag.Data.Open)
                    {
                        CurrentRoom.GetOrCreateEffect(drag.Data.SoundFile + RedK47D6Q0EhlUjlpLq.ReadResourceString(10896), false);
                    }
                    else
                    {
                        CurrentRoom.GetOrCreateEffect(drag.Data.SoundFile + RedK47D6Q0EhlUjlpLq.ReadResourceString(10910), false);
                    }
                }

                // Opening animates over 0.5 s and closing over 0.65 s, both with QuadraticOut
                // easing.
                double doorDuration = drag.Data.Open ? 0.5 : 0.65;
                ViewSprite.RunAnimationCore(doorDuration, 0d, EaseType.QuadraticOut, new Action(drag.RefreshTransform), null);

                // A linked door named by key 10926 takes the same new open state and animates over
                // the same duration.
                if (drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10926)) != null)
                {
                    DoorTransformUpdater linkedDoor = new DoorTransformUpdater();
                    linkedDoor.View = view.RoomView.FindObjectViewByName(drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10926)));
                    linkedDoor.View.Object.Open = drag.Data.Open;
                    double linkedDuration = drag.Data.Open ? 0.5 : 0.65;
                    ViewSprite.RunAnimationCore(linkedDuration, 0d, EaseType.QuadraticOut, new Action(linkedDoor.ApplyTransform), null);
                }

                // An opposing door is handled only when this door opens. This door's priority
                // becomes 10 and the opposing one's 0, and an open opposing door is shut with this
                // door's close sound over 0.5 s.
                if (drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10950)) != null && drag.Data.Open)
                {
                    DoorTransformRelay opposingDoor = new DoorTransformRelay();
                    opposingDoor.View = view.RoomView.FindObjectViewByName(drag.Data.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10950)));
                    drag.Data.HitPriority = 10f;
                    opposingDoor.View.Object.HitPriority = 0f;
                    if (opposingDoor.View.Object.Open)
                    {
                        opposingDoor.View.Object.Open = false;
                        CurrentRoom.GetOrCreateEffect(drag.Data.SoundFile + RedK47D6Q0EhlUjlpLq.ReadResourceString(10910), false);
                        ViewSprite.RunAnimationCore(0.5, 0d, EaseType.QuadraticOut, new Action(opposingDoor.ApplyTransform), null);

                        string linkedName = opposingDoor.View.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10926));
                        if (linkedName != null)
                        {
                            // opposingDoor is reused for the opposing door's own linked door,
                            // which is also closed and set to priority 0. It is driven by
                            // ApplyTransformNow instead of ApplyTransform.
                            opposingDoor.View = view.RoomView.FindObjectViewByName(linkedName);
                            opposingDoor.View.Object.Open = false;
                            opposingDoor.View.Object.HitPriority = 0f;
                            ViewSprite.RunAnimationCore(0.5, 0d, EaseType.QuadraticOut, new Action(opposingDoor.ApplyTransformNow), null);
                        }
                    }
                }

                // The surface caches are cleared first so that reading Objects below recomputes
                // from the new door states, and only then are the object views refreshed.
                drag.Data.Room.ClearSurfaceCaches();
                _ = drag.Data.Room.Objects; // works out again which objects the doors now hide
                CurrentRoom.UpdateObjectViews();
            }

            // Custom drags run only for views not taken from a pager.
            if (!isInPager)
            {
                string dragName = view.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10788));
                // A null or empty drag name falls through to the normal movement handling.
                if (dragName != null && !dragName.Equals(""))
                {
                    bool handled = BriroVia.CustomDrags.DoDrag(dragName, drag.Layout);
                    if (handled)
                    {
                        // With |=, every subview's DoInteractions still runs after an earlier one
                        // returns true, and a redraw is requested only if any of them returned
                        // true.
                        bool interacted = view.DoInteractions(true);
                        foreach (ObjectView subView in view.GetSubViewsForInteractions())
                        {
                            interacted |= subView.DoInteractions(true);
                        }
                        if (interacted)
                        {
                            HudLayer.RequestRedraw();
                        }
                        // The position is stored in room-view coordinates. Returning here skips
                        // the movement branches and the final clearing of Drop_position_state.
                        view.Object.StoreMovingPosition(view.RoomView.ConvertPointFrom(view.GetLogicalPosition(), view.FindParentView()));
                        return;
                    }
                }
            }

            if (view.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10974)))
            {
                // A swinging object with an object on key 10824 is not moved at all.
                if (view.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(10824)) != null)
                {
                    return;
                }
                view.Object.StartMoving();
                DHObject dropped = view.Object;
                // Two swing passes: with the offset at zero, value 11022 is read, the first swing
                // runs, and the change becomes the offset for the second swing. For example, 1.2
                // before and 0.9 after stores 0.3.
                dropped.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10994), 0d);
                double before = dropped.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022));
                view.SwingToPoint(drag.Layout.GetLocationInView(view.RoomView));
                double offset = before - dropped.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022));
                dropped.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10994), offset);
                view.SwingToPoint(drag.Layout.GetLocationInView(view.RoomView));
                view.Object.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11036), 0d);
            }
            else if (view.Object.IsHeld && view.Object.held_by.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10974)))
            {
                // When the object's holder swings, the holder is set moving and the same two-pass
                // swing is applied to the holder's view instead of the object's.
                DHObject holder = view.Object.held_by;
                holder.StartMoving();
                // Value 11072 minus 0.2 radians is converted to degrees: 0.2 gives 0°, and π/2 +
                // 0.2 gives 90°.
                view.SetRotationAngle((float)((holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11072)) - 0.2) * 180d / Math.PI));
                view.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10770), true);
                view.Object.StartMoving();
                ObjectView holderView = (ObjectView)view.FindParentView();
                holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10994), 0d);
                double before = holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022));
                holderView.SwingToPoint(drag.Layout.GetLocationInView(view.RoomView));
                double offset = before - holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022));
                holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10994), offset);
                holderView.SwingToPoint(drag.Layout.GetLocationInView(view.RoomView));
                holder.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11036), 0d);
            }
            else if (view.Object.Movable)
            {
                // Without a string on key 11094 the view moves freely; otherwise it is pinned to
                // the touch point by a fixed side frame.
                if (view.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11094)) == null)
                {
                    view.StartMoving();
                    // A stored drop state, if not empty, becomes the current position state when
                    // the move starts.
                    if (!drag.Data.Drop_position_state.Equals(""))
                    {
                        drag.Data.Position_state = drag.Data.Drop_position_state;
                    }

                    // A pager object is added to the current room's target, re-keyed by Uuid, and
                    // drawn high in the room (index 402000, elevation 2000).
                    if (isInPager)
                    {
                        HudLayer.BuildObjectViews(view);
                        view.Object.OverFetcher = true;
                        drag.Data.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(5902);
                        drag.Data.Drop_position_state = "";
                        CurrentRoom.Target.AddObject(view.Object);
                        view.SetItemKey(view.Object.Uuid);
                        // The conversion is done while the parent is still the pager view, before
                        // AddObjectView re-parents the view into the room.
                        view.SetLogicalPosition(CurrentRoom.ConvertPointFrom(view.GetLogicalPosition(), view.FindParentView()));
                        CurrentRoom.AddObjectView(view);
                        view.Object.Center = view.GetLogicalPosition();
                        view.Presenter.Index = 402000;
                        view.Object.SurfaceElevation = 2000f;

                        // Descendants are unblocked and re-keyed by Uuid first; their images are
                        // refreshed in the separate pass below.
                        foreach (ObjectView descendant in view.CollectDescendants())
                        {
                            descendant.SetIsInputBlocked(false);
                            if (descendant != null)
                            {
                                descendant.SetItemKey(descendant.Object.Uuid);
                            }
                        }
                        foreach (ViewSprite descendant in view.CollectDescendants())
                        {
                            if (descendant is ObjectView)
                            {
                                ((ObjectView)descendant).UpdateImage();
                            }
                        }

                        if (drag.Data.animation_name != null)
                        {
                            view.initialiseAnimators();
                        }

                        // Objects that are not type 10800 have their position state cleared. Each
                        // object on key 11118 is passed to the BriroVia.Holders method named by
                        // its 11138 string with the first letter capitalised, so "abc" calls Abc.
                        // Names with no matching method are skipped.
                        if (view.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(10800)))
                        {
                            view.UpdateImage();
                        }
                        else
                        {
                            view.Object.Position_state = "";
                            ObjectItem objectsOn = view.Object.GetObjectsOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(11118));
                            if (objectsOn is ObjectList)
                            {
                                foreach (DHObject objectOn in (ObjectList)objectsOn)
                                {
                                    string holderName = objectOn.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11138));
                                    ObjectView objectOnView = view.FindObjectView(objectOn);
                                    MethodInfo holderMethod = typeof(BriroVia.Holders).GetMethod(holderName.Substring(0, 1).ToUpper() + holderName.Substring(1));
                                    if (holderMethod != null)
                                    {
                                        holderMethod.Invoke(null, new object[] { objectOnView });
                                    }
                                }
                            }
                        }

                        // Views taller than 200 units set the flag on key 11168.
                        if (view.GetFrameRect().size.Height > 200f)
                        {
                            view.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11168), true);
                        }
                    }

                    // The nameplate is moved into place over 0.1 s through drag.PositionNameplate.
                    ViewSprite.RunAnimationCore(0.1, 0d, EaseType.Quadratic, new Action(drag.PositionNameplate), null);
                }
                else
                {
                    // The touch point in the parent's coordinates is stored as two number values
                    // and used as the fixed side frame.
                    CCPoint target = drag.Layout.GetLocationInView(view.FindParentView());
                    drag.Data.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11224), (double)target.X);
                    drag.Data.NumberValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11246), (double)target.Y);
                    view.SetFixedSideFrame(target);
                }
            }

            // The final image update is skipped for views taken from the pager.
            if (!isInPager)
            {
                view.UpdateImage();
            }
            // The drop state is cleared for the next touch; the early returns above leave it
            // unchanged.
            drag.Data.Drop_position_state = "";
        }
    }
}
