/*
 * Drives the kitchen fixtures in a room: the shower spray, toilet flush, oven and microwave doors,
 * mixer, fridge light and toaster, each a static handler taking the ObjectView it acts on. Several
 * handlers reuse a ParticleEmitter child view, creating it on first call, and keep state in the
 * object's named values, such as "on", "lastTimeOpen" and "lastChange". Mixer, Fridgelight and
 * Toaster act a step per call, fading or flickering gradually, so they rely on being called
 * repeatedly. Dotoaster and Toaster share the "lastChange" timestamp, which starts the toasting,
 * and either hands off to Poptoaster.
 */
using System;
using App.Sync;
using Audio;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Effects.Fountain;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
    internal partial class Animations
    {
        /// <summary>
        /// Mirrors the view horizontally, reuses or creates its spray emitter, then starts or stops
        /// it to match the object's "on" flag.
        /// </summary>
        public static void Showerinit2(ObjectView view)
        {
            view.ScaleX = -1;

            ParticleEmitter splashEmitter = null;
            // If several emitters exist, the loop keeps the last one found.
            foreach (var subview in view.GetSubviews())
            {
                if (subview is ParticleEmitter)
                    splashEmitter = (ParticleEmitter) subview;
            }
            if (splashEmitter == null)
            {
                splashEmitter = new ParticleEmitter(CGRect.Make(-90, -166, 350, 380));
                view.AddSubview(splashEmitter);
                // When GetOne returns 0 the spray is lighter: 10 particles at 0.5 instead of 60 at
                // 3.
                if (DeviceEnvironment.GetOne() == 0)
                    splashEmitter.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 10, 0.5f, "waterkarmavanity");
                else
                    splashEmitter.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 60, 3, "waterkarmavanity");
            }

            if (!view.Object.Bool("on"))
            {
                splashEmitter.Stop();
                return;
            }
            splashEmitter.Start();
        }

        public static void Flush(ObjectView view)
        {
            ObjectView toiletObject = view;
            // Any caller other than the toilet is redirected to the room's "toiletkarma" view; in
            // that recursive call view and toiletObject are the same, so the emitter below is
            // sized from the toilet itself.
            if (!MyExtensions.IsEqualToString(toiletObject.Object.Name, "toiletkarma"))
            {
                toiletObject = toiletObject.RoomView.FindObjectViewByName("toiletkarma");
                Flush(toiletObject);
                return;
            }

            // While the flush sound is still playing, further flushes are ignored, so repeated
            // taps don't stack sounds or restart the jet.
            if (toiletObject.SoundPlaying)
                return;
            toiletObject.PlaySound();

            ParticleEmitter emitter = null;
            foreach (var subview in toiletObject.GetSubviews())
            {
                if (subview is ParticleEmitter)
                    emitter = (ParticleEmitter) subview;
            }
            if (emitter == null)
            {
                emitter = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
                toiletObject.AddSubview(emitter);
                emitter.StartAtParticle(new CCPoint(1, 5), typeof(FountainJet), 15, 1, null, view);
            }
            view.Object.ValueValue("toiletkarma", 200);
            emitter.Start();
        }

        public static void Oven_door(ObjectView door)
        {
            // The handle's state is recomputed on every call: "on" when any movable object lower
            // than the handle overlaps its frame, otherwise empty.
            ObjectView currentView = door.RoomView.FindObjectViewByName("oven_door_handle");

            bool obstructed = false;
            foreach (var subview in door.RoomView.GetSubviews())
            {
                if (subview == door)
                    continue;
                // The cast assumes every subview of the room is an ObjectView; any other view type
                // throws here.
                ObjectView view = (ObjectView) subview;
                if (!view.Object.Movable)
                    continue;
                if (view.Object.SurfaceElevation >= currentView.Object.SurfaceElevation)
                    continue;
                if (!CGRect.IntersectsRect(view.GetFrameRect(), currentView.GetFrameRect()))
                    continue;

                obstructed = true;
            }

            if (obstructed)
                currentView.Object.State = "on";
            else
                currentView.Object.State = "";
            currentView.UpdateImage();

            // Smoke is only puffed when the door is closed while the handle is marked obstructed.
            if (door.Object.Open)
                return;
            if (!MyExtensions.IsEqualToString(currentView.Object.State, "on"))
                return;

            // The first puff's vertical speed is reduced by a factor of 1.5, for example 3 becomes
            // 2.
            CreateSmokePuff(currentView).Vector_y /= 1.5f;
            CreateSmokePuff(currentView).Vector_y /= 1.0f;
        }

        public static void Microwave_door(ObjectView view)
        {
            // Only closing the door does work; an open door just refreshes its image.
            if (!view.Object.Open)
            {
                ObjectView handle = view.RoomView.FindObjectViewByName("WmHandle");
                handle.StopSound();
                // A running microwave is switched off on close, giving three slowed puffs and
                // marking the turntable's contents: items flagged "turnTable" get the
                // "destroyTime" state, others a "destroyTime" value of 1000.
                if (MyExtensions.IsEqualToString(view.Object.State, "on"))
                {
                    view.Object.State = "";
                    ObjectView turntable = view.RoomView.FindObjectViewByName("WmTurntable");
                    CreateSmokePuff(turntable).Vector_y /= 2;
                    CreateSmokePuff(turntable).Vector_y /= 2;
                    CreateSmokePuff(turntable).Vector_y /= 2;
                    foreach (var subview in turntable.GetSubviews())
                    {
                        ObjectView subviewToTurn = (ObjectView) subview;
                        if (subviewToTurn.Object.Bool("turnTable"))
                        {
                            subviewToTurn.Object.State = "destroyTime";
                            subviewToTurn.UpdateImage();
                        }
                        else
                            subviewToTurn.Object.ValueValue("destroyTime", 1000);
                    }
                }
            }
            view.UpdateImage();
        }

        public static void Mixer_toggle(ObjectView mixer)
        {
            // Flips "on"; switching on is left to Mixer to fade in, while switching off mutes the
            // loop at once.
            bool state = !mixer.Object.Bool("on");
            mixer.Object.BoolValue("on", state);
            if (state)
                return;
            mixer.BackgroundSound.SetVolume(0f);
            mixer.RoomView.GetOrCreateEffect("mixer", false);
        }

        /// <summary>
        /// The loop sound is started lazily at volume 0 so Mixer can fade it in.
        /// </summary>
        public static void Mixer(ObjectView mixer)
        {
            bool state = mixer.Object.Bool("on");
            bool allHidden = true;

            if (mixer.BackgroundSound == null)
            {
                mixer.PlayBackgroundSound("MixerLoop").SetVolume(0f);
            }

            // When on, every subview's visibility is flipped each call, which makes the frames
            // flicker.
            foreach (var subview in mixer.GetSubviews())
            {
                if (!state)
                {
                    subview.SetIsHidden(true);
                    continue;
                }
                if (!subview.GetIsHidden())
                    allHidden = false;
                subview.SetIsHidden(!subview.GetIsHidden());
            }
            // If all subviews were hidden before the flip they are now all shown, so the first is
            // hidden again to make them alternate. With two hidden frames: both shown, first
            // hidden; next call first shown, second hidden; and so on.
            if (state && allHidden)
                mixer.GetSubviews()[0].SetIsHidden(true);
            if (!state)
                return;
            // Volume rises 0.01 per call, so from 0 it reaches full after about 100 calls; only
            // then is Bother_dog called.
            if (mixer.BackgroundSound.GetVolume() < 1.0)
            {
                SoundEffect2 x = mixer.BackgroundSound;
                x.SetVolume(x.GetVolume() + 0.01f);
                return;
            }
            Bother_dog(mixer);
        }

        public static void Fridgedoor(ObjectView door)
        {
            // "lastTimeOpen" is 0 while the door is open and the current Unix time in seconds
            // otherwise; Fridgelight reads this value from the "fridgelight" object.
            if (door.Object.Open)
            {
                door.Object.NumberValue("lastTimeOpen", 0);
                return;
            }
            door.Object.NumberValue("lastTimeOpen", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        public static void Fridgelight(ObjectView dark)
        {
            // The lamp view is looked up by name once and cached in the "monster" temp slot for
            // later calls.
            ObjectView lamp = dark.Object.TempObject("monster") as ObjectView;
            if (lamp == null)
            {
                lamp = dark.RoomView.FindObjectViewByName("fridgelight");
                dark.Object.TempObject("monster", lamp);
            }

            var obj = lamp.Object;
            DateTimeOffset lastTimeOpen = DateTimeOffset.FromUnixTimeSeconds((long) obj.NumberValue("lastTimeOpen"));
            // A 0 timestamp fades the dark overlay back in by 0.01 per call.
            if (obj.NumberValue("lastTimeOpen") == 0)
            {
                if (dark.GetNormalizedOpacity() < 1.0f)
                    dark.SetNormalizedOpacity(dark.GetNormalizedOpacity() + 0.01f);
                return;
            }

            var timePassed = DateTimeOffset.UtcNow - lastTimeOpen;
            // For the first 20 seconds the overlay fades out by 0.03 per call.
            if (!(timePassed.TotalSeconds > 20))
            {
                if (dark.GetNormalizedOpacity() > 0.0f)
                    dark.SetNormalizedOpacity(dark.GetNormalizedOpacity() - 0.03f);
                return;
            }

            // After 20 seconds the light flickers: Seconds is the 0 to 59 component, so even
            // seconds darken by 0.1 per call and odd seconds lighten, playing the sound when the
            // overlay is above 0.9.
            if (timePassed.Seconds % 2 <= 0)
            {
                if (dark.GetNormalizedOpacity() < 1.0f)
                    dark.SetNormalizedOpacity(dark.GetNormalizedOpacity() + 0.1f);
                return;
            }

            if (dark.GetNormalizedOpacity() > 0.9)
                dark.PlaySound();
            if (dark.GetNormalizedOpacity() > 0.0f)
                dark.SetNormalizedOpacity(dark.GetNormalizedOpacity() - 0.1f);
        }

        public static void Dotoaster(ObjectView toaster)
        {
            var reposition = new Reposition();
            var lastChange = toaster.Object.ObjectValue("lastChange").Unwrap() as DateTime?;
            // A toaster already started pops instead of starting again.
            if (lastChange.HasValue)
            {
                Poptoaster(toaster);
                return;
            }

            reposition.PrimaryAnchor = toaster.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(18950));
            reposition.SecondaryAnchor = toaster.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(18968));
            // Nothing happens unless at least one of the first two slots holds an object.
            if (reposition.PrimaryAnchor == null && reposition.SecondaryAnchor == null)
                return;

            reposition.Primary = toaster.FindObjectView(reposition.PrimaryAnchor);
            reposition.Secondary = toaster.FindObjectView(reposition.SecondaryAnchor);
            reposition.TertiaryAnchor = toaster.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(18988));
            reposition.Tertiary = toaster.FindObjectView(reposition.TertiaryAnchor);
            toaster.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(19018), false);

            // Each anchor's center is raised by 13 units, then the 0.25 second linear animation
            // runs Apply to carry the change over.
            reposition.TertiaryAnchor.Center = new CCPoint(reposition.TertiaryAnchor.Center.X, reposition.TertiaryAnchor.Center.Y + 13f);
            if (reposition.PrimaryAnchor != null)
                reposition.PrimaryAnchor.Center = new CCPoint(reposition.PrimaryAnchor.Center.X, reposition.PrimaryAnchor.Center.Y + 13f);
            if (reposition.SecondaryAnchor != null)
                reposition.SecondaryAnchor.Center = new CCPoint(reposition.SecondaryAnchor.Center.X, reposition.SecondaryAnchor.Center.Y + 13f);

            ViewSprite.RunAnimationCore(0.25, 0, Easing.EaseType.Linear, new Action(reposition.Apply), null);

            // The placed items stop taking touches while toasting.
            if (reposition.Primary != null)
                reposition.Primary.SetTouchEnabled(false);
            if (reposition.Secondary != null)
                reposition.Secondary.SetTouchEnabled(false);

            // Recording the time marks the toaster as running; Toaster checks it on later calls.
            toaster.Object.ObjectValue("lastChange", DateTime.UtcNow);
        }

        /// <summary>
        /// Called repeatedly: while a start time exists the toaster shows "on", and once more than
        /// 5 seconds have passed it pops.
        /// </summary>
        public static void Toaster(ObjectView toaster)
        {
            var lastChange = toaster.Object.ObjectValue("lastChange").Unwrap() as DateTime?;
            if (!lastChange.HasValue)
                return;

            toaster.Object.State = "on";
            toaster.UpdateImage();

            var timeSinceLastChange = DateTime.UtcNow - lastChange.Value;
            if (timeSinceLastChange.TotalSeconds > 5)
                Poptoaster(toaster);
        }
    }
}
