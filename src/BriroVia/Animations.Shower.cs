/*
 * Per-object animation handlers for a room scene, each taking an ObjectView and keeping state in
 * its model object's named values and flags. Swing advances a damped pendulum once per call and
 * stores angle, angular velocity and acceleration back on the object for the next call. Shower
 * toggles the faucet and tub particle emitters and records the running state in the faucet's
 * "particles" flag. Wet and Steam_init read that flag to decide whether to soak nearby objects or
 * start steam, and Scare_fish sets a "shocked" counter on the aquarium.
 */
using System;
using App.Sync;
using AppUtilities;
using CocosSharp;
using Effects.Growing;

namespace BriroVia
{
    internal partial class Animations
    {

        public static void Swing(ObjectView objectView)
        {
            var parent = objectView.FindObjectView(objectView.Object.GetObjectOn("level"));
            if (parent != null && !parent.Object.Moving)
            {
                // A still "level" parent taller than 200 gets index 1; a shorter one gets 400000.
                if (parent.GetFrameRect().Size.Height > 200f)
                    parent.Presenter.Index = 1;
                else
                    parent.Presenter.Index = 400000;
            }
            // Elapsed time in whole 0.02-second steps: a delta of 0.05 gives 2.5, which rounds to
            // 2, while a delta of 0.01 or less gives 0, so that call leaves velocity and angle
            // unchanged.
            double dt = System.Math.Round(Timing.GameClock.GetDeltaTime() / 0.02);
            var dhObject = objectView.Object;
            if (dhObject.Moving)
                return;
            // g / M is 0.00196, which keeps the restoring acceleration small for each step.
            var g = 9.8; //м/с2
            var M = 5000d;
            var dF = 0.004d;
            double phi = dhObject.Value("angle"); //текущий угол качелей, рад
            double vt = dhObject.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11036));
            double lastA = dhObject.Value("y");
            // Damping is dropped near the rest angle.
            if (System.Math.Abs(phi) < 0.01)
                dF = 0d;
            // A swing that is almost still gets a small push when the random remainder is above 6.
            if (System.Math.Abs(vt) < 0.002 && AppHelper.NextRandomValue() % 10 > 6)
                vt -= 0.0004;

            // Device rotation is clamped to [-1, 1], so phi0 stays within about ±0.785 rad. That
            // tilt shifts the swing's equilibrium angle.
            double tilt = DeviceEnvironment.GetInstance().Rotation;
            if (tilt > 1d)
                tilt = 1d;
            if (tilt < -1d)
                tilt = -1d;
            var phi0 = System.Math.Atan(tilt);

            // Worked example: phi = 0.1, phi0 = 0, vt = 0 gives a ≈ -0.00196 × 0.0998 ≈ -0.000196.
            var a = -(g / M * System.Math.Sin(phi + phi0)) - dF * vt;
            // Velocity is updated first, and that new velocity moves the angle.
            vt += a * dt;
            phi += vt * dt;

            dhObject.ValueValue("angle", phi);
            dhObject.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11036), vt);
            // The acceleration is kept so the next call can compare its sign with the new one.
            dhObject.ValueValue("y", a);
            // Anchoring at the bottom centre and placing the view at the rect's bottom edge makes
            // the rotation pivot there.
            objectView.Presenter.ApplyAnchor(new CCPoint(0.5f, 0f));
            objectView.SetRotationAngle((float)(phi * 180d / System.Math.PI));
            objectView.SetLogicalPosition(new CCPoint(dhObject.Center.X, dhObject.Center.Y - CGRect.GetHeight(dhObject.Rect) / 2f));
            // A sign change in acceleration marks a pass through equilibrium. Volume follows
            // speed, so vt = 0.05 gives 0.5.
            if ((lastA < 0d && a >= 0d) || (lastA > 0d && a <= 0d))
            {
                var sound = objectView.PlaySound();
                sound.Volume = (float)(System.Math.Abs(vt) * 10d);
            }
        }

        public static void Shower(ObjectView view)
        {
            ParticleEmitter showerEmitter = null;
            ParticleEmitter fontainEmitter = null;
            var shower = view.RoomView.FindObjectViewByName("faucet");
            var fontain = view.RoomView.FindObjectViewByName("vana ports");
            if (shower == null)
                return;

            // If several emitter children exist, the last one found is used.
            foreach (var child in shower.GetSubviews())
            {
                if (child is ParticleEmitter)
                    showerEmitter = child as ParticleEmitter;
            }
            foreach (var child in fontain.GetSubviews())
            {
                if (child is ParticleEmitter)
                    fontainEmitter = child as ParticleEmitter;
            }

            // Each call flips the running state and keeps the faucet's "particles" flag in step.
            if (showerEmitter.Stopped())
            {
                shower.Object.BoolValue("particles", true);
                showerEmitter.Start();
                fontainEmitter.Start();
                view.RoomView.GetOrCreateEffect("fonatin_in_use", false);
            }
            else
            {
                showerEmitter.Stop();
                fontainEmitter.Stop();
                shower.Object.BoolValue("particles", false);
            }
        }

        public static void Wet(ObjectView shower)
        {
            // Objects are soaked only while the faucet is running.
            if (shower.Object.Bool("particles") == false)
                return;

            var enumerator = shower.RoomView.GetSubviews().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    var child = enumerator.Current;
                    if (shower == child)
                        continue;
                    var childView = (ObjectView)child;

                    if (!childView.Object.Movable)
                        continue;
                    if (!CGRect.IntersectsRect(childView.GetFrameRect(), shower.GetFrameRect()))
                        continue;
                    // Only movable objects overlapping the shower frame with a lower surface
                    // elevation get wet.
                    if (childView.Object.SurfaceElevation >= shower.Object.SurfaceElevation)
                        continue;
                    var subEnumerator = childView.CollectDescendants().GetEnumerator();
                    try
                    {
                        while (subEnumerator.MoveNext())
                        {
                            var sub = subEnumerator.Current as ObjectView;
                            if (sub == null)
                                continue;

                            // Every descendant view, including the object itself, gets a wet time
                            // of 100.
                            sub.Object.ValueValue("wet time", 100);
                            // A dog's own particles and those of its "pet" object are switched
                            // off.
                            if (ExtensionMethods.MyExtensions.IsEqualToString(sub.Object.Name, "dog"))
                            {
                                sub.Object.BoolValue("particles", false);
                                sub.Object.GetObjectOn("pet").BoolValue("particles", false);
                            }
                            if (sub.Object.IsType("pet"))
                                Bother_dog(sub);
                        }
                    }
                    finally
                    {
                        subEnumerator.Dispose();
                    }
                }
            }
            finally
            {
                enumerator.Dispose();
            }
        }

        public static void Scare_fish(ObjectView objectView)
        {
            var fish = objectView.RoomView.FindObjectViewByName("fish aquarium");
            // A nonzero value means the fish is already reacting, so the counter is not reset.
            if (fish.Object.Value("shocked") != 0)
                return;
            fish.Object.ValueValue("shocked", 400);
        }

        public static void Steam_init(ObjectView view)
        {
            ParticleEmitter steamEmitter;
            steamEmitter = new ParticleEmitter(CGRect.Make(-1024, -768, 2048, 1768));
            view.AddSubview(steamEmitter);
            // When GetOne returns 1 or less, 15 particles are used instead of 25.
            if (DeviceEnvironment.GetOne() <= 1)
            {
                steamEmitter.StartAtParticle(new CCPoint(1024f, 768f), typeof(GrowingParticle), 15, 0.01f, null);
            }
            else
                steamEmitter.StartAtParticle(new CCPoint(1024f, 768f), typeof(GrowingParticle), 25, 0.01f, null);

            var faucet = view.RoomView.Target.FindObjectByName("faucet");
            // Steam starts at once only if the faucet is already running.
            if (faucet != null && faucet.Bool("particles"))
                steamEmitter.Start();
        }
    }
}
