/*
 * Animation handlers for a room scene: a scale that adds up the weights of objects resting on it
 * and eases its reading and height toward that total, particle emitters for a beaker and for
 * smoke, and a counter-driven machine that hands out a copy of an object it holds. Init methods
 * build subviews or values that later handlers read back. Beaker_create_emitter adds two emitters
 * in a fixed order that Beaker_smoke fetches by index 0 and 1. Ps_atm_init stores a label and a
 * zeroed counter that Atm reads and advances. Shared state lives in object values, temp objects
 * and the device's cached objects.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using App.Sync;
using Collections2;
using Conversion;
using Easing;
using Effects.EmitterFade;
using Effects.Fade;
using Effects.FallingFade;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Palette;
using TextLabels;
using Values;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Storage;

namespace BriroVia
{
    partial class Animations
    {

        /// <summary>
        /// Walks every descendant view except the scale itself. It skips non-ObjectView sprites and
        /// any object that is moving or whose holder is moving, so only resting objects count
        /// toward the total in a.
        /// </summary>
        public static void Fs_scales(ObjectView scales)
        {
            float a = 0, b;
            float multiplier;
            foreach (ViewSprite sprite in scales.CollectDescendants())
            {
                if ((object)sprite == scales)
                {
                    continue;
                }
                ObjectView view = sprite as ObjectView;
                if (view == null)
                {
                    continue;
                }
                if (view.Object.Moving)
                {
                    continue;
                }
                if (view.Object.Held_by.Moving)
                {
                    continue;
                }
                float amount = view.Object.Value("mass");
                // A zero mass falls back to area divided by 5000, e.g. a 100 by 50 object weighs
                // 1.
                if (amount == 0)
                {
                    amount = view.Object.Width * view.Object.Height / 5000;
                }

                // Containers are scaled by emptyWeight as a percentage, e.g. mass 10 with
                // emptyWeight 40 gives 4.
                if (view.Object.IsType("container"))
                {
                    amount = amount * view.Object.Value("emptyWeight") / 100;
                }
                // The length check guarantees that Substring(5, 1) has a character to read. A
                // non-digit there makes Convert.ToInt16 throw a FormatException.
                if (view.Object.State.Length > 5)
                {

                    if (view.Object.State.Substring(0, 5).IsEqualToString("liter"))
                    {
                        multiplier = Convert.ToInt16(view.Object.State.Substring(5, 1));
                        // A digit d gives a factor of (4 - d) / 4, e.g. "liter2" halves the
                        // weight. Remapping 4 to 3.5 gives 0.125 instead of 0, so the weight never
                        // drops to nothing.
                        if (multiplier == 4)
                        {
                            multiplier = 3.5f;
                        }
                        multiplier = (4 - multiplier) / 4;
                        amount = amount * multiplier;
                    }
                }
                a = a + amount;

            }
            b = scales.Object.Value("value");
            // Moves the stored reading a twentieth of the gap on each call, e.g. stored 0 with a
            // total of 40 becomes 2. Repeated calls converge smoothly.
            b = b + ((a - b) / 20);
            scales.Object.ValueValue("value", b);
            LabelView label = scales.Object.TempObject(Localization.ReadResourceString(22846)) as LabelView;
            if (label == null)
            {
                return;
            }
            // Both labels show the unclamped reading rounded to a whole number. The second is
            // multiplied by the object's multiplier value.
            label.SetText(b.ToString("0"));
            label = scales.Object.TempObject("scales_text_2") as LabelView;
            if (label == null)
            {
                return;
            }
            label.SetText((b * scales.Object.Value("multiplier")).ToString("0"));
            // The clamp at 7 limits only the vertical offset added to the object's center Y, not
            // the label values above.
            if (b > 7)
            {
                b = 7;
            }
            scales.SetLogicalPosition(new CCPoint(scales.Object.Center.X, scales.Object.Center.Y + b));
        }

        /// <summary>
        /// Reuses the cached Smoke_light object or builds one from a property bag. In either case
        /// the object is added to this view's room and the room view's state is reset.
        /// </summary>
        public static void Beaker_smoke_init(ObjectView view)
        {
            DHObject light = DeviceEnvironment.GetCachedObject2("Smoke_light");
            if (light == null)
            {
                PropertyBag smokeLight = new PropertyBag();
                smokeLight.SetObjectForKey("Smoke_light", "id");
                smokeLight.SetObjectForKey("Smoke_light", Localization.ReadResourceString(14264));
                smokeLight.SetObjectForKey(Localization.ReadResourceString(23022), Localization.ReadResourceString(11436));
                smokeLight.SetObjectForKey(Localization.ReadResourceString(23050), Localization.ReadResourceString(21398));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(0L), Localization.ReadResourceString(5290));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(0L), Localization.ReadResourceString(5296));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(1L), Localization.ReadResourceString(5220));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(1L), Localization.ReadResourceString(5302));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(999L), Localization.ReadResourceString(5174));
                smokeLight.SetValueForKey(ObjectItem.ToNumberValue(1L), Localization.ReadResourceString(23096));
                light = new DHObject(smokeLight, view.Object.Room);
            }
            view.Object.Room.AddObject(light);
            view.RoomView.ResetState();
        }

        /// <summary>
        /// Creates two emitters over the same area. The order of the AddSubview calls matters,
        /// because Beaker_smoke reads them back as subviews 0 and 1.
        /// </summary>
        public static void Beaker_create_emitter(ObjectView view)
        {
            ParticleEmitter smoke = new ParticleEmitter(CGRect.Make(-500, -500, 2048, 1536));
            view.AddSubview(smoke);
            // When GetOne() exceeds 1, higher first-count and rate arguments are used (55 instead
            // of 25).
            if (DeviceEnvironment.GetOne() > 1)
            {
                smoke.StartAtParticle(new CCPoint(1024, 768), typeof(EmitterFadeParticle), 55, 0.1f, null);
            }
            else
            {
                smoke.StartAtParticle(new CCPoint(1024, 768), typeof(EmitterFadeParticle), 25, 0.08f, null);
            }
            // Each emitter is stopped right after setup, so it emits nothing until Beaker_smoke
            // starts it.
            smoke.Stop();

            smoke = new ParticleEmitter(CGRect.Make(-500, -500, 2048, 1536));
            view.AddSubview(smoke);
            if (DeviceEnvironment.GetOne() > 1)
            {
                smoke.StartAtParticle(new CCPoint(1024, 768), typeof(FallingFadeParticle), 55, 0.1f, null);
            }
            else
            {
                smoke.StartAtParticle(new CCPoint(1024, 768), typeof(FallingFadeParticle), 25, 0, null);
            }
            smoke.Stop();
        }

        /// <summary>
        /// Does nothing when the cached object is absent. Otherwise it assumes
        /// Beaker_create_emitter already ran: without it, the index lookups fail or the casts yield
        /// null.
        /// </summary>
        public static void Beaker_smoke(ObjectView view)
        {
            DHObject smoke = DeviceEnvironment.GetCachedObject2(Localization.ReadResourceString(23114));
            if (smoke == null)
            {
                return;
            }

            ParticleEmitter beaker_emitter = view.GetSubviews()[0] as ParticleEmitter;
            ParticleEmitter smoke_emitter = view.GetSubviews()[1] as ParticleEmitter;

            // When the tracked object is in another room, both emitters stop. The view is
            // destroyed only once neither sprite batch node has children, so particles already
            // emitted are allowed to finish.
            if (view.Object.Room != smoke.Room)
            {
                beaker_emitter.Stop();
                smoke_emitter.Stop();
                if (beaker_emitter.spriteBatchNode.ChildrenCount == 0 && smoke_emitter.spriteBatchNode.ChildrenCount == 0)
                {
                    view.Destroy();
                }
                return;
            }

            // Two separate flags on the cached object start or stop each emitter independently.
            if (!smoke.Bool(Localization.ReadResourceString(14168)))
            {
                beaker_emitter.Stop();
            }
            else
            {
                beaker_emitter.Start();
            }
            ObjectView below = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(23114));
            // The found view's position is converted from its parent's coordinates into each
            // emitter's space, so the emitter sources follow that object.
            CCPoint position = beaker_emitter.ConvertPointFrom(below.GetLogicalPosition(), below.FindParentView());
            beaker_emitter.Source(position);
            if (smoke.Bool(Localization.ReadResourceString(14186)))
            {
                smoke_emitter.Start();
            } else
            {
               smoke_emitter.Stop();
            }
            position = smoke_emitter.ConvertPointFrom(below.GetLogicalPosition(), below.FindParentView());
            smoke_emitter.Source(position);
        }

        /// <summary>
        /// A single emitter that is started immediately. When GetOne() exceeds 1, it is advanced by
        /// 500 frames at once.
        /// </summary>
        public static void Smoke_init(ObjectView view)
        {
            ParticleEmitter smoke = new ParticleEmitter(CGRect.Make(-1024, -768, 2048, 1768));
            view.AddSubview(smoke);

            smoke.StartAtParticle(new CCPoint(1024, 768), typeof(FadeParticle), 55, 0.04f, null);

            smoke.Start();
            if (DeviceEnvironment.GetOne() > 1)
            {
                smoke.JumpFrames(500);
            }

        }

        /// <summary>
        /// Builds the display label, sets the counter to 0 and stores the label under the temp key
        /// "label", which Atm reads back.
        /// </summary>
        public static void Ps_atm_init(ObjectView atm)
        {
            LabelView label = new LabelView(CGRect.Make(28, 65, 30, 12));
            label.SetFlag(false);
            label.SetFont(NamedValue.Create(Localization.ReadResourceString(7854), 11f));
            label.SetTextColor(ColorPalette.GetGreen());
            label.SetOutlineColor(ColorPalette.GetTransparent());
            label.SetTextAlignment(CCTextAlignment.Center);
            label.SetText(Localization.ReadResourceString(23130));

            atm.AddSubview(label);
            atm.Object.ValueValue(Localization.ReadResourceString(23136), 0);
            atm.Object.TempObject("label", label);
        }

        /// <summary>
        /// Ignores calls while the machine's sound is playing. Each other call either advances the
        /// counter and label or, once the counter has reached 5, dispenses an object and resets the
        /// counter.
        /// </summary>
        public static void Atm(ObjectView atm)
        {
            int value;
            Animations.AtmState state;
            state = new AtmState();
            if (atm.SoundPlaying)
            {
                return;
            }
            value = (int)atm.Object.Value(Localization.ReadResourceString(23136));
            state.Text = atm.Object.TempObject("label") as LabelView;
            if (state.Text == null)
            {
                return;
            }
            // This branch runs on the call after the counter reached 5. It resets the counter to 0
            // before playing the sound and spawning the copy.
            if (value >= 5)
            {
                state.Text.SetText(Localization.ReadResourceString(23216));
                atm.Object.ValueValue(Localization.ReadResourceString(23136), 0);
                atm.PlaySound();
                atm.RoomView.GetOrCreateEffect(Localization.ReadResourceString(23168), false);
                ObjectList held = atm.Object.Holding.ObjectForKey("object") as ObjectList;
                // Copies the first object in the holding list, which must be non-empty, and places
                // the copy in the room as a new view held by the machine.
                state.Target = ((DHObject)held[0]).Copy();
                state.View = new ObjectView(state.Target);
                atm.RoomView.AddObjectView(state.View);
                state.View.SetLogicalPosition(new CCPoint(140, 400));
                atm.Hold(state.View, Localization.ReadResourceString(23226));
                state.Target.Position_state = Localization.ReadResourceString(23248);
                state.View.UpdateImage();
                // The center is set after Hold and UpdateImage, then the view is moved onto it.
                // Touch stays off until EnableTouchAndLabel, which is handed to RunAnimationCore
                // along with CenterTarget.
                state.Target.Center = new CCPoint(90, 64);
                state.View.UpdateLayout(0f);
                state.View.SetLogicalPosition(state.Target.Center);
                state.View.SetTouchEnabled(false);
                ViewSprite.RunAnimationCore(1, 2.1, EaseType.CubicInOut, state.CenterTarget, state.EnableTouchAndLabel);
                return;
            }

            // Increments and stores the counter, e.g. a stored 2 becomes 3 and the label shows
            // "21". Successive calls show "1", "11", "21", "31" and "41".
            value++;
            atm.Object.ValueValue(Localization.ReadResourceString(23136), (double)value);
            atm.RoomView.GetOrCreateEffect(Localization.ReadResourceString(23168), false);

            if (value == 3)
            {
                if (state.Text != null)
                {
                    state.Text.SetText("21");
                }
            }
            else if (value == 1)
            {
                if (state.Text != null)
                {
                    state.Text.SetText("1");
                }

            }
            else if (value == 4)
            {
                if (state.Text != null)
                {
                    state.Text.SetText("31");
                }

            }
            else if (value == 2)
            {
                if (state.Text != null)
                {
                    state.Text.SetText("11");
                }
            }
            else if (value == 5)
            {
                if (state.Text != null)
                {
                    state.Text.SetText("41");
                }
            }
        }
    }
}
