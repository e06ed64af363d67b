/*
 * Advances one frame of bouncing motion for an object view. It scales the velocity by the frame
 * delta, applies friction, device tilt and gravity, and resolves contacts with sibling views of
 * several object types. It then bounces the object off its surface, the room's sides and Y zero,
 * writes back position, rotation and draw index, and plays a sound if any bounce happened. State
 * carries between frames through the object's Center, Vector_x, Vector_y, Rotation and its named
 * values and flags. MoveToSurface only probes the resting height, because Center is restored right
 * after and only the final velocity step moves the object.
 */
using System;
using System.Reflection;
using App.Sync;
using CocosSharp;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Serilog;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {

        public static void Bouncer(ObjectView objectView)
        {
            var o = objectView.Object;

            // Moving, held or hidden objects are left untouched for the frame, so their velocity
            // and position keep whatever other code sets.
            if (o.Moving || o.IsHeld || o.Hidden)
            {
                return;
            }

            // Delta time over 0.02, so a 0.02 delta gives 1.0 and 0.04 gives 2.0. The per-frame
            // factors below are multiplied by it or raised to its power.
            var elapsedSeconds = Timing.GameClock.GetDeltaTime() / 0.02;

            // Previous center is one unscaled velocity step back. The contact blocks use it to
            // test whether an overlap is new.
            var previousCenter =
                new CCPoint(o.Center.X - o.Vector_x, o.Center.Y - o.Vector_y);

            var currentCenter = o.Center;

            // The Y that MoveToSurface leaves is kept as median, the height the object lands at.
            // The returned object, possibly null, is the surface used for bouncing and
            // interactions.
            var collidedObject = o.MoveToSurface(o.Value(ResourceStrings.ReadResourceString(16356)));

            var median = o.Center.Y;

            o.Center = currentCenter;

            var multiply = 0.8f;

            // Horizontal friction, for example 0.99 squared is about 0.98 when elapsedSeconds is
            // 2.
            o.Vector_x = o.Vector_x * (float)Math.Pow(0.99, elapsedSeconds);

            var jump = false;

            // Halved tilt strictly between -0.1 and 0.1 becomes zero. A rotation of 0.15 halves to
            // 0.075 and is dropped, while 0.3 gives 0.15 and pushes Vector_x.
            double tilt = DeviceEnvironment.GetInstance().Rotation;
            tilt /= 2;
            if (tilt > 0 && tilt < 0.1)
                tilt = 0;
            if (tilt < 0 && tilt > -0.1)
                tilt = 0;
            o.Vector_x += (float)(tilt * elapsedSeconds);

            // Every sibling is tested against every type below, so one sibling can trigger more
            // than one block.
            foreach (ObjectView other in objectView.GetParentView().GetSubviews())
            {
                if (ReferenceEquals(other, objectView))
                    continue;

                // Stepping back to previousCenter tells a fresh hit from an ongoing overlap. If it
                // still overlaps, the position is restored with no bounce. Otherwise horizontal
                // speed reverses at 0.8 strength plus the other's speed, so 5 against a still
                // object becomes -4.
                if (other.Object.IsType(ResourceStrings.ReadResourceString(5042)) && other.IntersectsWith(objectView))
                {
                    objectView.SetLogicalPosition(previousCenter);
                    if (other.IntersectsWith(objectView))
                    {
                        objectView.SetLogicalPosition(currentCenter);
                    }
                    else
                    {
                        objectView.SetLogicalPosition(currentCenter);
                        o.Vector_x = -o.Vector_x * multiply + other.Object.Vector_x;
                        jump = true;
                        if (o.Vector_y > 0)
                            o.Vector_y = -o.Vector_y + other.Object.Vector_y;
                    }
                }

                // Same fresh-hit test, but only a positive Vector_y is reflected; Vector_x is
                // kept.
                if (other.Object.IsType(ResourceStrings.ReadResourceString(16368)) && other.IntersectsWith(objectView))
                {
                    objectView.SetLogicalPosition(previousCenter);
                    if (other.IntersectsWith(objectView))
                    {
                        objectView.SetLogicalPosition(currentCenter);
                    }
                    else
                    {
                        objectView.SetLogicalPosition(currentCenter);
                        jump = true;
                        if (o.Vector_y > 0)
                            o.Vector_y = -o.Vector_y + other.Object.Vector_y;
                    }
                }

                // Fresh hit here only turns positive Vector_x negative, and the next block only
                // turns negative Vector_x positive.
                if (other.Object.IsType(ResourceStrings.ReadResourceString(16382)) && other.IntersectsWith(objectView))
                {
                    objectView.SetLogicalPosition(previousCenter);
                    if (other.IntersectsWith(objectView))
                    {
                        objectView.SetLogicalPosition(currentCenter);
                    }
                    else
                    {
                        objectView.SetLogicalPosition(currentCenter);
                        jump = true;
                        if (o.Vector_x > 0)
                            o.Vector_x = -o.Vector_x;
                    }
                }

                if (other.Object.IsType(ResourceStrings.ReadResourceString(16404)) && other.IntersectsWith(objectView))
                {
                    objectView.SetLogicalPosition(previousCenter);
                    if (other.IntersectsWith(objectView))
                    {
                        objectView.SetLogicalPosition(currentCenter);
                    }
                    else
                    {
                        objectView.SetLogicalPosition(currentCenter);
                        jump = true;
                        if (o.Vector_x < 0)
                            o.Vector_x = -o.Vector_x;
                    }
                }

                if (other.Object.IsType(ResourceStrings.ReadResourceString(16428)))
                {
                    if (o.Vector_y > 0 && other.IntersectsWith(objectView))
                    {
                        // Vector_x steers toward the other view by a tenth of the X gap, so a gap
                        // of 50 gives 5. Vector_y moves halfway toward 1, so 9 becomes 5.
                        o.Vector_x = (other.GetLogicalPosition().X - objectView.GetLogicalPosition().X) / 10f;
                        o.Vector_y += (1f - o.Vector_y) / 2f;
                        o.SurfaceElevation = 600f;
                        var target = objectView.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(16444));
                        // Bottom-center anchor and a Y of center minus half height keep the named
                        // view's bottom edge in place while ScaleY stretches it.
                        target.Presenter.ApplyAnchor(new CCPoint(0.5f, 0f));
                        target.SetLogicalPosition(new CCPoint(target.GetLogicalPosition().X,
                            target.Object.Center.Y - target.Object.Height / 2f));
                        // With the object's Y above the other's the fraction is negative, so the
                        // scale grows: Y 660 against 600 gives 1.1.
                        if (o.Center.Y > other.GetLogicalPosition().Y)
                            target.ScaleY = 1f - (other.GetLogicalPosition().Y - o.Center.Y) / 600f;
                        other.Object.BoolValue(ResourceStrings.ReadResourceString(16476), true);
                    }
                    else if (other.Object.Bool(ResourceStrings.ReadResourceString(16476)))
                    {
                        // Once the contact ends, the flag set above is cleared and the named
                        // view's scale is reset over 0.1.
                        var state = new AnimationState();
                        state.Target = objectView.RoomView.FindObjectViewByName(ResourceStrings.ReadResourceString(16444));
                        other.Object.BoolValue(ResourceStrings.ReadResourceString(16476), false);
                        ViewSprite.RunAnimation(0.1, state.ResetScale);
                    }
                }

                if (o.Vector_y > 0 && other.Object.IsType(ResourceStrings.ReadResourceString(16490)) &&
                    other.IntersectsWith(objectView))
                {
                    double dx = objectView.GetLogicalPosition().X - other.GetLogicalPosition().X;
                    double dy = objectView.GetLogicalPosition().Y - other.GetLogicalPosition().Y;
                    var radius = objectView.Object.Width / 2f;

                    // Contact counts only within half the object's width of the other's position.
                    if (dx * dx + dy * dy < radius * radius)
                    {
                        // The flag makes one contact deflect only once; any sibling failing the
                        // test clears it again.
                        if (objectView.Object.Bool(ResourceStrings.ReadResourceString(16514)))
                            continue;

                        // dx becomes the slope dx/dy. With dy zero it becomes the sign of dx, and
                        // with both zero it stays 0.
                        if (dy != 0)
                            dx /= dy;
                        else if (dx > 0)
                            dx = 1;
                        else if (dx < 0)
                            dx = -1;

                        // With dx equal to dy the slope is 1 and the angle is -π/4. Vector_y
                        // becomes about -0.707 times itself, and Vector_x is scaled by about
                        // -0.707 before about -3.54 is added.
                        var angle = -Math.Atan(dx);

                        o.Vector_y = -(float)Math.Cos(angle) * o.Vector_y;
                        o.Vector_x = (float)Math.Sin(angle) * o.Vector_x;
                        o.Vector_x += (float)Math.Sin(angle) * 5f;
                        jump = true;
                        objectView.Object.BoolValue(ResourceStrings.ReadResourceString(16514), true);
                    }
                    else
                    {
                        objectView.Object.BoolValue(ResourceStrings.ReadResourceString(16514), false);
                    }
                }
                else
                {
                    objectView.Object.BoolValue(ResourceStrings.ReadResourceString(16514), false);
                }
            }

            // Spin follows horizontal speed: Vector_x 4 with elapsedSeconds 1 adds 5.8.
            o.Rotation += o.Vector_x * 1.45f * (float)elapsedSeconds;
            objectView.SetRotationAngle(o.Rotation);

            // The next step reaches median while Vector_y is positive.
            if (o.Center.Y + o.Vector_y >= median && o.Vector_y > 0)
            {
                // The test holds when a surface was found or when Center.Y is below median plus
                // Vector_y.
                if (collidedObject != null || o.Center.Y + o.Vector_y < median + o.Vector_y * 2f)
                {
                    // Damped reflection with a lift of 2, so 10 becomes -6. At 2.5 the result is
                    // 0, and anything within ±3×elapsedSeconds is zeroed so resting objects stop.
                    o.Vector_y = -o.Vector_y * multiply + 2f;
                    if (o.Vector_y < 3 * elapsedSeconds && o.Vector_y > -3 * elapsedSeconds)
                        o.Vector_y = 0;
                    o.Center = new CCPoint(o.Center.X, median + o.Vector_y);
                    jump = true;
                }
                else
                {
                    o.Vector_y *= (float)Math.Pow(0.9, elapsedSeconds);
                }

                if (collidedObject != null)
                {
                    foreach (var interaction in collidedObject.Interactions)
                    {
                        if (!interaction.GetIsEnabled())
                            continue;

                        // The interaction name with its first letter upper-cased is looked up as a
                        // public static method on Interactions. A name with no match is skipped by
                        // the null check. Substring(0, 1) needs a name of at least one character.
                        MethodInfo stateChange = typeof(Interactions).GetMethod(
                            interaction.GetName().Substring(0, 1).ToUpper() +
                            interaction.GetName().Substring(1));

                        stateChange?.Invoke(null, new object[] { objectView, objectView.RoomView.FindObjectViewByObject(collidedObject) });
                    }

                    // The surface's elevation is stored under the same key MoveToSurface read, so
                    // the next frame probes from it.
                    o.ValueValue(ResourceStrings.ReadResourceString(16356), (double)collidedObject.SurfaceElevation);
                }
            }
            else if (o.Center.Y >= median && o.Vector_y <= 0)
            {
                // At or past median with Vector_y not positive, that speed decays by 0.8 to the
                // power elapsedSeconds, and the object snaps to median when a surface exists.
                o.Vector_y = o.Vector_y * (float)Math.Pow(multiply, elapsedSeconds);
                if (collidedObject != null)
                {
                    o.Center = new CCPoint(o.Center.X, median);
                    o.ValueValue(ResourceStrings.ReadResourceString(16356), (double)collidedObject.SurfaceElevation);
                }
            }
            else
            {
                // Gravity grows by a power, not linearly: 1.3 per frame at elapsedSeconds 1, 1.69
                // at 2.
                o.Vector_y += (float)Math.Pow(1.3, elapsedSeconds);
            }

            // The right limit is room width minus half the object's width. The object is placed
            // inside it plus one damped reversed step.
            if (o.Center.X + o.Width / 2 >= o.Room.GetWidth())
            {
                o.Vector_x = -o.Vector_x * 
                             (float)Math.Pow(multiply, elapsedSeconds);
                o.Center = new CCPoint(o.Room.GetWidth() - o.Width / 2 + o.Vector_x * (float)elapsedSeconds, o.Center.Y);
                jump = true;
            }

            // The left limit checks the center against a fixed 20, not the object's edge.
            if (o.Center.X < 20)
            {
                o.Vector_x = -o.Vector_x * 
                             (float)Math.Pow(multiply, elapsedSeconds);
                o.Center =
                    new CCPoint(20 + o.Vector_x * (float)elapsedSeconds, o.Center.Y);
                jump = true;
            }

            // Below Y zero and still moving negative, the speed is reflected and damped, and Y is
            // set to that new speed.
            if (o.Center.Y < 0 && o.Vector_y < 0)
            {
                o.Vector_y = -o.Vector_y * (float)Math.Pow(multiply, elapsedSeconds);
                o.Center = new CCPoint(o.Center.X, o.Vector_y);
                jump = true;
            }

            // Above Y 750, Vector_y is forced to -1 every frame.
            if (o.Center.Y > 750)
            {
                o.Vector_y = -1;
            }

            // Horizontal speeds under 0.1×elapsedSeconds in size are zeroed so drift stops.
            if (o.Vector_x > -0.1f * elapsedSeconds && o.Vector_x < 0.1f * elapsedSeconds)
            {
                    o.Vector_x = 0;
            }

            o.Center = new CCPoint(o.Center.X + o.Vector_x * (float)elapsedSeconds, o.Center.Y + o.Vector_y * (float)elapsedSeconds);
            objectView.SetLogicalPosition(o.Center);
            // The cast applies before the multiply: an elevation of 2.7 gives 2 and an index of
            // 400, and 600 gives 120000.
            objectView.Presenter.Index = (int)o.SurfaceElevation * 200;

            if (jump)
            {
                // Volume is the square root of Vector_squared over 50, so 100 gives 0.2.
                objectView.PlaySound().Play((float)Math.Sqrt(o.Vector_squared) / 50f);
            }
        }
    }
}
