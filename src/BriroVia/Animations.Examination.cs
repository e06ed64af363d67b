/*
 * Behaviours for examination-room objects, each taking an ObjectView and reading or changing its
 * underlying object. Moving_chair steps simple physics scaled by frame time, bouncing off the room
 * edges and settling on the surface below. Xray builds a clipped film subview on its first call,
 * then sets skew, scale and mask from the position state. Stethoscope pins a rope and its end
 * piece before calling Rope. Balloon_init pulls a named balloon into the holder's room. Xray and
 * Toggle_lightbox share the object's "OnLeg" State, and both finish with UpdateImage.
 */
using System;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using Timing;
using Collections2;
using App.Sync;
using Frames;
using Counters;
using Actions2;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Returns at once while the object is moving, held or hidden, so physics never fights a
        /// drag.
        /// </summary>
        public static void Moving_chair(ObjectView objectView)
        {
            var ov = objectView.Object;
            // Taken before damping, so the bounce sound can measure how much horizontal speed
            // changed this step.
            float startVector_x = ov.Vector_x;

            if (ov.Moving || ov.Held || ov.Hidden)
            {
                return;
            }
            // Scales each step to a 0.02 s reference frame. A 0.04 s frame gives 2, so friction
            // becomes 0.96^2 ≈ 0.92 and each move doubles.
            float ScaleMultiplier = (float)GameClock.GetDeltaTime() / 0.02f;

            // MoveToSurface is only used to find the resting Y. The centre is put back at once, so
            // the object is not teleported.
            CCPoint before = ov.Center;
            ov.MoveToSurface();
            var elevY = ov.Center.Y;
            ov.Center = before;

            float bounce = 0.5f;
            double yFric = 0.86;
            ov.Vector_x *= (float)Math.Pow(0.96, ScaleMultiplier);
            bool bounced = false;

            // Y grows toward the surface here, since gravity is added to Vector_y. If this step
            // would reach the surface, the vertical speed is damped instead of accelerated.
            if (ov.Center.Y + ov.Vector_y >= elevY)
            {
                ov.Vector_y *= (float)Math.Pow(yFric, ScaleMultiplier);
                // Below 0.5 the speed is zeroed, so the object comes to rest rather than
                // jittering.
                if (Math.Abs(ov.Vector_y) < 0.5)
                {
                    ov.Vector_y = 0;
                }
            }
            else
            {
                // More than 5 units above the surface and still rising, upward speed is cancelled.
                // Gravity then adds 1.3^s: 1.3 at s = 1 and 1.69 at s = 2.
                if (ov.Center.Y + 5 < elevY && ov.Vector_y < 0)
                {
                    ov.Vector_y = 0;
                }
                ov.Vector_y += (float)Math.Pow(1.3, ScaleMultiplier);
            }

            // At the right wall the speed reverses and is halved per reference step. At s = 1, a
            // speed of 10 becomes -5, and the centre is placed 5 units inside the edge.
            if (ov.Center.X + ov.Width / 2 >= ov.Room.GetWidth())
            {
                ov.Vector_x = -ov.Vector_x * (float)Math.Pow(bounce, ScaleMultiplier);
                ov.Center = new CCPoint(ov.Room.GetWidth() - ov.Width / 2 + ov.Vector_x * ScaleMultiplier, ov.Center.Y);
                bounced = true;
            }
            // The left wall is mirrored in the same way.
            if (ov.Center.X < ov.Width / 2)
            {
                ov.Vector_x = -ov.Vector_x * (float)Math.Pow(bounce, ScaleMultiplier);
                ov.Center = new CCPoint(ov.Width / 2 + ov.Vector_x * ScaleMultiplier, ov.Center.Y);
                bounced = true;
            }

            //If object is at the top or bottom:
            if (ov.Center.Y < 0 && ov.Vector_y < 0)
            {
                // The new centre Y takes the reflected speed's value, which puts the object just
                // inside the top edge.
                ov.Vector_y = -ov.Vector_y * (float)Math.Pow(bounce, ScaleMultiplier);
                ov.Center = new CCPoint(ov.Center.X, ov.Vector_y);
                bounced = true;
            }
            // Past 750 the vertical speed is forced to -1.
            if (ov.Center.Y > 750)
            {
                ov.Vector_y = -1;
            }

            // Horizontal speed inside ±0.1·s snaps to zero, so sliding ends.
            if (ov.Vector_x < 0.1 * ScaleMultiplier && ov.Vector_x > -0.1 * ScaleMultiplier)
            {
                ov.Vector_x = 0;
            }
            ov.Center = new CCPoint(ov.Center.X + ov.Vector_x * ScaleMultiplier, ov.Center.Y + ov.Vector_y * ScaleMultiplier);

            objectView.SetLogicalPosition(ov.Center);
            // SurfaceElevation is the bottom edge. The (int) cast applies before the multiply:
            // 312.7 gives 312·200 = 62400 as the draw index.
            ov.SurfaceElevation = ov.Center.Y + ov.Height / 2;
            objectView.Presenter.Index = (int)ov.SurfaceElevation * 200;

            if (bounced)
            {
                var sound = objectView.PlaySound();
                if (sound != null)
                {
                    // Volume follows the change in horizontal speed: going from 10 to -5 gives
                    // 15/40 = 0.375.
                    sound.Volume = Math.Abs(ov.Vector_x - startVector_x) / 40f;
                }
            }

            // before holds the position at the start of the step. If nothing moved, the
            // stacked-surface update is skipped.
            if (before.Equals(ov.Center))
            {
                return;
            }

            ov.Room.UpdateStackedSurface(ov);
        }

        /// <summary>
        /// The first call, when there are no subviews yet, builds the clip view that later calls
        /// find at index 0.
        /// </summary>
        public static void Xray(ObjectView xray)
        {
            if (xray.GetSubviews().Count == 0)
            {
                // The clip is inset 1 unit and shrunk 3 units on each axis, so the film stays
                // inside the frame.
                var clipView = new ViewSprite(CGRect.Make(1, 1, xray.Object.Width - 3, xray.Object.Height - 3));
                clipView.SetUsesRenderTexture(true);
                xray.AddSubview(clipView);

                // The object's "FilmPage" string picks the film, with a resource default when it
                // is absent.
                string filmPage = xray.Object.String("FilmPage");
                if (filmPage == null)
                {
                    filmPage = StringResources.ReadResourceString(23270);
                }
                var film = new SequenceNode(SpriteCache.CreateFromName(filmPage));
                clipView.AddSubview(film);
                clipView.Presenter.Index = -10;
                xray.SetNormalizedOpacity(0.9f);
                film.SetLogicalPosition(new CCPoint(xray.Object.Value(StringResources.ReadResourceString(23326)), xray.Object.Value(StringResources.ReadResourceString(23334))));
            }

            // Each position state sets a base skew and scale. A null or empty state gives the
            // slanted, flattened look.
            if (xray.Object.Position_state == null || xray.Object.Position_state.IsEqualToString(""))
            {
                xray.SkewX = -1.5f;
                xray.ScaleY = 0.4f;
            }
            else if (xray.Object.Position_state.IsEqualToString(StringResources.ReadResourceString(5902)))
            {
                xray.SkewX = 0f;
                xray.SetUniformBaseScale(1.2f);
                xray.Object.BoolValue("showImage", true);
            }
            else if (xray.Object.Position_state.IsEqualToString("North"))
            {
                xray.SkewX = -1.35f;
                xray.ScaleY = 0.45f;
                xray.ScaleX = 0.95f;
            }
            else
            {
                xray.SkewX = 0f;
                xray.SetUniformBaseScale(1);
            }

            // Skew is scaled by half the width: -1.5 on a 100-wide object gives -75.
            xray.SkewX = xray.SkewX * xray.Object.Width * 0.5f;
            var clip = xray.GetSubviews()[0];
            // The mask is attached only once, guarded by Owner being null. It lowers opacity to
            // 0.5 and drops render textures, and 0.9 is restored when the skew is no longer
            // positive.
            if (xray.SkewX > 0)
            {
                if (clip.Presenter.Owner == null)
                {
                    var mask = new SpriteNode();
                    var maskSprite = SpriteCache.CreateFromName(StringResources.ReadResourceString(23360));
                    mask.Frame = CGRect.Make(0, 0, maskSprite.GetContentSize().Width, maskSprite.GetContentSize().Height);
                    mask.SetContent(maskSprite.GetOrLoadSprite());
                    clip.Presenter.Owner = mask;
                    xray.SetNormalizedOpacity(0.5f);
                    clip.SetUsesRenderTexture(false);
                    xray.SetUsesRenderTexture(false);
                }
            }
            else if (clip.Presenter.Owner != null)
            {
                xray.SetNormalizedOpacity(0.9f);
                clip.Presenter.Owner = null;
            }

            // State is cleared on every call, so it mirrors the holder's "OnLeg" state rather than
            // keeping an old value.
            xray.Object.State = "";
            if (xray.Object.Held && xray.Object.Held_by.State.IsEqualToString("OnLeg"))
            {
                xray.Object.State = "OnLeg";
            }

            xray.UpdateImage();
        }

        /// <summary>
        /// Flips State between empty and "OnLeg", the value Xray also sets, then redraws.
        /// </summary>
        public static void Toggle_lightbox(ObjectView box)
        {
            if (box.Object.State.IsEqualToString("OnLeg"))
            {
                box.Object.State = "";
            }
            else
            {
                box.Object.State = "OnLeg";
            }

            box.UpdateImage();
        }

        /// <summary>
        /// When free, the view named "old" takes the scope in its "HeldSymmetric" slot.
        /// </summary>
        public static void Otoscope(ObjectView scope)
        {
            if (scope.Object.Held || scope.Object.Moving)
            {
                return;
            }
            var old = scope.RoomView.FindObjectViewByName("old");
            old.Hold(scope, "HeldSymmetric");
        }

        public static void Return_payphone_to_holder(ObjectView phone)
        {
            if (phone.Object.Held)
            {
                return;
            }
            if (phone.Object.Moving)
            {

            }
            return;
        }

        public static void Return_deskphone_to_holder(ObjectView phone)
        {
            if (phone.Object.Held)
            {
                return;
            }
            if (phone.Object.Moving)
            {

            }


        }

        public static void Wheelchair_init(ObjectView wheelchair)
        {
        }

        public static void Stethoscope(ObjectView stethoscope)
        {
            // The first object on a resource-named slot is the rope. It is pinned at (46, 302) on
            // every call, even when the scope is hidden.
            var ropeObject = (stethoscope.Object.GetObjectsOn(StringResources.ReadResourceString(23442)) as ObjectList)[0] as DHObject;
            var ropeView = stethoscope.FindObjectView(ropeObject);
            ropeObject.Center = new CCPoint(46f, 302f);

            // Unless it is held at one particular resource-named place, all subviews are hidden
            // and nothing else runs.
            if (!stethoscope.Object.Held
                || !stethoscope.Object.Held_by.WhereHolding(stethoscope.Object).IsEqualToString(StringResources.ReadResourceString(17702)))
            {
                foreach (ObjectView subview in stethoscope.GetSubviews())
                {
                    subview.SetIsHidden(true);
                }
                return;
            }

            // A holder of one resource-named person type makes the parent view drop the scope, and
            // the view then follows the object's centre.
            if (stethoscope.Object.Held_by.PersonType.IsEqualToString(StringResources.ReadResourceString(16120)))
            {
                ((ObjectView)stethoscope.FindParentView()).Drop(stethoscope);
                stethoscope.SetLogicalPosition(stethoscope.Object.Center);
                return;
            }

            foreach (var subview in stethoscope.GetSubviews())
            {
                subview.SetIsHidden(false);
            }

            // The end piece follows the middle of the holder's rect unless it is being moved. A
            // bool flag picks which rect, and the point is converted from parent to scope
            // coordinates.
            var endObject = (stethoscope.Object.GetObjectsOn(StringResources.ReadResourceString(23480)) as ObjectList)[0] as DHObject;
            if (!endObject.Moving)
            {
                CGRect rect;
                if (stethoscope.Object.Bool(StringResources.ReadResourceString(11394)))
                {
                    rect = stethoscope.Object.Held_by.GetRectFor(StringResources.ReadResourceString(11394)).GetRect();
                }
                else
                {
                    rect = stethoscope.Object.Held_by.GetRectFor(StringResources.ReadResourceString(11414)).GetRect();
                }
                CCPoint point = new CCPoint(CGRect.GetMidX(rect), CGRect.GetMidY(rect));
                point = stethoscope.ConvertPointFrom(point, stethoscope.FindParentView());
                endObject.Center = point;
            }

            // Rope runs last, after both ends are placed.
            Rope(ropeView);
        }

        public static void Balloon_init(ObjectView holder)
        {
            // The balloon is looked up by a name stored on the holder.
            string balloonName = holder.Object.String(StringResources.ReadResourceString(23514));
            DHObject balloon = DeviceEnvironment.GetCachedObject2(balloonName);

            // A balloon in another room is moved in. An unheld holder is set to Y 600, the balloon
            // 150 units off it in room coordinates, and the views are rebuilt so the balloon gets
            // one.
            if (balloon.Room != holder.Object.Room)
            {
                balloon.Room.MoveObjectTo(balloon, holder.Object.Room);
                if (!holder.Object.Held)
                {
                    holder.Object.Center = new CCPoint(holder.Object.Center.X, 600f);
                }
                balloon.Center = holder.FindParentView().ComputeConvertedPoint(new CCPoint(holder.Object.Center.X, holder.Object.Center.Y - 150f), holder.RoomView);
                holder.RoomView.UpdateObjectViews();
            }

            // This value is set to 30 on every call, whether or not the balloon moved.
            balloon.ValueValue(StringResources.ReadResourceString(23532), 30d);
        }

    }
}
