/*
 * Static animation handlers that read and write named values on an ObjectView's Object.
 * Ic_slurpee_fillFrom picks a colour from the source object's strings or name, inverts it and
 * blends it into the receiving object's three stored channels, weighted by how full that object
 * already is, then raises its fill level. Stoveinit makes sure the stove view has a particle
 * emitter and matches it to the "stove_light_on" flag. Stove toggles the emitter and the flag
 * together and expects that emitter to exist already. The two meat handlers show an overlay once
 * "temperature" reaches 70.
 */
using System;
using App.Sync;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Microsoft.Xna.Framework;
using Nb4W4rDicAHvwKk6dq7;
using RainParticles;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        public static void Ic_slurpee_fillFrom(ObjectView actionSubjectView, ObjectView actionObjectView)
        {

            // Current fill level of the receiving object. It is clamped to 99 before blending, so
            // the old colour always carries a positive weight.
            float r = actionSubjectView.Object.Value("slurpy_container_height");

            if (r > 99)
            {
                r = 99;
            }

            // Picked colour channels. They stay 0 unless a flavor, "cup_full" or name match below
            // assigns them.
            float bl = 0;
            float bc = 0;
            float bd = 0;

            string xcv = actionObjectView.Object.String("slurpy_flavor");

            if (xcv != null)
            {
                if (xcv.IsEqualToString(Localization.ReadResourceString(17042)))
                {
                    bl = 1;
                    bc = 0;
                    bd = 1;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17052)))
                {
                    bl = 1;
                    bc = 0;
                    bd = 0.29f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17070)))
                {
                    bl = 0.76f;
                    bc = 1;
                    bd = 0.29f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17084)))
                {
                    bl = 0.29f;
                    bc = 0.87f;
                    bd = 1;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17096)))
                {
                    bl = 0.99f;
                    bc = 0.92f;
                    bd = 0;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17112)))
                {
                    bl = 0.73f;
                    bc = 0.29f;
                    bd = 1;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17128)))
                {
                    bl = 0.92f;
                    bc = 0.58f;
                    bd = 0.25f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17144)))
                {
                    bl = 1;
                    bc = 0.83f;
                    bd = 0.95f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17156)))
                {
                    bl = 0.7f;
                    bc = 0.2f;
                    bd = 0.3f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17170)))
                {
                    bl = 0.6f;
                    bc = 0.4f;
                    bd = 0.3f;
                }
                else if (xcv.IsEqualToString(Localization.ReadResourceString(17186)))
                {
                    bl = 0.89f;
                    bc = 0.95f;
                    bd = 1;
                }
            }

            // Checked after the flavor, so a matching "cup_full" value replaces any colour the
            // flavor chose.
            string qwe = actionObjectView.Object.String("cup_full");

            if (qwe != null)
            {
                if (qwe.IsEqualToString(Localization.ReadResourceString(17128)))
                {
                    bl = 1;
                    bc = 0.8f;
                    bd = 0;
                }
                else if (qwe.IsEqualToString(Localization.ReadResourceString(17214)))
                {
                    bl = 0.88f;
                    bc = 0.76f;
                    bd = 0.41f;
                }
                else if (qwe.IsEqualToString(Localization.ReadResourceString(17228)))
                {
                    bl = 0.88f;
                    bc = 0.85f;
                    bd = 0.38f;
                }
                else if (qwe.IsEqualToString(Localization.ReadResourceString(17244)))
                {
                    bl = 0.73f;
                    bc = 0.29f;
                    bd = 1;
                }
                else if (qwe.IsEqualToString(Localization.ReadResourceString(17256)))
                {
                    bl = 1;
                    bc = 0;
                    bd = 0;
                }
            }

            // No triple assigned above is all zero, so this name fallback runs only when neither
            // string matched or both were null.
            if (bl == 0 && bc == 0 && bd == 0)
            {
                string name = actionObjectView.Object.Name;

                if (name.IsEqualToString(Localization.ReadResourceString(17272))
                    || name.IsEqualToString(Localization.ReadResourceString(17284))
                    || name.IsEqualToString(Localization.ReadResourceString(17308)))
                {
                    bl = 0.6f;
                    bc = 0.4f;
                    bd = 0.3f;
                }
                else if (name.IsEqualToString(Localization.ReadResourceString(17324)))
                {
                    bl = 1;
                    bc = 1;
                    bd = 1;
                }
                else if (name.IsEqualToString(Localization.ReadResourceString(17336)))
                {
                    bl = 1;
                    bc = 0.75f;
                    bd = 0;
                }
                else if (name.IsEqualToString(Localization.ReadResourceString(17344)))
                {
                    bl = 1;
                    bc = 0.5f;
                    bd = 0;
                }
                else if (name.IsEqualToString(Localization.ReadResourceString(17366)))
                {
                    bl = 0.5f;
                    bc = 1;
                    bd = 0;
                }
            }

            // The blend stores inverted channels, so a pick of (1, 0, 1) is blended in as (0, 1,
            // 0). With no match at all, every inverted channel is 1.
            float g = 1 - bl;
            float l = 1 - bc;
            float q = 1 - bd;


            float w = actionSubjectView.Object.Value("cherry_red");
            float y = actionSubjectView.Object.Value("cherry_blue");
            float u = actionSubjectView.Object.Value("cherry_green");

            float m = 0.35f;

            // Weighted average of the old channel (weight r) and the new one (weight 2m), divided
            // by r + m. Example: r = 10, stored 0.5, inverted 0 gives (5 + 0) / 10.35 ≈ 0.483.
            w = ((w * r) + (g * (m * 2))) / (r + m);
            y = ((y * r) + (l * (m * 2))) / (r + m);
            u = ((u * r) + (q * (m * 2))) / (r + m);

            actionSubjectView.Object.ValueValue("cherry_red", w);
            actionSubjectView.Object.ValueValue("cherry_blue", y);
            actionSubjectView.Object.ValueValue("cherry_green", u);

            // Each pour raises the level by m = 0.35. Because of the earlier clamp to 99, the
            // stored level is at most 99.35 here.
            r += m;

            if (r > 100)
            {
                r = 100;
            }

            actionSubjectView.Object.ValueValue("slurpy_container_height", r);
        }

        public static void Stoveinit(ObjectView view)
        {
            // If there are several ParticleEmitter subviews, the loop keeps the last one.
            ParticleEmitter pm = null;
            foreach (ViewSprite obj in view.GetSubviews())
            {
                if (obj is ParticleEmitter)
                {
                    pm = obj as ParticleEmitter;
                }
            }

            if (pm == null)
            {
                // The emitter covers the view except a 10-unit strip at y = 0.
                pm = new ParticleEmitter(CGRect.Make(0, 10, view.Object.Width, view.Object.Height - 10));
                view.AddSubview(pm);

                // When DeviceEnvironment.GetOne() returns 0, the emitter starts with the smaller
                // pair of counts (4, 4) instead of (12, 12).
                if (DeviceEnvironment.GetOne() == 0)
                {
                    pm.StartAtParticle(new CCPoint(view.Object.Width / 2, 35), typeof(RainParticle), 4, 4, "EffectOne");
                }
                else
                {
                    pm.StartAtParticle(new CCPoint(view.Object.Width / 2, 35), typeof(RainParticle), 12, 12, "EffectOne");
                }
            }

            // Runs on every call, including right after creation, so the emitter always ends up
            // matching the stored flag.
            if (view.Object.Bool("stove_light_on"))
            {
                pm.Start();
            }
            else
            {
                pm.Stop();
            }
        }

        public static void Stove(ObjectView view)
        {
            ParticleEmitter pm = null;

            // A null view is ignored with no change to any state.
            if (view == null)
            {
                return;
            }

            foreach (ViewSprite obj in view.GetSubviews())
            {
                if (obj is ParticleEmitter)
                {
                    pm = obj as ParticleEmitter;
                }
            }

            // Reads the emitter's own state rather than the flag, then sets the flag to match.
            // This keeps the two in the same state that Stoveinit restores.
            if (pm.Stopped())
            {
                view.Object.BoolValue("stove_light_on", true);
                pm.Start();

                // The sound effect is requested only when switching on; switching off plays
                // nothing.
                view.RoomView.GetOrCreateEffect("play_fire_sound", false);
            }
            else
            {
                pm.Stop();
                view.Object.BoolValue("stove_light_on", false);
            }
        }
        public static void Meat_cook(ObjectView meat)
        {
            // Cook runs first, so the temperature read below is the value after Cook has run.
            Cook(meat);
            float value = meat.Object.Value("temperature");
            CCSprite meatColorSprite = meat.Overlaysprite;

            if (value >= 70)
            {
                // Records whether the overlay was hidden before it is shown. The reset that
                // follows therefore happens only on the first call after the temperature reaches
                // 70.
                bool bool17 = (meatColorSprite.Visible == false);
                meatColorSprite.Visible = true;

                if (bool17)
                {
                    meat.Object.BoolValue("on_fire", false);
                    meatColorSprite.Opacity = 0;
                }

                // Fades in by 2 per call: from 0 the overlay reaches 254 after 127 calls and then
                // stays there.
                if (meatColorSprite.Opacity < 254)
                {
                    meatColorSprite.Opacity += 2;
                }
            }
            else
            {
                // Below 70 the overlay is hidden but keeps its opacity. The reset above clears it
                // when the overlay is next shown.
                meatColorSprite.Visible = false;

                float cookTime = meat.Object.Value(Localization.ReadResourceString(13848));

                // Temperature rises by 1 only on a call where this value is exactly 300, not on
                // every call.
                if (cookTime == 300)
                {
                    value++;
                    meat.Object.ValueValue("temperature", value);
                }
            }
        }

        public static void MPC_meat_cook(ObjectView meat)
        {
            // A fresh AnimationState2 is made on each call. Its Touch is the meat view's first
            // subview, so the view needs at least one subview.
            AnimationState2 kr = new AnimationState2();
            float value = meat.Object.Value("temperature");
            kr.Touch = meat.GetSubviews()[0];
            if (value >= 70)
            {
                bool fanBool = kr.Touch.GetIsHidden();
                kr.Touch.SetIsHidden(false);

                // As in Meat_cook, the reset runs only when the subview was hidden, so the
                // animation starts once per crossing of 70 rather than on every call.
                if (fanBool)
                {
                    meat.Object.BoolValue("on_fire", false);
                    kr.Touch.SetNormalizedOpacity(0);

                    ViewSprite.RunAnimation(3, kr.Show);
                }
            }
            else
            {
                // Below 70 the subview is hidden and its opacity set to 0, so the next crossing
                // starts from transparent.
                kr.Touch.SetIsHidden(true);
                kr.Touch.SetNormalizedOpacity(0);
            }
        }
    }
}
