/*
 * Advances the dog's animation by one step. It reads and writes counters, timestamps and string
 * keys kept on the dog's object, so each call picks up where the previous one left off. From those
 * keys, holding, movement and random draws it chooses a Position_state and facing, walks the dog
 * toward a stored target X, and may start eating or play a sound. Gravity runs near the end,
 * followed by a bed-restore step and the image refresh. Sound works in two phases: while the
 * pending key (resource 25820) is empty, an idle dog gets a pending value and a due time (key
 * 25912), and once that time passes the pending value is acted on.
 */
using System;
using App.Sync;
using AppUtilities;
using Clocks;
using CocosSharp;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Dog(ObjectView dog)
        {
            DeviceEnvironment.GetInstance();
            // Ticks are 100 ns units, so dividing by 10^7 gives seconds; keeping only the fraction
            // gives a phase in [0,1) within the current second. The frame flip-flops below use it:
            // (int)(tick*N)%2 alternates N times a second, e.g. tick 0.6 with N=12 gives 7, which
            // is odd.
            double tick = DateTime.UtcNow.Ticks / (double)10000000.0;
            tick = tick - Math.Floor(tick);
            var center = dog.Object.Center;
            bool neighbourHome = dog.Object.Room.GetSource().ObjectForKey("neighbour_home").BoolValue();
            // While the room's neighbour_home flag is true, guard_timer is pinned at 100 on every
            // call. Once the flag clears it counts down one per call, and tests against 50 pick
            // the livelier branches for the first 50 of those calls.
            if (neighbourHome) dog.Object.ValueValue("guard_timer", 100d);
            int guard = (int)dog.Object.Value("guard_timer");
            if (guard > 0)
            {
                dog.Object.ValueValue("guard_timer", guard - 1);
            }
            var age = dog.Object.Value("age");
            // Sleep branch: the dog is neither held nor moving and age is strictly between 11 and
            // 86. Age drops 0.5 per call, so a dog at age 20 sleeps for 18 calls: the check at
            // 11.5 still passes, and at exactly 11 it fails.
            if (!dog.Object.Held && !dog.Object.Moving && age < 86 & age > 11)
            {
                var simulated_age = dog.Object.Value("age_simulated");
                // Alternates between the two sleep frames 6 times a second.
                if ((int)(tick * 12) % 2 > 0)
                {
                    dog.Object.Position_state = Localization.ReadResourceString(25992);
                }
                else
                {
                    dog.Object.Position_state = Localization.ReadResourceString(26008);
                }
                dog.UpdateImage();
                dog.Object.ValueValue("age", age - 0.5);
                dog.Object.BoolValue("__SLEEPING", true);
                // age_simulated drops by one per sleeping call only while it is above 5.
                if (simulated_age > 5)
                {
                    dog.Object.ValueValue("age_simulated", simulated_age - 1);
                }
                // Gravity still applies to a sleeping dog; the return skips all the awake logic
                // below.
                Gravity(dog);
                return;
            }
            else
            {
                // Seeds the idle-start timestamp if it is absent, so the elapsed-time test in the
                // idle branch has a DateTime to subtract.
                if (dog.Object.ObjectValue(Localization.ReadResourceString(25878)).ToObject() == null)
                {
                    dog.Object.ObjectValue(Localization.ReadResourceString(25878), new ClockSource(DateTime.UtcNow));
                }
                // Runs once on waking: clears the sleep flag and the sleep frame, so the next
                // steps start from an empty state.
                if (dog.Object.Bool("__SLEEPING"))
                {
                    dog.Object.BoolValue("__SLEEPING", false);
                    dog.Object.Position_state = "";
                }
            }
            // The value is read before the decrement; the pre-decrement value also raises the
            // random sound chance near the end.
            var sound_timeout = (int)dog.Object.Value("__DOGSOUNDTIMEOUT");
            if (sound_timeout > 0)
            {
                dog.Object.ValueValue("__DOGSOUNDTIMEOUT", sound_timeout - 1);
            }
            //fixing
            if (dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(26046)))
            {
                dog.Object.Position_state = "";
            }
            //animation restoring
            if (dog.Object.Position_state.Contains(Localization.ReadResourceString(26056)))
            {
                // While the current frame contains 26056 and the last noise was under 0.3 s ago,
                // the method returns early and freezes the frame during the sound.
                if ((DateTime.UtcNow - (DateTime)dog.Object.ObjectValue("__NOISETIMESTAMP").ToObject()).TotalSeconds < 0.3)
                {
                    return;
                }
            }
            // A state containing 5902 is only set while moving (Y below 560), so it is dropped
            // once the dog stops.
            if (!dog.Object.Moving && dog.Object.Position_state.Contains(Localization.ReadResourceString(5902)))
            {
                dog.Object.Position_state = "";
            }
            //animations timers
            if (dog.Object.Held)
            {
                // Holders of type 5042 or 26088 leave the state alone; any other holder forces the
                // held state 25860.
                if (!dog.Object.Held_by.IsType(Localization.ReadResourceString(5042)) && !dog.Object.Held_by.IsType(Localization.ReadResourceString(26088)))
                {
                    if (!dog.Object.Position_state.Contains(Localization.ReadResourceString(25860)))
                    {
                        dog.Object.Position_state = Localization.ReadResourceString(25860);
                    }
                }
            }
            // The held marker is turned into one of two held poses: 13446 if the state also
            // contains 13354, otherwise 13394. A state freshly forced above to plain 25860
            // therefore becomes 13394.
            if (dog.Object.Position_state.Contains(Localization.ReadResourceString(25860)))
            {
                if (dog.Object.Position_state.Contains(Localization.ReadResourceString(13354)))
                {
                    dog.Object.Position_state = Localization.ReadResourceString(13446);
                }
                else
                {
                    dog.Object.Position_state = Localization.ReadResourceString(13394);
                }
            }
            if (!dog.Object.Held)
            {
                dog.Presenter.Index -= 100;
            }
            // Moving branch: it restarts the idle timestamp and clears both sound keys. Any
            // pending sound is dropped, and the dog must be still for more than 2 s before a new
            // one is picked.
            if (dog.Object.Moving)
            {
                dog.Object.ObjectValue(Localization.ReadResourceString(25878), new ClockSource(DateTime.UtcNow));
                dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                dog.Object.StringValue(Localization.ReadResourceString(25842), "");
                // Above logical Y 560, a walking state becomes 5902. Otherwise the frame
                // alternates every 80 units of X: X=170 gives 170/80=2, which is even, so 26110.
                if (dog.GetLogicalPosition().Y < 560)
                {
                    if (dog.Object.Position_state.Contains(Localization.ReadResourceString(25900)))
                    {
                        dog.Object.Position_state = Localization.ReadResourceString(5902);
                    }
                }
                else if (dog.Object.Position_state.Contains(Localization.ReadResourceString(25900)) || dog.Object.Position_state.Contains(Localization.ReadResourceString(5902)))
                {
                    dog.Object.Position_state = (int)(dog.GetLogicalPosition().X / 80) % 2 == 0 ? Localization.ReadResourceString(26110) : Localization.ReadResourceString(25900);
                }
                // Facing changes only when |Vector_x| is above 4. Between -4 and 4 the previous
                // facing stays, which keeps small drifts from flipping the sprite. State "1" marks
                // the negative-x facing.
                if (dog.Object.Vector_x < -4)
                {
                    dog.Object.BoolValue("__DOGDIRECTION", true);
                }
                else if (dog.Object.Vector_x > 4)
                {
                    dog.Object.BoolValue("__DOGDIRECTION", false);
                }
                if (dog.Object.Bool("__DOGDIRECTION"))
                {
                    dog.Object.State = "1";
                }
                else
                {
                    dog.Object.State = "";
                }
                dog.UpdateImage();
                return;
            }
            // Key 25842 equal to 26174 marks a walk toward food. If it started more than 5 s ago
            // (stamp 26194), the walk is abandoned and the keys and state are cleared.
            if (dog.Object.String(Localization.ReadResourceString(25842)).IsEqualToString(Localization.ReadResourceString(26174)))
            {
                if ((DateTime.UtcNow - (DateTime)dog.Object.ObjectValue(Localization.ReadResourceString(26194)).ToObject()).TotalSeconds > 5)
                {
                    dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                    dog.Object.StringValue(Localization.ReadResourceString(25842), "");
                    dog.Object.Position_state = "";
                }
            }
            string sounding = dog.Object.String(Localization.ReadResourceString(25820));
            // An empty pending key selects the "pick a sound" phase; a non-empty key selects the
            // "wait for due time" phase.
            bool hasSound = !string.IsNullOrEmpty(sounding);
            //first - no sound
            if (!hasSound)
            {
                // When held by type 26220 in pose 13446, pending 13810 is queued for 3 +
                // NextRandomValue()%5 seconds; a draw of 12 gives 3+2=5 s.
                if (dog.Object.Held && dog.Object.Held_by.IsType(Localization.ReadResourceString(26220)))
                {
                    if (dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(13446)))
                    {
                        dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(3 + AppHelper.NextRandomValue() % 5)));
                        dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(13810));
                        dog.Object.StringValue(Localization.ReadResourceString(25842), Localization.ReadResourceString(13810));
                    }
                }
                // Idle pick: not held, zero velocity, empty state, and more than 2 s since the
                // idle timestamp.
                if (!dog.Object.Held && dog.Object.Vector_squared == 0)
                {
                    if (dog.Object.Position_state.IsEqualToString(""))
                    {
                        if ((DateTime.UtcNow - (DateTime)dog.Object.ObjectValue(Localization.ReadResourceString(25878)).ToObject()).TotalSeconds > 2)
                        {
                            // When muted, draws whose %10 is 6 to 9 pick 26244 and the rest pick
                            // 25900. When unmuted, only 8 or 9 pick 26244 and the rest pick 13810,
                            // so 13810 is never picked here while muted.
                            if (DeviceEnvironment.IsMuted)
                            {
                                if (AppHelper.NextRandomValue() % 10 > 5)
                                {
                                    dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(26244));
                                }
                                else
                                {
                                    dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(25900));
                                }
                            }
                            else
                            {
                                if (AppHelper.NextRandomValue() % 10 > 7)
                                {
                                    dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(26244));
                                }
                                else
                                {
                                    dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(13810));
                                }
                            }
                            // During a food walk the due time is now. Otherwise, with guard below
                            // 50, integer division turns %90/30 into 0, 1 or 2 extra seconds; a
                            // draw of 75 gives 2+2=4 s. A high guard gives 0.4 s.
                            if (dog.Object.String(Localization.ReadResourceString(25842)).IsEqualToString(Localization.ReadResourceString(26174)))
                            {
                                dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow));
                            }
                            else
                            {
                                if (guard < 50)
                                {
                                    dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(2 + AppHelper.NextRandomValue() % 90 / 30)));
                                }
                                else
                                {
                                    dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(0.4)));
                                }
                            }
                        }
                    }
                }
                // Resting in pose 13446 overrides any pick made just above with pending 25900. The
                // due time is 3 to 7 s when guard is at most 50, and 1 s above that.
                if (!dog.Object.Held && dog.Object.Vector_squared == 0 && dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(13446)))
                {
                    dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(25900));
                    if (guard <= 50)
                    {
                        dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(3 + AppHelper.NextRandomValue() % 5)));
                    }
                    else
                    {
                        dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(1)));
                    }
                }
                //sound timeout
                if (dog.Object.String(Localization.ReadResourceString(25842)).IsEqualToString(""))
                {
                    dog.Object.StringValue(Localization.ReadResourceString(25842), dog.Object.String(Localization.ReadResourceString(25820)));
                    dog.Object.ObjectValue(Localization.ReadResourceString(26194), new ClockSource(DateTime.UtcNow));
                }
            }
            //timeout
            else
            {
                // A missing or non-DateTime value gives null, and the pending sound then waits.
                var timer = dog.Object.ObjectValue(Localization.ReadResourceString(25912)).ToObject() as DateTime?;
                if (timer.HasValue && timer.Value < DateTime.UtcNow)
                {
                    // Pending 26244 resolves into pose 13446 and clears the pending key.
                    if (dog.Object.String(Localization.ReadResourceString(25820)).IsEqualToString(Localization.ReadResourceString(26244)))
                    {
                        dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                        dog.Object.Position_state = Localization.ReadResourceString(13446);
                    }
                    // Pending 13810: when held, it shows once and clears. When muted or the
                    // neighbour is home, it clears with no frame; the single | evaluates both
                    // flags. Otherwise it shows and reschedules 3 to 7 s later while staying
                    // pending, so it repeats.
                    if (dog.Object.String(Localization.ReadResourceString(25820)).IsEqualToString(Localization.ReadResourceString(13810)))
                    {
                        if (dog.Object.Held)
                        {
                            dog.Object.Position_state = Localization.ReadResourceString(13810);
                            dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                        }
                        else if (DeviceEnvironment.IsMuted | neighbourHome)
                        {
                            dog.Object.Position_state = "";
                            dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                        }
                        else
                        {
                            dog.Object.Position_state = Localization.ReadResourceString(13810);
                            dog.Object.ObjectValue(Localization.ReadResourceString(25912), new ClockSource(DateTime.UtcNow.AddSeconds(3 + AppHelper.NextRandomValue() % 5)));
                        }
                    }
                    if (!dog.Object.Held && dog.Object.String(Localization.ReadResourceString(25820)).IsEqualToString(Localization.ReadResourceString(25900)))
                    {
                        dog.Object.StringValue(Localization.ReadResourceString(25820), "");
                        dog.Object.Position_state = Localization.ReadResourceString(25900);
                        // The walk style follows key 25842: 22712 (the fast walk below, speed 5)
                        // if that key holds 22712, otherwise 25900 (speed 2).
                        dog.Object.Position_state = dog.Object.String(Localization.ReadResourceString(25842)).IsEqualToString(Localization.ReadResourceString(22712)) ? Localization.ReadResourceString(22712) : Localization.ReadResourceString(25900);
                        var food = FindFoodFor(Localization.ReadResourceString(26254), dog);
                        if (!(food is null))
                        {
                            var food_object = food.Object;
                            // Converts the food's position into room coordinates, so it can be
                            // compared with the dog's Center.
                            var food_point = food.FindParentView().ComputeConvertedPoint(food.GetLogicalPosition(), food.RoomView);
                            // Mouth X is the edge on the facing side, inset by 20. For example,
                            // center 300, width 100, facing negative x: 300-50+20=270.
                            var direct = dog.Object.Center.X + (dog.Object.Bool("__DOGDIRECTION") ? -dog.Object.Width / 2 + 20 : dog.Object.Width / 2 - 20);
                            // Eating needs the mouth within half the food's width horizontally and
                            // surface elevations within 7. The method returns after the attempt
                            // whether Eat succeeds or not.
                            if (Math.Abs(direct - food_point.X) < food_object.Width / 2 && Math.Abs(dog.Object.SurfaceElevation - food_object.SurfaceElevation) < 7)
                            {
                                AppHelper.InitLogging(Localization.ReadResourceString(26272));
                                // On success, the eating frame and a fresh 26194 stamp start the 2
                                // s chewing alternation further down.
                                if (Interactions.Eat(dog, dog.RoomView.FindObjectViewByObject(food_object)))
                                {
                                    dog.Object.Position_state = Localization.ReadResourceString(25992);
                                    dog.UpdateImage();
                                    dog.Object.StringValue(Localization.ReadResourceString(25842), Localization.ReadResourceString(25992));
                                    dog.Object.ObjectValue(Localization.ReadResourceString(26194), new ClockSource(DateTime.UtcNow));
                                }
                                return;
                            }
                            else
                            {
                                var x = food_point.X;
                                // With the mouth already within 20 of the food's X, the target is
                                // moved 20 to 49 units further in the facing direction.
                                if (Math.Abs(direct - food_point.X) < 20)
                                {
                                    x = dog.Object.Bool("__DOGDIRECTION") ? direct - 20 - AppHelper.NextRandomValue() % 30 : direct + 20 + AppHelper.NextRandomValue() % 30;
                                }
                                else
                                {
                                    // Otherwise the target is offset by width/2-30 toward the dog,
                                    // so the mouth ends near the food, and facing points at it.
                                    // For example, width 100 and food X 500 with center 300 give
                                    // 500-20=480, facing positive x.
                                    var x_offset = dog.Object.Width / 2 - 30;
                                    x = x > dog.Object.Center.X ? x - x_offset : x + x_offset;
                                    dog.Object.BoolValue("__DOGDIRECTION", x < dog.Object.Center.X);
                                }
                                dog.Object.ValueValue(Localization.ReadResourceString(26300), x);
                                // Key 26316 holds the target height: the food's surface elevation
                                // minus half the dog's height minus 5. The walk steps compare
                                // Center.Y against it.
                                dog.Object.ValueValue(Localization.ReadResourceString(26316), food_object.SurfaceElevation - dog.Object.Height / 2 - 5);
                                // The food-walk marker is stamped only on the first approach, so
                                // the 5 s abandon timer is not restarted on every retarget.
                                if (!dog.Object.String(Localization.ReadResourceString(25842)).IsEqualToString(Localization.ReadResourceString(26174)))
                                {
                                    dog.Object.StringValue(Localization.ReadResourceString(25842), Localization.ReadResourceString(26174));
                                    dog.Object.ObjectValue(Localization.ReadResourceString(26194), new ClockSource(DateTime.UtcNow));
                                }
                            }
                        }
                        else
                        {
                            // With no food, the dog wanders: slow walk when guard is below 50,
                            // fast walk otherwise.
                            if (guard < 50)
                            {
                                dog.Object.StringValue(Localization.ReadResourceString(25842), Localization.ReadResourceString(25900));
                            }
                            else
                            {
                                dog.Object.StringValue(Localization.ReadResourceString(25842), Localization.ReadResourceString(22712));
                            }
                            dog.Object.ObjectValue(Localization.ReadResourceString(26194), new ClockSource(DateTime.UtcNow));
                            // Draws whose %100 is below 40 reverse the facing before the distance
                            // is applied.
                            if (AppHelper.NextRandomValue() % 100 < 40)
                            {
                                dog.Object.BoolValue("__DOGDIRECTION", !dog.Object.Bool("__DOGDIRECTION"));
                            }
                            // A wander distance of 50 to 249 units when the draw is non-negative.
                            var distance = AppHelper.NextRandomValue() % 200 + 50;
                            dog.Object.ValueValue(Localization.ReadResourceString(26300), dog.Object.Center.Y);
                            // A height target of 0 disables the vertical adjustment, because the
                            // walk steps act only when 26316 is positive. A high guard gets a
                            // small draw instead.
                            dog.Object.ValueValue(Localization.ReadResourceString(26316), guard < 50 ? 0 : AppHelper.NextRandomValue() % 10 - 5);
                            if (!dog.Object.Bool("__DOGDIRECTION"))
                            {
                                var x = dog.Object.Center.X + distance;
                                // Keeps the target at least 100 units from either room edge. For
                                // example, center 1000, distance 200 and width 1100 give min(1000,
                                // 1200)=1000.
                                x = Math.Min(dog.Object.Room.GetWidth() - 100, x);
                                dog.Object.ValueValue(Localization.ReadResourceString(26300), x);
                            }
                            else
                            {
                                var x = dog.Object.Center.X - distance;
                                x = Math.Max(100, x);
                                dog.Object.ValueValue(Localization.ReadResourceString(26300), x);
                            }
                        }
                    }
                }
            }
            // The eating frames alternate 3 times a second and end 2 s after the 26194 stamp.
            if (dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(25992)) || dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(26008)))
            {
                if ((int)(tick * 3) % 2 > 0)
                {
                    dog.Object.Position_state = Localization.ReadResourceString(25992);
                }
                else
                {
                    dog.Object.Position_state = Localization.ReadResourceString(26008);
                }
                if ((DateTime.UtcNow - (DateTime)dog.Object.ObjectValue(Localization.ReadResourceString(26194)).ToObject()).TotalSeconds > 2)
                {
                    dog.Object.Position_state = "";
                    dog.Object.StringValue(Localization.ReadResourceString(25842), "");
                }
            }
            // Slow walk: the frame alternates every 25 units of X at speed 2. Arrival is detected
            // once Center.X passes the target; the state is then cleared and the dog stops.
            if (dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(25900)) || dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(26110)))
            {
                if ((int)(dog.GetLogicalPosition().X / 25) % 2 == 0)
                {
                    dog.Object.Position_state = Localization.ReadResourceString(25900);
                }
                else
                {
                    dog.Object.Position_state = Localization.ReadResourceString(26110);
                }
                var target = dog.Object.Value(Localization.ReadResourceString(26300));
                if (dog.Object.Bool("__DOGDIRECTION"))
                {
                    dog.Object.Vector_x = -2;
                    if (dog.Object.Center.X < target)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                else
                {
                    dog.Object.Vector_x = 2;
                    if (dog.Object.Center.X > target)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                // After arrival, a height still more than 2 off a positive target queues another
                // pending walk.
                if (dog.Object.Position_state.IsEqualToString(""))
                {
                    if (dog.Object.Value(Localization.ReadResourceString(26316)) > 0)
                    {
                        if (Math.Abs(dog.Object.Center.Y - dog.Object.Value(Localization.ReadResourceString(26316))) > 2)
                        {
                            dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(25900));
                        }
                    }
                }
                // __SPEEDING is set by the bed-restore step below. While it is set, Center.Y
                // creeps 1 unit per call toward the height target.
                if (dog.Object.Bool("__SPEEDING") && dog.Object.Value(Localization.ReadResourceString(26316)) > 0)
                {
                    if (dog.Object.Value(Localization.ReadResourceString(26316)) < dog.Object.Center.Y)
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y - 1);
                    }
                    else
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y + 1);
                    }
                }
            }

            // Fast walk: the same steps as the slow walk, but frames change every 35 units of X at
            // speed 5.
            if (dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(22712)) || dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(26334)))
            {
                if ((int)(dog.GetLogicalPosition().X / 35) % 2 == 0)
                {
                    dog.Object.Position_state = Localization.ReadResourceString(22712);
                }
                else
                {
                    dog.Object.Position_state = Localization.ReadResourceString(26334);
                }
                var target = dog.Object.Value(Localization.ReadResourceString(26300));
                if (dog.Object.Bool("__DOGDIRECTION"))
                {
                    dog.Object.Vector_x = -5;
                    if (dog.Object.Center.X < target)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                else
                {
                    dog.Object.Vector_x = 5;
                    if (dog.Object.Center.X > target)
                    {
                        dog.Object.Position_state = "";
                        dog.Object.Vector_x = 0;
                    }
                }
                if (dog.Object.Position_state.IsEqualToString(""))
                {
                    if (dog.Object.Value(Localization.ReadResourceString(26316)) > 0)
                    {
                        if (Math.Abs(dog.Object.Center.Y - dog.Object.Value(Localization.ReadResourceString(26316))) > 2)
                        {
                            dog.Object.StringValue(Localization.ReadResourceString(25820), Localization.ReadResourceString(25900));
                        }
                    }
                }
                if (dog.Object.Bool("__SPEEDING") && dog.Object.Value(Localization.ReadResourceString(26316)) > 0)
                {
                    if (dog.Object.Value(Localization.ReadResourceString(26316)) < dog.Object.Center.Y)
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y - 1);
                    }
                    else
                    {
                        dog.Object.Center = new CCPoint(dog.Object.Center.X, dog.Object.Center.Y + 1);
                    }
                }
            }
            //Direction changing
            if (dog.Object.Vector_x < -4)
            {
                dog.Object.BoolValue("__DOGDIRECTION", true);
            }
            else if (dog.Object.Vector_x > 4)
            {
                dog.Object.BoolValue("__DOGDIRECTION", false);
            }
            if (dog.Object.Bool("__DOGDIRECTION"))
            {
                dog.Object.State = "1";
            }
            else
            {
                dog.Object.State = "";
            }
            //sleep anim
            if (dog.Object.Position_state.IsEqualToString("") && (int)(tick * 6) % 2 > 0)
            {
                dog.Object.Position_state = Localization.ReadResourceString(26046);
            }
            // With a timeout of 0 the draw must exceed 990, which is 9 of 1000 residues. A timeout
            // of 100 lowers the threshold to 790.
            var spem = !dog.SoundPlaying && AppHelper.NextRandomValue() % 1000 > 990 - sound_timeout * 2; // play on low chance
            // The resting poses alternate 4 times a second, and the sound-variant frame is used
            // when spem is true.
            if (!dog.Object.Moving && dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(13446)) && (int)(tick * 4) % 2 > 0)
            {
                dog.Object.Position_state = spem ? Localization.ReadResourceString(26376) : Localization.ReadResourceString(26346);
            }
            if (!dog.Object.Moving && dog.Object.Position_state.IsEqualToString(Localization.ReadResourceString(13394)) && (int)(tick * 4) % 2 > 0)
            {
                dog.Object.Position_state = spem ? Localization.ReadResourceString(26444) : Localization.ReadResourceString(26412);
            }
            //sound
            if (spem && dog.Object.Position_state.Contains(Localization.ReadResourceString(26056)))
            {
                // Plays one of three numbered sound variants, and stamps the noise time that the
                // 0.3 s freeze near the top uses.
                dog.ChangeSound($"{Localization.ReadResourceString(26056)}{AppHelper.NextRandomValue() % 3 + 1}");
                dog.PlaySound();
                dog.Object.ObjectValue("__NOISETIMESTAMP", new ClockSource(DateTime.UtcNow));
            }

            // Elevation, scale and surface are saved before Gravity. If the dog was on a
            // bed-flagged surface and Gravity moved it off, the dog is restored to the call's
            // starting center, elevation, surface and scale with zero velocity, and __SPEEDING is
            // set.
            bool sopen = false;
            var s_z = dog.Object.SurfaceElevation;
            var s_r = dog.GetBaseScaleX();
            var s_dot = dog.Object.OnSurface;
            if (dog.Object.OnSurface != null && dog.Object.OnSurface.Bool("_is_bed"))
            {
                sopen = true;
            }
            Gravity(dog);
            if (sopen)
            {
                if (dog.Object.OnSurface is null || !dog.Object.OnSurface.Bool("_is_bed"))
                {
                    dog.Object.SurfaceElevation = s_z;
                    dog.Object.Center = center;
                    dog.SetLogicalPosition(dog.Object.Center);
                    // Draw order scales with elevation, e.g. elevation 3 gives index 600.
                    dog.Presenter.Index = (int)s_z * 200;
                    dog.Object.Position_state = "";
                    dog.Object.Vector_x = 0;
                    dog.Object.Vector_y = 0;
                    dog.Object.OnSurface = s_dot;
                    dog.Object.BoolValue("__SPEEDING", true);
                    dog.SetUniformBaseScale(s_r);
                }
            }
            // A positive __ZDOGTIMER pins elevation and draw order while the state contains 13810;
            // for example, a timer of 2 gives elevation 2 and index 400.
            int zzatik = (int)dog.Object.Value("__ZDOGTIMER");
            if (zzatik > 0)
            {
                if (dog.Object.Position_state.Contains(Localization.ReadResourceString(13810)))
                {
                    dog.Presenter.Index = zzatik * 200;
                    dog.Object.SurfaceElevation = zzatik;
                }
            }
            dog.UpdateImage();
        }
    }
}
