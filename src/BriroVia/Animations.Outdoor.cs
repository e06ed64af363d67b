/*
 * Animation handlers for objects in an outdoor room: food cooking progress, car light switches and
 * the objects tied to them, a ship wheel that spins down with a wind sound, a flag that changes at
 * random, a watering can that waters flowers, and a blanket image that follows the beds. Each
 * static method takes an ObjectView and reads or writes named values, bools and the State string
 * on its Object, then calls UpdateImage when the look changes. Handlers share state only through
 * these named values. For example, the car's "on_off" is toggled by Lightswitch_back and read by
 * Lightswitch_back_init, and Wateringcan clears the "on_off" that Wateringcangrow checks.
 */
using System;
using CocosSharp;
using Microsoft.Xna.Framework;
using ExtensionMethods;
using Audio;
using AppUtilities;
using App.Sync;
using Frames;
using Counters;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Advances "done" by one per call, but only while "food_temperature" is exactly 300 and
        /// the state is not "cook". At 40 or more it clears a flag and stops counting. Example:
        /// done 39 at temperature 300 becomes 40, and the next call takes the threshold branch.
        /// </summary>
        public static void Egg_cook(ObjectView egg)
        {
            if (egg.Object.State.IsEqualToString("cook"))
            {
                return;
            }
            // Cook runs before the threshold check, so it still runs once the egg is done.
            Cook(egg);
            float temp = egg.Object.Value("done");
            if (temp >= 40)
            {
                egg.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(17426), false);
                return;
            }
            if (egg.Object.Value("food_temperature") != 300)
            {
                return;
            }
            temp++;
            egg.Object.ValueValue("done", temp);
        }
        public static void Frozen_meal_cook(ObjectView egg)
        {
            // The initial 0 is overwritten by the stored "done" value two lines down.
            float temp = 0;
            Cook(egg);
            temp = egg.Object.Value("done");
            // The state test makes the switch to "done" and the image refresh happen once. Later
            // calls fall through and keep counting while the temperature is 300.
            if (temp >= 70 && !egg.Object.State.IsEqualToString("done"))
            {
                egg.Object.State = "done";
                egg.UpdateImage();
                return;
            }
            float temp_now = egg.Object.Value("food_temperature");
            if (temp_now != 300)
                return;
            temp++;
            egg.Object.ValueValue("done", temp);
        }
        /// <summary>
        /// Syncs the switch overlay and the car image with the car's stored "on_off" without
        /// toggling it. The overlay is hidden first and shown only when the car is on.
        /// </summary>
        public static void Lightswitch_back_init(ObjectView objectView)
        {
            ObjectView car = objectView.RoomView.FindObjectViewByName("a_11_outdoor_main_car_002_000");
            ObjectView init = objectView;
            if (init != null)
            {
                init.SetNormalizedOpacity(0);
                if (car.Object.Bool("on_off"))
                {
                    init.SetNormalizedOpacity(1);
                    car.Object.State = "carlight";
                }
                else
                    car.Object.State = "";

                car.UpdateImage();
            }
        }

        /// <summary>
        /// Flips the car's "on_off", then derives the overlay opacity, the car state and the state
        /// of all objects of one type from the new value.
        /// </summary>
        public static void Lightswitch_back(ObjectView objectView)
        {
            ObjectView car = objectView.RoomView.FindObjectViewByName("a_11_outdoor_main_car_002_000");
            ObjectView objectView2 = objectView;
            car.Object.BoolValue("on_off", !car.Object.Bool("on_off"));
            ObjectView otherCar = objectView.RoomView.FindObjectViewByName(RedK47D6Q0EhlUjlpLq.ReadResourceString(17462));

            if (car.Object.Bool("on_off"))
            {
                objectView2.SetNormalizedOpacity(1);
                car.Object.State = "carlight";
            }
            else
            {
                objectView2.SetNormalizedOpacity(0);
                car.Object.State = "";
                // When this car goes off, the state is taken from the second car if that car
                // exists and is still on, instead of staying empty.
                if (otherCar != null && otherCar.Object.Bool("on_off"))
                    car.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(17462);
            }
            // Each object of this type is set to "on_off" or "" to match the car, and its view is
            // refreshed individually.
            foreach (DHObject dhObject in objectView.RoomView.Target.FindAllByType(RedK47D6Q0EhlUjlpLq.ReadResourceString(17474)))
            {
                if (car.Object.Bool("on_off"))
                    dhObject.State = "on_off";
                else
                    dhObject.State = "";
                objectView.RoomView.FindObjectViewByObject(dhObject).UpdateImage();
            }
            car.UpdateImage();
        }
        /// <summary>
        /// Same toggle as Lightswitch_back, for a different car, with no second car or linked
        /// objects.
        /// </summary>
        public static void Lightswitch_back2(ObjectView objectView)
        {
            ObjectView car = objectView.RoomView.FindObjectViewByName("a_11_outdoor_main_car_002_000_001");
            car.Object.BoolValue("on_off", !car.Object.Bool("on_off"));
            if (car.Object.Bool("on_off"))
            {
                objectView.SetNormalizedOpacity(1);
                car.Object.State = "carlight";
            }
            else
            {
                objectView.SetNormalizedOpacity(0);
                car.Object.State = "";
            }
            car.UpdateImage();
        }
        /// <summary>
        /// A zero speed is the resting state and returns at once. Below, the speed decays, is
        /// snapped to zero near rest, and is added into an accumulated angle.
        /// </summary>
        public static void Ship_wheel(ObjectView objectView)
        {
            float wheel_value = objectView.Object.Value("objectView_value");
            double delta_time;
            DHObject wheel_obj;
            if (wheel_value == 0f)
                return;
            // Expresses the frame delta in units of 0.02, so a delta of 0.04 gives 2 and the decay
            // and angle step scale with frame length.
            delta_time = Timing.GameClock.GetDeltaTime() / 0.02;
            wheel_obj = objectView.Object;
            SoundEffect2 wind = objectView.BackgroundSound;
            // The wind sound is started only once and then reused from BackgroundSound.
            if (wind == null)
            {
                wind = objectView.PlayBackgroundSound("ship_wind");
            }
            // Decays by a factor of 0.99 per unit. Example: delta_time 2 gives 0.99^2 = 0.9801.
            wheel_value *= (float)Math.Pow(0.99, delta_time);
            // Values strictly between -0.001 and 0.001 become 0, so later calls stop at the early
            // return.
            if (wheel_value > -0.001)
            {
                if (wheel_value < 0.001)
                {
                    wheel_value = 0;
                }
            }
            wheel_obj.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022), wheel_obj.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022)) + wheel_value * delta_time);
            wheel_obj.ValueValue("objectView_value", wheel_value);
            // Volume is four times the absolute speed and is halved below 0.15. Example: speed
            // 0.03 gives 0.12, which is then halved to 0.06.
            wind.SetVolume(Math.Abs(wheel_value) * 4);
            if (wind.GetVolume() < 0.15)
                wind.SetVolume(wind.GetVolume() / 2);
            // The stored angle is treated as radians and converted to degrees for the view.
            objectView.SetRotationAngle(wheel_obj.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(11022)) * 180 / (float)Math.PI);
        }
        /// <summary>
        /// Does nothing when DeviceEnvironment.GetOne() returns 0. Otherwise "point" counts down
        /// one per call, and when it is below 1 a new frame is picked.
        /// </summary>
        public static void Flag(ObjectView flag)
        {
            if (DeviceEnvironment.GetOne() == 0)
                return;
            if (flag.Object.Value("point") >= 1)
            {
                flag.Object.ValueValue("point", flag.Object.Value("point") - 1);
                return;
            }
            int num2 = (int)flag.Object.Value("var_04");
            int num = AppHelper.NextRandomValue() % 4;
            // Rerolls until the result differs from the previous frame in "var_04", so the flag
            // always shows a change.
            while (num == num2)
            {
                num = AppHelper.NextRandomValue() % 4;
            }
            flag.Object.ValueValue("var_04", num);
            // Restarts the countdown, so the next 15 calls only decrement "point" before the next
            // change.
            flag.Object.ValueValue("point", 15);
            // The state is the frame number as a string, from "0" to "3".
            flag.Object.State = num.ToString();
            flag.UpdateImage();
        }
        public static void Wateringcan(ObjectView view)
        {
            ObjectView flower = view;
            ParticleEmitter emitter = null;
            // If several emitters exist, the last one found is used.
            foreach (var node in flower.GetSubviews())
            {
                if (node is ParticleEmitter)
                {
                    emitter = (ParticleEmitter)node;
                }
            }

            if (emitter == null)
            {
                emitter = new ParticleEmitter(flower.GetContentBounds());
                flower.AddSubview(emitter);

                // Which set of StartAtParticle arguments is used depends on
                // DeviceEnvironment.GetOne().
                if (DeviceEnvironment.GetOne() != 0)
                {
                    emitter.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 20, 1, "flower-particles");
                }
                else
                {
                    emitter.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 5, 0.1f, "flower-particles");
                }
            }
            // Clears "on_off", which Wateringcangrow requires to be true before it acts.
            flower.Object.BoolValue("on_off", false);
        }
        /// <summary>
        /// Acts only when "on_off" is set and the view already has a ParticleEmitter.
        /// </summary>
        public static void Wateringcangrow(ObjectView shower)
        {
            if (!shower.Object.Bool("on_off"))
            {
                return;
            }
            ParticleEmitter emitter = null;
            foreach (var child in shower.GetSubviews())
            {
                if (child is ParticleEmitter)
                {
                    emitter = (ParticleEmitter)child;
                }
            }

            if (emitter == null)
            {
                return;
            }

            foreach (var child in shower.RoomView.GetSubviews())
            {
                if (shower == child)
                {
                    continue;
                }
                // Every room subview other than the can is cast to ObjectView.
                ObjectView node = (ObjectView)child;
                // Only flowers in the "default" position whose frame overlaps the can have
                // "food_need" set to 100.
                if (node.Object.IsType("Flower") && node.Object.Position_state.IsEqualToString("default"))
                {
                    if (CGRect.IntersectsRect(node.GetFrameRect(), shower.GetFrameRect()))
                    {
                        node.Object.ValueValue("food_need", 100);
                    }
                }
            }
        }
        public static void Blanket(ObjectView view)
        {
            bool flag = false;
            bool flag2 = false;
            if (view.GetSubviews().Count == 0)
            {
                return;
            }
            ObjectView objectView = (ObjectView)view.GetSubviews()[0];
            if (objectView == null)
            {
                return;
            }
            // The previous state is copied so the image is rebuilt only when the state actually
            // changes.
            string right_img = objectView.Object.State.Copy();
            foreach (DHObject dhobject in objectView.Object.Room.Objects)
            {
                if (dhobject.IsType("Bed") && !dhobject.Moving)
                {
                    // A bed counts only if it is not moving, is in the "default" position and has
                    // zero vertical velocity. Its surface elevation, 489 or 554, decides which
                    // flag it sets.
                    if (dhobject.Position_state.IsEqualToString("default") && dhobject.Vector_y == 0)
                    {
                        if (dhobject.SurfaceElevation == 489)
                        {
                            flag = true;
                        }
                        else if (dhobject.SurfaceElevation == 554)
                        {
                            flag2 = true;
                        }
                    }
                }
            }

            // Maps the flags to a state: only 554 gives "2", both give "3", only 489 gives "0",
            // and neither gives "".
            if (!flag && flag2)
            {
                objectView.Object.State = "2";
            }
            else
            {
                if (flag && flag2)
                {
                    objectView.Object.State = "3";
                }
                else
                {
                    if (flag)
                    {
                        objectView.Object.State = "0";
                    }
                    else
                    {
                        objectView.Object.State = "";
                    }
                }
            }

            if (right_img.IsEqualToString(objectView.Object.State))
            {
                return;
            }
            objectView.UpdateImage();
            // The child's current image file name is stored on the parent view's object under a
            // resource key.
            view.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(13836), objectView.Object.CurrentImageFile());

            SpriteCache sprite = SpriteCache.CreateFromName(objectView.Object.CurrentImageFile());
            SpriteNode node = new SpriteNode();
            // The node's frame is sized to the sprite's content size before the node becomes the
            // presenter's owner.
            node.Frame = CGRect.Make(0, 0, sprite.GetContentSize().Width,
                sprite.GetContentSize().Height);
            node.SetContent(sprite.GetOrLoadSprite());
            view.Presenter.Owner = node;
        }
    }
}
