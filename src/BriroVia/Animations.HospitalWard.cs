/*
 * Scene callbacks for a hospital ward, each taking the view of one object and reading or writing
 * that object's named values, states and held objects. Several callbacks link objects through name
 * lookups in the room: an IV drip drop finds its linked object and stand by stored names, and the
 * bag's drip level, stored as "initial_drip_y", sets how the drop blinks. Init callbacks add
 * subviews (a drip sprite, an ECG graph sprite) that later callbacks find again. The coffee vend
 * and ECG toggle flip a flag and create a named room effect.
 */
using CocosSharp;
using Box2D.Common;
using Microsoft.Xna.Framework;
using System;
using ExtensionMethods;
using Effects2;
using Actions2;
using Frames;
using App.Rendering;
using App.Sync;
using AppUtilities;
using Palette;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Starts one coffee vend, dispensing a copy of the cup held on the machine's "jitter_cup"
        /// slot.
        /// </summary>
        public static void Vend_coffee(ObjectView view)
        {
            var vend = new CoffeeVendContext();
            vend.StateView = view.RoomView.FindObjectViewByName("vend_coffee_steam");

            // Does nothing while a vend is running or the output slot is occupied, so repeated
            // taps cannot stack cups.
            if (vend.StateView.Object.Bool("vending"))
            {
                return;
            }
            if (((Collections2.ObjectList)vend.StateView.Object.GetObjectsOn(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24332))).Count > 0)
            {
                return;
            }

            vend.StateView.Object.BoolValue("vending", true);
            vend.Emitter = null;

            // If several subviews are particle emitters, the last one in the list is used.
            foreach (var p in vend.StateView.GetSubviews())
            {
                if (p is ParticleEmitter)
                {
                    vend.Emitter = (ParticleEmitter)p;
                }
            }
            vend.Emitter.Max_particles = 10;

            DHObject coffee = ((Collections2.ObjectList)vend.StateView.Object.GetObjectsOn("jitter_cup"))[0] as DHObject;
            // The dispensed cup is a copy, so the "jitter_cup" original stays on the machine.
            vend.Target = coffee.Copy();
            vend.View = new ObjectView(vend.Target);
            vend.StateView.Object.HoldOn(vend.Target, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24332));
            vend.StateView.AddSubview(vend.View);
            vend.Target.Center = new CCPoint(vend.StateView.Object.Width / 2f, vend.StateView.Object.Height / 2f);
            // The cup is centred horizontally and placed one cup height below the machine's
            // origin, at y = -Height; MoveToTarget then runs from there.
            vend.View.SetLogicalPosition(new CCPoint(vend.StateView.Object.Width / 2f, -vend.Target.Height));
            // Index 100 and disabled touch keep the cup drawn in front and untouchable while it
            // moves.
            vend.View.Presenter.Index = 100;
            vend.View.SetTouchEnabled(false);

            view.RoomView.GetOrCreateEffect("Done_vending", false);

            ViewSprite.RunAnimationCore(0.25, 0.15, Easing.EaseType.EaseOut, new Action(vend.MoveToTarget), new Action<bool>(vend.PlayFireSequence));
        }
        public static void Iv_bag_init(ObjectView bag)
        {
            // Adds the drip sprite as the bag's first subview; Iv_bag_drip reads it back as
            // GetSubviews()[0].
            SpriteCache drip = SpriteCache.CreateFromName(bag.Object.String("drip_image"));
            SequenceNode drip_view = new SequenceNode(drip);
            bag.AddSubview(drip_view);
            drip_view.SetLogicalPosition(new CCPoint(bag.Object.Width / 2f, bag.Object.Value("initial_drip_y") + bag.Object.Height / 2f));
        }
        public static void Iv_bag_drip(ObjectView bag)
        {
            // Only acts when the bag's holder is itself held; the holder's holder carries the "ID"
            // naming the object with the "Wheels" slot.
            if (bag.Object.Held_by != null && bag.Object.Held_by.Held)
            {
                string name = bag.Object.Held_by.Held_by.String("ID");
                if (name != null)
                {
                    ObjectView chair = bag.RoomView.FindObjectViewByName(name);
                    if (chair != null)
                    {
                        if (chair.Object.GetObjectOn("Wheels") == null)
                        {
                            return;
                        }

                        float y_upper = bag.Object.Value("initial_drip_y");

                        // The level rises 0.005 per call and stops once it reaches 30.
                        if (y_upper < 30)
                        {
                            y_upper += .005f;
                            bag.Object.ValueValue("initial_drip_y", y_upper);
                        }

                        // Only the drawn position snaps to quarter steps, while the stored value
                        // stays exact; for example 12.37 becomes Math.Floor(49.48) / 4 = 12.25.
                        y_upper = (float)Math.Floor(y_upper * 4) / 4;

                        ViewSprite drip = bag.GetSubviews()[0];
                        drip.SetLogicalPosition(new CCPoint(drip.GetLogicalPosition().X, y_upper + bag.Object.Height / 2f));
                    }
                }
            }
        }
        public static void Iv_drip_drop(ObjectView drop)
        {
            // The drop stays hidden unless every lookup below succeeds.
            drop.SetIsHidden(true);

            // A millisecond clock within the current minute, shifted per drop by "Rate_variation"
            // so drops do not blink in step.
            int t = DateTime.UtcNow.Second * 1000 + DateTime.UtcNow.Millisecond + (int)drop.Object.Value("Rate_variation");

            string name = drop.Object.String("ID");
            if (name != null)
            {
                ObjectView iv = drop.RoomView.FindObjectViewByName(name);
                if (iv != null)
                {
                    if (iv.Object.GetObjectOn("Wheels") != null)
                    {
                        string standName = drop.Object.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24448));
                        if (standName != null)
                        {
                            ObjectView standView = drop.RoomView.FindObjectViewByName(standName);
                            if (standView != null)
                            {
                                DHObject bag = null;
                                DHObject stand = standView.Object.GetObjectOn("Pole");
                                if (stand != null)
                                {
                                    bag = stand.GetObjectOn("Pole");
                                }

                                // With no bag, or a level above 25 (close to the cap of 30), the
                                // drop blinks fast: dim for the first 350 ms of each second, so t
                                // = 1200 gives 200 and opacity 0.2.
                                if (bag == null || bag.Value("initial_drip_y") > 25)
                                {
                                    drop.Object.State = "Drop";
                                    drop.SetNormalizedOpacity(t % 1000 < 350 ? .2f : 1f);
                                }
                                else
                                {
                                    drop.Object.State = "";
                                    // Otherwise it flashes slowly, at full opacity only during the
                                    // first 250 ms of every 2000.
                                    drop.SetNormalizedOpacity(t % 2000 > 250 ? .2f : 1f);
                                }
                                drop.UpdateImage();
                                drop.SetIsHidden(false);
                            }
                        }
                    }
                }
            }
        }
        public static void Iv_bag(ObjectView bag)
        {
            // With no position state, the bag leans toward the nearer side of the room: left half
            // skews negative and rotates +20, right half the mirror image.
            if (bag.Object.Position_state == null || bag.Object.Position_state.IsEqualToString(""))
            {
                if (bag.Object.Center.X < bag.Object.Room.GetWidth() / 2f)
                {
                    bag.SkewX = -0.425f;
                    bag.ScaleY = 0.6f;
                    bag.SetRotationAngle(20f);
                }
                else
                {
                    bag.SkewX = 0.425f;
                    bag.ScaleY = 0.6f;
                    bag.SetRotationAngle(-20f);
                }
            }
            else if (bag.Object.Position_state.IsEqualToString("IV_Stand"))
            {
                bag.SetRotationAngle(0f);
                bag.SkewX = 0;
                bag.SetUniformBaseScale(1.2f);
            }
            else
            {
                bag.SetRotationAngle(0f);
                bag.SkewX = 0;
                bag.SetUniformBaseScale(1f);
            }

            // This also catches the 0.6 set by the unplaced branch, so a leaning bag ends at
            // ScaleY 0.8 and ScaleX 0.9.
            if (bag.ScaleY < 0.7)
            {
                bag.ScaleY = 0.8f;
                bag.ScaleX = 0.9f;
            }
            // The skew factor scales with width, so -0.425 on a 20-wide bag becomes -0.425 * 20 *
            // 1.9 = -16.15.
            bag.SkewX = bag.SkewX * bag.Object.Width * 1.9f;
        }
        public static void Hospital_bed_init(ObjectView bed)
        {
            bed.SetUsesRenderTexture(true);
        }
        public static void Hospital_bed(ObjectView bed)
        {
            // The bed shows its "Rail" image whenever anything sits on its "Wheels" slot.
            if (((Collections2.ObjectList)bed.Object.GetObjectsOn("Wheels")).Count > 0)
            {
                bed.Object.State = "Rail";
            }
            else
            {
                bed.Object.State = "";
            }
            bed.UpdateImage();
        }
        public static void Ecg_init(ObjectView view)
        {
            // Seeds a flat graph of 250 samples, all at 10, only when DeviceEnvironment.GetOne()
            // is positive.
            if (DeviceEnvironment.GetOne() > 0)
            {
                float[] values = new float[250];

                for (int i = 0; i < 250; i++)
                {
                    values[i] = 10;
                }
                view.Object.TempObject("graph_data", values);
            }

            // Stores a random value from 0 to 999.
            view.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13066), AppHelper.NextRandomValue() % 1000);

            RenderCanvas l = view.Object.ObjectValue("graph") as RenderCanvas;
            // The canvas lives on the object, so it is made once and reused by later inits.
            if (l == null)
            {
                l = new RenderCanvas(62, 50, false);
                l.SetSaveEnabled(true);
                l.SetDrawColor(ColorPalette.GetGreen());
                view.Object.ObjectValue("graph", l);
            }

            // The 62 by 50 graph sprite is scaled by 0.52 to about 32 by 26 and placed over the
            // monitor screen.
            ViewSprite pe = new ViewSprite(CGRect.Make(0, 0, 62, 50));
            view.AddSubview(pe);
            pe.SetUniformBaseScale(0.52f);
            pe.SetNormalizedOpacity(0.75f);
            pe.SetLogicalPosition(new CCPoint(37, 17));
            pe.SetRotationAngle(-1);
            pe.AnchorPoint = view.AnchorPoint;
            pe.Presenter.Sprite.BlendFunc = new CCBlendFunc(1, 769);
        }
        public static void Ecg_toggle(ObjectView view)
        {
            view.Object.BoolValue("ecg_active", !view.Object.Bool("ecg_active"));
            view.RoomView.GetOrCreateEffect("Done_plotting", false);
        }
    }
}
