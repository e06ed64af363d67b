/*
 * Animation handlers for room objects, all driven through view lookups and per-object value
 * stores. Mirror keeps a set of ghost views inside a mirror view, one per movable cloak or
 * reflectable object in the room, and places each ghost flipped horizontally. Grow enlarges a
 * plant by the time since its previous call and can make it sway. The curtain handlers store how
 * closed a curtain is and darken a shared layer. xDaynight moves DeviceEnvironment.FrameScale one
 * step, and the darkness handlers use that same value as their lower limit.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using Attachments;
using Clocks;
using CocosSharp;
using Conversion;
using Effects2;
using ExtensionMethods;

namespace BriroVia {

    partial class Animations {

        public static void Mirror (ObjectView mirror) {

            // children holds the room views to reflect. validChildren ends up holding only the
            // objects that still need a new ghost.
            List<ObjectView> children = new List<ObjectView>();
            List<DHObject> validChildren = new List<DHObject>();
            
            // A view qualifies only if it is movable, typed cloak or reflectable, and not itself a
            // ghost (GhostOf is null).
            foreach (ObjectView child in mirror.RoomView.GetSubviews())
                if ((child.Object.IsType("cloak") || child.Object.IsType("reflectable")) && child.Object.Movable && child.GhostOf == null) {
                    children.Add(child);
                    validChildren.Add(child.Object);
                }

            // A ghost whose object is still valid and unchanged is kept, and its object is struck
            // from validChildren so no duplicate is made. Any other subview is removed. A changed
            // object stays in validChildren, so its ghost is rebuilt below.
            foreach (ObjectView child in mirror.GetSubviews())
                if (validChildren.Contains(child.Object) && !child.HasObjectChanged())
                    validChildren.Remove(child.Object);
                else
                    child.RemoveFromSuperview();

            foreach (DHObject obj in validChildren) {
                // Each new ghost is display only: touch, interactions and animations are switched
                // off.
                ObjectView child = new ObjectView(obj, false, "ghost");

                mirror.AddSubview(child);

                child.SetTouchEnabled(false);
                child.InteractionsDisabled = true;
                child.AnimationsDisabled = true;
                child.DrawRect(CGRect.Make(0, 0, 10, 10));
            }

            foreach (ObjectView original in children) {
                ObjectView backward = null;

                // If several subviews hold the same object, the last one found is used.
                foreach (ObjectView child in mirror.GetSubviews())
                    if (child.Object == original.Object)
                        backward = child;

                // X is mirrored about a fixed axis as constant minus x. offset is clamped to zero
                // or less, so it only acts when the object's vertical centre passes the threshold.
                // For the bench, Y=500 and height 300 give a centre of 650, so offset is -50 and X
                // becomes 860 - x + 100.
                float offset;
                if (mirror.Object.Name.IsEqualToString("bench")) {
                    offset = 600 - (original.GetLogicalPosition().Y + original.GetContentBounds().size.Height / 2);
                    if (offset > 0) offset = 0;
                    backward.SetLogicalPosition(new CCPoint(860 - original.GetLogicalPosition().X - offset * 2, original.GetLogicalPosition().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString("bar_counter")) {
                    offset = 550 - (original.GetLogicalPosition().Y + original.GetContentBounds().size.Height / 2.1f);
                    if (offset > 0) offset = 0;
                    backward.SetLogicalPosition(new CCPoint(760 - original.GetLogicalPosition().X - offset * 2, original.GetLogicalPosition().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString("anteroom_table")) {
                    offset = 550 - (original.GetLogicalPosition().Y + original.GetContentBounds().size.Height / 2.1f);
                    if (offset > 0) offset = 0;
                    // Here offset is added, so a tall object shifts toward smaller X. With the
                    // same offset of -50, X becomes 440 - x - 100.
                    backward.SetLogicalPosition(new CCPoint(440 - original.GetLogicalPosition().X + offset * 2, original.GetLogicalPosition().Y - mirror.GetFrameRect().origin.Y));
                }
                else if (mirror.Object.Name.IsEqualToString("vanity_table")) {
                    offset = 550 - (original.GetLogicalPosition().Y + original.GetContentBounds().size.Height / 2.1f);
                    if (offset > 0) offset = 0;
                    backward.SetLogicalPosition(new CCPoint(300 - original.GetLogicalPosition().X + offset * 2, original.GetLogicalPosition().Y - mirror.GetFrameRect().origin.Y));
                }
                else {
                    offset = 600 - (original.GetLogicalPosition().Y + original.GetContentBounds().size.Height / 2);
                    // The default case divides by 1.4 before clamping, which damps the shift. An
                    // overshoot of -70 becomes -50.
                    offset /= 1.4f;
                    if (offset > 0) offset = 0;
                    backward.SetLogicalPosition(new CCPoint(830 - original.GetLogicalPosition().X - offset * 2, original.GetLogicalPosition().Y - mirror.GetFrameRect().origin.Y));
                }

                // A negative ScaleX flips the ghost and narrows it to 90% of its width. Copying
                // the sprite frame makes the ghost show the original's current frame.
                backward.ScaleX = -0.9f * original.GetBaseScaleX();
                backward.ScaleY = original.GetBaseScaleX();
                backward.Presenter.Sprite.SpriteFrame = original.Presenter.Sprite.SpriteFrame;

                // Each nested object inside the ghost copies the original's matching nested view,
                // or that view's Ghost if it has one. The position is converted into the
                // original's coordinates and the base scale is copied.
                foreach (ViewSprite sub in backward.GetSubviews()) {
                    ObjectView reflection = sub as ObjectView;
                    if (reflection == null) continue;

                    ObjectView source = null;
                    foreach (ViewSprite item in original.GetSubviews())
                        if (item is ObjectView itemView && itemView.Object == reflection.Object) {
                            source = itemView;
                            if (source.Ghost != null)
                                source = source.Ghost;
                        }

                    if (source != null) {
                        reflection.SetLogicalPosition(original.ConvertPointFrom(source.GetLogicalPosition(), source.FindParentView()));
                        reflection.SetUniformBaseScale(source.GetBaseScaleX());
                    }
                }
            }
        }
        
        public static void Grow (ObjectView plant) {
            // Only plants whose position state is ground grow.
            if (!plant.Object.Position_state.Equals("ground")) return;

            ObjectItem gt_value = plant.Object.ObjectValue("growing_start");

            DateTime gstart;
            // A marker means no start time is stored yet. Seeding it 20 ms in the past makes the
            // first step equal exactly one unit of delta_max.
            if (gt_value is ObjectMarker) {
                gstart = DateTime.UtcNow.AddMilliseconds(-20);
                plant.Object.ObjectValue("growing_start", new ClockSource(gstart));
            }
            else
                gstart = ((ClockSource) gt_value).GetTime();

            DateTime time_last = DateTime.UtcNow;

            // growing_start is reset to now on every call, so the next call measures only the time
            // since this one.
            plant.Object.ObjectValue("growing_start", new ClockSource(time_last));

            float delta_max = 0.0001f;
            // The rate is delta_max per 20 ms. For example, 100 ms gives 5 units, or 0.0005.
            float delta = delta_max * (float) (time_last.Subtract(gstart).TotalMilliseconds / 20);

            if (plant.Object.NumberValue("growing_last_time") != 0) {
                delta_max = 0.0006f;
                delta = delta_max * (float) (time_last.Subtract(gstart).TotalMilliseconds / 20);
            }
            plant.Object.NumberValue("growing_last_time", 0);

            float scale = (float) plant.Object.NumberValue("growing_scale");

            scale += delta;

            if (scale > 0.95) scale = 0.95f;
            // The scale is capped at 0.95. A negative stored scale resets to 0.3, not 0.
            if (scale < 0) scale = 0.3f;
            plant.Object.NumberValue("growing_scale", scale);

            plant.SetUniformBaseScale(scale);

            if (!plant.Object.BoolValue("wind")) return;

            // Anchoring at the top centre makes the skew pivot around the top edge.
            plant.Presenter.ApplyAnchor(new CCPoint(0.5f, 1));

            // Ticks divided by 1e7 gives seconds. The cosine runs at 1.5 rad/s with a 0.1 rad
            // amplitude, which is about ±5.7 degrees of skew over a period of roughly 4.2 s.
            double cos = Math.Cos(DateTime.UtcNow.Ticks / 10000000.0 * 1.5) * .1;
            plant.SkewX = (float) (cos*180 / Math.PI);
        }

        public static void Parent_curtain_init (ObjectView view) {
            // If the room has a view named curtain, it is added as a subview of this view.
            if (view.RoomView.FindObjectViewByName("curtain") is ObjectView curtain) {
                view.AddSubview(curtain);
            }
        }

        public static void Curtain_parents (ObjectView objectView) {
            float percentage = objectView.Object.GetPercentageClosed();
            // The stored close_percentage is refreshed before the darkness is recomputed.
            objectView.Object.NumberValue("close_percentage", percentage);
            Curtain_parents_darkness(objectView);
        }

        public static void Curtain_parents_darkness (ObjectView objectView) {
            if (objectView.RoomView.FindObjectViewByName("big_curtain_layer") is not ObjectView layer) return;
            float? per1 = objectView.RoomView.FindObjectViewByName("curtain_hor_lover")?.Object.GetPercentageClosed();
            float? per2 = objectView.RoomView.FindObjectViewByName("curtain_hor")?.Object.GetPercentageClosed();
            // Nullable arithmetic makes the sum null if either curtain view is missing, and the
            // method then returns.
            double? percentage = (per1 + per2) / 2.0;
            if (percentage == null) return;
            // The opacity is the larger of the curtain average and FrameScale/1.2. For example,
            // FrameScale 0.6 gives 0.5, so an average of 0.3 yields 0.5. The background_base view
            // gets the same value.
            float darkness = DeviceEnvironment.FrameScale / 1.2f;
            ObjectView curtainBackground = objectView.RoomView.FindObjectViewByName("background_base");

            if (darkness > (double) percentage) {
                layer.SetNormalizedOpacity(darkness);
                curtainBackground.SetNormalizedOpacity(darkness);
            } else {
                layer.SetNormalizedOpacity((float) percentage);
                curtainBackground.SetNormalizedOpacity((float) percentage);
            }
        }

        public static void Curtain (ObjectView objectView) {
            float curtainPercentage = objectView.Object.GetPercentageClosed();
            objectView.Object.NumberValue("close_percentage", (double) curtainPercentage);
            CurtainDarkness(objectView);
        }

        public static void CurtainDarkness (ObjectView objectView) {
            if (objectView.RoomView.FindObjectViewByName("big_curtain_layer") is not ObjectView layer) return;

            ObjectView lowerCurtain = objectView.RoomView.FindObjectViewByName("curtain_hor_lover");
            ObjectView curtain = objectView.RoomView.FindObjectViewByName("curtain_hor");
            // Unlike Curtain_parents_darkness, a missing lower curtain is tolerated and only the
            // upper one is used.
            if (curtain == null) return;
            
            float percentage;
            if (lowerCurtain == null)
                percentage = curtain.Object.GetPercentageClosed();
            else
                percentage = (lowerCurtain.Object.GetPercentageClosed() +
                              curtain.Object.GetPercentageClosed()) / 2.0f;
            
            float darkness = DeviceEnvironment.FrameScale / 1.2f;

            // Dividing by 1.4 means fully closed curtains reach only about 0.714. With FrameScale
            // 1, the 0.833 floor wins instead.
            percentage /= 1.4f;

            if (darkness > percentage)
                layer.SetNormalizedOpacity(darkness);
            else
                layer.SetNormalizedOpacity(percentage);
        }

        public static void xDaynight (ObjectView objectView) {
            // The original view keeps the brightness target, while objectView is redirected to the
            // darkness layer for the light source call.
            ObjectView daynight = objectView;

            if (!objectView.Object.Name.Equals("big_curtain_layer"))
                objectView = objectView.RoomView?.FindObjectViewByName("big_curtain_layer");
            ObjectView daynight_bg = objectView?.RoomView?.FindObjectViewByName("background_night");

            Do_light_source(objectView);

            // Set the object view brightness
            float brightness = DeviceEnvironment.FrameScale;
            // Brightness moves 0.01 toward 0 while muted and toward 1 otherwise, so a full swing
            // takes 100 calls. Writing it back to FrameScale also moves the darkness floors above.
            if (DeviceEnvironment.IsMuted) {
                brightness -= 0.01f;
                if (brightness < 0) brightness = 0;
            } else {
                brightness += 0.01f;
                if (brightness > 1) brightness = 1;
            }
            DeviceEnvironment.FrameScale = brightness;

            // The night background is optional, and it is updated only if it was found.
            daynight.SetNormalizedOpacity(brightness);
            daynight_bg?.SetNormalizedOpacity(brightness);
        }
    }
}
