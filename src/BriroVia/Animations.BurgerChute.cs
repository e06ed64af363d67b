/*
 * Drives view behaviour for food-counter props: a slurpee stream's particle emitter and filling,
 * timed burger restocking across chutes, and the stacking layout of burger chutes and fry stacks.
 * State lives on each view's object as named values ("slurpee_finished", "restock_randomizer") and
 * as the child lists held under "fridge" and "fry_stack". The chute and stack handlers treat the
 * first held item as a template that is copied to refill the visible items, so they rely on that
 * first entry being present.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Numerics;
using CocosSharp;
using Microsoft.Xna.Framework;
using static ExtensionMethods.MyExtensions;
using Vector2 = System.Numerics.Vector2;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Reuses the first ParticleEmitter child if there is one, so repeated calls do not stack
        /// emitters; otherwise it creates one covering the object minus its bottom 5 units,
        /// emitting from bottom centre. The emitter then runs only while "slurpee_finished" is
        /// true.
        /// </summary>
        public static void Mall_slurpee_init(ObjectView view) {
            
            ObjectView s = view;
            ParticleEmitter p = null;
            foreach (Effects2.ViewSprite n in s.GetSubviews()) {

                if (n is ParticleEmitter)
                {
                    p = (ParticleEmitter)n;
                    break;
                }
            }

            if (p == null) {
                p = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height - 5));
                s.AddSubview(p);
                p.StartAtParticle(new CCPoint(view.Object.Width / 2f, 0), typeof(Effects.Streak.StreakParticle), 10, 1f, "slurpee_filled");
            }
            if (s.Object.Bool("slurpee_finished")) {
                p.Start();
                return;
            }
            p.Stop();
        }
        public static void Mall_slurpee_fill(ObjectView stream) {
            bool o = stream.Object.Bool("slurpee_finished");
            DHObject d = stream.Object.GetObjectOn("slurpee_fluid");
            // The flow is on only while a fluid object sits on "slurpee_fluid" with a level below
            // 85; for example, a level of 84 gives true, while 85 or no fluid gives false.
            bool p = d != null ? d.Value("slurpee_level") < 85 : false;
            // Stores the flag and calls Ic_slurpee only when the value changes, so the reaction
            // fires once per transition rather than on every call.
            if (o != p) {
                stream.Object.BoolValue("slurpee_finished", p);
                Ic_slurpee(stream);
            }
            foreach (Effects2.ViewSprite n in stream.GetSubviews()) {
                if (n is ObjectView)
                {
                    ObjectView o0 = (ObjectView)n;
                    ObjectView key = stream;
                    // With the flow off, every child is skipped, so nothing is filled.
                    if (!p) continue;
                    if (!o0.Object.Movable) continue;
                    if (!o0.Object.IsType("slurpee")) continue;
                    // The child's frame is converted into the stream's parent coordinates before
                    // the overlap test against the stream's own frame.
                    if (CGRect.IntersectsRect(key.FindParentView().ConvertRect(o0.GetFrameRect(), o0.FindParentView()), key.GetFrameRect()))
                    {
                        Ic_slurpee_fillFrom(o0, key);
                    }
                }
            }
        }
        /// <summary>
        /// Polls a deadline stored as "restock_randomizer". The first call only arms it 4 seconds
        /// ahead. Later calls do nothing until it passes, then re-arm it 11 seconds ahead and try
        /// one restock.
        /// </summary>
        public static void Restock_burgers(ObjectView view)
        {
            Clocks.ClockSource r = view.Object.ObjectValue("restock_randomizer") as Clocks.ClockSource;
            if (r == null)
            {
                r = new Clocks.ClockSource(System.DateTime.UtcNow.AddSeconds(4));
                view.Object.ObjectValue("restock_randomizer", r);
                return;
            }
            Clocks.ClockSource now = new Clocks.ClockSource(System.DateTime.UtcNow);
            if (now.GetTime() < r.GetTime()) return;
            r = new Clocks.ClockSource(System.DateTime.UtcNow.AddSeconds(11));
            view.Object.ObjectValue("restock_randomizer", r);
            List<DHObject> objects = view.RoomView.Target.FindAllByName("fridge");
            uint count = (uint)objects.Count;
            // With one fridge object or none, nothing is restocked.
            if (count <= 1) return;
            // Fisher–Yates shuffle: position i swaps with a random index in i..count-1, so the
            // chutes are tried in random order.
            for (int i = 0; i < count - 1; i++)
            {
                int j = i + AppUtilities.AppHelper.NextRandomValue() % (int)(count - i);
                DHObject swap = objects[i];
                objects[i] = objects[j];
                objects[j] = swap;
            }
            foreach (DHObject obj in objects)
            {
                ObjectView chute = view.RoomView.FindObjectViewByObject(obj);
                // Stops at the first chute that accepts a burger, so at most one burger is added
                // per period.
                if (Addburgertochute(chute)) return;
            }
        }
        /// <summary>
        /// Adds one copy of the first held burger to a chute holding three or fewer items and
        /// returns true; otherwise it returns false. The copy starts fully transparent at the
        /// chute's drop point, and Raise runs over 0.3 s.
        /// </summary>
        public static bool Addburgertochute(ObjectView chute)
        {
            ChuteContext context = new ChuteContext();
            int count = ((Collections2.ObjectList)chute.Object.GetObjectsOn("fridge")).Count;
            if (count <= 3)
            {
                DHObject burger = ((Collections2.ObjectList)chute.Object.GetObjectsOn("fridge"))[0] as DHObject;
                ObjectView burg = chute.FindObjectView(burger);
                DHObject copy = burger.Copy();
                context.Target = new ObjectView(copy);
                chute.Hold(context.Target, "fridge");
                copy.Center = new CCPoint(chute.Object.Width / 2f + 21f, chute.Object.Height - 57f);
                context.Target.SetLogicalPosition(copy.Center);
                context.Target.SetUniformBaseScale(0.9f);
                context.Target.SetNormalizedOpacity(0f);
                Effects2.ViewSprite.RunAnimation(0.3, context.Raise);
                // Fewer items give a longer shake and a higher draw index: with a count of 2, Step
                // is 2, the shake lasts 0.6 s and the index is 800.
                context.Step = 4 - count;
                context.Target.Presenter.Index = 1000 - count * 100;
                Effects2.ViewSprite.RunAnimationCore(0.3 * context.Step, 0d, Easing.EaseType.EaseOut, context.Shake, null);

                return true;
            }

            return false;
        }
        /// <summary>
        /// Does nothing while the shared handler is active. It can be called on the chute itself or
        /// on an item inside it; in the latter case the parent view is treated as the chute.
        /// </summary>
        public static void Burgerchute(ObjectView view) {
                Notification.ObjectHandlers r = Notification.ObjectHandlers.GetSharedHandler();
                if (r != null && r.IsActive) return;

                ObjectView chute = view;
                
                if (!ExtensionMethods.MyExtensions.IsEqualToString(view.Object.Name, "fridge")) {
                    chute = (ObjectView)view.FindParentView();
                }

                Collections2.ObjectList objs = (Collections2.ObjectList)chute.Object.GetObjectsOn("fridge");
                // The first held object becomes the template: it is hidden, moved to (200, 0) with
                // its object centre kept in step, made untouchable and rotated.
                DHObject obj = (DHObject)objs[0];
                ObjectView ov = chute.FindObjectView(obj);
                ov.SetIsHidden(true);
                ov.SetLogicalPosition(new CCPoint(200, 0));
                obj.Center = ov.GetLogicalPosition();
                ov.SetTouchEnabled(false);
                obj.Rotation = 40f;
                int c = 0;
                foreach (object item in objs) {
                    DHObject o = (DHObject)item;
                    if (!o.Moving) c++;
                }

                // When called from a held item, the remaining resting items glide back to place
                // one after another, with starts 0.3 s apart, and only the first of them gets
                // touch enabled.
                if (view != chute) {
                    bool enableTouch = true;
                    float t = 0;
                    foreach (ObjectView n in chute.GetSubviews()) {
                        ReturnToCenterAction action = new ReturnToCenterAction();
                        action.Target = n;
                        if (action.Target == ov) continue;
                        if (action.Target.Object.Moving) continue;
                        Effects2.ViewSprite.RunAnimationCore(0.5, t, Easing.EaseType.EaseOut, action.ReturnToCenter, null);
                        action.Target.SetTouchEnabled(enableTouch);
                        enableTouch = false;
                        t += 0.3f;
                    }
                    return;
                }

                // The count includes the template when it is not moving, so a c of 2 adds two
                // copies to reach 4.
                int count = c;
                while (count < 4) {
                    DHObject copy = obj.Copy();
                    ObjectView vo = new ObjectView(copy);
                    chute.Hold(vo, "fridge");
                    copy.Center = new CCPoint(chute.Object.Width / 2f + 21f, chute.Object.Height - 57f);
                    vo.SetLogicalPosition(copy.Center);
                    vo.SetUniformBaseScale(0.9f);
                    count++;
                }

                // Resting items are laid out diagonally from the top centre, each one 7 right and
                // 14 down from the previous, with draw indexes 1000, 900, 800 and so on; every
                // item after the first has touch turned off.
                CCPoint v = new CCPoint(view.Object.Width / 2f, view.Object.Height - 15f);
                int z = 1000;
                bool first = true;
                foreach (ObjectView n in view.GetSubviews()) {
                    if (n == ov) continue;
                    if (n.Object.Moving) continue;
                    if (first) first = false;
                    else n.SetTouchEnabled(false);
                    n.Object.Center = v;
                    n.SetLogicalPosition(v);
                    n.Presenter.Index = z;
                    z -= 100;
                    v = new CCPoint(v.X + 7f, v.Y - 14f);
                    n.SetUniformBaseScale(0.9f);
                }
        }
        /// <summary>
        /// Uses the same guard and template scheme as Burgerchute on "fry_stack", adding copies
        /// until 16 resting items exist; each copy is set to the "idle" state and has its image
        /// refreshed.
        /// </summary>
        public static void Init_fries_stack(ObjectView view) {
            Notification.ObjectHandlers r = Notification.ObjectHandlers.GetSharedHandler();
            if (r != null && r.IsActive) return;

            Collections2.ObjectList objs = view.Object.GetObjectsOn("fry_stack") as Collections2.ObjectList;
            DHObject orig = objs[0] as DHObject;
            ObjectView fist = view.FindObjectView(orig);
            fist.SetIsHidden(true);
            fist.SetTouchEnabled(false);
            int m = 0;
            foreach (object item in objs)
            {
                DHObject t = (DHObject)item;
                if (t.Moving) continue;
                m++;
            }

            int i = m;
            while (i < 16) {
                DHObject obj = orig.Copy(); ObjectView vo = new ObjectView(obj);
                view.Hold(vo, "fry_stack");
                obj.Position_state = "idle";
                vo.UpdateImage();
                i++;
            }

            CCPoint v = new CCPoint(0f, 0f);
            int column = 0;
            int x = 0;
            // Visible fries are placed in rows with x stepping by 30. The post-increment check
            // wraps after the fifth item, starting the next row 7 further left and at y plus 8.
            // The draw index equals y, so later rows get larger indexes.
            foreach (ObjectView n in view.GetSubviews()) {
                if (n.GetIsHidden()) continue;
                n.SetLogicalPosition(v);
                n.Presenter.Index = (int)v.Y;
                v = new CCPoint(v.X + 30f, v.Y);
                if (column++ > 3) {
                    x -= 7;
                    v = new CCPoint(x, v.Y + 8f);
                    column = 0;
                }
                n.SetUniformBaseScale(0.9f);
            }
        }
    }
}
