/*
 * Handles contact between pairs of room objects: a pencil on a book, a person on a yellow or tube
 * slide, something laid on a hat, a mop in a bucket and a mop on a footprint. Each handler first
 * checks position or state and returns early when the pair does not qualify. It then changes the
 * views' pose, draw order, sound or stored values directly. The slide handlers hand the ride to
 * animation actions whose callbacks run after the method has returned. The hover handlers and
 * their stop handlers share one rule: a disabled touch flag marks a person who is already riding a
 * slide.
 */
using System;
using App.Sync;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    internal partial class Interactions
    {
        public static bool Scribble(ObjectView book, ObjectView pencil)
        {
            // Running total read from and written back to the book's "Talking" value, so it
            // carries over between calls.
            float talking_counter = 0f;
            CCPoint point;
            // Only three book types accept scribbling; two of the type names come from resource
            // strings.
            if (!(book.Object.IsType("book_paper_34mm_165")
                || book.Object.IsType(StringResources.ReadResourceString(30286))
                || book.Object.IsType(StringResources.ReadResourceString(30300))))
                return false;
            // The paper book also has to be in one of three position states, which are read from
            // resources.
            if (book.Object.IsType("book_paper_34mm_165"))
            {
                if (!(book.Object.Position_state.IsEqualToString(StringResources.ReadResourceString(21498))
                    || book.Object.Position_state.IsEqualToString(StringResources.ReadResourceString(21530))
                    || book.Object.Position_state.IsEqualToString(StringResources.ReadResourceString(21510))))
                    return false;
            }
            // The pencil's tip, two units below its top edge in pencil coordinates, is moved into
            // the book's space and must fall inside the book's content bounds.
            point = new CCPoint(0, pencil.Object.Height - 2);
            point = book.ConvertPointFrom(point, pencil);
            if (!CGRect.ContainsPoint(book.GetContentBounds(), point))
                return false;
            talking_counter = book.Object.Value("Talking");
            // Each qualifying call adds 0.3. Starting from 0, the total first passes 5 after about
            // 17 calls, which starts the sound, and passes 100 after about 334 calls.
            talking_counter += 0.3f;
            if (talking_counter > 100)
            {
                // Going over 100 resets the count. On that same call the stored value is 0, so no
                // sound plays, and roughly 17 more calls pass before it plays again.
                talking_counter = 0;
                if (book.Object.IsType("book_paper_34mm_165"))
                {
                    pencil.StopSound();
                    pencil.RoomView.GetOrCreateEffect("markerCounter", false);
                }
            }
            book.Object.ValueValue("Talking", talking_counter);
            if (talking_counter > 5)
                pencil.PlaySound();
            return true;
        }
        /// <summary>
        /// Called when scribbling ends; it only stops the pencil's sound.
        /// </summary>
        public static void Scribble_stop(ObjectView pencil)
        {
            pencil.StopSound();
        }

        public static bool Yellow_slide_hover(ObjectView person, ObjectView slide)
        {
            // A held person is never posed. The X and Y checks form a box of ±25 by ±45 around the
            // slide's position.
            if (person.Object.Held)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().X - person.GetLogicalPosition().X) > 25)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().Y - person.GetLogicalPosition().Y) > 45)
                return false;

            person.Object.Position_state = "up";
            person.UpdateImage();
            person.SetUniformBaseScale(0.8f);
            person.Presenter.Index = 19800;
            person.SetRotationAngle(-35f);
            // The height follows the slide's slope. A person 15 units right of the slide gets Y =
            // 225 + 15/1.5 = 235.
            person.SetLogicalPosition(new CCPoint(person.GetLogicalPosition().X, 225 + ((person.GetLogicalPosition().X - slide.GetLogicalPosition().X) / 1.5f)));
            return true;
        }
        public static bool Yellow_slide_hover_stop(ObjectView person)
        {
            // A disabled touch flag means Yellow_slide or Tube_slide has taken the person, so
            // their pose is left alone.
            if (!person.GetTouchEnabled())
                return true;
            person.Object.Position_state = "";
            person.UpdateImage();
            person.Presenter.Index = 200000;
            person.SetRotationAngle(0f);
            return true;
        }

        /// <summary>
        /// A person qualifies only with a non-null Animator_method, a false "visible" flag, and the
        /// same ±25/±45 box used by the hover check.
        /// </summary>
        public static bool Yellow_slide(ObjectView person, ObjectView slide)
        {
            var slideAction = new SpawnRoomViewAction();
            slideAction.RoomHostView = person;
            if (slideAction.RoomHostView.Object.Animator_method == null)
                return false;
            if (slideAction.RoomHostView.Object.Bool("visible"))
                return false;

            if (Math.Abs(slide.GetLogicalPosition().X - slideAction.RoomHostView.GetLogicalPosition().X) > 25)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().Y - slideAction.RoomHostView.GetLogicalPosition().Y) > 45)
                return false;

            slideAction.RoomHostView.Object.StartMoving();
            slideAction.RoomHostView.ClearRotationState();
            // Touch stays disabled during the ride, and the hover stop handlers rely on that to
            // skip their reset.
            slideAction.RoomHostView.SetTouchEnabled(false);
            slideAction.RoomHostView.Object.Position_state = "up";
            slideAction.RoomHostView.UpdateImage();
            // The cast applies before the multiplication, so a surface elevation of 2.7 gives an
            // index of 2 × 200 = 400.
            slideAction.RoomHostView.Presenter.Index = (int)slide.Object.SurfaceElevation * 200;
            slide.PlaySound();
            slideAction.RoomHostView.SetRotationAngle(-35f);
            slideAction.RoomHostView.SetUniformBaseScale(0.8f);

            // A hat is set upright and then turned by RotateNearlyFull with ease-out. Anything
            // else goes through ResetRotation on a linear curve.
            if (slideAction.RoomHostView.Object.IsType("hat"))
            {
                slideAction.RoomHostView.SetRotationAngle(0f);
                ViewSprite.RunAnimationCore(1.4, 0d, Easing.EaseType.EaseOut, new Action(slideAction.RotateNearlyFull), null);
            }
            else
            {
                ViewSprite.RunAnimationCore(0.7, 0.7, Easing.EaseType.Linear, new Action(slideAction.ResetRotation), null);
            }

            // The view of the cached "hat" object in the same room becomes the spawn target and
            // starts at the origin.
            slideAction.SpawnTarget = slideAction.RoomHostView.RoomView.FindObjectViewByObject(DeviceEnvironment.GetCachedObject2("hat"));
            slideAction.SpawnTarget.SetLogicalPosition(new CCPoint(0, 0));
            // Two animations follow: MoveToOrigin, which calls PlaceRoomView when done, and
            // MoveToCorner, which calls UpdateRoomView when done. Both run after this method
            // returns, which gives false on every path.
            ViewSprite.RunAnimationCore(0.1, 0.7, Easing.EaseType.Linear, new Action(slideAction.MoveToOrigin), new Action<bool>(slideAction.PlaceRoomView));
            ViewSprite.RunAnimationCore(1.4, 0d, (slideAction.RoomHostView.Object.IsType("hat") ? Easing.EaseType.EaseOut : Easing.EaseType.Linear), new Action(slideAction.MoveToCorner), new Action<bool>(slideAction.UpdateRoomView));
            return false;
        }

        public static bool Tube_slide_hover(ObjectView person, ObjectView slide)
        {
            if (person.Object.Held)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().X - person.GetLogicalPosition().X) > 25)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().Y - person.GetLogicalPosition().Y) > 45)
                return false;
            person.Object.Position_state = "up";
            person.UpdateImage();
            person.SetUniformBaseScale(0.8f);
            person.Presenter.Index = 19800;
            person.SetRotationAngle(65f);
            // The tube's line slopes the other way. A person 10 units right of the slide gets Y =
            // 215 - 10/2 = 210.
            person.SetLogicalPosition(new CCPoint(person.GetLogicalPosition().X, 215 - ((person.GetLogicalPosition().X - slide.GetLogicalPosition().X) / 2)));
            return true;
        }
        public static bool Tube_slide_hover_stop(ObjectView person)
        {

            if (!person.GetTouchEnabled())
                return true;

            person.Object.Position_state = "";
            person.UpdateImage();
            person.Presenter.Index = 200000;
            person.SetRotationAngle(0f);

            if (!person.Object.Held)
            {
                // A person who is not held is also dropped back to Y = 160.
                person.SetLogicalPosition(new CCPoint(person.GetLogicalPosition().X, 160));
            }
            return true;
        }

        public static bool Tube_slide(ObjectView person, ObjectView slide)
        {

            // The preconditions match Yellow_slide; the state needed for the ride is kept on this
            // action object.
            PopupSequenceAction popupAction = new PopupSequenceAction();

            popupAction.PopupView = person;
            if (popupAction.PopupView.Object.Animator_method == null)
                return false;
            if (popupAction.PopupView.Object.Bool("visible"))
                return false;

            if (Math.Abs(slide.GetLogicalPosition().X - popupAction.PopupView.GetLogicalPosition().X) > 25)
                return false;
            if (Math.Abs(slide.GetLogicalPosition().Y - popupAction.PopupView.GetLogicalPosition().Y) > 45)
                return false;

            popupAction.PopupView.Object.StartMoving();
 
            popupAction.PopupView.SetTouchEnabled(false);

            popupAction.PopupView.Object.Position_state = "up";
            popupAction.PopupView.ClearRotationState();
            popupAction.PopupView.UpdateImage();
            slide.PlaySound();
            popupAction.PopupView.Presenter.Index = 19800;
            popupAction.PopupView.SetRotationAngle(65f);
            popupAction.PopupView.SetUniformBaseScale(0.8f);
            // The person is put on the tube's line right away. MoveToStart then animates with
            // ease-out, and ShowPopup runs as its completion.
            popupAction.PopupView.SetLogicalPosition(new CCPoint(popupAction.PopupView.GetLogicalPosition().X, 215 - (popupAction.PopupView.GetLogicalPosition().X - slide.GetLogicalPosition().X) / 2));

            ViewSprite.RunAnimationCore(0.7, 0d, Easing.EaseType.EaseOut, new Action(popupAction.MoveToStart), new Action<bool>(popupAction.ShowPopup));

            return false;
        }

        public static bool Hold_hat(ObjectView subject, ObjectView Object)
        {
            // If anything already lies on the hat, the first subview is dropped, placed at the
            // hat's position and put down, which clears space for the new object.
            var objectsOn = Object.Object.GetObjectsOn("lie_down") as Collections2.ObjectList;
            if (objectsOn != null && objectsOn.Count > 0)
            {
                ObjectView subObjectView = Object.GetSubviews()[0] as ObjectView;
                Object.Drop(subObjectView);
                subObjectView.SetLogicalPosition(Object.GetLogicalPosition());
                subObjectView.PutDown();
            }
            Object.Hold(subject, "lie_down");
            // The new object is centred on the hat. A 40 × 30 hat gives a center of (20, 15).
            subject.Object.Center = new CCPoint(Object.Object.Width / 2, Object.Object.Height / 2);
            subject.UpdatePosition();
            return true;
        }

        public static bool Hold_mop(ObjectView mop, ObjectView bucket)
        {
            // The point 15 units in and 20 units below the top of the mop has to land inside the
            // bucket's content bounds.
            var mopPoint = new CCPoint(15, mop.Object.Height - 20);
            var bucketPoint = bucket.ConvertPointFrom(mopPoint, mop);
            if (!CGRect.ContainsPoint(bucket.GetContentBounds(), bucketPoint))
                return false;
            bucket.Hold(mop, "in_hand");
            // A successful hold also makes sure the room has a "stallsCount" effect.
            bucket.RoomView.GetOrCreateEffect("stallsCount", false);
            return true;
        }

        public static bool Clean_footprint(ObjectView footprint, ObjectView mop)
        {
            // The mop's contact point is the middle of its width, 10 units below its top edge.
            var mopPoint = footprint.ConvertPointFrom(new CCPoint(mop.Object.Width / 2, mop.Object.Height - 10f), mop);
            // A miss returns true without changing anything, the same as a hit.
            if (!CGRect.ContainsPoint(footprint.GetContentBounds(), mopPoint))
                return true;
            // Each hit lowers opacity by 0.01 and stores it as "value". From full opacity, the
            // footprint goes below 0.02 and is destroyed after about 99 hits.
            footprint.SetNormalizedOpacity(footprint.GetNormalizedOpacity() - 0.01f);
            footprint.Object.ValueValue("value", (double)footprint.GetNormalizedOpacity());
            if (footprint.GetNormalizedOpacity() < 0.02)
                footprint.Destroy();
            return true;
        }

        /// <summary>
        /// Returns false without touching the spray.
        /// </summary>
        public static bool Spray_clean_stop(ObjectView spray)
        {
            return false;
        }
    }
}
