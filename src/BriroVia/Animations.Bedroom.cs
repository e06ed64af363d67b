/*
 * Per-frame and tap handlers for objects in a room scene: sliding-door physics with sound, lights,
 * alarms, a hat holder, a blanket, a shaver, a fireplace, a TV and music. Each static method takes
 * an ObjectView and reads or writes named values on its DHObject, and those values outlast a
 * single call. The door keeps its previous speed and X, the fireplace keeps a burn countdown, and
 * the music keeps a Picture index. Several handlers look up the same light view by a
 * resource-string name and toggle its Lightswitch flag. Toggle_fireplace then hands off to
 * Lightswitch_back, and Changemusic hands off to Boysroommusic.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
namespace BriroVia
{
    partial class Animations
    {

        /// <summary>
        /// Adjusts the door's sound from its speed first; unless Moving is set, it then damps the
        /// velocity, bounces off two stored limits and moves the door.
        /// </summary>
        public static void SlidingDoor(ObjectView objectView)
        {
            DHObject strct = objectView.Object;
            AudioPlayback.AudioPlayer sound;
            if (objectView.SoundPlaying)
            {
                sound = objectView.PlaySound();

                // The stored previous speed is positive but Vector_x is now zero, so the door has
                // just stopped; the bump plays only if its left edge sits exactly on one of the
                // two limits.
                if (strct.Moving && sound.Volume > 0f
                    && strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(16154)) > 0f
                    && strct.Vector_x == 0f)
                {
                    float leftEdge = strct.Center.X - strct.Width / 2f;
                    if (leftEdge == strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11324))
                        || leftEdge == strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11348)))
                    {
                        AudioPlayback.AudioPlayer bump = objectView.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(16180), false);
                        bump.Volume = sound.Volume;
                    }
                }

                // Volume follows speed, so Vector_x of 1.5 gives 0.5 and of -3 gives 1.
                sound.Volume = Math.Abs(strct.Vector_x) / 3f;

                if (sound.Volume < 0.05 && !strct.Moving)
                {
                    sound.Stop();
                }
            }
            else if (strct.Moving && strct.Center.X != strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(17686)))
            {
                objectView.PlaySound();
            }

            // The next call compares against these values, so they are written after the sound
            // checks and before any physics change.
            strct.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(16154), Math.Abs(strct.Vector_x));
            strct.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(17686), strct.Center.X);

            if (strct.Moving)
            {
                return;
            }

            // Scaling the exponent by frame time makes the decay 0.95 per 0.02 s: a delta of 0.02
            // multiplies by 0.95, and a delta of 0.04 by 0.9025.
            strct.Vector_x = strct.Vector_x * (float)Math.Pow(0.95, Timing.GameClock.GetDeltaTime() / 0.02);

            // Snapping very small speeds to zero lets the door come to rest.
            if (Math.Abs(strct.Vector_x) < 0.01)
            {
                strct.Vector_x = 0;
            }

            bool collided = false;
            // The value at key 11324 caps the left edge from above and the one at 11348 from
            // below; an overshoot reverses velocity at 70% and clamps the edge onto the limit, so
            // 5 becomes -3.5.
            if (strct.Center.X - strct.Width / 2 > strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11324)))
            {
                strct.Vector_x = -strct.Vector_x * 0.7f;
                strct.Center = new CCPoint(strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11324)) + strct.Width / 2, strct.Center.Y);
                collided = true;
            }
            else if (strct.Center.X - strct.Width / 2 < strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11348)))
            {
                strct.Vector_x = -strct.Vector_x * 0.7f;
                strct.Center = new CCPoint(strct.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11348)) + strct.Width / 2, strct.Center.Y);
                collided = true;
            }

            if (collided)
            {
                objectView.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(16180), false);
                // A bounce that leaves less than 3 stops the door, so 4 becomes -2.8 and then 0,
                // which prevents endless small rebounds.
                if (Math.Abs(strct.Vector_x) < 3f)
                {
                    strct.Vector_x = 0;
                }
            }

            // Position advances by the raw velocity each call, not scaled by frame time.
            strct.Center = new CCPoint(strct.Center.X + strct.Vector_x, strct.Center.Y);
            objectView.SetLogicalPosition(strct.Center);
            // Draw order comes from elevation, so 0.5 gives index 100.
            objectView.Presenter.Index = (int)(strct.SurfaceElevation * 200f);

            return;
        }


        /// <summary>
        /// Pins each subview without Moving set to the holder's hat rect, at its horizontal middle
        /// and bottom edge, then clears Position_state and redraws it.
        /// </summary>
        public static void Hat_holder(ObjectView objectView)
        {
            if (objectView.GetSubviews().Count==0)
            {
                return;
            }

            foreach (ObjectView view in objectView.GetSubviews())
            {
                if (view.Object.Moving)
                {
                    continue;
                }

                CGRect rect = objectView.Object.GetRectForFetcher(VarNames.Hat, false).GetRect();
                view.Object.Center = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMinY(rect));
                view.SetLogicalPosition(view.Object.Center);
                view.Object.Position_state = "";
                view.UpdateImage();
            }

            return;
        }
        /// <summary>
        /// Flips Lightswitch on the named light view, sets its State to empty when off or to a
        /// resource-string state when on, and redraws it.
        /// </summary>
        public static void Bed_light(ObjectView objectView)
        {
            ObjectView light = objectView.RoomView.FindObjectViewByName(RedK47D6Q0EhlUjlpLq.ReadResourceString(12542));
            light.Object.BoolValue(VarNames.Lightswitch, !light.Object.Bool(VarNames.Lightswitch));


            if (light.Object.Bool(VarNames.Lightswitch) == false)
            {
                light.Object.State = "";
            }
            else
            {
                light.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(16956);
            }

            light.UpdateImage();
            
            return;
        }
        public static void Alarm_blink(ObjectView view)
        {
            DateTime time = DateTime.UtcNow;
            // Millisecond runs from 0 to 999, giving an index from 0 to 9; the overlay shows for
            // 0–4, so 730 ms gives 7 and hides it. This makes a wall-clock blink once per second.
            int ind = time.Millisecond / 100;

            view.Overlaysprite.Visible = (ind < 5);
        }


        /// <summary>
        /// Stops a playing background sound, resumes an existing stopped one, or creates the alarm
        /// sound when there is none; Bother_dog runs in all three cases.
        /// </summary>
        public static void Alarm_toggle(ObjectView view)
        {
            if (view.BackgroundSound != null && view.BackgroundSound.IsPlaying())
            {
                view.BackgroundSound.Stop();
            }
            else if (view.BackgroundSound != null)
            {
                view.BackgroundSound.Play();
            }
            else
            {
                view.PlayBackgroundSound(VarNames.Alarm);
            }

            Bother_dog(view);
            return;
        }

        public static void Hospital_alarm_toggle(ObjectView view)
        {
            if (view.SoundPlaying)
            {
                // Returning here means Bother_dog runs only when the alarm starts.
                view.StopSound();
                return;
            }
            else
            {
                view.PlaySound();
            }
            Bother_dog(view);

            return;
        }

        /// <summary>
        /// Moves the view named Owner into the blanket; does nothing if that view is absent.
        /// </summary>
        public static void Blanket_init(ObjectView view)
        {
            ObjectView opponent = view.RoomView.FindObjectViewByName(VarNames.Owner);
            if (opponent == null)
            {
                return;
            }

            view.AddSubview(opponent);
            // X is the blanket's content width minus half the owner's frame width, and Y is half
            // the content height; a width of 200 and an owner width of 60 give X 170.
            CCPoint point = new CCPoint((view.GetContentBounds().Size.Width - opponent.GetFrameRect().Size.Width / 2), view.GetContentBounds().Size.Height / 2);
            opponent.SetLogicalPosition(point);
            return;
        }

        /// <summary>
        /// Starts the buzz while Moving is set and stops it otherwise, only touching the sound when
        /// its state needs to change.
        /// </summary>
        public static void Shaver(ObjectView shaver)
        {
            if (!shaver.Object.Moving)
            {
                if (shaver.BackgroundSound == null)
                {
                    return;
                }
                if (!shaver.BackgroundSound.IsPlaying())
                {
                    return;
                }
                shaver.BackgroundSound.Stop();
                return;
            }
            // Because this handler is called repeatedly, a buzz that is already playing is left
            // alone rather than restarted.
            if (shaver.BackgroundSound != null && shaver.BackgroundSound.IsPlaying())
            {
                return;
            }
            shaver.PlayBackgroundSound(VarNames.Buzzsound).SetVolume(1.0f);
        }

        public static void Fireplace(ObjectView fire)
        {
            int random, val;
            if (fire.Object.Bool(VarNames.Lightswitch))
            {
                // When GetOne returns 0, nothing else in the lit branch runs.
                if (App.Sync.DeviceEnvironment.GetOne() == 0)
                {
                    return;
                }
                fire.PlayBackgroundSound(VarNames.Fire);
                fire.BackgroundSound.SetVolume(0.47f);
                fire.SetIsHidden(false);

                // The countdown goes from 5 down to 0 one step per call, and the flame frame
                // changes on the call after it reaches 0, which is every sixth call.
                if (fire.Object.Value(VarNames.Burntime) < 1)
                {
                    val = (int)fire.Object.Value(VarNames.Lightindex);
                    // Drawing again until the value differs from the stored Lightindex means two
                    // successive frames never repeat.
                    do
                    {
                        random = AppUtilities.AppHelper.NextRandomValue() % 4;
                    } while (random == val);
                    fire.Object.ValueValue(VarNames.Lightindex, random);
                    fire.Object.ValueValue(VarNames.Burntime, 5);
                    fire.Object.State = random.ToString();
                    fire.UpdateImage();
                }
                else
                {
                    fire.Object.ValueValue(VarNames.Burntime, fire.Object.Value(VarNames.Burntime) - 1);
                }

                return;
            }

            // When unlit, the fire clears its State, redraws and stops its sound.
            fire.Object.State = "";
            fire.UpdateImage();
            fire.StopBackgroundSound();
        }

        /// <summary>
        /// Flips this fireplace's Lightswitch and the named light's Lightswitch, then passes the
        /// Childlight view to Lightswitch_back; this method redraws neither view itself.
        /// </summary>
        public static void Toggle_fireplace(ObjectView fireView)
        {
            fireView.Object.BoolValue(VarNames.Lightswitch, !fireView.Object.Bool(VarNames.Lightswitch));

            ObjectView view = fireView.RoomView.FindObjectViewByName(RedK47D6Q0EhlUjlpLq.ReadResourceString(12542));
            view.Object.BoolValue(VarNames.Lightswitch, !view.Object.Bool(VarNames.Lightswitch));

            view = fireView.RoomView.FindObjectViewByName(VarNames.Childlight);
            Lightswitch_back(view);

        }

        /// <summary>
        /// Toggles video on the view named Tv, then calls Tv with that view.
        /// </summary>
        public static void Tv_switch(ObjectView s)
        {
            ObjectView v = s.RoomView.FindObjectViewByName(VarNames.Tv);
            v.ToggleVideo();
            Tv(v);

            return;
        }
        /// <summary>
        /// Toggles the named light and gives this switch a matching State, then copies that State
        /// to the other switch so both show the same.
        /// </summary>
        public static void Lightswitch_parents(ObjectView objectView)
        {
            ObjectView view1 = objectView.RoomView.FindObjectViewByName(RedK47D6Q0EhlUjlpLq.ReadResourceString(12542));
            view1.Object.BoolValue(VarNames.Lightswitch,!view1.Object.Bool(VarNames.Lightswitch));

            if (view1.Object.Bool(VarNames.Lightswitch))
            {
                view1.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(16956);
                objectView.Object.State = VarNames.Lightswitch;
            }else{
                view1.Object.State = "";
                objectView.Object.State = "";
            }
            objectView.UpdateImage();
            view1.UpdateImage();
            // opponent   
            ObjectView op;
           
            // Any name other than Childlight is treated as the parents' switch and mirrors to
            // Childlight.
            if (objectView.Object.Name.IsEqualToString(VarNames.Childlight))
            {
                op = objectView.RoomView.FindObjectViewByName(VarNames.Parentslight);
            }
            else
            {
                op = objectView.RoomView.FindObjectViewByName(VarNames.Childlight);
            }
            op.Object.State = objectView.Object.State;
            op.UpdateImage();
        }

        public static void Changemusic(ObjectView v)
        {
            int index = (int)v.Object.Value(VarNames.Picture);
            // Cycles the index 0→1→2→3→0, so 3 becomes (3+1)%4 = 0.
            index = (index + 1) % 4;
            v.Object.ValueValue(VarNames.Picture, index);
            // Called after the new index is stored, because Boysroommusic reads it from the
            // object.
            Boysroommusic(v);
            v.Object.State = index + "";

            return;
        }
        /// <summary>
        /// Maps Picture values 1–3 to their own resource strings and any other value to a default,
        /// then passes that string on with the cached background-sound object.
        /// </summary>
        public static void Boysroommusic(ObjectView v)
        {
            int chosen = (int)v.Object.Value(VarNames.Picture);
            string str;
            if (chosen == 1)
            {
                str = RedK47D6Q0EhlUjlpLq.ReadResourceString(17858);
            }
            else if (chosen == 2)
            {
                str = RedK47D6Q0EhlUjlpLq.ReadResourceString(17886);
            }
            else if (chosen == 3)
            {
                str = RedK47D6Q0EhlUjlpLq.ReadResourceString(17916);
            }
            else
            {
                str = RedK47D6Q0EhlUjlpLq.ReadResourceString(16930);
            }

            DHObject backgroundmusic = App.Sync.DeviceEnvironment.GetCachedObject2(VarNames.Backgroundsound);
            // The parent view must be a HomeLayer; any other type throws InvalidCastException.
            Gameplay.HomeLayer bplay = (Gameplay.HomeLayer)v.RoomView.FindParentView();
            bplay.ClearCurrentEntry();
            Ps_stores_background(str, backgroundmusic, bplay);
            return;
        }
    }

}
