/*
 * Decides whether a person view may take a bite of a food view and, if so, applies the bite. It
 * also pours from a bottle into a cup and stops that pour. Eat runs a chain of rejection checks,
 * then unwraps container views down to the edible view, then either advances a bite counter kept
 * in the food's State or finishes the food off. A pour is tied to its stop by a flag and by a
 * temp-object slot on the bottle: Pour_into_cup sets both on its first call and Pour_into_cup_stop
 * reads and clears them. The bowl pour reuses the cup pour and only adds its own sound and string
 * value when that pour succeeds.
 */
using System;
using System.Linq;

using CocosSharp;

using ExtensionMethods;
using AppUtilities;
using Clocks;
using Collections2;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using Timing;

namespace BriroVia
{
    partial class Interactions
    {
        public static bool Eat(ObjectView person, ObjectView food)
        {
            // Anything moving faster than 80 can't be bitten; a container further down has a
            // stricter limit of 30.
            if (food.Object.MovingSpeed() > 80)
                return false;

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(24322)) && !food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(16998)))
            {
                if (food.Object.State.IsEqualToString(""))
                    return false;
            }

            if (food.Object.IsHeld && food.Object.held_by.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27902)))
                return false;
            if (food.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(17426)))
                return false;
            if (person.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(13836)) != null)
                return false;

            // A value of 0 means no mouth height was set, so the default of 65 is used.
            int checkMouth = (int)person.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(27914));
            if (checkMouth == 0)
                checkMouth = 65;
            // The default target is a 2x2 box centred on the person's width. For example, a width
            // of 100 and a mouth value of 0 give a box with x from 49 to 51 and y from 65 to 67.
            CGRect mouthCheckRect = CGRect.Make(person.Object.Width / 2f - 1f, checkMouth, 2f, 2f);
            if (person.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(14802)))
            {
                if (person.Object.Position_state.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(13810)))
                    return false;
                // For this person type the target becomes a strip 5 wide covering y from Height/2
                // to Height, at one third or two thirds of the width depending on the flag. For
                // example, a width of 90 and a height of 120 give x = 30 or x = 60, y = 60, size
                // 5x60.
                if (person.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(26124)))
                    mouthCheckRect = CGRect.Make(person.Object.Width / 3f, person.Object.Height / 2f, 5f, person.Object.Height / 2f);
                else
                    mouthCheckRect = CGRect.Make(person.Object.Width / 3f * 2f, person.Object.Height / 2f, 5f, person.Object.Height / 2f);
            }

            // The food's frame is converted into the person's coordinate space so it can be
            // compared with the mouth box, which is built in person-local units.
            CGRect move = food.FindParentView().ComputeConvertedRect(food.GetFrameRect(), person);
            //return when it doesnt even intersect
            if (!CGRect.IntersectsRect(move, mouthCheckRect))
                return false;

            if (food.Object.Name.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(27930)))
            {
                if (!food.Object.Held || !food.Object.held_by.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(16998)))
                    return false;
                // Biting this named child actually targets the parent view that holds it, so the
                // rest of the method works on the parent.
                food = (ObjectView)food.FindParentView();
            }

            ObjectView portionView = null;
            float portionAmount = 0f;
            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(16998)))
            {
                float amount = food.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(13824));
                if (amount < 1)
                    return false;
                amount--;
                if (amount < 0)
                    amount = 0;
                portionView = food;
                portionAmount = amount;
            }

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27944)))
            {
                var contents = (ObjectList)food.Object.GetObjectsOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(27944));
                if (contents.Count > 0)
                    return false;
            }

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27956)))
            {
                var contents = (ObjectList)food.Object.GetObjectsOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(27974));
                if (contents == null || contents.Count == 0)
                    return false;
                // Biting a container is rate-limited. If the stored value is a ClockSource, a gap
                // of under 3 seconds since its time rejects the bite. The time is rewritten on
                // every pass, and the bite then moves on to the first subview.
                DateTime now = DateTime.UtcNow;
                if (food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986)) is ClockSource)
                {
                    TimeSpan passed = now.Subtract(((ClockSource)food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986))).GetTime());
                    if (passed.TotalSeconds < 3)
                        return false;
                }
                food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986), DateTime.UtcNow);
                // Only the first subview is bitten, so each bite takes one item from the
                // container.
                food = (ObjectView)food.GetSubviews()[0];
            }

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28006)))
            {
                if (food.GetSubviews().Count == 0)
                    return false;
                DateTime now = DateTime.UtcNow;
                if (food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986)) is ClockSource)
                {
                    TimeSpan passed = now.Subtract(((ClockSource)food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986))).GetTime());
                    if (passed.TotalSeconds < 3)
                        return false;
                }
                food.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(27986), DateTime.UtcNow);
                food = (ObjectView)food.GetSubviews()[0];
            }

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28020)))
            {
                // This holder only yields its inner object while nearly still, with a speed of at
                // most 30.
                if (food.Object.MovingSpeed() > 30)
                    return false;
                var inner = food.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(10824));
                if (inner == null)
                    return false;
                food = food.FindObjectView(inner);
            }

            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28038)))
            {
                var holderView = (ObjectView)food.FindParentView();
                var holderContents = (ObjectList)holderView.Object.GetObjectsOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(27944));
                // Only the first item in the holder's list may be eaten, which keeps the eating
                // order fixed.
                var first = (DHObject)holderContents.FirstObject();
                if (first != food.Object)
                    return false;
            }

            // A person who is still playing a sound, for example the previous bite, can't start
            // another bite.
            if (person.SoundPlaying)
                return false;

            if (!food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(16998)))
            {
                if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(24322)))
                {
                    // Objects of this type are consumed in one go by clearing State; they never
                    // reach the bite-counter logic.
                    food.Object.State = "";
                }
                else
                {
                    // This value is the number of bites that finishes the food, and 0 defaults to
                    // 3.
                    int state = (int)food.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(22608));
                    if (state == 0)
                        state = 3;

                    // State is treated as a five-character prefix, one bite digit, then a
                    // remainder. When the digit equals the limit, the food is finished. For
                    // example, with a limit of 3, a State of prefix+"3..." matches.
                    if (food.Object.State.Length > 5 && food.Object.State.Substring(0, 6).IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(22972) + state))
                    {
                        if (food.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(28068)))
                            return false;
                        if (portionView != null)
                            portionView.Object.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(13824), portionAmount);

                        person.ChangeSound(food.Object.SoundFile);
                        person.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28110), true);
                        person.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10746), true);
                        person.PlaySound();

                        // The food is only kept and reset, rather than destroyed, when both its
                        // own flag and the app-wide setting are true.
                        bool keepFood = AppHelper.GetBool(RedK47D6Q0EhlUjlpLq.ReadResourceString(6406));
                        if (food.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)) != null)
                            food.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)).NeedsFetcherUpdate = true;

                        if (food.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(28148)) && keepFood)
                        {
                            food.Reset();
                        }
                        else
                        {
                            // Before the food is destroyed, a holder of this type has its flag
                            // cleared, the food is detached from the game clock so it stops
                            // ticking, and it is moved off to (500, 0).
                            if (food.Object.Held && food.Object.Held_by.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28020)))
                                food.Object.Held_by.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28184), false);
                            GameClock.GetInstance().Detach(food);
                            food.SetLogicalPosition(new CCPoint(500f, 0f));
                            food.Destroy();
                        }

                        // Hunger is updated from the eaten object as the last step, and true is
                        // returned without running the normal bite path below.
                        person.Object.UpdateHunger(food.Object);
                        return true;
                    }

                    // Foods with this flag keep their State unchanged on partial bites and only
                    // replay the sound and image.
                    if (!food.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(28202)))
                    {
                        if (food.Object.State.Length > 5 && food.Object.State.Substring(0, 5).IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(22972)))
                        {
                            // The bite digit at index 5 is incremented in place. For example,
                            // prefix+"1rest" becomes prefix+"2rest". A State without the prefix
                            // gets a different resource prefix added in front instead, which
                            // starts the counting.
                            int eatenBits = int.Parse(food.Object.State.Substring(5, 1));
                            eatenBits++;
                            food.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(22972) + eatenBits + food.Object.State.Substring(6);
                        }
                        else
                        {
                            food.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(22636) + food.Object.State;
                        }
                    }
                }
            }

            if (portionView != null)
                portionView.Object.ValueValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(13824), portionAmount);
            // The image is refreshed after State changes so the sprite shows the new bite stage.
            food.UpdateImage();
            if (food.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28230)))
            {
                // Which sound this type plays depends on whether its updated State contains the
                // marker string.
                if (food.Object.State.Contains(RedK47D6Q0EhlUjlpLq.ReadResourceString(28242)))
                    food.ChangeSound(RedK47D6Q0EhlUjlpLq.ReadResourceString(28254));
                else
                    food.ChangeSound(RedK47D6Q0EhlUjlpLq.ReadResourceString(19152));
            }

            person.ChangeSound(food.Object.SoundFile);
            person.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28110), true);
            person.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(10746), true);
            person.PlaySound();

            // A holder of this type is marked as needing a fetcher update so it can react to the
            // changed contents.
            if (food.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)) != null)
            {
                food.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)).NeedsFetcherUpdate = true;
            }

            person.Object.UpdateHunger(food.Object);
            return true;
        }
        public static bool Pour_into_cup(ObjectView bottle, ObjectView cup)
        {
            // PourState carries the bottle and its computed offset into the animation callbacks.
            var pour = new PourState();
            pour.Target = bottle;

            // A cup holding more than 98 is treated as full and refuses more.
            if (cup.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(13824)) > 98f)
                return false;

            // A bottle held by anything other than this holder type can't pour.
            if (pour.Target.Object.Held && !pour.Target.Object.Held_by.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
                return false;

            //battle out the point it shoudl drink from
            pour.Offset = cup.ConvertPointFrom(new CCPoint(pour.Target.Object.Width / 2f, 5f), pour.Target);

            // A loose bottle whose pour point (its horizontal centre, 5 units up) converts to a
            // negative x in cup space is not over the cup, so the pour is rejected.
            if (!pour.Target.Object.Held && pour.Offset.X < 0f)
                return false;

            // Setup only happens on the first call of a pour: the sway animation, the pouring
            // flag, the cup's background sound, and storing the cup in the bottle's temp slot.
            // Repeated calls while the pour continues only run the fill animation below.
            if (!pour.Target.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(12184)))
            {
                ViewSprite.RunAnimation(0.2, new Action(pour.Sway));
                pour.Target.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(12184), true);
                cup.PlayBackgroundSound(RedK47D6Q0EhlUjlpLq.ReadResourceString(28274));
                pour.Target.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(24322), cup);
            }

            Animations.Ic_slurpee_fillFrom(cup, pour.Target);

            return true;
        }
        public static void Pour_into_cup_stop(ObjectView bottle)
        {
            var clearStep = new ClearAngleStep();
            clearStep.Target = bottle;
            // Clearing the flag lets the next Pour_into_cup call start a fresh sway and sound. The
            // cup stored at pour start is then used to stop its sound.
            clearStep.Target.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(12184), false);
            ViewSprite.RunAnimation(0.2, new Action(clearStep.Apply));
            ObjectView drinkSlot = (ObjectView)clearStep.Target.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(24322));
            if (drinkSlot != null)
                drinkSlot.StopBackgroundSound();
        }
        #region Pet Interactions
        public static bool Pour_dogfood_to_bowl(ObjectView milk, ObjectView bowl)
        {
            // The bowl's sound and string value are only changed when the underlying pour was
            // accepted.
            if (Pour_into_cup(milk, bowl))
            {
                bowl.ChangeSound(RedK47D6Q0EhlUjlpLq.ReadResourceString(28294));
                bowl.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(25766), RedK47D6Q0EhlUjlpLq.ReadResourceString(26254));
                return true;
            }
            return false;
        }
        #endregion
    }
}
