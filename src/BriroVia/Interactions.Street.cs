/*
 * Static interaction handlers for street objects, each taking the acting object view and usually a
 * target view, and returning a bool that is false when a precondition rejects the interaction.
 * Most handlers work by changing shared object state: named values and flags on each view's
 * Object, hold relationships made through Hold or HoldOn, position, elevation and draw index.
 * Several look up related objects in DeviceEnvironment's cache using keys built from the target's
 * string properties, then find their views in the room. The stop variants undo the display or flag
 * changes that their start handlers made.
 */
using System;
using App.Sync;
using CocosSharp;
using ExtensionMethods;
using MyExtensions = ExtensionMethods.MyExtensions;

namespace BriroVia {
    partial class Interactions {

        // Miscellaneous object interactions

        public static bool Sit_in_ride(ObjectView person, ObjectView surface) {
            ObjectView occupant;
            Storage.PropertyBag holding;
            bool allowed = true;

            // The surface's "method_data" string is the cache key for the occupant. If the
            // occupant has no "holding_object" bag, allowed stays true; otherwise the entry for
            // the person's type decides whether the person may sit.
            occupant = person.RoomView.FindObjectViewByObject(DeviceEnvironment.GetCachedObject2(surface.Object.String("method_data")));
            holding = (Storage.PropertyBag) occupant.Object.ObjectValue("holding_object");
            if (holding != null) {
                allowed = MyExtensions.BoolValue(holding.ObjectForKey(person.Object.PersonType));
            }

            if (!allowed) {
                return false;
            }

            person.Sit(occupant);

            return true;
        }

        // Pump and housings

        public static bool Return_pump(ObjectView pump, ObjectView holder) {
            // Hold runs before the center is reset, so the zero center is the value the pump keeps
            // once it is held.
            holder.Hold(pump, "held_by");
            pump.Object.Center = new CCPoint(0, 0);

            return true;
        }

        public static bool Insert_pump(ObjectView pump, ObjectView tank) {

            // Does the same as Return_pump, but with the tank as the holder.
            tank.Hold(pump, "held_by");
            pump.Object.Center = new CCPoint(0, 0);

            return true;
        }

        public static bool Put_on_car_seat(ObjectView file, ObjectView bed) {

            // Uses the "car_file" hold point rather than "held_by".
            bed.Hold(file, "car_file");

            return true;
        }

        public static bool Place_mop(ObjectView xobject, ObjectView subject) {

            // The drop sound plays for any object, but only an object named "mop" switches to the
            // leaning state and redraws; the method returns true either way.
            xobject.PlayDropSound();

            if (xobject.Object.Name.IsEqualToString("mop")) {
                xobject.Object.Position_state = "leaning";
                xobject.UpdateImage();
            }

            return true;
        }

        // Drinking fountain z actions

        public static bool Drinking_fountain_z(ObjectView person, ObjectView fountain) {
            ParticleEmitter waterEmitter = null;

            // Scans the subviews of the view named "Fountain renderer" for a ParticleEmitter; if
            // there are several, the last one wins.
            var fountainRenderer = fountain.RoomView.FindObjectViewByName("Fountain renderer");
            foreach (var thing in fountainRenderer.GetSubviews())
                if (thing is ParticleEmitter) waterEmitter = (ParticleEmitter) thing;

            if (waterEmitter == null) return false;
            if (waterEmitter.Stopped()) return false;

            // Only a running emitter reaches this line. The person is placed one draw index below
            // the fountain, so a fountain at index 500 puts the person at 499.
            person.Presenter.Index = fountain.Presenter.Index - 1;

            return true;
        }

        public static bool Drinking_fountain_z_stop(ObjectView xobject) {

            // Sets the fixed index 200000 rather than restoring the index from before
            // Drinking_fountain_z.
            xobject.Presenter.Index = 200000;
            return true;
        }

        // C/L_hairdryer_2

        public static bool Hairdryer(ObjectView person, ObjectView dryer) {
            float head = default, fuzz = default;

            // Each call lowers both values by 0.5, and any result below 1 snaps to 0. So 2.0
            // becomes 1.5 and is kept, while 1.4 becomes 0.9 and is cleared.
            fuzz = person.Object.Value("hair_on_fire");
            fuzz -= 0.5f;
            if (fuzz < 1f) {
                fuzz = 0f;
            }
            person.Object.ValueValue("hair_on_fire", fuzz);

            head = person.Object.Value("blow_dried");
            head -= 0.5f;
            if (head < 1f) {
                head = 0f;
            }
            person.Object.ValueValue("blow_dried", head);

            person.Object.BoolValue("on", true);

            return true;
        }

        public static bool Hairdryer_stop(ObjectView Object) {
            // Clears "on" on the object this view is interacting with, not on the view's own
            // object.
            Object.InteractingWith.Object.BoolValue("on", false);

            return true;
        }

        // Snuff candle action

        public static bool Snuff_candle(ObjectView candle, ObjectView dryer) {
            candle.Object.BoolValue("candle_burning", false);

            // The object in the candle's "candle top" slot is put out as well as the candle.
            candle.Object.GetObjectOn("candle top").BoolValue("candle_burning", false);

            return true;
        }

        // Ride z

        public static bool Trampoline_bounce(ObjectView Object, ObjectView trampoline) {
            // Gives upward velocity to every other movable view in the room that sits no higher
            // than the trampoline's top, is at rest vertically, and has its right edge left of the
            // trampoline's right edge.
            foreach (ObjectView that in Object.RoomView.GetSubviews()) {
                if (that == Object) continue;
                if (!that.Object.Movable) continue;
                if (!(that.Object.SurfaceElevation <= trampoline.Object.SurfaceElevation + trampoline.Object.Height)) continue;
                if (that.Object.Vector_y != 0) continue;
                if (!(CGRect.GetMaxX(that.GetFrameRect()) < CGRect.GetMaxX(trampoline.GetFrameRect()))) continue;

                // The bounce grows with the bouncer's Vector_y, shrinks with the target's height,
                // and fades with horizontal distance. For example, Vector_y 10, height 90 and 150
                // apart give 10*180/90*(1-0.25) = 15. At more than 600 apart the factor turns
                // negative.
                that.Object.Vector_y = Object.Object.Vector_y * 180f / that.Object.Height *
                                       (1f - Math.Abs(that.Object.Center.X - Object.Object.Center.X) / 600f);
            }

            return true;
        }

        // Car puzzle

        public static bool Car_junction(ObjectView car, ObjectView road) {

            return true;
        }

        public static bool Car_junction_stop(ObjectView car) {

            return true;
        }

        public static bool Car_road(ObjectView car, ObjectView road) {

            return true;
        }

        public static bool Car_road_stop(ObjectView car) {
            return true;
        }

        // Masks

        public static bool Return_mask_test(DHObject Object, DHObject subject) {
            bool thePlug;
            const string plug = "mask_box_clean_2";

            // Only an object of type "mask_box_clean_2" passes this test.
            thePlug = Object.IsType(plug);

            return thePlug;
        }

        public static bool Return_mask(ObjectView syringe, ObjectView box) {
            float scale;

            syringe.Object.Position_state = "out";

            syringe.UpdateImage();

            // Sets the returned item 10 units above the box, one elevation step below the box,
            // with a draw index of elevation*200. An elevation of 2.5 gives index 500.
            syringe.Object.Center = new CCPoint(box.GetLogicalPosition().X, box.GetLogicalPosition().Y + 10);
            syringe.Object.SurfaceElevation = box.Object.SurfaceElevation - 1;
            syringe.Presenter.Index = (int) (syringe.Object.SurfaceElevation * 200);

            // A view wider than 50 is scaled down to width 50 and drawn at half opacity; a width
            // of 100 gives a scale of 0.5.
            if (syringe.Object.Width > 50) {
                scale = 50 / syringe.Object.Width;
                syringe.SetUniformBaseScale(scale);
                syringe.SetNormalizedOpacity((float) 0.5);
            }

            box.PlaySound();

            ((CCNode) syringe).ScheduleOnce(syringe.Destroy, (float) 0.25);
            return true;
        }

        // Mallboxes

        public static bool Put_in_mall_lift(ObjectView thing, ObjectView box) {
            // Cache keys are the box's "mallboxes" string plus a suffix. If the thing is in a
            // different room from that object, or the object's string property matches the stored
            // value, the thing gets elevation 590 and is rejected.
            var room = DeviceEnvironment.GetCachedObject2(box.Object.String("mallboxes") +
                                                          Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31676));
            if (thing.Object.Room != room.Room ||
                room.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31692))
                    .IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31706))) {
                thing.Object.SurfaceElevation = 590;

                Console.WriteLine(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31722));

                return false;
            }

            // The test point is half the frame height above the thing's logical position,
            // converted into box coordinates, and it must lie inside the box's content bounds.
            var p = new CCPoint(thing.GetLogicalPosition().X,
                thing.GetLogicalPosition().Y + thing.GetFrameRect().Size.Height / 2);
            var o = box.ConvertPointFrom(p, thing.FindParentView());

            if (!CGRect.ContainsPoint(box.GetContentBounds(), o)) {
                return false;
            }

            var lift = DeviceEnvironment.GetCachedObject2(box.Object.String("mallboxes") +
                                                          Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31756));
            var liftView = box.RoomView.FindObjectViewByObject(lift);

            liftView.Hold(thing, "held_by");

            // The clock, due three seconds from now, is stored under "times" on the lift's holder,
            // not on the lift.
            lift.Held_by.ObjectValue("times", new Clocks.ClockSource(DateTime.UtcNow.AddSeconds(3)));

            return true;
        }

        // Return z

        public static bool Pizzapie_subview_check(ObjectView pizza, CCPoint pv) {
            // Depends only on what holds the pizza; the point argument is never read.
            return pizza.Object.IsHeld &&
                   pizza.Object.Held_by.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(26858));
        }

        /// <summary>
        /// Rejects every point.
        /// </summary>
        public static bool Null_subview_check(ObjectView obj, CCPoint pv) {
            return false;
        }

        public static bool Surface(ObjectView thing, ObjectView surface) {
            CCPoint b, c;
            CCPoint d_start;
            int floor;
            int divider;
            var isSeater = thing.Object.IsType("_60_seater");

            // A thing with an animator is refused unless it has "auto_fill", or unless it is a
            // seater placed on a surface flagged "wobble".
            if (thing.Object.Animator_method != null && !thing.Object.Bool("auto_fill")) {
                if (!isSeater || !surface.Object.Bool("wobble"))
                    return false;
            }

            // b and c are the thing's bottom-left and bottom-right corners in surface coordinates.
            // More than 50 past either edge rejects the drop: on a 300-wide surface, c.X of 360
            // fails, while 340 is accepted and clamped further down.
            b = surface.ConvertPointFrom(new CCPoint(0, 0), thing);
            c = surface.ConvertPointFrom(new CCPoint(thing.Object.Width, 0), thing);

            if (b.X < -50)
                return false;

            if (c.X > surface.Object.Width + 50)
                return false;

            floor = (int) surface.Object.Value("floor_level");
            divider = (int) surface.Object.Value("armspace");

            // d_start is the top-center of the thing. A seater whose top is at or above
            // floor_level is rejected before anything is held.
            d_start = surface.ConvertPointFrom(new CCPoint(thing.Object.Width / 2, thing.Object.Height), thing);

            if (isSeater && d_start.Y >= floor)
                return false;

            surface.Hold(thing, "held_by");

            thing.Object.Position_state = "";

            thing.UpdateImage();

            // For non-seaters the top edge is set: below armspace it moves to armspace plus a
            // random remainder modulo floor_level; above armspace+floor it is capped there;
            // otherwise it stays where it landed.
            if (!isSeater) {
                if (d_start.Y < divider)
                    thing.Object.Center = new CCPoint(thing.Object.Center.X,
                        -thing.Object.Height / 2 + divider + AppUtilities.AppHelper.NextRandomValue() %
                        (int) surface.Object.Value("floor_level"));
                else if (d_start.Y >= divider + floor)
                    thing.Object.Center = new CCPoint(thing.Object.Center.X,
                        -thing.Object.Height / 2 + divider + floor);
                else
                    thing.Object.Center = new CCPoint(thing.Object.Center.X,
                        d_start.Y - thing.Object.Height / 2);
            }

            // Pulls the thing fully inside the surface, with its left edge at 0 or its right edge
            // at the surface width.
            if (b.X < 0)
                thing.Object.Center = new CCPoint(thing.Object.Width / 2, thing.Object.Center.Y);

            if (c.X > surface.Object.Width)
                thing.Object.Center = new CCPoint(surface.Object.Width - thing.Object.Width / 2,
                    thing.Object.Center.Y);

            // A per-object vertical offset, read from a stored key, is added after all clamping.
            thing.Object.Center = new CCPoint(thing.Object.Center.X,
                thing.Object.Center.Y + thing.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5072)));

            thing.UpdatePosition();

            thing.PlayDropSound();

            // Runs after the thing is positioned, so it sees the final layout.
            Holders.Surface(surface);

            return true;
        }

        // Sausage-in-bun z drop

        public static bool Sausage_in_bun(ObjectView bun, ObjectView sausage) {
            int margin;
            CGRect target;
            DHObject hotdog;
            ObjectView hotdogView;
            CCPoint position;
            ObjectView holder = null;
            string holdPoint = null;
            float z;
            float zOrder;
            bool moving;

            // Both objects must be in their empty state, and the bun must not be in the stored
            // position state.
            if (!bun.Object.State.IsEqualToString("")) return false;

            if (bun.Object.Position_state.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(19354)))
                return false;

            if (!sausage.Object.State.IsEqualToString("")) return false;

            // The target is a square of side 2*margin at the bun's center; a moving sausage gets
            // the tighter margin. A bun 80x40 with margin 10 accepts x from 30 to 50 and y from 10
            // to 30.
            margin = sausage.Object.Moving ? 5 : 10;
            target = CGRect.Make(bun.Object.Width / 2 - margin, bun.Object.Height / 2 - margin, margin + margin,
                margin + margin);

            if (!CGRect.ContainsPoint(target, bun.ConvertPointFrom(sausage.GetLogicalPosition(), sausage.FindParentView())))
                return false;

            sausage.Destroy();

            // The hot dog is a copy of a cached template, added to the room's target before its
            // view is built.
            hotdog = DeviceEnvironment.GetCachedObject2(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(31816))
                .Copy();
            bun.RoomView.Target.AddObject(hotdog);

            hotdogView = new ObjectView(hotdog);

            // The bun's position, elevation, draw index, motion, room view and holder are read
            // here because the bun is destroyed below.
            position = bun.GetLogicalPosition();
            z = bun.Object.SurfaceElevation;
            zOrder = bun.Presenter.Index;
            moving = bun.Object.Moving;
            var roomView = bun.RoomView;

            if (bun.Object.Held) {
                holder = (ObjectView) bun.FindParentView();
                holdPoint = bun.Object.Held_by.WhereHolding(bun.Object);
            }

            bun.Destroy();

            // A held bun is replaced at the same hold point of the same holder; otherwise the hot
            // dog joins the room directly.
            if (holder != null) {
                holder.Object.HoldOn(hotdogView.Object, holdPoint);
                holder.AddSubview(hotdogView);
            } else {
                roomView.AddObjectView(hotdogView);
            }

            hotdogView.SetLogicalPosition(position);
            hotdogView.Object.Center = position;
            hotdog.SurfaceElevation = z;
            hotdogView.Presenter.Index = (int) zOrder;

            // A bun that was being moved leaves the hot dog put down rather than still carried.
            if (moving) hotdogView.PutDown();

            return true;
        }

        // Hot dog mustard z

        public static bool Mustard_on_hotdog(ObjectView hotdog, ObjectView bottle) {
            int Song_finished, Left_hand;

            // A held bottle is rejected; the tilt below happens on every other call.
            if (bottle.Object.Held) return false;

            bottle.SetRotationAngle(-110);

            Left_hand = (int) hotdog.Object.Value("left_hand");

            // The method returns true without applying anything while the bottle's origin is 5 or
            // less along x in hot dog coordinates, or when this bottle's name already has a value,
            // so each bottle applies once.
            if (hotdog.ConvertPointFrom(new CCPoint(0, 0), bottle).X <= 5) return true;

            if (hotdog.Object.Value(bottle.Object.Name) != 0) return true;

            // "left_hand" counts applications, and the new count is stored under the bottle's name
            // as its order. With "left_hand" at 2, this bottle records 3.
            Song_finished = Left_hand + 1;

            hotdog.Object.ValueValue(bottle.Object.Name, Song_finished);
            hotdog.Object.ValueValue("left_hand", Song_finished);

            bottle.PlaySound();

            return true;
        }
    }
}
