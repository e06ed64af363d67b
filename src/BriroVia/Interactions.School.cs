/*
 * Implements school-scene and room-transition interactions as static handlers on the Interactions
 * partial class, each taking the views of the two objects involved and returning whether the
 * interaction happened. Most checks read data and flags on the DHObject behind each view.
 * Successful handlers then move, re-parent or re-image the views. Paired "_test" methods take only
 * the data objects and check eligibility, while the matching handlers repeat the checks that
 * depend on view geometry before acting. Entrance also moves a person into a neighbouring room
 * tile, and Swing attaches a person to a swing's "swingLayer" slot.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using AppUtilities;
using App.Sync;
using Levels;
using Effects2;

namespace BriroVia
{
    partial class Interactions
    {
        /// <summary>
        /// Puts the item on a sloped shelf. The value named height is the shelf's width, and left
        /// is the shelf's left edge. The item keeps its X, and its Y drops in proportion to how far
        /// along the shelf it sits. Example: shelf width 200 centred at X 300 gives left 200; an
        /// item at X 250 is 0.25 of the way along, so it lands a quarter of the shelf's height
        /// below the shelf's top.
        /// </summary>
        public static bool School_eraser_place(ObjectView item, ObjectView shelf)
        {
            item.Object.Vector_x = 0;
            int height = (int)shelf.Object.Width;
            float left = shelf.Object.Center.X - height / 2;
            int x = (int)item.Object.Center.X;
            int y = (int)(shelf.Object.Center.Y + shelf.Object.Height / 2);
            item.Object.Center = new CCPoint(x, y - (x - left) / height * shelf.Object.Height);
            item.Object.SurfaceElevation = shelf.Object.SurfaceElevation;
            item.UpdatePosition();
            item.Object.Position_state = "back";
            return true;
        }

        public static bool School_eraser_place_flat_test(DHObject item, DHObject shelf)
        {
            return item.IsType("eraser");
        }

        /// <summary>
        /// Always succeeds and only switches the image state to "top", leaving the position as it
        /// is.
        /// </summary>
        public static bool School_eraser_place_flat(ObjectView item, ObjectView shelf)
        {
            item.Object.Position_state = "top";
            return true;
        }


        /// <summary>
        /// Only items of the resource-named type or "book" qualify. They are refused if their
        /// resource-named flag is set, if the bag is itself held by a "school_bag", or if they are
        /// marked IsSchoolBook.
        /// </summary>
        public static bool School_put_in_bag_test(DHObject item, DHObject bag)
        {
            if (item.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13538)) || item.IsType("book"))
            {
                if (item.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27622)))
                    return false;
                if (bag.IsHeld && bag.held_by.IsType("school_bag"))
                    return false;
                return !item.Bool("IsSchoolBook");
            }
            else
                return false;
        }


        public static bool School_put_in_bag(ObjectView item, ObjectView bag)
        {
            // The lift step is built first so the drop animation at the end can reuse it.
            ElevateStep lift = new ElevateStep();
            lift.Target = bag;

            if (item.Object.Bool("IsSchoolBook"))
                return false;
            if (item.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27622)))
                return false;

            // A wide item gets one more chance with an empty position state, since the width may
            // depend on the current image. If it is still wider than 70, the old state and image
            // are restored and the item is refused.
            if (item.Object.Width > 70)
            {
                string position_state = ExtensionMethods.MyExtensions.Copy(item.Object.Position_state);
                item.Object.Position_state = "";
                item.UpdateImage();
                if (item.Object.Width > 70)
                {
                    item.Object.Position_state = position_state;
                    item.UpdateImage();
                    return false;
                }
            }

            if (bag.Object.IsHeld && bag.Object.held_by.IsType("school_bag"))
                return false;

            // Converts the item's position into the bag's coordinates. Items released above half
            // the bag's height, or closer than the margin to its left edge, are refused.
            CCPoint originimPos = item.GetLogicalPosition();
            CCPoint newpos = item.GetParentView().ComputeConvertedPoint(originimPos, bag);

            if (newpos.Y > bag.Object.Height / 2)
                return false;

            bool narrowMargin = bag.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27654));
            int min = narrowMargin ? 10 : 20;
            if (newpos.X < min)
                return false;

            bag.Hold(item, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27676));

            if (item.Object.IsType("notebook"))
            {
                item.Object.Position_state = "";
                item.UpdateImage();
            }

            // Scale is set after Hold so the reduced size applies inside the bag.
            item.SetUniformBaseScale(0.68f);

            // Clamps the item's X inside the bag, keeping 1 unit clear on the right and the margin
            // on the left. Notebooks are measured by their height, other items by their width. Y
            // is set to 0 here and replaced below. Example: bag width 300 and item width 60 at X
            // 290 gives 290 + 30 > 299, so X becomes 300 - 30 - 1 = 269.
            if (item.Object.IsType("notebook"))
            {
                if (item.Object.Center.X + item.Object.Height / 2 > bag.Object.Width - 1)
                    item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Height / 2 - 1, 0);
                if (item.Object.Center.X < item.Object.Height / 2 + 20)
                    item.Object.Center = new CCPoint(item.Object.Height / 2 + 20, 0);
            }
            else
            {
                if (item.Object.Center.X + item.Object.Width / 2 > bag.Object.Width - 1)
                    item.Object.Center = new CCPoint(bag.Object.Width - item.Object.Width / 2 - 1, 0);
                if (item.Object.Center.X < item.Object.Width / 2 + min)
                    item.Object.Center = new CCPoint(item.Object.Width / 2 + min, 0);
            }

            item.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27716), false);

            // With the wide margin, items further left sit higher: at X 60 the extra offset is 40
            // - 30 = 10, plus a small random value.
            if (narrowMargin)
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Height / 2 + AppHelper.NextRandomValue() % 4 - 4);
            else
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Height / 2 + AppHelper.NextRandomValue() % 4 + (40 - item.Object.Center.X / 2));

            if (item.Object.Height > 100)
                item.Object.Center = new CCPoint(item.Object.Center.X, item.Object.Center.Y - 15);

            // Keeps the scaled top of the item at least 10 units below the bag's top.
            if (item.Object.Center.Y + item.Object.Height * item.ScaleY / 2 > bag.Object.Height - 10)
                item.Object.Center = new CCPoint(item.Object.Center.X, bag.Object.Height - 10 - item.Object.Height * item.ScaleY / 2);

            item.UpdatePosition();

            // When the slot holds at least space_number objects and the bag is resting in a holder
            // of the resource-named type, the bag stops taking touches. It is then lifted and
            // dropped onto that holder over 1.5 seconds.
            if (((Collections2.ObjectList)bag.Object.GetObjectsOn(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27676))).Count >= bag.Object.Value("space_number")
                && !bag.Object.Moving
                && bag.Object.IsHeld
                && bag.Object.held_by.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
            {
                DropSequence drop = new DropSequence();
                drop.Lift = lift;
                bag.SetTouchEnabled(false);
                drop.Receiver = bag.RoomView.FindObjectViewByObject(bag.Object.held_by);
                ViewSprite.RunAnimationCore(1.5, 0, Easing.EaseType.EaseOut, drop.Lift.LiftAbove, drop.DropAndSettle);
            }
            return true;
        }


        /// <summary>
        /// Only a person whose frame top is no higher than the door's may go down. The person is
        /// then placed at Y 2000 before the normal entrance logic runs.
        /// </summary>
        public static bool Entrance_downstairs(ObjectView person, ObjectView door)
        {
            if (CGRect.GetMaxY(person.GetFrameRect()) > CGRect.GetMaxY(door.GetFrameRect()))
                return false;
            person.SetLogicalPosition(new CCPoint(person.GetLogicalPosition().X, 2000));
            return Entrance(person, door);
        }


        /// <summary>
        /// Moves a person of one of three resource-named types through a door into the neighbouring
        /// room tile. The door's state must be neither "closed" nor "opened", and its linked
        /// entrance object, if any, must be open.
        /// </summary>
        public static bool Entrance(ObjectView person, ObjectView door)
        {
            DismissStep dismiss = new DismissStep();
            dismiss.Target = person;

            if (!person.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5042))
                && !person.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(10800))
                && !person.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740)))
                return false;

            DHObject entranceObject = door.RoomView.Target.FindObjectByName(door.Object.String("entrance_loc"));
            if (entranceObject != null && !entranceObject.Open)
                return false;

            if (ExtensionMethods.MyExtensions.IsEqualToString(door.Object.State, "closed"))
                return false;
            if (ExtensionMethods.MyExtensions.IsEqualToString(door.Object.State, "opened"))
                return false;

            DeviceEnvironment environment = DeviceEnvironment.GetInstance();

            // A non-zero absolute offset overrides the stored tile step by subtracting the current
            // room's offset. Its sign then picks the geometry test: a non-negative step requires
            // the person's top to be no higher than the door's top, and a negative step requires
            // the person's middle to reach the door's top unless the person is the third type.
            int tileY = (int)door.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12148));
            int offsetY = (int)door.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12062));
            if (offsetY != 0)
                tileY = offsetY - door.Object.Room.GetOffsetY();

            if (tileY >= 0)
            {
                if (CGRect.GetMaxY(person.GetFrameRect()) > CGRect.GetMaxY(door.GetFrameRect()))
                    return false;
            }
            else if (CGRect.GetMidY(person.GetFrameRect()) < CGRect.GetMaxY(door.GetFrameRect())
                && !person.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740)))
                return false;

            int tileX = (int)door.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12106));
            int offsetX = (int)door.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12012));
            if (offsetX != 0)
                tileX = offsetX - door.Object.Room.GetOffsetX();

            Room2 targetRoom = environment.FindNeighborTile(door.Object.Room, tileX, tileY);

            // Rooms with a tag must be enabled under that tag, with true as the default; otherwise
            // a message with the tag is logged and the move is refused.
            if (targetRoom.GetTag() != null && !DeviceEnvironment.IsEnabledWithDefault(targetRoom.GetTag(), true))
            {
                AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27758) + targetRoom.GetTag());
                return false;
            }

            // Shifts X by 512 per RoomType unit, but not when both rooms share a width.
            int shift = (int)door.Object.Value("RoomType") * 512;

            if (targetRoom.GetWidth() == person.RoomView.Target.GetWidth())
                shift = 0;

            person.RoomView.Target.MoveObjectTo(person.Object, targetRoom);

            // With a non-negative random value, X moves by -50 to 49 and the centre Y falls
            // between 650 and 749 less half the height. SurfaceElevation is then set to the centre
            // plus half the height.
            person.Object.Center = new CCPoint(person.Object.Center.X + shift + AppHelper.NextRandomValue() % 100 - 50, 650 + AppHelper.NextRandomValue() % 100 - person.Object.Height / 2);

            if (person.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740)))
                person.Object.Center = new CCPoint(person.Object.Center.X, 830 - person.Object.Height / 2);
            person.Object.SurfaceElevation = person.Object.Center.Y + person.Object.Height / 2;

            // For a local touch the tile is placed and the view is dismissed over 0.3 seconds.
            // Otherwise the view is removed at once.
            if (person.MPCisLocalTouch)
            {
                DeviceEnvironment.Options.PlaceTileAt(targetRoom, (int)door.Object.Value("RoomType"), false);
                ViewSprite.RunAnimationWithCallback(0.3, dismiss.Apply, dismiss.RemoveView);
                return true;
            }

            person.RemoveFromSuperview();
            return true;
        }

        public static void TryOn_stop(ObjectView Object)
        {
            ObjectView interactingWith = Object.InteractingWith;
            interactingWith.StopTryingOn(Object);
        }


        /// <summary>
        /// Held objects keep their pose; others go back to "standing".
        /// </summary>
        public static void Sitting_stop(ObjectView Object)
        {
            if (Object.Object.IsHeld)
                return;

            Object.Object.Position_state = "standing";
            Object.UpdateImage();
        }


        /// <summary>
        /// Succeeds only if the person's position, converted into the swing's coordinates, lies
        /// inside the swing's "swingLayer" rectangle.
        /// </summary>
        public static bool Swing(ObjectView person, ObjectView swing)
        {
            CCPoint position = person.GetLogicalPosition();
            CCPoint center = person.GetParentView().ComputeConvertedPoint(position, swing);
            if (!CGRect.ContainsPoint(swing.Object.GetRectFor("swingLayer").GetRect(), center))
                return false;

            // Any current occupant is stopped and its SwingCatching flag is cleared before the new
            // person takes the slot.
            DHObject swingObj = swing.Object.GetObjectOn("swingLayer");
            if (swingObj != null)
            {
                swingObj.StopMoving();
                swingObj.BoolValue("SwingCatching", false);
            }
            swing.Hold(person, "swingLayer");
            person.Object.BoolValue("SwingCatching", true);

            person.SetLogicalPosition(new CCPoint(CGRect.GetMidX(swing.Object.GetRectFor("swingLayer").GetRect()), CGRect.GetMidY(swing.Object.GetRectFor("swingLayer").GetRect())));
            person.Object.Center = person.GetLogicalPosition();
            swing.Object.StopMoving();
            // r_swing is in radians; for example, 0.5 gives about 28.6 degrees of rotation.
            person.SetRotationAngle((float)(swing.Object.Value("r_swing") * 180 / Math.PI));
            person.Object.BoolValue("InteractingNet", false);
            return true;
        }
    }
}
