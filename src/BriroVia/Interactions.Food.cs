/*
 * Handles food interactions between pairs of object views. These include taking noodles from a box
 * with chopsticks, spearing food with a fork, eating what a utensil holds, and putting utensils on
 * surfaces. Most handlers first check speed, movement or state, then test whether a tip point on
 * the utensil falls inside the target's content bounds. The outcome is returned as a bool. Noodle
 * pickup builds a new room object and view and puts them in the chopsticks' chopsticks_stick slot,
 * where Chopsticks_eat later finds the item.
 */
using System;
using System.Collections.Generic;
using ValuesHere;
using static ValuesHere.StringsUsed;
using Android;
using ExtensionMethods;
using Storage;

namespace BriroVia
{
    partial class Interactions
    {
        /// <summary>
        /// Shared static table that maps string keys to two-view interaction functions.
        /// </summary>
        public static Dictionary<String, Func<ObjectView,ObjectView,bool>> DelegateCache = new Dictionary<String, Func<ObjectView, ObjectView, bool>>();

        public static bool Stick_noodles(ObjectView box, ObjectView chopsticks)
        {

            // A utensil moving faster than 80 does not pick anything up.
            if (chopsticks.Object.MovingSpeed() > 80)
                return false;

            if (chopsticks.GetSubviews().Count > 0)
                return false;

            // Closed, empty or open boxes give nothing, and the chopsticks must point with a
            // positive Vector_y.
            if (box.Object.State.IsEqualToString(box_empty)
            || box.Object.State.IsEqualToString(box_open)
            || (chopsticks.Object.Vector_y <= 0))
                return false;

            var msg = new PropertyBag(10);
            CocosSharp.CCPoint boxPoint = new CocosSharp.CCPoint(0, 5);
            // The chopsticks' point (0,5) is mapped into box coordinates to hit-test against the
            // box.
            CocosSharp.CCPoint tip = box.ConvertPointFrom(boxPoint, chopsticks);
            if (CGRect.ContainsPoint(box.GetContentBounds(), tip))
            {
                msg.SetObjectForKey(noodles_item, box_item);
                msg.SetObjectForKey(noodles_image, item_image);
                msg.SetObjectForKey(food_type, item_type);
                msg.SetObjectForKey(noodles_sound, item_tried);
                msg.SetValueForKey(true, boxes);
                msg.SetValueForKey(true, Noodles_eaten);
                msg.SetValueForKey(true, boxes_eaten);
                msg.SetValueForKey(true, edible);
                msg.SetValueForKey(-10, weight);
                msg.SetValueForKey(-10, "faith");
                DHObject noodles1 = new DHObject(msg, chopsticks.Object.Room);
                noodles1.State = has_noodles;
                // The object joins the room before its view is created and held.
                chopsticks.Object.Room.AddObject(noodles1);
                noodles1.StringValue(noodles, box.Object.String(noodles));
                ObjectView noodles1View = new ObjectView(noodles1);
                chopsticks.RoomView.AddObjectView(noodles1View);
                noodles1View.SetLogicalPosition(chopsticks.RoomView.ConvertPointFrom(new CocosSharp.CCPoint(8f, chopsticks.Object.Height - 4f), chopsticks));
                chopsticks.Hold(noodles1View, chopsticks_stick);
                chopsticks.UpdateImage();
                noodles1View.UpdatePosition();
                box.RoomView.GetOrCreateEffect(box.Object.String(noodle_setting), false);
                // The count is read from the single character at index 5, so State must have at
                // least six characters with a digit there. For example, '2' becomes noodle_tipped
                // + "3" + the text after index 5.
                box.Object.State = noodle_tipped + Convert.ToString(int.Parse(box.Object.State.Substring(5, 1)) + 1) + box.Object.State.Substring(6);
                box.UpdateImage();
                return true;
            }
            return false;
        }
        public static bool Stick_sushi(ObjectView food, ObjectView fork)
        {
            if (fork.Object.MovingSpeed() > 80)
                return false;

            if (!fork.Object.Moving)
                return false;

            // Refuses when something already sits in the fork's chopsticks_stick slot.
            if (((Collections2.ObjectList)fork.Object.GetObjectsOn(chopsticks_stick)).Count > 0)
                return false;

            if (!food.GetTouchEnabled())
                return false;
            CocosSharp.CCPoint foodPoint = new CocosSharp.CCPoint(5, 5);
            CocosSharp.CCPoint tip = food.ConvertPointFrom(foodPoint, fork);
            if (CGRect.ContainsPoint(food.GetContentBounds(), tip))
            {
                // The food is released from any current holder before the fork takes it.
                if (food.Object.IsHeld)
                    food.Object.Held_by.Drop(food.Object);
                fork.Hold(food, chopsticks_stick);
            }
            // Returns false whether or not the food was taken.
            return false;
        }
        public static bool Chopsticks_eat(ObjectView person, ObjectView chopsticks)
        {
            DHObject fry = chopsticks.Object.GetObjectOn(chopsticks_stick);
            if (fry == null)
                return false;
            // Eating is delegated to Eat, using the view of the item on the chopsticks.
            return Eat(person, chopsticks.FindObjectView(fry));
        }
        public static bool Cutlery_surface_test(DHObject thing, DHObject surface)
        {
            // The surface argument is not consulted; only the thing's type decides.
            if (thing.IsType(chopsticks_stick))
                return true;
            return false;
        }
        public static bool Cutlery_surface(ObjectView thing, ObjectView surface)
        {
            if (!thing.Object.IsType(chopsticks_stick))
                return false;
            return Surface(thing, surface);
        }
    }
}
