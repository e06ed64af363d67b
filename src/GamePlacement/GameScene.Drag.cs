/*
 * Handles a touch-move on a dragged object view in the game scene and picks a drag behaviour from
 * the object's stored properties. It first resolves the touched view, moving to its ghost if it
 * has one. It then updates the fetcher hover state and tries a custom drag keyed by a stored
 * string. Failing that, it runs a fixed-side drag, a swing, an attach-or-detach step for an object
 * held by a swinging holder, or a plain delta move. The image is refreshed only when no branch
 * returns early.
 */
using System;
using CocosSharp;
using BriroVia;
using App.Sync;
using Behaviors;
using Effects2;
using Input;
using Notification;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace GamePlacement
{
    internal partial class GameScene
    {
        public void HandleTouchMoved(Events.TouchEvent touchEvent)
        {
            // Holds the resolved view so the RotationSync branch can reach it through Owner and
            // clear its flag through ResetFlag when the animation ends.
            var flagResetter = new ObjectFlagResetter();
            var touch = (object)touchEvent.GetTouch() as TouchHandler;
            bool startedOnFetcher = false;
            // Only touches whose target is an ObjectView are handled; any other target returns
            // with nothing changed.
            if (!((object)touch.TargetView is ObjectView))
                return;
            // Read from the originally touched view, before any ghost substitution; it later
            // blocks the custom-drag path.
            startedOnFetcher = ((ObjectView)touch.TargetView).ForFetcher;
            new Storage.PropertyBag();
            ObjectHandlers.GetSharedHandler();

            flagResetter.View = (ObjectView)touch.TargetView;
            // Immovable objects and views that are ghosts themselves are ignored, and a view that
            // has a ghost is swapped for it so the ghost is what moves.
            if (!flagResetter.View.Object.Movable)
                return;
            if ((object)flagResetter.View.GhostOf != null)
                return;
            if ((object)flagResetter.View.Ghost != null)
                flagResetter.View = flagResetter.View.Ghost;

            ObjectView view = flagResetter.View;

            // The hover check runs only for local, non-fetcher touches on an object of the first
            // type, or of the second type with something in the given slot, and only while the
            // flag is false.
            bool checksCatalogue = view.MPCisLocalTouch && !view.ForFetcher
                && (view.Object.IsType(Strings.ReadResourceString(5042))
                    || (view.Object.IsType(Strings.ReadResourceString(10800)) && view.Object.GetObjectOn(Strings.ReadResourceString(10824)) != null))
                && !view.Object.BoolValue(Strings.ReadResourceString(11268));
            if (checksCatalogue)
            {
                bool wasOverFetcher = view.Object.OverFetcher;
                // Worked example: if TimeScale is 568, offsetY is (768 - 568) / 2 = 100, so the
                // rectangle spans x 570 to 1024 and y -100 to 250.
                float offsetY = (768f - DeviceEnvironment.TimeScale) / 2f;
                // The view's position is converted from its parent into the pager's coordinates
                // before the hit test.
                if (view.MPCisLocalTouch && CGRect.ContainsPoint(CGRect.Make(570f, offsetY - 200f, 454f, 350f), ObjectPager.Instance.ConvertPointFrom(view.GetLogicalPosition(), view.FindParentView())))
                {
                    view.Object.OverFetcher = true;
                    // Opacity drops only on entry, not on every move inside the region. Clearing
                    // the string value for the first type empties the same key read below, so the
                    // custom-drag path cannot run afterwards.
                    if (!wasOverFetcher)
                        view.SetNormalizedOpacity(0.5f);
                    if (view.Object.IsType(Strings.ReadResourceString(5042)))
                        view.Object.StringValue(Strings.ReadResourceString(10788), (string)null);
                }
                else
                {
                    // Outside the region the view is restored to full opacity on every move.
                    view.SetNormalizedOpacity(1f);
                    view.Object.OverFetcher = false;
                }
                // A redraw, and for local touches the object page, happen only when the hover
                // state actually changed during this move.
                if (wasOverFetcher != view.Object.OverFetcher)
                {
                    HudLayer.RequestRedraw();
                    if (view.MPCisLocalTouch)
                        HudLayer.ShowObjectPage(view.Object);
                }
            }

            string dragKey = view.Object.StringValue(Strings.ReadResourceString(10788));
            // The custom drag runs only if the key is non-null and non-empty, the touch did not
            // start on the fetcher view, and DoDrag returns true; otherwise control falls through
            // to the movable branches.
            if (dragKey != null && !dragKey.Equals("") && !startedOnFetcher && CustomDrags.DoDrag(dragKey, touch))
            {
                // The non-short-circuit |= runs DoInteractions on every subview even after one has
                // returned true.
                bool interacted = view.DoInteractions(true);
                foreach (ObjectView subView in view.GetSubViewsForInteractions())
                    interacted |= subView.DoInteractions(true);
                if (interacted)
                    HudLayer.RequestRedraw();
                // The position is stored in room coordinates and the method returns without
                // UpdateImage.
                view.Object.StoreMovingPosition(view.RoomView.ConvertPointFrom(view.GetLogicalPosition(), view.FindParentView()));
                return;
            }

            if (view.Object.Movable)
            {
                if (view.Object.StringValue(Strings.ReadResourceString(11094)) != null)
                {
                    // The touch location in the parent view sets the fixed side and is saved as
                    // two numbers on the object.
                    CCPoint sidePoint = touch.GetLocationInView(view.FindParentView());
                    view.SetFixedSideFrame(sidePoint);
                    view.Object.NumberValue(Strings.ReadResourceString(11224), (double)sidePoint.X);
                    view.Object.NumberValue(Strings.ReadResourceString(11246), (double)sidePoint.Y);
                }
                else if (view.Object.BoolValue(Strings.ReadResourceString(10974)))
                {
                    // While something sits in that slot, the swinging object does not follow the
                    // touch and the image is not refreshed.
                    if (view.Object.GetObjectOn(Strings.ReadResourceString(10824)) != null)
                        return;
                    view.SwingToPoint(touch.GetLocationInView(view.RoomView));
                }
                else if (view.Object.IsHeld && view.Object.held_by.BoolValue(Strings.ReadResourceString(10974)))
                {
                    // The object is held by a swinging holder, so the holder swings toward the
                    // touch and the held object then attaches to or detaches from the holder's
                    // slot rectangle.
                    var rotation = new RotationSync();
                    rotation.Owner = flagResetter;
                    var holder = (ObjectView)rotation.Owner.View.FindParentView();
                    holder.SwingToPoint(touch.GetLocationInView(rotation.Owner.View.RoomView));
                    bool wasAttached = rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(10770));

                    // Attachment persists while previously attached if the holder's value has
                    // magnitude 0.02 or more; otherwise it depends on the touch lying inside the
                    // rectangle. For example, wasAttached with a value of 0.01 attaches only if
                    // the touch is inside.
                    bool attach = (wasAttached && !(Math.Abs(holder.Object.NumberValue(Strings.ReadResourceString(11036))) < 0.02))
                        || CGRect.ContainsPoint(holder.Object.GetRectFor(Strings.ReadResourceString(10824)).GetRect(), touch.GetLocationInView(holder));
                    if (attach)
                    {
                        // When attached, the angle is the holder value minus 0.2 and the position
                        // is the rectangle's centre. Frames taller than 200 get presenter index 1,
                        // others 402000.
                        rotation.Angle = (float)holder.Object.NumberValue(Strings.ReadResourceString(11072)) - 0.2f;
                        rotation.Position = new CCPoint(CGRect.GetMidX(holder.Object.GetRectFor(Strings.ReadResourceString(10824)).GetRect()), CGRect.GetMidY(holder.Object.GetRectFor(Strings.ReadResourceString(10824)).GetRect()));
                        rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(10770), true);
                        if (rotation.Owner.View.GetFrameRect().size.Height > 200f)
                            rotation.Owner.View.Presenter.Index = 1;
                        else
                            rotation.Owner.View.Presenter.Index = 402000;
                    }
                    else
                    {
                        // When detached, the view follows the touch in parent coordinates with the
                        // negated holder angle and index 400200.
                        rotation.Position = touch.GetLocationInView(rotation.Owner.View.FindParentView());
                        rotation.Angle = (float)(-holder.Object.NumberValue(Strings.ReadResourceString(11022)));
                        rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(10770), false);
                        rotation.Owner.View.Presenter.Index = 400200;
                    }

                    bool attachedNow = rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(10770));
                    // If the flag is clear and the attach state changed, the flag is set and an
                    // animation of duration 0.3 runs with SyncRotation and ResetFlag as callbacks.
                    // If the state is unchanged, the rotation and position are applied at once.
                    if (!rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(11302)))
                    {
                        if (attachedNow != wasAttached)
                        {
                            rotation.Owner.View.Object.BoolValue(Strings.ReadResourceString(11302), true);
                            ViewSprite.RunAnimationCore(0.3, 0d, Easing.EaseType.EaseOut, new Action(rotation.SyncRotation), new Action<bool>(rotation.Owner.ResetFlag));
                        }
                        else
                        {
                            // The angle is converted from radians to degrees and wrapped; for
                            // example, π/2 gives 90.
                            rotation.Owner.View.SetRotationAngle((float)(rotation.Angle * 180f / Math.PI) % 360f);
                            rotation.Owner.View.SetLogicalPosition(rotation.Position);
                        }
                    }
                    else if (attachedNow == wasAttached)
                    {
                        // While the flag is set, only the position is applied, and only when the
                        // state is unchanged, so the running animation is not overridden.
                        rotation.Owner.View.SetLogicalPosition(rotation.Position);
                    }

                    // Frames shorter than 200 always end at 402000, overriding the 400200 set when
                    // detached, and the object's centre follows the view.
                    if (rotation.Owner.View.GetFrameRect().size.Height < 200f)
                        rotation.Owner.View.Presenter.Index = 402000;
                    rotation.Owner.View.Object.Center = rotation.Owner.View.GetLogicalPosition();
                    return;
                }
                else
                {
                    bool interacted = view.DoInteractions(true);
                    foreach (ObjectView subView in view.GetSubViewsForInteractions())
                        interacted |= subView.DoInteractions(true);
                    if (interacted)
                        HudLayer.RequestRedraw();
                    // Interactions may destroy the object, so the move stops there.
                    if (view.Object.Destroyed)
                        return;

                    CCPoint roomTouch = touch.GetLocationInView(CurrentRoom);
                    CCPoint roomPrevious = touch.GetPreviousLocationInView(CurrentRoom);
                    // The delta is measured between the previous and current touch in CurrentRoom
                    // coordinates. X is clamped to [0, room width] only for objects that are
                    // neither held nor for the fetcher; Y is not clamped here.
                    float deltaX = roomTouch.X - roomPrevious.X;
                    float deltaY = roomTouch.Y - roomPrevious.Y;
                    CCPoint current = view.GetLogicalPosition();
                    float newX = current.X + deltaX;
                    if (!view.Object.IsHeld && !view.ForFetcher)
                    {
                        if (newX > view.Object.Room.GetWidth())
                            newX = view.Object.Room.GetWidth();
                        if (newX < 0f)
                            newX = 0f;
                    }
                    float newY = current.Y + deltaY;

                    // A non-zero first bound enables edge limits on centre minus half size.
                    // Example: width 40, bound 100, newX 130 gives 130 - 20 = 110 > 100, so newX
                    // becomes 120. The lower limits are checked last, so they win if the bounds
                    // cross.
                    if (view.Object.NumberValue(Strings.ReadResourceString(11324)) != 0d)
                    {
                        if (newX - view.Object.Width / 2f > view.Object.NumberValue(Strings.ReadResourceString(11324)))
                            newX = (float)view.Object.NumberValue(Strings.ReadResourceString(11324)) + view.Object.Width / 2f;
                        if (newY - view.Object.Height / 2f > view.Object.NumberValue(Strings.ReadResourceString(11336)))
                            newY = (float)view.Object.NumberValue(Strings.ReadResourceString(11336)) + view.Object.Height / 2f;
                        if (newX - view.Object.Width / 2f < view.Object.NumberValue(Strings.ReadResourceString(11348)))
                            newX = (float)view.Object.NumberValue(Strings.ReadResourceString(11348)) + view.Object.Width / 2f;
                        if (newY - view.Object.Height / 2f < view.Object.NumberValue(Strings.ReadResourceString(11360)))
                            newY = (float)view.Object.NumberValue(Strings.ReadResourceString(11360)) + view.Object.Height / 2f;
                    }

                    // Moving children are shifted by the negative delta, offsetting the parent's
                    // move.
                    foreach (ViewSprite child in view.GetSubviews())
                    {
                        if (child is ObjectView && ((ObjectView)child).Object.Moving)
                            child.SetLogicalPosition(new CCPoint(child.GetLogicalPosition().X - deltaX, child.GetLogicalPosition().Y - deltaY));
                    }

                    // The vector is taken against the position before it is set, so it reflects
                    // any clamping above.
                    view.Object.Vector_x = newX - view.GetLogicalPosition().X;
                    view.Object.Vector_y = newY - view.GetLogicalPosition().Y;

                    if (view.Object.StringValue(Strings.ReadResourceString(11372)) != null)
                    {
                        // The object named by this value is moved by the same vector, and its
                        // stacked surface is refreshed if it is a surface.
                        ObjectView linked = view.RoomView.FindObjectViewByName(view.Object.StringValue(Strings.ReadResourceString(11372)));
                        linked.Object.Center = new CCPoint(linked.Object.Center.X + view.Object.Vector_x, linked.Object.Center.Y + view.Object.Vector_y);
                        linked.SetLogicalPosition(linked.Object.Center);
                        if (linked.Object.Surface)
                            linked.Object.Room.UpdateStackedSurface(linked.Object);
                    }

                    CCPoint newPosition = new CCPoint(newX, newY);
                    view.SetLogicalPosition(newPosition);
                    // The moving position is stored only when a RoomView exists.
                    if ((object)view.RoomView != null)
                        view.Object.StoreMovingPosition(view.RoomView.ConvertPointFrom(view.GetLogicalPosition(), view.FindParentView()));

                    if (view.Object.Surface)
                    {
                        view.Object.Center = view.GetLogicalPosition();
                        view.Object.Room.UpdateStackedSurface(view.Object);
                    }

                    // For surface objects in either slot, the centre is synced first and then the
                    // stacked surface of that attached object is recomputed.
                    DHObject firstAttached = view.Object.GetObjectOn(Strings.ReadResourceString(11394));
                    if (firstAttached != null && firstAttached.Surface)
                    {
                        view.Object.Center = view.GetLogicalPosition();
                        view.Object.Room.UpdateStackedSurface(view.Object.GetObjectOn(Strings.ReadResourceString(11394)));
                    }

                    DHObject secondAttached = view.Object.GetObjectOn(Strings.ReadResourceString(11414));
                    if (secondAttached != null && secondAttached.Surface)
                    {
                        view.Object.Center = view.GetLogicalPosition();
                        view.Object.Room.UpdateStackedSurface(view.Object.GetObjectOn(Strings.ReadResourceString(11414)));
                    }

                    // Every ObjectView child records its room-space position after the parent has
                    // moved.
                    foreach (ViewSprite child in view.GetSubviews())
                    {
                        if (child is ObjectView)
                            ((ObjectView)child).Object.StoreMovingPosition(((ObjectView)child).RoomView.ConvertPointFrom(child.GetLogicalPosition(), child.FindParentView()));
                    }

                    // With the flag set and bounds active, the centre takes the unconverted new
                    // position.
                    if (view.Object.BoolValue(Strings.ReadResourceString(8252)) && view.Object.NumberValue(Strings.ReadResourceString(11324)) != 0d)
                        view.Object.Center = newPosition;

                    // Visible room neighbours in the matching group that intersect the dragged
                    // view have their vectors raised to its vector wherever theirs is smaller in
                    // magnitude. Y is copied negated, and exceptions from the intersection test
                    // are ignored.
                    foreach (ViewSprite roomChild in CurrentRoom.GetSubviews())
                    {
                        var neighbour = (ObjectView)roomChild;
                        if ((object)neighbour == (object)view || neighbour.Object.Hidden)
                            continue;
                        string group = neighbour.Object.StringValue(Strings.ReadResourceString(11436));
                        if (group == null || !group.Equals(Strings.ReadResourceString(11456)))
                            continue;
                        try
                        {
                            if (neighbour.IntersectsWith(view))
                            {
                                if (Math.Abs(neighbour.Object.Vector_x) < Math.Abs(view.Object.Vector_x))
                                    neighbour.Object.Vector_x = view.Object.Vector_x;
                                if (Math.Abs(neighbour.Object.Vector_y) < Math.Abs(view.Object.Vector_y))
                                    neighbour.Object.Vector_y = -view.Object.Vector_y;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            // Fetcher views are never refreshed here.
            if (!view.ForFetcher)
                view.UpdateImage();
        }
    }
}
