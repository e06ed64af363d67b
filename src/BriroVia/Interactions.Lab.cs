/*
 * Static interaction handlers for the lab scene, each called with the ObjectViews involved in a
 * contact, drop or ongoing drag, which change object properties, parent/child holding, sounds and
 * animations. Fill_beaker and Pour_beaker_in_sink run once per step of a pour, adding or removing
 * a fixed amount and keeping the "food_experiment" per-chemical totals in step with "amount". Each
 * *_stop handler ends what its partner began: it stops the pouring sound or runs a short animation
 * step. Erase keeps the last eraser point in a temp object so that successive calls draw connected
 * segments on the board's canvas.
 */
using CocosSharp;
using System;
using System.Collections.Generic;
using Box2D.Dynamics.Contacts;
using ExtensionMethods;
using BriroVia;
using Effects2;
using App.Rendering;
using Conversion;
using Storage;
using Nb4W4rDicAHvwKk6dq7;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Interactions
    {
        #region cradle

        public static void Cradle_ball(ObjectView ball, b2Contact contact, float impulse)
        {
            var player = ball.PlaySound();
            player.Volume = impulse / 4f;
            // The volume that stays set is impulse / 20, so a contact impulse of 10 plays at 0.5.
            player.Volume = impulse / 20f;
        }

        #endregion

        #region Backpack

        /// <summary>
        /// Hanging the bag takes the place of whatever the hook holds under "onhook": the first
        /// such object is detached, left at its on-screen spot and recentred. Then the bag is held,
        /// and the handler returns true in every case.
        /// </summary>
        public static bool Hang_schoolbag(ObjectView bag, ObjectView hook)
        {
            var objects = hook.Object.GetObjectsOn("onhook") as Collections2.ObjectList;
            if (objects != null && objects.Count > 0)
            {
                var step = new CenterStep();
                DHObject obj = (DHObject)objects[0];
                step.Target = hook.FindObjectView(obj);
                // The position is turned into room coordinates before Drop, so the object stays
                // where it was on screen once it no longer has the hook as its parent.
                step.Target.SetLogicalPosition(step.Target.RoomView.ConvertPointFrom(step.Target.GetLogicalPosition(), step.Target.FindParentView()));
                hook.Drop(step.Target);
                step.Target.Object.PlaceAtMinz(step.Target.GetLogicalPosition(), 0f);
                ViewSprite.RunAnimation(0.1, step.CenterAndRefresh);
            }

            hook.Hold(bag, "onhook");

            return true;
        }

        #endregion

        #region chemical

        /// <summary>
        /// Runs once per pour step and returns false to refuse the step.
        /// </summary>
        public static bool Fill_beaker(ObjectView beaker, ObjectView chemical_flask)
        {
            // Refuses when the beaker's room-space Y is below the flask's.
            if (beaker.RoomView.ConvertPointFrom(beaker.GetLogicalPosition(), beaker.FindParentView()).Y < beaker.RoomView.ConvertPointFrom(chemical_flask.GetLogicalPosition(), chemical_flask.FindParentView()).Y)
            {
                return false;
            }

            float level = beaker.Object.Value("amount");
            // Refuses when the beaker already holds more than 80 units.
            if (level > 80f)
            {
                return false;
            }

            ObjectView beaker2 = null;
            // On the first step a helper view is created and held by the flask under
            // "chemical_beaker"; later steps reuse it as the flask's first subview. It carries the
            // pouring sound that Fill_beaker_stop stops.
            if (chemical_flask.GetSubviews().Count == 0)
            {
                var properties = new PropertyBag();
                properties.SetObjectForKey("chemical_beaker", StringResources.ReadResourceString(14264));
                properties.SetObjectForKey(ObjectItem.ToNumberValue(1L), StringResources.ReadResourceString(5220));
                properties.SetObjectForKey(ObjectItem.ToNumberValue(1L), StringResources.ReadResourceString(5302));
                DHObject obj2 = new DHObject(properties, chemical_flask.Object.Room);
                beaker2 = new ObjectView(obj2);
                chemical_flask.Hold(beaker2, "chemical_beaker");
            }
            else
            {
                beaker2 = chemical_flask.GetSubviews()[0] as ObjectView;
            }

            beaker2.PlayBackgroundSound("藥劑倒入");

            // Tilts the flask 2 degrees per step toward the beaker's side and stops tilting once
            // the angle reaches 50 or -50.
            if (beaker.RoomView.ConvertPointFrom(beaker.GetLogicalPosition(), beaker.FindParentView()).X > beaker.RoomView.ConvertPointFrom(chemical_flask.GetLogicalPosition(), chemical_flask.FindParentView()).X)
            {
                if (chemical_flask.GetRotationAngle() < 50f)
                {
                    chemical_flask.SetRotationAngle(chemical_flask.GetRotationAngle() + 2f);
                }
            }
            else
            {
                if (chemical_flask.GetRotationAngle() > -50f)
                {
                    chemical_flask.SetRotationAngle(chemical_flask.GetRotationAngle() - 2f);
                }
            }

            // Each step adds 0.2 units of the flask's chemical to both the per-chemical total and
            // the beaker level.
            double amount = 0.2;

            string str2 = chemical_flask.Object.StringValue("chemical");
            var foodExperiment = (PropertyBag)beaker.Object.ObjectValue("food_experiment");
            double num3 = foodExperiment[str2].DoubleValue();
            num3 += amount;
            foodExperiment[str2] = ObjectItem.ToDoubleObject(num3);

            if (level > 99f)
            {
                level = 99f;
            }

            // A null or unmatched chemical keeps these defaults, 0, 0, 0 and 1, so its complements
            // below are 1.
            float tempFactor = 0f;
            float electricFactor = 0f;
            float factorC = 0f;
            float factorD = 1f;

            if (str2 != null)
            {
                if (str2.IsEqualToString(StringResources.ReadResourceString(17042)))
                {
                    tempFactor = 1f; electricFactor = 0f; factorC = 1f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(17070)))
                {
                    tempFactor = 0.76f; electricFactor = 1f; factorC = 0.29f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(27446)))
                {
                    tempFactor = 0.29f; electricFactor = 0.87f; factorC = 1f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(27454)))
                {
                    tempFactor = 0.19f; electricFactor = 0.77f; factorC = 0.8f; factorD = 0.4f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(13904)))
                {
                    tempFactor = 0.75f; electricFactor = 1f; factorC = 0.5f; factorD = 0.6f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(13910)))
                {
                    tempFactor = 0.7f; electricFactor = 0.12f; factorC = 0.8f; factorD = 0.4f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(13916)))
                {
                    tempFactor = 0.99f; electricFactor = 0.8f; factorC = 0.5f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(17112)))
                {
                    tempFactor = 0.73f; electricFactor = 0.29f; factorC = 1f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(17128)))
                {
                    tempFactor = 0.92f; electricFactor = 0.58f; factorC = 0.25f;
                }
                else if (str2.IsEqualToString(StringResources.ReadResourceString(13922)))
                {
                    tempFactor = 1f; electricFactor = 0.1f; factorC = 0.7f;
                }
            }

            // The first three properties are blended with the complements of the chemical's
            // factors.
            float q = 1f - tempFactor;
            float d = 1f - electricFactor;
            float c = 1f - factorC;

            float num4 = beaker.Object.Value("temp");
            float num5 = beaker.Object.Value("electric");
            float num6 = beaker.Object.Value(StringResources.ReadResourceString(14076));
            float num7 = beaker.Object.Value(StringResources.ReadResourceString(14110));
            // Each property becomes a level-weighted average. The old value is weighted by level,
            // and the incoming part counts twice the amount for the first three but factorD times
            // the amount for the fourth. Example: temp 0.5, level 50, tempFactor 0.76 gives q 0.24
            // and (0.5*50 + 0.24*0.4) / 50.2 ≈ 0.4999.
            num4 = (float)(num4 * level + q * (amount * 2.0)) / (float)(level + amount);
            num5 = (float)(num5 * level + d * (amount * 2.0)) / (float)(level + amount);
            num6 = (float)(num6 * level + c * (amount * 2.0)) / (float)(level + amount);
            num7 = (float)(num7 * level + factorD * amount) / (float)(level + amount);
            beaker.Object.NumberValue("temp", num4);
            beaker.Object.NumberValue("electric", num5);
            beaker.Object.NumberValue(StringResources.ReadResourceString(14076), num6);
            beaker.Object.NumberValue(StringResources.ReadResourceString(14110), num7);

            // The level is capped at 100 after the step is added.
            level += (float)amount;
            if (level > 100f)
            {
                level = 100f;
            }

            beaker.Object.NumberValue("amount", level);
            return true;
        }

        /// <summary>
        /// Stops the pouring sound on the flask's first subview (the helper made by Fill_beaker) if
        /// there is one, then eases the flask back over 0.2 through StopFillState.
        /// </summary>
        public static bool Fill_beaker_stop(ObjectView Object)
        {
            var state = new StopFillState();
            state.Target = Object;

            if (state.Target.GetSubviews().Count != 0)
            {
                ((ObjectView) state.Target.GetSubviews()[0]).StopBackgroundSound();
            }

            ViewSprite.RunAnimation(0.2, state.Apply);
            return true;
        }

        /// <summary>
        /// Does nothing and returns false while the beaker is still held.
        /// </summary>
        public static bool Pour_beaker_in_sink(ObjectView sink, ObjectView beaker)
        {
            if ((beaker.Object.IsHeld))
                return false;

            // Each step removes 3 units.
            double num2 = 3;
            double value = beaker.Object.Value("amount");
            // Tilt follows the level: 60 units gives -30 degrees and 0 units gives -90.
            beaker.SetRotationAngle(-(90f - ((float) value)));

            // When fewer than 1 unit would be left, the beaker only tilts and the contents are
            // left unchanged.
            if ((value - num2) < 1)
            {
                return true;
            }

            beaker.RoomView.GetOrCreateEffect("there_is_no_water_left", true);

            var experiments = (PropertyBag)beaker.Object.ObjectValue("food_experiment");
            // The keys are copied first because the loop writes back into the same bag. Each
            // chemical loses its share of the 3 units: with 30 units in the beaker, a chemical at
            // 10 drops to 9.
            foreach (string key in new List<string>(experiments.Keys))
            {
                double num = experiments[key].DoubleValue();
                num -= num2 * (num / value);
                experiments[key] = ObjectItem.ToDoubleObject(num);
            }

            beaker.Object.NumberValue("amount", value - num2);
            return true;
        }

        /// <summary>
        /// Clears the view's offset over a 0.2 animation after pouring ends.
        /// </summary>
        public static bool Pour_beaker_in_sink_stop(ObjectView obj)
        {
            var step = new ClearOffsetStep();
            step.Target = obj;
            ViewSprite.RunAnimation(0.2, step.Apply);

            return true;
        }

        #endregion

        #region eraser

        /// <summary>
        /// Marks a named room object with 10, then draws an erase stroke from the eraser's previous
        /// point to its current one.
        /// </summary>
        public static bool Erase(ObjectView boardView, ObjectView eraser)
        {
            ObjectView target = boardView.RoomView.FindObjectViewByName(StringResources.ReadResourceString(27478));
            if (target != null)
            {
                target.Object.NumberValue(StringResources.ReadResourceString(14326), 10);
            }

            // The off-screen canvas is kept in the board object; after each stroke its captured
            // texture replaces the content of the board's first subview.
            RenderCanvas holding_view = (RenderCanvas)boardView.Object.ObjectValue(StringResources.ReadResourceString(14312));

            bool flag = eraser.Object.Name.IsEqualToString("blackboard_rag");

            CCPoint? temp = (CCPoint?)eraser.Object.TempObject("eraser_temp_coord");

            CCPoint point = boardView.ConvertPointFrom(eraser.GetLogicalPosition(), eraser.FindParentView());
            // The rag erases from a fixed point, (24, 190) in its own space, rather than from its
            // logical position.
            if (flag)
                point = boardView.ConvertPointFrom(new CCPoint(24, 190), eraser);

            // With no stored point, as on the first call, the segment starts and ends at the same
            // point.
            if (!temp.HasValue)
            {
                temp = point;
            }

            holding_view.DrawShadowSegment(temp.Value.X, temp.Value.Y, point.X, point.Y);
            eraser.Object.TempObject("eraser_temp_coord", point);
            boardView.GetSubviews()[0].Presenter.SetContent(holding_view.CaptureTexture());

            if (eraser.Object.Name.IsEqualToString("blackboard_rag"))
            {
                return true;
            }

            // Erasers other than the rag switch to the "box" image while in use; Erase_stop
            // switches them back.
            eraser.Object.Position_state = "box";
            eraser.UpdateImage();
            return true;
        }

        public static void Erase_stop(ObjectView eraser)
        {
            if (!eraser.Object.Name.IsEqualToString("blackboard_rag"))
            {
                eraser.Object.Position_state = "";
                eraser.UpdateImage();
            }
        }
        #endregion

        #region others
        /// <summary>
        /// Allows the placement only when the item is of the given type.
        /// </summary>
        public static bool School_eraser_place_test(DHObject item, DHObject shelf)
        {
            if (item.IsType(StringResources.ReadResourceString(27562)))
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
