/*
 * Handlers for interactive room objects: a basket kept stocked and trimmed, a juicer that sprays
 * particles, a conveyer, a music toggle, a sliding door and a hydrant. The *_init methods do the
 * setup, creating or finding particle emitters and caching views or emitters on the object with
 * TempObject. The matching per-event methods then read those cached values back. So each init
 * method has to run before its partner, and a partner returns early or fails if the cached value
 * is missing.
 */
using CocosSharp;
using ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriroVia {
    internal partial class Animations
    {
        /// <summary>
        /// Runs only when the item is held inside a basket view. It refills the basket, then keeps
        /// at most five objects that share the item's name, removing the lowest ObjectId first. For
        /// example, with eight matches, the three oldest are removed.
        /// </summary>
        public static void Fs_refresh_basket(ObjectView item)
        {
            if (!item.Object.Held)
            {
                return;
            }
            ObjectView otherview = (ObjectView)item.FindParentView();
            if (!otherview.Object.IsType("basket"))
            {
                return;
            }
            item.Object.StartMoving();
            item.RoomView.GetOrCreateEffect(item.Object.String("m_target"), false);
            Fs_init_basket((ObjectView)item.FindParentView());
            List<DHObject> items = item.RoomView.Target.FindAllByName(item.Object.Name).OrderBy((o) => o.ObjectId).ToList();
            // When the item is itself a basket, baskets still holding something are taken off the
            // list, so they are never trimmed.
            if (item.Object.IsType("basket"))
            {
                foreach (DHObject o in new List<DHObject>(items))
                {
                    if (o.Holding?.ObjectForKey("basket") is not Collections2.ObjectList basket || basket.Count <= 0)
                    {
                        continue;
                    }
                    items.Remove(o);
                }
            }
            // Each pass removes index 0, so the loop ends with exactly five entries left. Objects
            // with no view are destroyed at once; those with a view are removed through an
            // animation callback.
            while (items.Count > 5)
            {
                BasketState2 state = new BasketState2();
                DHObject newItem = items[0];
                state.View = item.RoomView.FindObjectViewByObject(newItem);
                if (state.View == null)
                {
                    newItem.Destroy();
                }
                else
                {
                    Effects2.ViewSprite.RunAnimationWithCallback(0.5, state.MarkDestroyed, state.DestroyView);
                }
                items.RemoveAt(0);
            }
        }
        /// <summary>
        /// Hides and disables touch on the first held object and uses it as the template for
        /// copies. Copies are added until the basket holds eight objects: three held objects give
        /// five copies (i from 3 to 7), and eight or more give none.
        /// </summary>
        public static void Fs_init_basket(ObjectView view)
        {
            Collections2.ObjectList items = view.Object.GetObjectsOn("basket") as Collections2.ObjectList;
            if (items.Count == 0)
            {
                return;
            }
            DHObject item = items[0] as DHObject;
            ObjectView itemView = view.FindObjectView(item);
            itemView.SetIsHidden(true);
            itemView.SetTouchEnabled(false);
            // The bound is taken from the count before any copies are added, so new holds do not
            // change how many copies are made.
            for (int i = items.Count; i < 8; i++)
            {
                DHObject consItem = item.Copy();
                ObjectView nItem = new(consItem);
                view.Hold(nItem, "basket");
                // Each copy sits centred horizontally, 20 units below the basket origin.
                nItem.Object.Center = new CCPoint(view.Object.Width / 2f, -20);
                nItem.SetLogicalPosition(nItem.Object.Center);
                consItem.Position_state = Positions.HOLD;
                nItem.UpdateImage();
            }
        }


        public static void Fs_juicer_init(ObjectView view)
        {
            ObjectView v = view;
            ParticleEmitter particleEmitter = null;
            // If there are several emitter subviews, the last one wins.
            foreach (var item in v.GetSubviews())
            {
                if (item is not ParticleEmitter)
                {
                    continue;
                }
                particleEmitter = (ParticleEmitter)item;
            }

            // The emitter is created and started only once, sized to the object. Later calls reuse
            // the existing subview.
            if (particleEmitter == null)
            {
                particleEmitter = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
                v.AddSubview(particleEmitter);
                particleEmitter.StartAtParticle(new CCPoint(1, 5), typeof(Effects.Drift.DriftParticle), 15, 1, "juiceBit", view);
            }
            DHObject ob = v.Object;
            // The object starts not filling and with its emitter stopped. The emitter is stored so
            // Fs_juicer can start it.
            ob.BoolValue("filling", false);
            particleEmitter.Stop();
            DHObject o = App.Sync.DeviceEnvironment.ObjectIndex["juice"];
            ob.TempObject("emitter_juicer", particleEmitter);
        }
        public static void Fs_juicer(ObjectView juicer)
        {
            FloatingEffect effect = new FloatingEffect();
            effect.View = juicer;
            // The juice string is copied to the shared "juice" object before the null check, so
            // even a null value is written.
            string jui = effect.View.Object.String("juice");
            effect.Target = App.Sync.DeviceEnvironment.ObjectIndex["juice"];
            effect.Target.StringValue("juice", jui);
            if (jui == null)
            {
                return;
            }
            // The shared object's "filling" flag blocks a second start while filling is in
            // progress. So does a missing emitter, which means Fs_juicer_init has not run.
            if (effect.Target.Bool("filling"))
            {
                return;
            }
            effect.Emitter = effect.View.Object.TempObject("emitter_juicer") as ParticleEmitter;
            if (effect.Emitter == null)
            {
                return;
            }
            effect.Emitter.Start();
            effect.Target.BoolValue("filling", true);
            effect.View.PlaySound();
            Effects2.ViewSprite.RunAnimationCore(0.05, 0d, Easing.EaseType.Linear, effect.FloatUp, effect.PlayFloat);
        }
        public static void Sm_conveyer_init(ObjectView objectView)
        {
            DHObject extra_object = objectView.Object;
            ObjectView con = objectView.RoomView.FindObjectViewByName("conveyer");
            // Caches the conveyer view and resets its accumulated time to 0.
            extra_object.TempObject("conveyer", con);
            con.SetNormalizedOpacity(0.5f);
            con.Object.ValueValue("accumulated_time", 0d);
        }

        public static void Fs_togglemusic(ObjectView v)
        {
            // Swaps the knife's music between two sounds. Any other value becomes "f_sound_23"
            // here, whereas Cs_togglemusic turns it into "f_knife".
            DHObject o = App.Sync.DeviceEnvironment.GetCachedObject2("knife");
            if (o.String("m_music").IsEqualToString("f_sound_23"))
            {
                o.StringValue("m_music", "f_knife");
            }
            else
            {
                o.StringValue("m_music", "f_sound_23");
            }
            Roomsound(v.RoomView.FindObjectViewByObject(o));
        }
        public static void Cs_togglemusic(ObjectView v)
        {
            DHObject o = App.Sync.DeviceEnvironment.GetCachedObject2("knife");
            if (o.String("m_music").IsEqualToString("f_knife"))
            {
                o.StringValue("m_music", "f_sound_23");
            }
            else
            {
                o.StringValue("m_music", "f_knife");
            }
            Roomsound(v.RoomView.FindObjectViewByObject(o));
        }

        public static void Sm_open_door_init(ObjectView door)
        {
            ObjectView o = door.RoomView.FindObjectViewByName("door");
            // Caches the "door" view so Sm_open_door can read its r_open_left flag and stop its
            // sound.
            door.Object.TempObject("door", o);
        }
        /// <summary>
        /// Per-frame step that slides this object along x towards vFrom. The endpoints are swapped
        /// by r_open_left and shifted by half the width so they compare with the centre. r_on and
        /// r_close should differ, because their difference is the divisor.
        /// </summary>
        public static void Sm_open_door(ObjectView door)
        {
            ObjectView o = door.Object.TempObject("door") as ObjectView;
            DHObject dh = o.Object;
            float vFrom;
            float tL;
            if (dh.Bool("r_open_left"))
            {
                vFrom = door.Object.Value("r_on");
                tL = door.Object.Value("r_close");
            }
            else
            {
                vFrom = door.Object.Value("r_close");
                tL = door.Object.Value("r_on");
            }
            vFrom += door.Object.Width / 2f;
            tL += door.Object.Width / 2f;
            double x = door.Object.Center.X;
            // val is the signed distance from the target as a fraction of the span. Cubing it
            // keeps the sign, so speed is (0.35 + val³)·2. With vFrom=100, tL=0: at x=0 the speed
            // is 2.7, and at x=50 it is 0.95, so the slide slows near the end.
            double val = -(x - vFrom) / (vFrom - tL);
            val = (0.35f + val * val * val) * 2;
            // Scales movement to a 0.02 s frame, so a 0.04 s frame moves twice as far.
            double step = Timing.GameClock.GetDeltaTime() / 0.02;
            // Open only in the layout where tL < vFrom and only within 65 units of vFrom.
            if (tL < vFrom && x > vFrom - 65f)
            {
                door.Object.Open = true;
            }
            else
            {
                door.Object.Open = false;
            }
            if (x < vFrom)
            {
                x += val * step;
                // On arrival from below, x is clamped and the door's sound switches to this
                // object's sound. Motion from above has no clamp.
                if (x >= vFrom)
                {
                    x = vFrom;
                    ObjectView r = door.RoomView.FindObjectViewByObject(dh);
                    r.StopSound();
                    door.PlaySound();
                }
            }
            if (x > vFrom)
            {
                x -= val * step;
            }
            door.Object.Center = new CCPoint((float)x, door.Object.Center.Y);
            door.SetLogicalPosition(door.Object.Center);
        }
        public static void Hydrant_init(ObjectView view)
        {
            ObjectView hydrant = view;
            ParticleEmitter particleEmitter = null;
            foreach (var item in hydrant.GetSubviews())
            {
                if (item is not ParticleEmitter)
                {
                    continue;
                }
                particleEmitter = (ParticleEmitter)item;
            }
            if (particleEmitter == null)
            {
                // The emitter rectangle is offset far up and left of the hydrant, and particles
                // start near its far corner.
                particleEmitter = new ParticleEmitter(CGRect.Make(-890, -666, 920, 850));
                hydrant.AddSubview(particleEmitter);
                // GetOne() above 1 selects a heavier spray: 350 particles at 5 instead of 150 at
                // 2.
                if (App.Sync.DeviceEnvironment.GetOne() > 1)
                {
                    particleEmitter.StartAtParticle(new CCPoint(910, 740), typeof(RainEffects.RainParticle), 350, 5, "hydrantParticle");
                }
                else
                {
                    particleEmitter.StartAtParticle(new CCPoint(910, 740), typeof(RainEffects.RainParticle), 150, 2, "hydrantParticle");
                }
            }
            // The emitter is re-synced to the stored "running" flag on each init.
            if (hydrant.Object.Bool("running"))
            {
                particleEmitter.Start();
            }
            else
            {
                particleEmitter.Stop();
            }
        }
        public static void Hydrant(ObjectView view)
        {
            ObjectView hydrant = view.RoomView.FindObjectViewByName("hydrant");
            if (hydrant == null)
            {
                return;
            }
            // Expects Hydrant_init to have added an emitter, and toggles it. The "running" flag is
            // updated together with the emitter so a later init restores the same state.
            ParticleEmitter particleEmitter = null;
            foreach (var item in hydrant.GetSubviews())
            {
                if (item is not ParticleEmitter)
                {
                    continue;
                }
                particleEmitter = (ParticleEmitter)item;
            }
            if (particleEmitter.Stopped())
            {
                hydrant.Object.BoolValue("running", true);
                particleEmitter.Start();
            }
            else
            {
                particleEmitter.Stop();
                hydrant.Object.BoolValue("running", false);
            }
        }
    }
}
