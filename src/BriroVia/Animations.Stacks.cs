/*
 * Keeps stacks of identical objects topped up and switches a stage's backdrop. Take_pencil and
 * Take_syringe act when an item is lifted from its container. They mark it as moving, refill the
 * container through Init_pencil_box, then remove the room's same-named objects, lowest ObjectId
 * first, until at most 10 or 7 remain. The Ic_init_* methods and Init_pencil_box hide the first
 * object on the holder as a template and copy it until a fixed count is reached.
 * Init_stage_backdrop and Change_backdrop use a "backdrop" value from 0 to 4 to pick which of four
 * backdrop views is raised, and Lightswitch_init sets a tint overlay from the "on" flag.
 */
using System.Linq;
using CocosSharp;
using System;
using ExtensionMethods;
using Effects2;

namespace BriroVia
{
    internal partial class Animations
    {
        public static void Take_pencil(ObjectView pencil)
        {
            // Runs only while the pencil is still held, so its parent view is the container;
            // anything other than an "ic_cup" parent ends the call.
            if (pencil.Object.Held)
            {
                var cup = (ObjectView)pencil.FindParentView();

                if (cup == null || !cup.Object.Name.IsEqualToString ("ic_cup"))
                    return;

                pencil.Object.StartMoving();
                pencil.Object.ObjectValue ("last_history_time", DateTime.UtcNow);

                // Refills the cup to 20 entries first, so lifting a pencil leaves a replacement in
                // the cup.
                Init_pencil_box ((ObjectView)pencil.FindParentView());

                // Ordered by ObjectId and trimmed from index 0, so the lowest ids go first; for
                // example, 13 matches lose their three lowest ids and keep 10.
                var holders = pencil.RoomView.Target
                    .FindAllByName (pencil.Object.Name)
                    .OrderBy (h => h.ObjectId)
                    .ToList ();

                while (holders.Count > 10)
                {
                    var holder = holders [0];
                    var state = new PencilAnimationState ();

                    state.view = pencil.RoomView.FindObjectViewByObject (holder);

                    // An object with no view is destroyed at once. A viewed one fades for 0.5 s
                    // and DestroyView runs on completion; the state instance carries that view to
                    // both callbacks.
                    if (state.view == null)
                        holder.Destroy ();
                    else
                        ViewSprite.RunAnimationWithCallback (0.5, state.FadeOutAndDestroy, state.DestroyView);

                    // Removing the list entry is what ends the loop, whether the object is
                    // destroyed now or only after its fade.
                    holders.RemoveAt (0);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as Take_pencil, with the container name read from resources, a cap
        /// of 7 and no last_history_time stamp.
        /// </summary>
        public static void Take_syringe(ObjectView pencil)
        {
            if (pencil.Object.Held)
            {
                var cup = (ObjectView)pencil.FindParentView();

                if (!cup.Object.Name.IsEqualToString (Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString (19266)))
                    return;

                pencil.Object.StartMoving();

                Init_pencil_box ((ObjectView)pencil.FindParentView());

                var holders = pencil.RoomView.Target
                    .FindAllByName (pencil.Object.Name)
                    .OrderBy (h => h.ObjectId)
                    .ToList ();

                while (holders.Count > 7)
                {
                    var holder = holders [0];
                    var state = new SyringeAnimationState ();

                    state.view = pencil.RoomView.FindObjectViewByObject (holder);

                    if (state.view == null)
                        holder.Destroy ();
                    else
                        ViewSprite.RunAnimationWithCallback (0.5, state.FadeOutAndDestroy, state.DestroyView);

                    holders.RemoveAt (0);
                }
            }
        }

        public static void Ic_init_cone_stack(ObjectView view)
        {
            // Index 0 must exist. That cone stays on the holder, hidden and untouchable, as the
            // template, and it counts toward the total of 5; with one cone present, four copies
            // are added.
            var cones = view.Object
                .GetObjectsOn ("cone") as Collections2.ObjectList;

            var firstCone = cones [0] as DHObject;
            var firstView = view.FindObjectView (firstCone);

            firstView.SetIsHidden (true);
            firstView.SetTouchEnabled (false);

            for (var i = cones.Count; i < 5; i++)
            {
                var newObject = firstCone.Copy();
                var newView = new ObjectView(newObject);

                view.Hold (newView, "cone");
            }
        }

        public static void Ic_init_cup_stack(ObjectView view)
        {
            var cups = view.Object
                .GetObjectsOn ("ic_cup") as Collections2.ObjectList;
            var firstCup = cups [0] as DHObject;
            var firstView = view.FindObjectView (firstCup);

            firstView.SetIsHidden (true);
            firstView.SetTouchEnabled (false);

            // Only cups that are not moving are counted, so a cup being dragged off is replaced;
            // for example, 10 cups with 2 moving give a count of 8, and two copies are added.
            var count = 0;

            foreach (DHObject cup in cups)
                if (!cup.Moving)
                    count++;

            for (int i = count; i < 10; i++)
            {
                var newObject = firstCup.Copy ();

                newObject.ObjectValue ("last_history_time", DateTime.UtcNow);

                view.Hold (new ObjectView (newObject), "ic_cup");
            }
        }

        public static void Ic_init_straws(ObjectView view)
        {
            var straws = view.Object
                .GetObjectsOn ("ic_straw") as Collections2.ObjectList;
            var straw = straws [0] as DHObject;
            var strawView = view.FindObjectView (straw);

            strawView.SetIsHidden (true);
            strawView.SetTouchEnabled (false);

            for (int i = straws.Count; i < 10; i++)
            {
                var s = straw.Copy ();
                var sView = new ObjectView (s);

                view.Hold (sView, "ic_straw");
                // Each copy is centred in the holder and set to "held" before UpdateImage, so its
                // image matches the held state.
                sView.SetLogicalPosition (new CCPoint (view.Object.Width / 2, view.Object.Height / 2));
                s.Position_state = "held";
                sView.UpdateImage ();
            }
        }

        public static void Init_pencil_box(ObjectView view)
        {
            var pencils = view.Object.GetObjectsOn ("pencil") as Collections2.ObjectList;
            var firstPencil = pencils [0] as DHObject;
            var firstView = view.FindObjectView (firstPencil);

            firstView.SetIsHidden (true);
            firstView.SetTouchEnabled (false);

            // The count includes the hidden template, so a box holding one pencil gets 19 copies,
            // reaching 20.
            for (int i = pencils.Count; i < 20; i++)
            {
                var newObject = firstPencil.Copy ();
                var newView = new ObjectView(newObject);

                view.Hold (newView, "pencil");
                newView.Object.ObjectValue ("last_history_time", DateTime.UtcNow);

                // The centre is written to the object and also to the view's position, so model
                // and view agree.
                newView.Object.Center = new CCPoint(view.Object.Width / 2, view.Object.Height / 2);
                newView.SetLogicalPosition (newView.Object.Center);
                newObject.Position_state = "held";
                newView.UpdateImage ();
            }
        }

        public static void Init_stage_backdrop(ObjectView view)
        {
            // Each backdrop is added to this view and parked at y -100, with x equal to the
            // content width minus half its frame width; for example, 800 and 200 give 700. Only
            // the one whose number matches "backdrop" is raised so its top meets the content's top
            // edge. If any name is missing, the later backdrops are left untouched.
            var backdrop = view.RoomView.FindObjectViewByName ("stage_backdrop");

            if (backdrop == null)
                return;

            view.AddSubview (backdrop);
            view.SetUsesRenderTexture (true);
            backdrop.SetLogicalPosition (new CCPoint (view.GetContentBounds ().Size.Width - backdrop.GetFrameRect ().Size.Width / 2, -100));

            if (view.Object.Value ("backdrop") == 1)
                backdrop.SetLogicalPosition (new CCPoint (backdrop.GetLogicalPosition ().X, CGRect.GetMaxY (view.GetContentBounds ()) - backdrop.Object.Height / 2));

            backdrop = view.RoomView.FindObjectViewByName ("stage_backdrop_coral_closet");

            if (backdrop == null)
                return;

            view.AddSubview (backdrop);
            backdrop.SetLogicalPosition (new CCPoint (view.GetContentBounds ().Size.Width - backdrop.GetFrameRect ().Size.Width / 2, -100));

            if (view.Object.Value ("backdrop") == 2)
                backdrop.SetLogicalPosition (new CCPoint (backdrop.GetLogicalPosition ().X, CGRect.GetMaxY (view.GetContentBounds ()) - backdrop.Object.Height / 2));

            backdrop = view.RoomView.FindObjectViewByName ("stage_backdrop_planet_3");

            if (backdrop == null)
                return;

            view.AddSubview (backdrop);
            backdrop.SetLogicalPosition (new CCPoint (view.GetContentBounds ().Size.Width - backdrop.GetFrameRect ().Size.Width / 2, -100));

            if (view.Object.Value ("backdrop") == 3)
                backdrop.SetLogicalPosition (new CCPoint (backdrop.GetLogicalPosition ().X, CGRect.GetMaxY (view.GetContentBounds ()) - backdrop.Object.Height / 2));

            backdrop = view.RoomView.FindObjectViewByName ("stage_backdrop_high_tech");

            if (backdrop == null)
                return;

            view.AddSubview (backdrop);
            backdrop.SetLogicalPosition (new CCPoint (view.GetContentBounds ().Size.Width - backdrop.GetFrameRect ().Size.Width / 2, -100));

            if (view.Object.Value ("backdrop") == 4)
                backdrop.SetLogicalPosition (new CCPoint (backdrop.GetLogicalPosition ().X, CGRect.GetMaxY (view.GetContentBounds ()) - backdrop.Object.Height / 2));
        }

        public static void Change_backdrop(ObjectView lever)
        {
            // The state object carries the lever, the container and the slot views into the
            // animation callbacks that run after this method returns.
            var state = new BackdropState ();

            state.label = lever;
            state.container = lever.RoomView.FindObjectViewByName ("backdrop");

            var updatedTime = DateTime.UtcNow;
            // Taps less than 2 seconds after the stored tap are ignored. The date is saved only
            // after this check, so ignored taps do not extend the wait.
            var maybeLastDate = lever.Object.ObjectValue ("lever_last_tap_date").ToObject () as DateTime?;

            if (maybeLastDate.HasValue)
            {
                var timeDifference = updatedTime.Subtract (maybeLastDate.Value);

                if (timeDifference.TotalSeconds < 2)
                {
                    return;
                }
            }

            lever.Object.ObjectValue ("lever_last_tap_date", updatedTime);

            // With the anchor at (0,1) and the position moved to the object's top-left corner, the
            // lever stays in place on screen while it animates around that corner.
            lever.Presenter.ApplyAnchor (new CCPoint (0, 1));
            lever.SetLogicalPosition (new CCPoint (lever.Object.Center.X - lever.Object.Width / 2, lever.Object.Center.Y + lever.Object.Height / 2));
            // ShowLabel animates for 0.5 s with linear easing, and StartFade is passed as the
            // completion step.
            ViewSprite.RunAnimationCore (0.5, 0, Easing.EaseType.Linear, state.ShowLabel, state.StartFade);

            lever.PlaySound ();
            state.container.PlaySound ();

            // layoutMode keeps the old stage while the stage advances modulo 5, so 4 wraps to 0.
            // At 0, Init_stage_backdrop raises no backdrop. The new stage is stored back as a
            // double.
            state.stage = (int)state.container.Object.Value ("backdrop");
            state.layoutMode = state.stage;
            state.stage = (state.stage + 1) % 5;
            state.container.Object.ValueValue ("backdrop", (double)state.stage);

            state.slotOne = state.container.RoomView.FindObjectViewByName ("stage_backdrop");
            state.slotTwo = state.container.RoomView.FindObjectViewByName ("stage_backdrop_coral_closet");
            state.slotThree = state.container.RoomView.FindObjectViewByName ("stage_backdrop_planet_3");
            state.slotFour = state.container.RoomView.FindObjectViewByName ("stage_backdrop_high_tech");

            // After 1.9 s of animation, LayoutSlots works with the old and new stage and the four
            // slot views gathered above.
            ViewSprite.RunAnimation (1.9, state.LayoutSlots);
        }

        public static void Lightswitch_init(ObjectView objectView)
        {
            var front = objectView.RoomView.FindObjectViewByName ("stage_backdrop_tint");

            if (front == null)
                return;

            // The tint starts fully opaque and is cleared only when the switch's "on" flag is set.
            front.SetNormalizedOpacity (1);

            if (objectView.Object.Bool ("on"))
                front.SetNormalizedOpacity (0);
        }
    }
}
