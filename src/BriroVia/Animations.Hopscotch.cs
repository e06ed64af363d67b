/*
 * Simulates one physics step for a free object that falls, bounces on a floor and off the room's
 * edges, drifts with device tilt, and triggers the interactions of the surface it lands on. The
 * other handlers work on other objects in the room: they soak nearby objects with water, play
 * keyboard sounds at random volume, cycle a monitor's state and place a lift's doors. The layer
 * index set by Hopscotch_marker is elevation times 200, and Fountain_soak divides by 200 to
 * compare layers. Each handler takes the ObjectView it acts for and changes its object and view
 * directly.
 */
using System;
using System.Reflection;
using CocosSharp;
using App.Particles.Fall;
using App.Sync;
using AppUtilities;
using AudioPlayback;
using Actions;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Timing;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;


namespace BriroVia
{
    partial class Animations
    {


        public static void Hopscotch_marker(ObjectView objectView)
        {
            DHObject dhobject = objectView.Object;
            // Objects being moved, held or hidden are left alone, so no velocity or position
            // changes happen while the player controls them.
            if (dhobject.Moving || dhobject.Held || dhobject.Hidden)
            {
                return;
            }
            // Scales the step to a 0.02 second frame: a delta of 0.04 gives t = 2, and velocities,
            // friction and gravity below are all applied with t.
            float t = (float)GameClock.GetDeltaTime() / 0.02f;
            CocosSharp.CCPoint position = dhobject.Center;
            DHObject surface = dhobject.MoveToSurface(dhobject.Value(ResourceStrings.ReadResourceString(16356)));
            float floor = dhobject.Value(ResourceStrings.ReadResourceString(13488));
            // Whatever MoveToSurface does to Center is undone here; the call is used only for the
            // surface it returns and the floor value read after it.
            dhobject.Center = position;
            float bounce = 0.5f;
            bool flag = false;
            double tilt = DeviceEnvironment.GetInstance().Rotation;
            // Half the device rotation becomes a sideways push, with a dead zone: 0.15 halves to
            // 0.075 and is dropped, while 0.4 gives 0.2 per unit of t.
            tilt /= 2d;
            if (tilt > 0d && tilt < 0.1)
            {
                tilt = 0d;
            }
            if (tilt < 0d && tilt > -0.1)
            {
                tilt = 0d;
            }
            dhobject.Vector_x += (float)(tilt * t);
            // Y grows downward here, so reaching the floor means the next Y is at or past it;
            // horizontal speed then loses friction, 0.8 per unit of t.
            if (dhobject.Center.Y + dhobject.Vector_y >= floor)
            {
                dhobject.Vector_x *= (float)Math.Pow(0.8, (double)t);
            }
            if (dhobject.Center.Y + dhobject.Vector_y >= floor && dhobject.Vector_y > 0f)
            {
                // Bounces if a surface was found, or if Center.Y is still above floor plus
                // Vector_y, that is, the object has not already passed the floor by more than one
                // step.
                if (surface != null || dhobject.Center.Y + dhobject.Vector_y < floor + dhobject.Vector_y * 2f)
                {
                    // Reverses and halves the speed, then adds 2: 10 becomes -3 and is kept, while
                    // 6 becomes -1 and 4 becomes 0, both under 3*t at t = 1 and set to zero so the
                    // object comes to rest.
                    dhobject.Vector_y = -dhobject.Vector_y * bounce + 2f;
                    if (dhobject.Vector_y < 3f * t && dhobject.Vector_y > -3f * t)
                    {
                        dhobject.Vector_y = 0f;
                    }
                    dhobject.Center = new CocosSharp.CCPoint(dhobject.Center.X, floor + dhobject.Vector_y);
                    flag = true;
                }
                else
                {
                    dhobject.Vector_y *= (float)Math.Pow(0.9, (double)t);
                }
                if (surface != null)
                {
                    foreach (ConfigData interaction in surface.Interactions)
                    {
                        if (!interaction.GetIsEnabled())
                        {
                            continue;
                        }
                        // Maps each enabled interaction name to a static method on Interactions by
                        // upper-casing its first letter, and calls it with this view and the
                        // surface's view; names with no matching method are skipped.
                        MethodInfo method = typeof(Interactions).GetMethod(string.Concat(interaction.GetName().Substring(0, 1).ToUpper(), interaction.GetName().Substring(1)));
                        if (method != null)
                        {
                            method.Invoke(null, new ObjectView[] { objectView, objectView.RoomView.FindObjectViewByObject(surface) });
                        }
                    }
                    // Records the surface elevation under the same key that was passed to
                    // MoveToSurface at the start of the step.
                    dhobject.ValueValue(ResourceStrings.ReadResourceString(16356), (double)surface.SurfaceElevation);
                }
            }
            else if (dhobject.Center.Y >= floor && dhobject.Vector_y <= 0f)
            {
                // Resting on or below the floor and not falling: upward speed decays by 0.5 per
                // unit of t, and a found surface snaps the object back to the floor.
                dhobject.Vector_y *= (float)Math.Pow((double)bounce, (double)t);
                if (surface != null)
                {
                    dhobject.Center = new CocosSharp.CCPoint(dhobject.Center.X, floor);
                    dhobject.ValueValue(ResourceStrings.ReadResourceString(16356), (double)surface.SurfaceElevation);
                }
            }
            else
            {
                // Gravity grows with 1.3 to the power t, not 1.3 times t: 1.3 at t = 1, 1.69 at t
                // = 2.
                dhobject.Vector_y += (float)Math.Pow(1.3, (double)t);
            }
            // The right wall is the room width less half the object's width; the left limit is a
            // fixed X of 20. Both reflect and halve horizontal speed and set flag so a sound
            // plays.
            if (dhobject.Center.X + dhobject.Width / 2f >= dhobject.Room.GetWidth())
            {
                dhobject.Vector_x = -dhobject.Vector_x * (float)Math.Pow((double)bounce, (double)t);
                dhobject.Center = new CocosSharp.CCPoint(dhobject.Room.GetWidth() - dhobject.Width / 2f + dhobject.Vector_x * t, dhobject.Center.Y);
                flag = true;
            }
            if (dhobject.Center.X < 20f)
            {
                dhobject.Vector_x = -dhobject.Vector_x * (float)Math.Pow((double)bounce, (double)t);
                dhobject.Center = new CocosSharp.CCPoint(20f + dhobject.Vector_x * t, dhobject.Center.Y);
                flag = true;
            }
            if (dhobject.Center.Y < 0f && dhobject.Vector_y < 0f)
            {
                dhobject.Vector_y = -dhobject.Vector_y * (float)Math.Pow((double)bounce, (double)t);
                dhobject.Center = new CocosSharp.CCPoint(dhobject.Center.X, dhobject.Vector_y);
                flag = true;
            }
            // Past Y 750 the object gets a small upward speed of -1, whatever its speed was.
            if (dhobject.Center.Y > 750f)
            {
                dhobject.Vector_y = -1f;
            }
            // Horizontal speed under 0.1*t either way is zeroed so sliding stops instead of
            // creeping forever.
            if (dhobject.Vector_x < 0.1 * t && dhobject.Vector_x > -0.1 * t)
            {
                dhobject.Vector_x = 0f;
            }
            dhobject.Center = new CocosSharp.CCPoint(dhobject.Center.X + dhobject.Vector_x * t, dhobject.Center.Y + dhobject.Vector_y * t);
            objectView.SetLogicalPosition(dhobject.Center);
            // The cast applies to SurfaceElevation before the multiply, so elevation 1.7 gives
            // layer 200; Fountain_soak divides by 200 to get the elevation back.
            objectView.Presenter.Index = (int)dhobject.SurfaceElevation * 200;
            if (!flag)
            {
                return;
            }
            AudioPlayer player = objectView.PlaySound();
            // Impact volume is the square root of Vector_squared over 50, so 625 gives 0.5.
            player.Volume = (float)Math.Sqrt((double)dhobject.Vector_squared) / 50f;
        }

        public static void Fountain_init(ObjectView view)
        {
            var particleEmitter = new ParticleEmitter(view.GetContentBounds());
            view.AddSubview(particleEmitter);
            particleEmitter.SetLogicalPosition(new CocosSharp.CCPoint(view.Object.Width / 2f, view.Object.Height / 2f));
            // Particles of type FallView start near the top centre, 10 to the left of the middle
            // and 20 below the top edge of the object.
            particleEmitter.StartAtParticle(new CocosSharp.CCPoint(view.Object.Width / 2f - 10f, view.Object.Height - 20f), typeof(FallView), 350, 5f, ResourceStrings.ReadResourceString(19708));
            particleEmitter.Start();
        }

        public static void Fountain_soak(ObjectView shower)
        {
            // Only the room's top-level subviews are checked, each as an ObjectView; the fountain
            // itself is skipped.
            foreach (ViewSprite subview in shower.RoomView.GetSubviews())
            {
                if ((object)shower == (object)subview)
                {
                    continue;
                }
                var objectView = (ObjectView)subview;
                if (!objectView.Object.IsType(ResourceStrings.ReadResourceString(5042)))
                {
                    continue;
                }
                // Objects on a layer above the fountain's elevation are skipped; integer division
                // turns layer 400 into elevation 2.
                if (!(objectView.Presenter.Index / 200 <= shower.Object.SurfaceElevation))
                {
                    continue;
                }
                // The object's point at half its width and at its full height is converted into
                // the fountain's coordinates; only objects with that point inside the fountain's
                // bounds are soaked.
                if (!CGRect.ContainsPoint(shower.GetContentBounds(), shower.ConvertPointFrom(new CocosSharp.CCPoint(objectView.Object.Width / 2f, objectView.Object.Height), objectView)))
                {
                    continue;
                }
                // Sets the soaked value to 40 and clears flag 12184 on matching descendants and on
                // the object each one is on under key 12210.
                objectView.Object.ValueValue(ResourceStrings.ReadResourceString(14792), 40d);
                foreach (ViewSprite descendant in objectView.CollectDescendants())
                {
                    var child = descendant as ObjectView;
                    if (child == null)
                    {
                        continue;
                    }
                    if (!ExtensionMethods.MyExtensions.IsEqualToString(child.Object.Name, ResourceStrings.ReadResourceString(12750)))
                    {
                        continue;
                    }
                    child.Object.BoolValue(ResourceStrings.ReadResourceString(12184), false);
                    child.Object.GetObjectOn(ResourceStrings.ReadResourceString(12210)).BoolValue(ResourceStrings.ReadResourceString(12184), false);
                }
            }
        }

        public static void Soak(ObjectView shower)
        {
            // Does nothing unless the shower's flag 12184 is set.
            if (!shower.Object.Bool(ResourceStrings.ReadResourceString(12184)))
            {
                return;
            }
            foreach (ViewSprite subview in shower.RoomView.GetSubviews())
            {
                if ((object)shower == (object)subview)
                {
                    continue;
                }
                // Unlike Fountain_soak, descendants of every other subview are checked, with no
                // layer or position test, and the soaked value is 100 instead of 40.
                foreach (ViewSprite descendant in subview.CollectDescendants())
                {
                    var objectView = descendant as ObjectView;
                    if (objectView == null)
                    {
                        continue;
                    }
                    if (objectView.Object.IsType(ResourceStrings.ReadResourceString(5042)))
                    {
                        objectView.Object.ValueValue(ResourceStrings.ReadResourceString(14792), 100d);
                    }
                    if (ExtensionMethods.MyExtensions.IsEqualToString(objectView.Object.Name, ResourceStrings.ReadResourceString(12750)))
                    {
                        objectView.Object.BoolValue(ResourceStrings.ReadResourceString(12184), false);
                        objectView.Object.GetObjectOn(ResourceStrings.ReadResourceString(12210)).BoolValue(ResourceStrings.ReadResourceString(12184), false);
                    }
                }
            }
        }

        public static void Keyboard(ObjectView keyboard)
        {
            AudioPlayer player = keyboard.PlaySound();
            // If NextRandomValue gives a non-negative integer, volume falls in 0.25 to 0.7 in
            // steps of 0.05, and position in 1.0 to 1.045.
            player.Volume = AppHelper.NextRandomValue() % 10 / 20f + 0.25f;
            player.Position = AppHelper.NextRandomValue() % 10 / 200f + 1f;
        }

        public static void Change_monitor(ObjectView view)
        {
            ObjectView monitor = view;
            // When the view is not the monitor itself, the monitor is found by name in the same
            // room.
            if (!ExtensionMethods.MyExtensions.IsEqualToString(view.Object.Name, ResourceStrings.ReadResourceString(20846)))
            {
                monitor = view.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20846));
            }
            // Cycles empty, 11748, 11754, 11760 and back to empty; any other state is left as it
            // is, yet the image is still refreshed.
            if (ExtensionMethods.MyExtensions.IsEqualToString(monitor.Object.State, ""))
            {
                monitor.Object.State = ResourceStrings.ReadResourceString(11748);
            }
            else if (ExtensionMethods.MyExtensions.IsEqualToString(monitor.Object.State, ResourceStrings.ReadResourceString(11748)))
            {
                monitor.Object.State = ResourceStrings.ReadResourceString(11754);
            }
            else if (ExtensionMethods.MyExtensions.IsEqualToString(monitor.Object.State, ResourceStrings.ReadResourceString(11754)))
            {
                monitor.Object.State = ResourceStrings.ReadResourceString(11760);
            }
            else if (ExtensionMethods.MyExtensions.IsEqualToString(monitor.Object.State, ResourceStrings.ReadResourceString(11760)))
            {
                monitor.Object.State = "";
            }
            monitor.UpdateImage();
        }

        public static void Init_lift(ObjectView view)
        {
            // The lift's state is read from a cached object whose key is a string value of this
            // view's object.
            DHObject lift = DeviceEnvironment.GetCachedObject2(view.Object.String(ResourceStrings.ReadResourceString(20864)));
            ObjectView container = view.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20888));
            ObjectView leftDoor = view.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20914));
            ObjectView rightDoor = view.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(20946));
            // Both doors are moved into the container and placed side by side from its origin, the
            // right door offset by the left door's width.
            container.AddSubview(leftDoor);
            container.AddSubview(rightDoor);
            leftDoor.Object.Center = new CocosSharp.CCPoint(leftDoor.Object.Width / 2f, leftDoor.Object.Height / 2f);
            rightDoor.Object.Center = new CocosSharp.CCPoint(rightDoor.Object.Width / 2f + leftDoor.Object.Width, rightDoor.Object.Height / 2f);
            bool open = lift.Bool(ResourceStrings.ReadResourceString(20980));
            if (open)
            {
                int level = (int)lift.Value(ResourceStrings.ReadResourceString(5058));
                DeviceEnvironment environment = DeviceEnvironment.GetInstance();
                var floor = environment.FindFloorByLevel((int)lift.Value(ResourceStrings.ReadResourceString(21000)), (int)lift.Value(ResourceStrings.ReadResourceString(21018)));
                // The lift's level value must be 1 when this room's target is not the floor found
                // from the lift's two values, and 0 when it is; any other case counts as closed.
                int current = (object)view.RoomView.Target != (object)floor ? 1 : 0;
                if (level != current)
                {
                    open = false;
                }
            }
            if (open)
            {
                // Open doors slide out by their own widths, left door to the left and right door
                // to the right, clearing the opening.
                leftDoor.Object.Center = new CocosSharp.CCPoint(leftDoor.Object.Center.X - leftDoor.Object.Width, leftDoor.Object.Center.Y);
                rightDoor.Object.Center = new CocosSharp.CCPoint(rightDoor.Object.Center.X + rightDoor.Object.Width, rightDoor.Object.Center.Y);
            }
            // Object centres were set above; these calls apply them to the door views, so the
            // doors appear where the model places them.
            leftDoor.SetLogicalPosition(leftDoor.Object.Center);
            rightDoor.SetLogicalPosition(rightDoor.Object.Center);
        }
    }
}
