/*
 * Drives the visuals of several room objects: each static method takes an ObjectView, reads flags
 * and values from its DHObject model under keys fetched with Strings.ReadResourceString, and
 * changes visibility, opacity, scale, position or child views. Some methods add models to the
 * room. Create_footprints lays a trail of copies that Init_footprint later fades in or expires,
 * and Spraycleaner emits a smoke puff that Spraypuff grows, fades and moves on each call.
 * Spraycleaner keeps its gesture state and last-change timestamp on the model, so progress carries
 * across calls. Book_write builds a holder-and-page node pair on its first visible call and reuses
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using ExtensionMethods;
using App.Sync;
using AppUtilities;
using Conversion;
using Frames;
using Counters;
using Actions2;
using Effects2;
using Storage;
using Serilog;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        public static void Lift_signal_up (ObjectView arrow) 
        {
            // The signal model is found through an identifier stored as a string on the arrow's
            // own model.
            DHObject signal = DeviceEnvironment.GetCachedObject2 (arrow.Object.String (Strings.ReadResourceString (20864)));

            if (signal.Bool (Strings.ReadResourceString (20980)) || !signal.String (Strings.ReadResourceString (21088)).IsEqualToString (Strings.ReadResourceString (21152))) {
                arrow.SetIsHidden (true);
                return;
            }

            // Visible during the first 400ms of every second
            DateTime time = DateTime.UtcNow;

            // Millisecond runs 0 to 999, so at .250 the arrow shows, at exactly .400 it still
            // shows, and at .401 it hides.
            arrow.SetIsHidden (time.Millisecond > 400);
        }

        public static void Init_closet (ObjectView closet) {
            closet.SetUsesRenderTexture (true);
        }

        public static void Init_footprint (ObjectView footprint)
        {
            // This is the same key Create_footprints seeds with 0.07 and then raises or lowers per
            // paw.
            footprint.SetNormalizedOpacity (footprint.Object.Value (Strings.ReadResourceString (21244)));

            if (footprint.Object.Bool (Strings.ReadResourceString (13366)))
                ((CCNode)footprint).ScaleX = -1f;

            // Unwrap followed by as DateTime? yields null for anything that is not a DateTime, and
            // such footprints are never expired below.
            DateTime? last_created_paw = footprint.Object.ObjectValue (Strings.ReadResourceString (21258)).Unwrap () as DateTime?;

            DateTime now = DateTime.UtcNow;

            if (last_created_paw == null)
                return;

            TimeSpan difference = now.Subtract (last_created_paw.Value);

            // Footprints older than 300 seconds, five minutes, are removed.
            if (difference.TotalSeconds > 300)
                footprint.Destroy ();
        }

        public static void Create_footprints (ObjectView view)
        {
            // Only continues when the remainder is 10 or less, so most calls add nothing.
            if (AppHelper.NextRandomValue () % 100 > 10)
                return;

            int existing = view.Object.Room.FindAllByName (Strings.ReadResourceString (21280)).Count;

            // Up to five objects found by this name are allowed; with six or more no new trail is
            // started.
            if (existing > 5)
                return;

            PropertyBag data = new PropertyBag ();
            data.SetObjectForKey (Strings.ReadResourceString (21280), Strings.ReadResourceString (14264));
            data.SetObjectForKey (Strings.ReadResourceString (21280), Strings.ReadResourceString (2658));
            data.SetObjectForKey (Strings.ReadResourceString (21302), Strings.ReadResourceString (5206));

            if (AppHelper.NextRandomValue () % 100 > 50)
                data.SetObjectForKey (Strings.ReadResourceString (21334), Strings.ReadResourceString (5206));

            data.SetObjectForKey (Strings.ReadResourceString (21366), Strings.ReadResourceString (21398));
            data.SetValueForKey (ObjectItem.ToNumberValue (0L), Strings.ReadResourceString (5290));
            // For a non-negative random value this gives 580 to 739.
            data.SetValueForKey (ObjectItem.ToNumberValue (580 + AppHelper.NextRandomValue () % 160), Strings.ReadResourceString (5296));
            data.SetValueForKey (ObjectItem.ToNumberValue (1L), Strings.ReadResourceString (5174));
            data.SetValueForKey (ObjectItem.ToDoubleObject (0.07), Strings.ReadResourceString (21244));
            // True when the last digit is 5 to 9, which Init_footprint turns into a horizontal
            // mirror.
            data.SetValueForKey (ObjectItem.ToBoolValue (AppHelper.NextRandomValue () % 10 > 4), Strings.ReadResourceString (13366));
            // Creation time that Init_footprint compares against its five-minute limit.
            data.SetObjectForKey ((object)DateTime.UtcNow, Strings.ReadResourceString (21258));

            DHObject model = new DHObject (data, view.Object.Room);

            view.Object.Room.AddObject (model);

            // x is truncated once and then grows by fractional steps, while y stays an int, so the
            // jitter added to it is whole pixels.
            float x = (int)model.Center.X;
            int y = (int)model.Center.Y;

            float opacity = model.Value (Strings.ReadResourceString (21244));

            // Each step moves 1.2 model widths, for example 24 units for a width of 20, until
            // within 150 units of the room's right edge. Every paw is a copy, so it carries the
            // same timestamp and mirror flag.
            while (x < view.Object.Room.GetWidth () - 150f)
            {
                x += model.Width * 1.2f;

                DHObject paw = model.Copy ();

                view.Object.Room.UpdateStackedSurface (paw);

                // Vertical jitter of -10 to 9 for non-negative random values, accumulated along
                // the trail.
                y += AppHelper.NextRandomValue () % 20 - 10;

                paw.Center = new CCPoint (x, (float)y);

                // Opacity rises by 0.08 per paw left of the room's midpoint and falls after it.
                // Starting at 0.07, five paws left of centre reach 0.47.
                if (x > view.Object.Room.GetWidth () / 2f) {
                    opacity -= 0.08f;
                }
                else {
                    opacity += 0.08f;
                }

                paw.ValueValue (Strings.ReadResourceString (21244), (double)opacity);
            }

            // Refreshes the room view so the models added above get views.
            view.RoomView.UpdateObjectViews ();
        }

        /// <summary>
        /// Counts alternating fast horizontal strokes. Right, left, right, left walks state 1, 2,
        /// 3, 4, and reaching 4 fires a puff and returns to 0.
        /// </summary>
        public static void Spraycleaner (ObjectView spray)
        {
            int state = (int)spray.Object.Value (Strings.ReadResourceString (21420));

            int old_state = state;

            // The stored timestamp is Unix milliseconds written at the last state change.
            TimeSpan difference = DateTimeOffset.UtcNow - DateTimeOffset.FromUnixTimeMilliseconds ((long)spray.Object.NumberValue (Strings.ReadResourceString (21434)));

            // More than one second without a transition drops the gesture back to state 0.
            if (difference.TotalMilliseconds / 1000 > 1) {
                state = 0;
            }

            // Within 100 ms of a transition, before state 3, the flag that a completed gesture
            // sets is cleared.
            if (state < 3 && difference.TotalMilliseconds / 1000 < 0.1) {
                spray.Object.BoolValue (Strings.ReadResourceString (21456), false);
            }

            // A squared velocity above 100 means a speed above 10.
            if (spray.Object.Vector_squared > 100) {
                // The opening stroke must point right and start at least half a second after the
                // last change, which includes the reset after a puff.
                if (state == 0 && difference.TotalMilliseconds / 1000 > 0.5 && spray.Object.Vector_x > 0) {
                    state = 1;
                }
                else if (state == 1 && spray.Object.Vector_x < 0) {
                    state = 2;
                }
                else if (state == 2 && spray.Object.Vector_x > 0) {
                    state = 3;
                }
                else if (state == 3 && spray.Object.Vector_x < 0) {
                    state = 4;
                }
            }

            if (state == 4) {
                state = 0;

                spray.Object.BoolValue (Strings.ReadResourceString (21456), true);
                spray.PlaySound ();

                DHObject smoke = CreateSmokePuff (spray);

                // The puff drifts left five units per Spraypuff call.
                smoke.Vector_x = -5f;

                spray.RoomView.FindObjectViewByObject (smoke).SetNormalizedOpacity (0.85f);

                smoke.StringValue (Strings.ReadResourceString (11436), Strings.ReadResourceString (21476));
            }

            // The timestamp is only rewritten on a transition, so it always measures time since
            // the last state change.
            if (old_state == state)
                return;

            spray.Object.ValueValue (Strings.ReadResourceString (21420), (double)state);
            spray.Object.NumberValue (Strings.ReadResourceString (21434), (double)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ());
        }

        /// <summary>
        /// Each call grows the puff by 0.04 scale, fades it by 0.03 and moves it by its vector. The
        /// 0.85 opacity set at creation is clamped to 0.6, so it falls below 0.001 after about
        /// twenty calls.
        /// </summary>
        public static void Spraypuff (ObjectView smoke)
        {
            DHObject smoke_model = smoke.Object;

            if (smoke.GetNormalizedOpacity () < 0.001)
                smoke.Destroy ();

            if (smoke.GetNormalizedOpacity () > 0.6)
                smoke.SetNormalizedOpacity (0.6f);

            smoke.SetUniformBaseScale (smoke.GetBaseScaleX () + 0.04f);

            smoke.SetNormalizedOpacity (smoke.GetNormalizedOpacity () - 0.03f);

            smoke_model.Center = new CCPoint (smoke_model.Center.X + smoke_model.Vector_x, smoke_model.Center.Y + smoke_model.Vector_y);

            // Draw order follows surface elevation, scaled by 200.
            smoke.Presenter.Index = (int)smoke_model.SurfaceElevation * 200;

            smoke.SetLogicalPosition (smoke_model.Center);
        }

        public static void Glass_surface (ObjectView glass) 
        {
            // Only subviews at base scale 1 fade, by 0.002 per call, which takes a fully opaque
            // one 475 calls to reach 0.05. Any subview below 0.05 is destroyed whatever its scale.
            foreach (ViewSprite view in new CCRawList<ViewSprite> ((IList<ViewSprite>)glass.GetSubviews (), false))
            {
                if (view.GetBaseScaleX () == 1)
                    view.SetNormalizedOpacity (view.GetNormalizedOpacity () - 0.002f);

                if (view.GetNormalizedOpacity () < 0.05)
                    ((ObjectView)view).Destroy ();
            }
        }

        public static void Ceiling_fan_switch (ObjectView fan)
        {
            // Toggles the stored on flag and asks the room view for the related effect, creating
            // it if absent.
            bool on = fan.Object.Bool (Strings.ReadResourceString (12184));

            fan.Object.BoolValue (Strings.ReadResourceString (12184), !on);
            fan.RoomView.GetOrCreateEffect (Strings.ReadResourceString (19526), false);
        }

        public static void Ceiling_fan (ObjectView fan)
        {
            // The fan view is kept hidden.
            fan.SetIsHidden (true);
        }

        /// <summary>
        /// Instance entry point that only forwards to the static method.
        /// </summary>
        public void MPC_book_write(ObjectView book)
        {
            Book_write(book);
        }

        public static void Book_write (ObjectView book) 
        {
            // The page shows only in three position states. In any other, existing subviews are
            // hidden and nothing is built.
            string position_state = book.Object.Position_state;

            if (!position_state.IsEqualToString (Strings.ReadResourceString (21498))
                && !position_state.IsEqualToString (Strings.ReadResourceString (21510))
                && !position_state.IsEqualToString (Strings.ReadResourceString (21530)))
            {
                if (book.GetSubviews ().Count == 0) return;

                foreach (ViewSprite view in book.GetSubviews ()) {
                    view.SetIsHidden (true);
                }

                return;
            }

            ViewSprite page;

            // First call: a holder centred on the book wraps the page sequence, and the holder's
            // presenter owner is set to a background sprite. Later calls reach the page as the
            // first child of the first child.
            if (book.GetSubviews ().Count == 0)
            {
                page = new SequenceNode (SpriteCache.CreateFromName (Strings.ReadResourceString (21550)));

                ViewSprite holder = new ViewSprite (page.GetFrameRect ());
                holder.SetLogicalPosition (new CCPoint (book.Object.Width / 2f, book.Object.Height / 2f));

                book.AddSubview (holder);
                holder.AddSubview (page);

                SpriteCache bg = SpriteCache.CreateFromName (Strings.ReadResourceString (21600));

                SpriteNode background = new SpriteNode ();
                background.Frame = CGRect.Make (0f, 0f, bg.GetContentSize ().Width, bg.GetContentSize ().Height);
                background.SetContent (bg.GetOrLoadSprite ());

                holder.Presenter.Owner = background;
            }
            else
            {
                page = book.GetSubviews () [0];
                page = page.GetSubviews () [0];
            }

            float revealed = book.Object.Value (Strings.ReadResourceString (21644));

            page.FindParentView ().SetIsHidden (revealed == 0f);

            // Maps the stored value to a fraction: 0 gives 0.4 and 96 gives 1.0. At 0.4 the holder
            // sits 0.6 book widths left of centre, and at 1.0 it is centred.
            revealed = revealed / 160f + 0.4f;

            float x = -((1f - revealed) * book.Object.Width);

            // The second state slides from the opposite side.
            if (position_state.IsEqualToString (Strings.ReadResourceString (21510)))
                x = -x;

            CCPoint moveTo = new CCPoint (book.Object.Width / 2f + x, book.Object.Height / 2f);

            // The holder moves by x while the page moves by -x inside it, so the offsets cancel.
            // Positions are only written when the target changes.
            if (!moveTo.Equals (page.FindParentView ().GetLogicalPosition ()))
            {
                page.FindParentView ().SetLogicalPosition (moveTo);
                page.SetLogicalPosition (new CCPoint (book.Object.Width / 2f - x, book.Object.Height / 2f));
            }

            if (page.GetIsHidden ())
                page.SetIsHidden (false);

            // The second and third states mirror holder and page, and the third also rotates the
            // book by 52 degrees.
            if (position_state.IsEqualToString (Strings.ReadResourceString (21510))
                || position_state.IsEqualToString (Strings.ReadResourceString (21530)))
            {
                ((CCNode)page.FindParentView ()).ScaleX = -1f;
                ((CCNode)page).ScaleX = -1f;

                if (position_state.IsEqualToString (Strings.ReadResourceString (21530)))
                    book.SetRotationAngle (52f);
            }
            else
            {
                ((CCNode)page.FindParentView ()).ScaleX = 1f;
                ((CCNode)page).ScaleX = 1f;
            }
        }
    }
}
