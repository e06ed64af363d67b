/*
 * Per-object animation callbacks for weather and a few props; each takes an ObjectView and sets
 * its subviews, opacity and position from values stored on its Object. Rain_init builds the rain
 * layers: a grey polygon overlay and two particle emitters. It caches the emitters in the object's
 * temp storage under resource keys 26518 and 12634. Rain later reads those emitters and treats
 * subview 0 as the overlay, so Rain_init must run on the same view first. Rain changes opacities
 * in small steps on each call, and while recording at full opacity it also changes values on other
 * objects in the room.
 */
using System;
using System.Linq;
using ExtensionMethods;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {

        /// <summary>
        /// Shows one of two water child views, chosen by the bowl's string value. It then raises
        /// that view by zero, one or two bowl_y steps depending on the bowl's state, or hides it in
        /// the state read from resource 22060.
        /// </summary>
        public static void Dogbowl(ObjectView bowl)
        {
            // Step size per state level is 3 for the first water view and 1.5 for the other. For
            // example, the other water in the state from 22592 ends 3 units above centre (1.5 +
            // 1.5).
            float bowl_y = 3;

            ObjectView water = bowl.FindObjectView(bowl.Object.GetObjectOn(Localization.ReadResourceString(26254)));
            // Both water views start hidden so that only the chosen one is visible afterwards.
            water.SetIsHidden(true);
            ObjectView other_water = bowl.FindObjectView(bowl.Object.GetObjectOn(Localization.ReadResourceString(17324)));
            other_water.SetIsHidden(true);

            ObjectView shown_water;
            if (MyExtensions.IsEqualToString(bowl.Object.String(Localization.ReadResourceString(25766)), Localization.ReadResourceString(26254)))
                shown_water = water;
            else
            {
                shown_water = other_water;
                bowl_y = 1.5f;
            }

            // The position is reset to the water's own centre before any offset, so repeated calls
            // do not stack offsets.
            shown_water.SetLogicalPosition(new CCPoint(shown_water.Object.Width / 2f, shown_water.Object.Height / 2f));
            shown_water.SetIsHidden(false);
            // This flag is true exactly when the state matches 22060, the same state that hides
            // the water below.
            bowl.Object.BoolValue(Localization.ReadResourceString(17426), MyExtensions.IsEqualToString(bowl.Object.State, Localization.ReadResourceString(22060)));

            if (MyExtensions.IsEqualToString(bowl.Object.State, Localization.ReadResourceString(22636)))
                shown_water.SetLogicalPosition(new CCPoint(shown_water.GetLogicalPosition().X, shown_water.GetLogicalPosition().Y + bowl_y));
            else if (MyExtensions.IsEqualToString(bowl.Object.State, Localization.ReadResourceString(22592)))
                shown_water.SetLogicalPosition(new CCPoint(shown_water.GetLogicalPosition().X, shown_water.GetLogicalPosition().Y + bowl_y + bowl_y));
            else if (MyExtensions.IsEqualToString(bowl.Object.State, Localization.ReadResourceString(22060)))
                shown_water.SetIsHidden(true);
        }

        public static void Rain_init(ObjectView view)
        {
            // Outside recording and debug modes the view starts fully transparent, and Rain
            // changes its opacity from there.
            if (!App.Sync.DeviceEnvironment.IsRecording && !App.Sync.DeviceEnvironment.IsDebug)
                view.SetNormalizedOpacity(0f);

            // Both lookups are null on the first call; when the outside emitter is cached, the
            // building block below is skipped.
            ParticleEmitter outside_particles = (ParticleEmitter)view.Object.TempObject(Localization.ReadResourceString(26518));
            ParticleEmitter wind_particles = (ParticleEmitter)view.Object.TempObject(Localization.ReadResourceString(12634));
            view.SetLogicalPosition(new CCPoint(view.GetContentBounds().Size.Width / 2f, view.GetContentBounds().Size.Height / 2f));
            view.Object.Bool(Localization.ReadResourceString(26524), true);
            // Touch is turned off so the overlay does not receive touches.
            view.SetTouchEnabled(false);

            if (outside_particles == null)
            {
                float particle_width = 200;
                int ParticleSize = 150;

                PolygonRendering.PolygonOutline window_particles;
                // The overlay spans the room target's width and a fixed height of 768. Its corners
                // are offsets of half that size around the origin, so a width of 1024 gives x from
                // -512 to 512 and y from -384 to 384.
                window_particles = new PolygonRendering.PolygonOutline(new CGRect(0, 0, view.RoomView.Target.GetWidth(), 768));
                CCPoint[] window_particle_windows = new CCPoint[]
                    {
                        new CCPoint(-window_particles.GetContentBounds().size.Width / 2, -window_particles.GetContentBounds().size.Height / 2),
                        new CCPoint(window_particles.GetContentBounds().size.Width / 2, -window_particles.GetContentBounds().size.Height / 2),
                        new CCPoint(window_particles.GetContentBounds().size.Width / 2, window_particles.GetContentBounds().size.Height / 2),
                        new CCPoint(-window_particles.GetContentBounds().size.Width / 2, window_particles.GetContentBounds().size.Height / 2),
                    };
                window_particles.SetColor(new CCColor4F(.33f, .33f, .33f, 1f));
                window_particles.SetNormalizedOpacity(.4f);
                window_particles.SetPoints(window_particle_windows);
                // Rain reads subview 0 as this overlay, so it relies on the overlay being the
                // view's first subview.
                view.AddSubview(window_particles);

                outside_particles = new ParticleEmitter(new CGRect(0, 0, view.RoomView.Target.GetWidth() + particle_width, 768));
                view.AddSubview(outside_particles);
                outside_particles.StartAtParticle(new CCPoint(512, 20), typeof(App.Particles.Slide.SlideView), ParticleSize, 5, null);
                view.Object.TempObject(Localization.ReadResourceString(26518), outside_particles);

                // The wind emitter is shifted 100 units left and uses a size of 200 (ParticleSize
                // plus 50).
                wind_particles = new ParticleEmitter(new CGRect(-100, 0, view.RoomView.Target.GetWidth() + particle_width, 768));
                view.AddSubview(wind_particles);
                wind_particles.StartAtParticle(new CCPoint(512, 20), typeof(App.Particles.Wind.WindView), ParticleSize + 50, 5, null);
                view.Object.TempObject(Localization.ReadResourceString(12634), wind_particles);

                // In debug, the wind emitter starts right away, is advanced 100 frames, and the
                // overlay is set to 0.6, the level Rain raises it to in debug.
                if (App.Sync.DeviceEnvironment.IsDebug)
                {
                    wind_particles.Start();
                    wind_particles.JumpFrames(100);
                    window_particles.SetNormalizedOpacity(.6f);
                }
            }

            // This runs on every call, including when the emitters were cached, so the outside
            // emitter's running state follows the recording flag.
            if (App.Sync.DeviceEnvironment.IsRecording)
                outside_particles.Start();
            else
                outside_particles.Stop();
        }

        /// <summary>
        /// Draws a glass over a liquid sprite whose vertical scale follows the stored fill
        /// percentage.
        /// </summary>
        public static void Glass_cup(ObjectView view)
        {
            float fill_percent = view.Object.Value(Localization.ReadResourceString(13824));

            Effects2.ViewSprite liquid = null;
            // The liquid is the first child of any subview that has children; if several match,
            // the last one wins. A null result means the glass has not been built yet.
            foreach (var subview in view.GetSubviews())
                if (subview.GetSubviews().Count > 0)
                    liquid = subview.GetSubviews()[0];

            if (liquid == null)
            {
                Effects2.ViewSprite glass = new Effects2.ViewSprite(view.GetContentBounds());
                glass.SetNormalizedOpacity(.93f);
                view.AddSubview(glass);

                liquid = new Effects2.ViewSprite(view.GetContentBounds());
                liquid.SetLogicalPosition(new CCPoint(view.GetContentBounds().Size.Width / 2f, view.GetContentBounds().Size.Height));
                glass.AddSubview(liquid);
                // Placed at top centre with anchor (0.5, 1), so changing ScaleY keeps the liquid's
                // top edge fixed.
                liquid.Presenter.ApplyAnchor(new CCPoint(.5f, 1));

                Counters.SpriteNode glass_node = new Counters.SpriteNode();
                Frames.SpriteCache glass_sprite = Frames.SpriteCache.CreateFromName(view.Object.String(Localization.ReadResourceString(26540)));
                glass_node.Frame = CGRect.Make(0, 0, glass_sprite.GetContentSize().Width, glass_sprite.GetContentSize().Height);
                glass_node.SetContent(glass_sprite.GetOrLoadSprite());
                glass.Presenter.Owner = glass_node;
                // The glass container is moved to the top of the view's subviews.
                view.MoveToTop(glass);
            }

            // Each colour channel is one minus a number stored on the object.
            CCColor4B randomcolor = new CCColor4B(1 - (float)view.Object.NumberValue(Localization.ReadResourceString(14008)), 1 - (float)view.Object.NumberValue(Localization.ReadResourceString(14042)), 1 - (float)view.Object.NumberValue(Localization.ReadResourceString(14076)), 1);

            // The colour is written only when it changes.
            if (randomcolor != liquid.GetOutlineColor())
                liquid.SetOutlineColor(randomcolor);

            float fill_pts = view.Object.Value(Localization.ReadResourceString(26560));
            // A stored zero counts as unset, so the defaults of 3 and 29 points apply.
            if (fill_pts == 0) fill_pts = 3;
            float opening_pts = view.Object.Value(Localization.ReadResourceString(26568));
            if (opening_pts == 0) opening_pts = 29;

            float height = view.Object.Height;
            // The scale is the share of height below the opening plus the fill share of the span
            // between opening and fill margin. With height 100, opening 29, fill 3 and 50%: 0.71 +
            // 0.5 × 0.26 = 0.84, ranging from 0.71 at 0% to 0.97 at 100%.
            float bar3 = (height - opening_pts) / height + fill_percent / 100f * ((opening_pts - fill_pts) / height);

            // Scale is reassigned and marked dirty only when it differs by more than 0.01.
            if (Math.Abs(((CCNode)liquid).ScaleY - bar3) > 0.01)
            {
                ((CCNode)liquid).ScaleY = bar3;
                liquid.MarkDirty();
            }
        }

        /// <summary>
        /// Per-call rain update: adjusts opacities of the view, overlay and emitters by mode,
        /// switches page entries, and while fully shown in recording changes values on other
        /// objects in the room.
        /// </summary>
        public static void Rain(ObjectView shower)
        {
            RoomTintAction tint = new RoomTintAction();
            tint.Target = shower;
            var a = (Gameplay.HomeLayer)shower.RoomView?.FindParentView();
            // Stops when the room view has no parent layer.
            if(a == null) return;
            // The current page key is captured before any switch so the recording branch can store
            // it.
            string rules = a.GetPageKey();
            PolygonRendering.PolygonOutline window_particle_fx = (PolygonRendering.PolygonOutline)shower.GetSubviews()[0];
            tint.ScalableNode = window_particle_fx;
            // When not recording, the outside emitter stops. Outside debug the wind emitter also
            // stops and the view fades by 0.002 per call, about 500 calls from 1 to 0.
            if (!App.Sync.DeviceEnvironment.IsRecording)
            {
                if (!App.Sync.DeviceEnvironment.IsDebug)
                {
                    ParticleEmitter outside_particle_fx = (ParticleEmitter)shower.Object.TempObject(Localization.ReadResourceString(12634));
                    outside_particle_fx.Stop();
                    if (shower.GetNormalizedOpacity() > 0)
                        shower.SetNormalizedOpacity(shower.GetNormalizedOpacity() - 0.002f);
                }
                ParticleEmitter old_window_particle_fx = (ParticleEmitter)shower.Object.TempObject(Localization.ReadResourceString(26518));
                if (old_window_particle_fx != null) old_window_particle_fx.Stop();
                // This pairs with the recording branch, which stores the page key under 26596
                // before calling GetEntryCached with 26576; here the stored key is passed back.
                if (MyExtensions.IsEqualToString(a.GetPageKey(), Localization.ReadResourceString(26576)))
                {
                    a.GetEntryCached(shower.Object.String(Localization.ReadResourceString(26596)), true);
                }
            }
            if (App.Sync.DeviceEnvironment.IsDebug)
            {
                // In debug the overlay rises to 0.6 and the view to 1 in steps of 0.01, and the
                // wind emitter starts once the view is above half opacity.
                if (window_particle_fx.GetNormalizedOpacity() < .6f)
                    window_particle_fx.SetNormalizedOpacity(window_particle_fx.GetNormalizedOpacity() + 0.01f);
                if (shower.GetNormalizedOpacity() > .5)
                    ((ParticleEmitter)shower.Object.TempObject(Localization.ReadResourceString(12634))).Start();
                if (shower.GetNormalizedOpacity() < 1)
                    shower.SetNormalizedOpacity(shower.GetNormalizedOpacity() + 0.01f);
            }
            else if (App.Sync.DeviceEnvironment.IsRecording)
            {
                // While recording, the overlay falls toward 0.4, the wind emitter stops, and the
                // outside emitter starts above half opacity. The view rises 0.01 per call, about
                // 100 calls from 0 to full.
                if (window_particle_fx.GetNormalizedOpacity() > 0.4)
                    window_particle_fx.SetNormalizedOpacity(window_particle_fx.GetNormalizedOpacity() - 0.01f);
                ((ParticleEmitter)shower.Object.TempObject(Localization.ReadResourceString(12634))).Stop();
                if (!MyExtensions.IsEqualToString(a.GetPageKey(), Localization.ReadResourceString(26576)))
                {
                    shower.Object.StringValue(Localization.ReadResourceString(26596), rules);
                    a.GetEntryCached(Localization.ReadResourceString(26576), true);
                }
                if (shower.GetNormalizedOpacity() > .5)
                {
                    var b = (ParticleEmitter)shower.Object.TempObject(Localization.ReadResourceString(26518));
                    if (b != null)
                        b.Start();
                }
                if (shower.GetNormalizedOpacity() < 1)
                    shower.SetNormalizedOpacity(shower.GetNormalizedOpacity() + 0.01f);
            }
            // Everything below runs only while recording and at full opacity.
            if (!App.Sync.DeviceEnvironment.IsRecording || shower.GetNormalizedOpacity() < 1)
                return;
            // Only a remainder of 999 passes this check, roughly one call in a thousand for
            // non-negative values. It then recolours the overlay and runs a short tint animation.
            if (AppUtilities.AppHelper.NextRandomValue() % 1000 > 998)
            {
                AppUtilities.AppHelper.InitLogging(Localization.ReadResourceString(26606));
                window_particle_fx.SetColor(new CocosSharp.CCColor4F(0.66f, 0.66f, 0.66f, 1f));
                window_particle_fx.SetNormalizedOpacity(0.2f);
                Effects2.ViewSprite.RunAnimationCore(0.1, 0.1, Easing.EaseType.Linear, new System.Action(tint.ApplySmallScale), new System.Action<System.Boolean>(tint.Apply));
            }
            // Walks the descendants of every other top-level room subview, skipping the rain view
            // itself.
            foreach (Effects2.ViewSprite b in shower.RoomView.GetSubviews())
            {
                if (shower != b)
                    foreach (Effects2.ViewSprite view in b.CollectDescendants())
                        if (view is ObjectView)
                        {
                            var aView = (ObjectView)view;
                            if (aView.Object.IsType(Localization.ReadResourceString(5042)))
                            {
                                // An object of type 5042 counts as suited when either of two slots
                                // holds an object of type 26628.
                                bool suited = (aView.Object.GetObjectOn(Localization.ReadResourceString(11394))?.IsType(Localization.ReadResourceString(26628)) ?? false)
                                    || (aView.Object.GetObjectOn(Localization.ReadResourceString(11414))?.IsType(Localization.ReadResourceString(26628)) ?? false);
                                // When it is held by another type-5042 object, the holder's slots
                                // decide instead of its own.
                                if (aView.Object.Held && aView.Object.Held_by.IsType(Localization.ReadResourceString(5042)))
                                    suited = (aView.Object.Held_by.GetObjectOn(Localization.ReadResourceString(11394))?.IsType(Localization.ReadResourceString(26628)) ?? false)
                                        || (aView.Object.Held_by.GetObjectOn(Localization.ReadResourceString(11414))?.IsType(Localization.ReadResourceString(26628)) ?? false);
                                if (!suited)
                                {
                                    // It also needs to be not held, or held by an object with no
                                    // string under 10824, or by one whose 26648 flag is set.
                                    if (!aView.Object.Held
                                        || aView.Object.Held_by.String(Localization.ReadResourceString(10824)) == null
                                        || aView.Object.Held_by.Bool(Localization.ReadResourceString(26648)))
                                    {
                                        float shower_val = aView.Object.Value(Localization.ReadResourceString(14792));
                                        if (aView.Object.IsType(Localization.ReadResourceString(5678)))
                                        {
                                            aView.Object.ValueValue(Localization.ReadResourceString(14792), 100);
                                        }
                                        else if (shower_val < 50)
                                            aView.Object.ValueValue(Localization.ReadResourceString(14792), shower_val + .1);
                                    }
                                }
                            }
                            else if (aView.Object.IsType(Localization.ReadResourceString(26628)))
                                aView.Object.ValueValue(Localization.ReadResourceString(14792), 15);
                            // The object named by 12750 has a flag cleared on itself and on the
                            // object in its 12210 slot on every call.
                            if (MyExtensions.IsEqualToString(aView.Object.Name, Localization.ReadResourceString(12750)))
                            {
                                aView.Object.BoolValue(Localization.ReadResourceString(12184), false);
                                aView.Object.GetObjectOn(Localization.ReadResourceString(12210)).BoolValue(Localization.ReadResourceString(12184), false);
                            }
                        }
            }
        }
        public static void Snow(ObjectView snow)
        {
            // Opacity follows the master volume, capped at 1.
            snow.SetNormalizedOpacity(Math.Min(App.Sync.DeviceEnvironment.MasterVolume, 1f));
        }
    }
}
