/*
 * Animates a wheeled view on every call. It bounces the body against two wheels and keeps a
 * 30-entry history of X positions, which flips the sprite's mirroring after a long drag. It
 * mirrors six parts and their images to match, and drives a looping engine sound whose pitch and
 * volume follow recent speed. Object values under keys read through RedK47D6Q0EhlUjlpLq carry
 * state between calls: the history list, the mirror flag, the last applied flag and the current
 * pitch. When the object is not being moved, the method also applies friction and room-edge rules
 * to Vector_x and then advances Center.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using AppUtilities;
using AudioPlayback;
using CocosSharp;
using Collections2;
using Conversion;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Timing;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Schoolbus(ObjectView car)
        {
            ObjectView firstWheel = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15182));
            // Only the first wheel is checked here; when it is absent the whole call does nothing,
            // including sound and movement.
            if ((object)firstWheel == null)
            {
                return;
            }
            ObjectView secondWheel = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15224));
            ObjectView part1 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14838));
            ObjectView part2 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14932));
            ObjectView part3 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(14970));
            ObjectView part4 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15008));
            ObjectView part5 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15502));
            ObjectView part6 = (ObjectView)car.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(15540));

            // Small random bounce of the body against the wheels
            float bounce = AppHelper.NextRandomValue() % 2 / 2.5f;
            // Body and wheels are placed from their object Center Y on each call, so the offset
            // never builds up. A remainder of 1 gives a bounce of 0.4: the body goes up 0.4 and
            // the wheels go down 0.4.
            car.SetLogicalPosition(new CCPoint(car.GetLogicalPosition().X, car.Object.Center.Y + bounce));
            firstWheel.SetLogicalPosition(new CCPoint(firstWheel.GetLogicalPosition().X, firstWheel.Object.Center.Y - bounce));
            secondWheel.SetLogicalPosition(new CCPoint(secondWheel.GetLogicalPosition().X, secondWheel.Object.Center.Y - bounce));

            // Position history decides the facing direction while dragged
            ObjectItem history = car.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14852));
            ObjectList positions = null;
            if (history is ObjectList)
            {
                positions = (ObjectList)history;
                // The newest X is inserted at index 0, so the list runs from newest to oldest.
                positions.Insert(0, ObjectItem.ToNumberValue((int)car.GetLogicalPosition().X));
                // Once the list passes 30 entries, the oldest is dropped, keeping 30. Only then is
                // travel measured from the oldest kept entry. For example, X 900 against an oldest
                // entry of 650 gives 250, which clears the flag.
                if (positions.Count > 30)
                {
                    positions.RemoveAt(positions.Count - 1);
                    int travelled = (int)car.GetLogicalPosition().X - ExtensionMethods.MyExtensions.IntValue(positions[positions.Count - 1]);
                    // Travel changes the flag only while the object is being moved. A travel
                    // between -200 and 200 leaves the flag as it was.
                    if (car.Object.Moving)
                    {
                        if (travelled > 200)
                        {
                            car.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(13354), false);
                        }
                        else if (travelled < -200)
                        {
                            car.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(13354), true);
                        }
                    }
                }
            }

            bool facingLeft = car.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(13354));
            if (!facingLeft)
            {
                ((CCNode)car).ScaleX = Math.Abs(((CCNode)car).ScaleX);
                // The angle comes from X divided by the ScaleY of the previous call, because
                // ScaleY is reset after this line. With X 500 and ScaleY 1 it is 500 % 360 = 140,
                // so the wheels turn in step with distance.
                float angle = (int)(car.GetLogicalPosition().X / ((CCNode)car).ScaleY) % 360;
                secondWheel.SetRotationAngle(angle);
                firstWheel.SetRotationAngle(angle);
                ((CCNode)car).ScaleY = ((CCNode)car).ScaleX;
            }
            else
            {
                ((CCNode)car).ScaleX = -Math.Abs(((CCNode)car).ScaleX);
                ((CCNode)car).ScaleY = -((CCNode)car).ScaleX;
                // Here ScaleY is set first to the absolute scale, so the angle is the same
                // magnitude negated and the wheels turn the other way.
                float angle = -(int)(car.GetLogicalPosition().X / ((CCNode)car).ScaleY) % 360;
                secondWheel.SetRotationAngle(angle);
                firstWheel.SetRotationAngle(angle);
            }

            string partState = facingLeft ? RedK47D6Q0EhlUjlpLq.ReadResourceString(13354) : RedK47D6Q0EhlUjlpLq.ReadResourceString(13366);
            string positionState = facingLeft ? RedK47D6Q0EhlUjlpLq.ReadResourceString(13446) : RedK47D6Q0EhlUjlpLq.ReadResourceString(13394);

            List<ObjectView> parts = new List<ObjectView>();
            parts.Add(part1);
            parts.Add(part2);
            parts.Add(part3);
            parts.Add(part4);
            parts.Add(part5);
            parts.Add(part6);
            // Each part gets the chosen state string and a ScaleX whose sign matches the body,
            // with ScaleY kept positive. Only a part's first subview has its Position_state set
            // and its image refreshed.
            foreach (ObjectView part in parts)
            {
                part.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10824), partState);
                ((CCNode)part).ScaleX = facingLeft ? -Math.Abs(((CCNode)part).ScaleX) : Math.Abs(((CCNode)part).ScaleX);
                ((CCNode)part).ScaleY = Math.Abs(((CCNode)part).ScaleX);
                if (part.GetSubviews().Count > 0)
                {
                    ObjectView image = (ObjectView)part.GetSubviews()[0];
                    image.Object.Position_state = positionState;
                    image.UpdateImage();
                }
            }

            // A second flag records the last orientation applied. Schoolbus_init therefore runs
            // once per change, and the flag is written before that call.
            if (car.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(15426)) != facingLeft)
            {
                car.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(15426), facingLeft);
                Schoolbus_init(car);
            }

            foreach (ViewSprite descendant in car.CollectDescendants())
            {
                // Only descendants whose first subview is an ObjectView of the given type are
                // adjusted. They are given a small Vector_x of the body's sign and set back to
                // their Center, shifted 44 on X when mirrored.
                if (descendant.GetSubviews().Count > 0 && (object)descendant.GetSubviews()[0] is ObjectView)
                {
                    ObjectView child = (ObjectView)descendant.GetSubviews()[0];
                    if (child.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(10800)))
                    {
                        child.Object.Vector_x = facingLeft ? -0.1f : 0.1f;
                        child.SetLogicalPosition(child.Object.Center);
                        if (facingLeft)
                        {
                            child.SetLogicalPosition(new CCPoint(child.Object.Center.X + 44f, child.Object.Center.Y));
                        }
                    }
                }
            }

            // Engine sound follows the recent speed
            float trend = 0f;
            if (positions != null && positions.Count > 5)
            {
                // The sum telescopes to positions[0] minus positions[4], the X change over the
                // last four calls. With 120,110,100,90,80 the trend is 40, so the target pitch is
                // 40/50+1 = 1.8.
                for (int i = 1; i < 5; i++)
                {
                    trend += ExtensionMethods.MyExtensions.IntValue(positions[i - 1]) - ExtensionMethods.MyExtensions.IntValue(positions[i]);
                }
            }
            AudioPlayer engineSound = car.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(12740), true);
            float pitch = car.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(15384));
            engineSound.Looping = true;
            float targetPitch = Math.Abs(trend) / 50f + 1f;
            // Pitch moves at most 0.01 per call toward the target, with a ±0.01 band where it
            // holds. It is stored back so the next call continues from it.
            if (pitch < targetPitch - 0.01)
            {
                pitch += 0.01f;
            }
            else if (pitch > targetPitch + 0.01)
            {
                pitch -= 0.01f;
            }
            car.Object.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(15384), (double)pitch);
            float volume = pitch - 0.5f;
            // Volume follows pitch minus 0.5. It may rise by at most 0.05 per call but drops at
            // once, and is then clamped to 0..1.
            if (volume > engineSound.Volume)
            {
                volume = engineSound.Volume + 0.05f;
            }
            volume = Math.Min(volume, 1f);
            volume = Math.Max(volume, 0f);
            engineSound.Volume = volume;
            engineSound.Position = pitch;

            // The rest of the method is free movement, which is skipped while the object is being
            // moved.
            if (car.Object.Moving)
            {
                return;
            }

            // Elevation is the top of the body, Center Y plus half the scaled height. The
            // presenter index grows with it in steps of 200.
            car.Object.SurfaceElevation = car.Object.Center.Y + car.Object.Height * ((CCNode)car).ScaleY / 2f;
            car.Presenter.Index = 200 * (int)car.Object.SurfaceElevation;

            // Delta time is expressed in 0.02 s steps and friction is raised to that power, so
            // decay does not depend on frame rate. A delta of 0.04 gives 0.95² ≈ 0.9025.
            double frames = GameClock.GetDeltaTime() / 0.02;
            float friction = 0.95f;
            bool braking = false;

            // Left room edge
            if (car.Object.Center.X < 0f)
            {
                // A left neighbour tile only counts when ScaleY is above 0.99. With a neighbour,
                // speed is dropped only for a fast leftward move more than 500 past the edge.
                if (((CCNode)car).ScaleY > 0.99 && DeviceEnvironment.GetInstance().FindNeighborTile(car.Object.Room, -1, 0) != null)
                {
                    if (car.Object.Vector_x < -1d && car.GetLogicalPosition().X < -500f)
                    {
                        car.Object.Vector_x = 0f;
                    }
                }
                else
                {
                    // Without a neighbour, leftward motion is braked with friction 0.8 until it
                    // snaps to zero. A later call then finds it at 0 and sets 6 to push the object
                    // back in.
                    if (car.Object.Vector_x < 0f)
                    {
                        braking = true;
                    }
                    if (car.Object.Vector_x >= 0f)
                    {
                        car.Object.Vector_x = 6f;
                    }
                }
            }

            // Right room edge
            if (car.Object.Center.X > car.Object.Room.GetWidth())
            {
                // The right edge does the same with 1524 as the limit and no ScaleY check.
                if (DeviceEnvironment.GetInstance().FindNeighborTile(car.Object.Room, 1, 0) != null)
                {
                    if (car.Object.Vector_x > 1d && car.GetLogicalPosition().X > 1524f)
                    {
                        car.Object.Vector_x = 0f;
                    }
                }
                else
                {
                    if (car.Object.Vector_x > 0f)
                    {
                        braking = true;
                    }
                    if (car.Object.Vector_x <= 0f)
                    {
                        car.Object.Vector_x = -6f;
                    }
                }
            }

            if (braking)
            {
                friction = 0.8f;
            }
            car.Object.Vector_x = car.Object.Vector_x * (float)Math.Pow((double)friction, frames);
            // Any speed below 0.01 is snapped to zero so the decay ends.
            if (Math.Abs(car.Object.Vector_x) < 0.01)
            {
                car.Object.Vector_x = 0f;
            }
            car.Object.Center = new CCPoint(car.Object.Center.X + car.Object.Vector_x, car.Object.Center.Y);
            // The view's X follows the new Center, while its Y keeps the bounce applied above.
            car.SetLogicalPosition(new CCPoint(car.Object.Center.X, car.GetLogicalPosition().Y));
        }
    }
}
