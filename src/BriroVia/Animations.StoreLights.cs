/*
 * Handlers for store-room animations: straws stacked in a container, a till that shifts another
 * view back and forth, a day/night darkness level, and flickering fluorescent lights.
 * Storesdaynight and Flourescent both step the shared DeviceEnvironment.FrameScale by 0.01 per
 * call, toward 0 when IsMuted is set and toward 1 otherwise, and derive opacity from it.
 * Flourescentswitch toggles the "dirsett" flag on the "StoresDayNight" object. When the flag turns
 * on, it seeds six timers and six states, which Flourescent then counts down call by call.
 * Ps_init_till clears the "Reverse" flag that Ps_till checks and sets before it animates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CocosSharp;
using Microsoft.Xna.Framework;
using BriroVia;
using App.Sync;
using AppUtilities;
using Collections2;
using Conversion;
using Easing;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Acts only on a held straw whose parent's object name matches a resource string. It may
        /// change the straw's state, reinitialises the straws, re-enables touch on the straw filed
        /// before this one, and trims straws of the same name down to seven.
        /// </summary>
        static public void Ic_straw(ObjectView straw)
        {
            if (!straw.Object.Held)
                return;

            ObjectView fridge = (ObjectView)straw.GetParentView();
            if (!fridge.Object.Name.IsEqualToString(Localization.ReadResourceString(21762)))
                return;

            straw.Object.StartMoving();
            DHObject objectInFridge = fridge.Object;

            // Any result other than 1, 2 or 3, including 0, leaves State unchanged.
            int stateChoice = AppHelper.NextRandomValue() % 4;
            if (stateChoice == 1)
                straw.Object.State = Localization.ReadResourceString(17096);
            else if (stateChoice == 2)
                straw.Object.State = Localization.ReadResourceString(17084);
            else if (stateChoice == 3)
                straw.Object.State = Localization.ReadResourceString(17070);

            Ic_init_straws((ObjectView)straw.GetParentView());

            ObjectList filledStrawsInFridge = objectInFridge.GetObjectsOn("Filled") as ObjectList;
            if (filledStrawsInFridge.Count < 2)
                return;

            // Finds the view of the last object placed before this straw
            ObjectView strawBelow = null;
            // Setting i to Count ends the loop at this straw, so strawBelow holds the view of the
            // entry just before it; for [A, B, straw, C] that is B's view.
            for (int i = 0; i < filledStrawsInFridge.Count; i++)
            {
                var objectOnFridge = filledStrawsInFridge[i] as DHObject;

                if ((object)objectOnFridge == straw.Object)
                    i = filledStrawsInFridge.Count;
                else
                    strawBelow = fridge.FindObjectView(objectOnFridge);
            }

            strawBelow.SetTouchEnabled(true);

            List<DHObject> availableStrawsInFridge = straw.RoomView.Target.FindAllByName(straw.Object.Name).OrderBy(x => x).ToList();
            // The oldest entries in sort order are removed first until seven remain; with ten
            // straws, the first three go. Objects with no view are destroyed at once, and the
            // others fade out over 0.5 s through the StrawState callbacks.
            while (availableStrawsInFridge.Count > 7)
            {
                StrawState strawState = new StrawState();
                DHObject nextFilledStraw = availableStrawsInFridge[0];
                strawState.view = straw.RoomView.FindObjectViewByObject(nextFilledStraw);

                if (strawState.view == null)
                    nextFilledStraw.Destroy();
                else
                    ViewSprite.RunAnimationWithCallback(0.5, strawState.FadeOutAndDestroy, strawState.DestroyView);

                availableStrawsInFridge.RemoveAt(0);
            }
        }

        static public void Ps_init_till_reverse(ObjectView till)
        {
            Ps_init_till(till);
            Reverse(till);
        }

        static public void Ps_init_till (ObjectView till)
        {
            till.Object.BoolValue("Reverse", false);
            return;
        }

        /// <summary>
        /// Looks up the target view named by the till's string property, or by a default resource
        /// name. It returns if that view is missing or if Reverse is already set. Otherwise it sets
        /// Reverse and moves the target by the till's offsets.
        /// </summary>
        static public void Ps_till(ObjectView till)
        {
            TillState tillState = new TillState();
            tillState.flaggedView = till;

            // Gets the next state.
            String nextState = till.Object.String(Localization.ReadResourceString(21790));
            if (nextState == null)
                nextState = Localization.ReadResourceString(21802);

            tillState.centeredView = till.RoomView.FindObjectViewByName(nextState);
            if (tillState.centeredView == null)
                return;

            if (till.Object.Bool("Reverse"))
                return;

            bool switchTill;

            // The direction flips on each accepted call, so the offset is alternately added and
            // subtracted and the target returns to its start. From center (100,50) with offset
            // (20,0), it goes to 120 and then back to 100.
            switchTill = !till.Object.Bool("_Reverse_Direction");
            till.Object.BoolValue("_Reverse_Direction", switchTill);
            till.Object.BoolValue("Reverse", true);

            if (switchTill)
            {
                tillState.centeredView.Object.Center = new CCPoint(
                    tillState.centeredView.Object.Center.X + till.Object.Value("PositionOffsetX"),
                    tillState.centeredView.Object.Center.Y + till.Object.Value("PositionOffsetY"));
                till.RoomView.GetOrCreateEffect(Localization.ReadResourceString(21856), false);
                ViewSprite.RunAnimationCore(1.0, 0.0, EaseType.SineInOut, tillState.CenterView, tillState.ClearFlag);
            }
            else
            {
                tillState.centeredView.Object.Center = new CCPoint(
                    tillState.centeredView.Object.Center.X - till.Object.Value("PositionOffsetX"),
                    tillState.centeredView.Object.Center.Y - till.Object.Value("PositionOffsetY"));
                till.RoomView.GetOrCreateEffect(Localization.ReadResourceString(21878), false);
                ViewSprite.RunAnimationCore(0.6, 0.0, EaseType.SineInOut, tillState.RecenterView, tillState.ClearFlagNow);
            }
        } //end Ps_till

        // Store day light off
        static public void Storesdaynight(ObjectView darkness)
        {
            ObjectView light = darkness.RoomView.FindObjectViewByName("StoresDayNight");

            // FrameScale serves as a darkness level clamped to [0,1]; a muted device steps it from
            // 0.5 to 0.49 in one call.
            float darkedLevel = DeviceEnvironment.FrameScale;

            if (DeviceEnvironment.IsMuted)
            {
                darkedLevel -= 0.01f;
                if (darkedLevel < 0)
                {
                    darkedLevel = 0;
                }
            }
            else
            {
                darkedLevel += 0.01f;
                if (darkedLevel > 1)
                {
                    darkedLevel = 1;
                }
            }

            DeviceEnvironment.FrameScale = darkedLevel;

            // While the lights are switched on, the darkness overlay is hidden completely.
            if (light.Object.Bool("dirsett"))
            {
                darkness.SetNormalizedOpacity(0);
                return;
            }

            // Maps level 0..1 onto opacity 0.75..1; level 0.2 gives 1 - 0.8/4 = 0.8.
            darkness.SetNormalizedOpacity(1 - (1 - darkedLevel) / 4);
        }

        static public void Flourescentswitch (ObjectView objectView)
        {
            ObjectView flourescentLight = objectView.RoomView.FindObjectViewByName("StoresDayNight");

            // Each call flips the flag, and only a switch to true seeds new flicker data.
            flourescentLight.Object.BoolValue("dirsett", !flourescentLight.Object.Bool("dirsett"));

            if (!flourescentLight.Object.Bool("dirsett"))
                return;

            ObjectList flickerTimers = new ObjectList(1);
            ObjectList flourescentStates = new ObjectList(1);

            flourescentLight.Object.ObjectValue(Localization.ReadResourceString(21902), flourescentStates);
            flourescentLight.Object.ObjectValue(Localization.ReadResourceString(21928), flickerTimers);

            // Each of the six lights starts at state 3 with a timer from
            // AppHelper.NextRandomValue() % 45.
            for (int i = 0; i < 6; i++)
            {
                flickerTimers.Add(ObjectItem.ToNumberValue(AppHelper.NextRandomValue() % 45));
                flourescentStates.Add(ObjectItem.ToNumberValue(3L));
            }
        }

        // Flourescencent lights
        static public void Flourescent(ObjectView objectView)
        {
            DeviceEnvironment.GetInstance();

            // This is the same stepping as in Storesdaynight, so if both handlers run in one
            // frame, FrameScale moves twice.
            float darkness = DeviceEnvironment.FrameScale;
            if (!DeviceEnvironment.IsMuted)
            {
                darkness += 0.01f;
                if (darkness > 1)
                    darkness = 1;
            }
            else
            {
                darkness -= 0.01f;
                if (darkness < 0)
                    darkness = 0;
            }

            DeviceEnvironment.FrameScale = darkness;

            ObjectView flourescentLight = objectView.RoomView.FindObjectViewByName("Flores_AN");
            if (flourescentLight == null)
                return;

            // A base scale of exactly 1 marks the light as not yet set up; after it is scaled to 4
            // and placed at (1024,384), this branch no longer fires.
            if (flourescentLight.GetBaseScaleX() == 1f)
            {
                flourescentLight.SetUniformBaseScale(4f);
                flourescentLight.SetLogicalPosition(new CCPoint(1024f, 384f));
            }

            // With the switch off, the light follows the darkness level the same way the overlay
            // does.
            if (!objectView.Object.Bool("dirsett"))
            {
                flourescentLight.SetNormalizedOpacity(1 - (1 - darkness) / 4);
                return;
            }

            int ct = 0;
            ObjectList flickerTimers = objectView.Object.ObjectValue(Localization.ReadResourceString(21928)) as ObjectList;
            ObjectList stateStack = objectView.Object.ObjectValue(Localization.ReadResourceString(21902)) as ObjectList;

            if (flickerTimers == null)
            {
                flourescentLight.SetNormalizedOpacity(0);
                return;
            }

            // Each light's state counts down 3, 2, 1, 0. When its timer drops below zero, the
            // state falls by one. Entering state 2 plays a sound and sets a timer of 5 plus a
            // random value mod 10, entering 1 sets a random value mod 45 plus 25, and entering 0
            // plays a sound.
            for (int i = 0; i < flickerTimers.Count; i++)
            {
                int currentDigit = stateStack[i].IntValue();

                // Light scores 2 for state 0 and 1 for state 2, so opacity is 1 - ct/(2n). With
                // six lights, two at state 0 and one at state 2, ct is 5 and opacity is 1 - 5/12,
                // about 0.58.
                if (currentDigit == 0)
                    ct += 2;
                if (currentDigit == 2)
                    ct++;

                // Lights already at state 0 skip timing, and their timers are left as they were.
                if (currentDigit <= 0)
                    continue;

                int timer = flickerTimers[i].IntValue() - 1;
                if (timer < 0)
                {
                    currentDigit--;

                    if (currentDigit == 2)
                    {
                        timer = 5 + AppHelper.NextRandomValue() % 10;
                        flourescentLight.PlaySound();
                    }
                    else if (currentDigit == 1)
                    {
                        timer = AppHelper.NextRandomValue() % 45 + 25;
                    }
                    else if (currentDigit == 0)
                    {
                        flourescentLight.PlaySound();
                    }

                    stateStack[i] = ObjectItem.ToNumberValue(currentDigit);
                }

                flickerTimers[i] = ObjectItem.ToNumberValue(timer);
            }

            flourescentLight.SetNormalizedOpacity(1 - ct / (flickerTimers.Count * 2f));

            if (flourescentLight.GetNormalizedOpacity() != 0f)
                return;

            objectView.Object.ObjectValue(Localization.ReadResourceString(21928), null);
            objectView.Object.ObjectValue(Localization.ReadResourceString(21902), null);
        }

        // Magic doors
        static public void Sm_touch_door(ObjectView door)
        {
            // The timestamp is stored on the "ManualMat_Magic" object, not on the door that was
            // touched.
            DHObject doorObject = door.RoomView.FindObjectViewByName("ManualMat_Magic").Object;

            doorObject.ObjectValue("CounterpartTime", DateTime.UtcNow);
        }

        // Magic Door Init
        static public void Sm_magic_door_mat_init(ObjectView mat)
        {
            mat.Object.BoolValue("IsActive", false);
        }
    }
}
