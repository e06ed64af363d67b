/*
 * Animation handlers for a supermarket checkout scene: each takes an ObjectView and advances its
 * object's position, sound or state by one step. Sm_conveyer and Sm_rollers move resting child
 * views whose right edge lies within the parent's width. Sm_conveyer also cycles a belt view
 * through a 25-step phase stored in the object's values. Sm_trolley moves a free object with
 * damping, a pull toward its surface height, wall bounces and pushes from tall neighbours.
 * Sm_scan_init starts a repeating laser animation, and Wilter sets state "notWet" an hour after
 * the time stored under lastTimeWatered.
 */
using CocosSharp;
using ExtensionMethods;
using System;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Sm_conveyer(ObjectView objectView)
        {
            DHObject o = objectView.Object;
            ObjectView v = o.TempObject("conveyer") as ObjectView;
            // The phase is kept in the belt object's "fazakons1" value between calls and stays in
            // 0..24.
            int phase = (int)v.Object.Value("fazakons1");
            float x_start = 0f;
            float x_left = o.Width;

            // If any resting child covers the point 5 units inside the right edge, the whole step
            // is skipped, so the belt and its items stop. Example: width 300, an item centred at
            // 290 with width 20 spans 280..300 and covers 295.
            foreach (ObjectView r in objectView.GetSubviews())
            {
                if (r != objectView && !r.Object.Moving && r.Object.Center.X - r.Object.Width / 2 < x_left - 5 && r.Object.Center.X + r.Object.Width / 2 > x_left - 5)
                {
                    return;
                }
            }

            foreach (ObjectView r in objectView.GetSubviews())
            {
                // Only children whose right edge is strictly between 0 and the width move, one
                // unit right per call. Children flagged Moving are left alone.
                if (r != objectView && !r.Object.Moving && r.Object.Center.X + r.Object.Width / 2 > x_start && r.Object.Center.X + r.Object.Width / 2 < x_left)
                {
                    r.Object.Center = new CCPoint(r.Object.Center.X + 1, r.Object.Center.Y);
                    // Center only changes the model, so the view's logical position must be set as
                    // well or the sprite stays put.
                    r.SetLogicalPosition(r.Object.Center);
                }
            }

            v.SetLogicalPosition(new CCPoint(v.GetLogicalPosition().X + 1f, v.GetLogicalPosition().Y));
            phase++;
            // The belt view steps right by 1 each call and jumps back 25 on the 25th step.
            // Example: phase 24 becomes 25, the view moves -25 and phase resets to 0.
            if (phase >= 25)
            {
                v.SetLogicalPosition(new CCPoint(v.GetLogicalPosition().X - 25f, v.GetLogicalPosition().Y));
                phase = 0;
            }

            v.Object.ValueValue("fazakons1", (double)phase);
        }

        public static void Sm_rollers(ObjectView objectView)
        {
            OffsetHolder animations = new OffsetHolder();
            Audio.SoundEffect2 backgroundSound = objectView.BackgroundSound;
            // The loop sound is started once at volume 0 and reused on later calls; speed later
            // drives its volume.
            if (backgroundSound == null)
            {
                backgroundSound = objectView.PlayBackgroundSound("rolers");
                backgroundSound.SetVolume(0f);
            }
            float volume = 0f;
            // The shared holder's offset of 4 is the rotation angle given to each item on the
            // rollers.
            animations.Offset = 4f;
            DHObject o = objectView.Object;
            float rollerX = 0f;
            float border = o.Width;

            foreach (ObjectView r in objectView.GetSubviews())
            {
                OffsetAnimator animator = new OffsetAnimator();
                animator.Holder = animations;
                animator.View = r;
                if (r == objectView || r.Object.Moving)
                {
                    continue;
                }
                if (r.Object.Center.X + r.Object.Width / 2 > rollerX && r.Object.Center.X + r.Object.Width / 2 < border)
                {
                    // Speed grows by 0.1 per call while the item's right edge is in range. Y also
                    // rises by 0.002 times X, e.g. 0.4 at X = 200.
                    r.Object.Vector_x += 0.1f;
                    r.Object.Center = new CCPoint(r.Object.Center.X + r.Object.Vector_x, r.Object.Center.Y + 0.002f * r.Object.Center.X);
                    volume += r.Object.Vector_x;
                    r.SetLogicalPosition(r.Object.Center);
                    r.SetRotationAngle(animator.Holder.Offset);
                }
                else if (r.Object.Vector_x > 0.5)
                {
                    // An item that leaves the range faster than 0.5 halves the loop volume, plays
                    // the view's sound and runs a short ping-pong animation. Its speed is then
                    // reset to 0, so this happens once per exit.
                    backgroundSound.SetVolume(backgroundSound.GetVolume() * 0.5f);
                    objectView.PlaySound();
                    Effects2.ViewSprite.RunAnimationCore(0.1, 0d, Easing.EaseType.PingPongSine, new Action(animator.ApplyOffsetPlusHalf), new Action<bool>(animator.PlayOffset));
                    r.Object.Vector_x = 0f;
                }
            }

            // The target volume is the summed speed over 10; two items at speed 3 give 0.6. Volume
            // jumps up to the target at once but falls only 0.005 per call, never below 0.
            volume /= 10f;
            if (backgroundSound.GetVolume() < volume)
            {
                backgroundSound.SetVolume(volume);
            }
            else
            {
                backgroundSound.SetVolume(backgroundSound.GetVolume() - 0.005f);
            }
            if (backgroundSound.GetVolume() < 0f)
            {
                backgroundSound.SetVolume(0f);
            }
        }

        public static void Sm_scan_init(ObjectView laser)
        {
            ObjectScaler animations = new ObjectScaler();
            animations.View = laser;
            // The laser starts at 10% opacity, and a repeating linear animation with duration 0.03
            // calls ApplyHalfScale.
            animations.View.SetNormalizedOpacity(0.1f);
            Effects2.ViewSprite.RunAnimationCore(0.03, 0d, Easing.EaseType.RepeatLinear, new Action(animations.ApplyHalfScale), null);
        }

        public static void Sm_trolley(ObjectView objectView)
        {
            DHObject o = objectView.Object;
            // The velocity at entry is kept to measure how hard the trolley was hit, for damage
            // and sound volume.
            float initialVx = o.Vector_x;
            if (o.Moving || o.Held || o.Hidden)
            {
                return;
            }
            // Delta counts 0.02-second steps, so 0.04 s gives 2. Constants are raised to the power
            // delta so that decay does not depend on frame time.
            float delta = (float)Timing.GameClock.GetDeltaTime() / 0.02f;

            CCPoint oldCenter = o.Center;
            // MoveToSurface is only used to find the surface Y; the center is restored straight
            // after.
            o.MoveToSurface();
            float border = o.Center.Y;
            o.Center = oldCenter;
            float bounce = 0.5f;

            o.Vector_x = (float)(o.Vector_x * System.Math.Pow(0.96, (double)delta));
            bool damaged = false;

            // Near the surface, vertical speed decays by 0.86 per step and snaps to 0 below 0.5.
            // Otherwise speed away from it is cancelled once more than 5 units off, and 1.3^delta
            // is added toward it.
            if (o.Center.Y + o.Vector_y >= border)
            {
                o.Vector_y *= (float)System.Math.Pow(0.86, (double)delta);
                if (System.Math.Abs(o.Vector_y) < 0.5)
                {
                    o.Vector_y = 0f;
                }
            }
            else
            {
                if (o.Center.Y + 5f < border && o.Vector_y < 0f)
                {
                    o.Vector_y = 0f;
                }
                o.Vector_y += (float)System.Math.Pow(1.3, (double)delta);
            }

            // A wall hit reverses speed, scales it by 0.5^delta, places the trolley back inside
            // the edge plus one step, and flags a hit.
            if (o.Center.X + o.Width / 2f >= o.Room.GetWidth())
            {
                o.Vector_x = -o.Vector_x * (float)System.Math.Pow((double)bounce, (double)delta);
                o.Center = new CCPoint(o.Room.GetWidth() - o.Width / 2f + o.Vector_x * delta, o.Center.Y);
                damaged = true;
            }
            if (o.Center.X < o.Width / 2f)
            {
                o.Vector_x = -o.Vector_x * (float)System.Math.Pow((double)bounce, (double)delta);
                o.Center = new CCPoint(o.Width / 2f + o.Vector_x * delta, o.Center.Y);
                damaged = true;
            }
            if (o.Center.Y < 0f && o.Vector_y < 0f)
            {
                o.Vector_y = -o.Vector_y * (float)System.Math.Pow((double)bounce, (double)delta);
                o.Center = new CCPoint(o.Center.X, o.Vector_y);
                damaged = true;
            }
            // Above 750, vertical speed is forced to -1.
            if (o.Center.Y > 750f)
            {
                o.Vector_y = -1f;
            }

            foreach (ObjectView r in objectView.GetParentView().GetSubviews())
            {
                // Only intersecting neighbours taller than 100 can push the trolley.
                if (r == objectView || !(r.Object.Height > 100f) || !r.IntersectsWith(objectView))
                {
                    continue;
                }
                float bottom = objectView.GetFrameRect().origin.Y + objectView.GetFrameRect().Size.Height;
                float otherBottom = r.GetFrameRect().origin.Y + r.GetFrameRect().Size.Height;
                // Bottoms must lie within a band: up to maxBelow (80 for "kvoz", else 20) and up
                // to maxAbove ("s1", or 27 when 0). Example: bottoms 500 and 490 differ by 10 <
                // 20, so they interact.
                int maxAbove = (int)r.Object.Value("s1");
                int maxBelow = r.Object.IsType("kvoz") ? 80 : 20;
                if (maxAbove == 0)
                {
                    maxAbove = 27;
                }
                if (!(bottom - otherBottom < maxBelow) || !(otherBottom - bottom < maxAbove))
                {
                    continue;
                }

                // When the trolley is right of the neighbour's middle, an immovable neighbour
                // bounces leftward motion back at half speed. A neighbour moving right lifts the
                // trolley to at least 90% of its speed, or blends 4:1, e.g. -5 and 5 give -3.
                if (objectView.GetFrameRect().origin.X > r.GetFrameRect().origin.X + r.GetFrameRect().Size.Width / 2f)
                {
                    if (!r.Object.Movable && o.Vector_x < 0f)
                    {
                        o.Vector_x = -0.5f * o.Vector_x;
                    }
                    if (r.Object.Vector_x >= 0f)
                    {
                        if (o.Vector_x >= 0f)
                        {
                            if (o.Vector_x < r.Object.Vector_x * 0.9)
                            {
                                o.Vector_x = r.Object.Vector_x * 0.9f;
                            }
                        }
                        else
                        {
                            o.Vector_x = (4f * o.Vector_x + r.Object.Vector_x) / 5f;
                        }
                    }
                }

                // This is the mirror case for the left side, but here the immovable bounce runs
                // after the speed matching.
                if (objectView.GetFrameRect().origin.X + objectView.GetFrameRect().Size.Width / 2f < r.GetFrameRect().origin.X)
                {
                    if (r.Object.Vector_x <= 0f)
                    {
                        if (o.Vector_x <= 0f)
                        {
                            if (o.Vector_x > r.Object.Vector_x * 0.9)
                            {
                                o.Vector_x = r.Object.Vector_x * 0.9f;
                            }
                        }
                        else
                        {
                            o.Vector_x = (4f * o.Vector_x + r.Object.Vector_x) / 5f;
                        }
                    }
                    if (!r.Object.Movable && o.Vector_x > 0f)
                    {
                        o.Vector_x = -0.5f * o.Vector_x;
                    }
                }

                float change = System.Math.Abs(o.Vector_x - initialVx);
                // A change over 5 against an immovable or "gvozd_small" neighbour counts as a hit.
                if ((!r.Object.Movable || r.Object.IsType("gvozd_small")) && change > 5f)
                {
                    damaged = true;
                }
            }

            // Speeds within ±0.1·delta snap to 0, so the trolley settles instead of creeping.
            if (o.Vector_x < 0.1 * delta && o.Vector_x > -0.1 * delta)
            {
                o.Vector_x = 0f;
            }
            o.Center = new CCPoint(o.Center.X + o.Vector_x * delta, o.Center.Y + o.Vector_y * delta);
            objectView.SetLogicalPosition(o.Center);
            o.SurfaceElevation = o.Center.Y + o.Height / 2f;
            // Draw order follows the top edge; the cast truncates before multiplying by 200.
            objectView.Presenter.Index = (int)o.SurfaceElevation * 200;
            if (damaged)
            {
                AudioPlayback.AudioPlayer sound = objectView.PlaySound();
                // Volume follows the velocity change over 40, e.g. a change of 20 gives 0.5.
                sound.Volume = System.Math.Abs(o.Vector_x - initialVx) / 40f;
            }
            // The stacked surface is refreshed only when the trolley actually moved.
            if (!oldCenter.Equals(o.Center))
            {
                o.Room.UpdateStackedSurface(o);
            }
        }

        public static void Wilter(ObjectView flowersview)
        {
            DHObject o = flowersview.Object;
            if (o.State.IsEqualToString("notWet"))
            {
                return;
            }
            DateTime? startTime = o.ObjectValue("lastTimeWatered").ToObject() as DateTime?;
            // The first call without a stored time records the current UTC time and returns, so
            // the hour counts from that call.
            if (startTime == null)
            {
                startTime = new DateTime?(DateTime.UtcNow);
                o.ObjectValue("lastTimeWatered", (object)startTime);
                return;
            }
            DateTime currentTime = DateTime.UtcNow;
            TimeSpan ts = currentTime.Subtract((DateTime)startTime);
            // After more than 3600 seconds the state becomes "notWet" and the image is reloaded;
            // later calls return at once.
            if (ts.TotalSeconds > 3600.0)
            {
                o.State = "notWet";
                flowersview.UpdateImage();
            }
        }
    }
}
