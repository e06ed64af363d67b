/*
 * Animation callbacks for the burger screens scene. Burgerscreens cross-fades a random new pose
 * into each of four slots and uses per-slot "OSOBA" flags on the screen object so a slot is not
 * restarted while it is already running. The nested classes are small state holders: their fields
 * are filled in first, and then their methods are passed to ViewSprite.RunAnimationCore as the
 * animated step or the completion callback. The common pattern is a step that sets the end state
 * (position, opacity, scale or rotation) and a completion that removes the view or starts the next
 * step. SortKeys keeps shared delegates that are created once and reused.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AppUtilities;
using App.Sync;
using Effects2;
using Levels;
using CocosSharp;

// ANIMATIONS
namespace BriroVia
{
    partial class Animations
    {
        private static Dictionary<string, Action<ObjectView>> DelegateCache = new Dictionary<string, Action<ObjectView>>();

        /// <summary>
        /// Clears the OSOBA1..OSOBA4 flags so the next Burgerscreens call will start an animation
        /// in all four slots.
        /// </summary>
        public static void Init_burgerscreens(ObjectView screen)
        {
            for (int i = 1; i < 5; i++)
            {
                screen.Object.BoolValue("OSOBA" + i.ToString(), false);
            }
        }
        
        public static void Burgerscreens(ObjectView screen)
        {
            ScreenHolder holder = new ScreenHolder();
            holder.View = screen;
            // Handles slots 1 to 4. A slot whose OSOBA flag is still true is skipped, so calling
            // this repeatedly only restarts slots whose flag has been cleared again.
            for (int i = 1; i < 5; i++)
            {
                if (holder.View.Object.Bool("OSOBA" + i.ToString()))
                    continue;
                OpacityHolderAction fade = new OpacityHolderAction();
                fade.Holder = holder;
                // The flag is set before the target lookup, so a slot that fails the lookup below
                // stays flagged and is skipped on later calls.
                fade.Holder.View.Object.BoolValue("OSOBA" + i.ToString(), true);
                int osobaid = (int)fade.Holder.View.Object.Value("POZIRALA" + i.ToString());
                int novaid;
                // Draws until the new pose differs from the current one. For example, if osobaid
                // is 3 and the draw leaves remainder 2, novaid becomes 3 and is rejected;
                // remainder 0 gives 1 and is kept.
                do
                {
                    novaid = AppHelper.NextRandomValue() % 5 + 1;
                } while (novaid == osobaid);
                ObjectView previous = null;
                fade.Target = null;
                // Hides all five pose views "POZIRALA{i}:{1..5}" and picks out the old pose
                // (previous) and the new pose (Target) among them.
                for (int i2 = 1; i2 < 6; i2++)
                {
                    ObjectView child = fade.Holder.View.RoomView.FindObjectViewByName("POZIRALA" + i.ToString() + ":" + i2.ToString());
                    child.SetNormalizedOpacity(0f);
                    if (i2 == osobaid)
                        previous = child;
                    if (i2 == novaid)
                        fade.Target = child;
                }
                // No view matched novaid, so the failure is logged and this slot is left without
                // an animation.
                if (fade.Target == null)
                {
                    AppHelper.InitLogging(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27358));
                    continue;
                }
                ActionHolder action = new ActionHolder();
                action.OpacityHolder = fade;
                // Stores the new pose as the slot's current one, so the next call avoids picking
                // it again.
                action.OpacityHolder.Holder.View.Object.ValueValue("POZIRALA" + i.ToString(), novaid);
                // The old pose is shown fully opaque at index 20000, and the new one sits at 22000
                // above it, so the fade-in covers the old pose. Each index is also written to the
                // object's value.
                if (previous != null)
                {
                    previous.SetNormalizedOpacity(1f);
                    previous.Presenter.Index = 20000;
                    previous.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27350), previous.Presenter.Index);
                }
                action.OpacityHolder.Target.Presenter.Index = 22000;
                action.OpacityHolder.Target.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27350), action.OpacityHolder.Target.Presenter.Index);
                action.OpacityHolder.Target.SetUniformBaseScale(0.5f);
                action.PropertyKey = "OSOBA" + i.ToString();
                // The second argument is NextRandomValue() % 7 + 4, which is 4..10 for
                // non-negative draws, so the four slots do not all run in step.
                ViewSprite.RunAnimationCore(1.5, AppHelper.NextRandomValue() % 7 + 4, Easing.EaseType.EaseIn, action.OpacityHolder.FadeIn, action.Apply);
            }
        }

        private sealed class ActorState
        {
            public ObjectView Screen;
            public Room2 Item;
            public ObjectView Button;

            /// <summary>
            /// If the touch is local, this places a tile for Item, using a number read from the
            /// screen object, and returns without touching Button. Otherwise it restores Button to
            /// full opacity when Button is set.
            /// </summary>
            internal void OnTouchFinished(bool f)
            {
                if (Screen.MPCisLocalTouch)
                {
                    DeviceEnvironment.Options.PlaceTileAt(Item, (int)Screen.Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27792)), false);
                    return;
                }
                if (Button != null)
                    Button.SetNormalizedOpacity(1f);
            }
        }

        private sealed class ButtonFadeStep
        {
            public ObjectView Target;
            public ActorState Touch;

            /// <summary>
            /// Cross-fade step that shows Target and hides the touched screen. Touch must be set
            /// before this runs.
            /// </summary>
            internal void FadeIn()
            {
                Target.SetNormalizedOpacity(1f);
                Touch.Screen.SetNormalizedOpacity(0f);
            }
        }

        [System.Serializable]
        private sealed class SortKeys
        {
            /// <summary>
            /// Static delegate slots, filled lazily with the ?? assignment pattern so each is
            /// allocated once and shared. The Ignore* methods do nothing, and each GameKey* returns
            /// the "game" value of a DHObject as an object.
            /// </summary>
            public static System.Action OnPlain;
            public static Action<bool> OnFinishedCached;
            public static Action<bool> OnFinishedBool;
            public static System.Func<DHObject, object> GameKeySelector1;
            public static System.Func<DHObject, object> GameKeySelector2;
            public static Action<bool> OnFinished3;
            public static Action<bool> OnFinished4;
            public static System.Func<DHObject, object> GameKeySelector3;
            public static System.Func<DHObject, object> GameKeySelector4;
            public static System.Func<DHObject, object> GameKeySelector5;
            public static System.Func<DHObject, object> GameKeySelector6;
            public static System.Func<DHObject, object> GameKeySelector7;
            public static Action<bool> OnFinished5;
            public static System.Func<DHObject, object> GameKeySelector8;
            public static System.Func<DHObject, object> GameKeySelector9;
            public static readonly SortKeys Shared = new SortKeys();

            internal void Ignore() { }
            internal void IgnoreFinished(bool f) { }
            internal void IgnoreFinished2(bool f3) { }
            internal object GameKey1(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey2(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal void IgnoreFinished3(bool finished2) { }
            internal void IgnoreFinished4(bool f) { }
            internal object GameKey3(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey4(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey5(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey6(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey7(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal void IgnoreFinished5(bool f2) { }
            internal object GameKey8(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
            internal object GameKey9(DHObject a) {
                return a.ObjectValue("game").ToObject();
            }
        }

        private sealed class GravityContext
        {
            public ObjectView Target;
            public DHObject Sprite;

            /// <summary>
            /// Places the view half its sprite width past the room's right edge and keeps Y. For
            /// example, a room width of 1024 and a sprite width of 100 give x = 1074, which is
            /// fully off-screen.
            /// </summary>
            internal void MoveOffRight()
            {
                Target.SetLogicalPosition(new CCPoint(Sprite.Room.GetWidth() + Sprite.Width / 2f, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            /// <summary>
            /// The completion flag is ignored; the view is removed either way.
            /// </summary>
            internal void RemoveRight(bool f)
            {
                Target.RemoveFromSuperview();
            }

            internal void MoveOffLeft()
            {
                // Mirror of MoveOffRight: x = -Width/2 puts the sprite's right edge at the left
                // border.
                Target.SetLogicalPosition(new CCPoint(-Sprite.Width / 2f, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void RemoveLeft(bool f)
            {
                Target.RemoveFromSuperview();
            }
        }

        private sealed class CarState
        {
            public ObjectView Target;

            internal void Drive()
            {
                // Moves the view 15 units per unit of the object's Vector_x while fading it out.
                // For example, Vector_x = -2 shifts it 30 to the left. Drive2 does the same thing.
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove(bool f)
            {
                Target.RemoveFromSuperview();
            }

            internal void Drive2()
            {
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove2(bool f)
            {
                Target.RemoveFromSuperview();
            }
        }

        /// <summary>
        /// Same steps as CarState: drive sideways by 15 * Vector_x, fade out, then remove.
        /// </summary>
        private sealed class AnimationContext
        {
            public ObjectView Target;

            internal void Drive()
            {
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove(bool f)
            {
                Target.RemoveFromSuperview();
            }

            internal void Drive2()
            {
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove2(bool f)
            {
                Target.RemoveFromSuperview();
            }
        }

        private sealed class VehicleState
        {
            public ObjectView Target;

            internal void Drive()
            {
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove(bool f)
            {
                // Removes the room effect named by this resource string before removing the view
                // itself. Remove2 does the same.
                Target.RoomView.RemoveEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15554));
                Target.RemoveFromSuperview();
            }

            internal void Drive2()
            {
                Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 15f * Target.Object.Vector_x, Target.GetLogicalPosition().Y));
                Target.SetNormalizedOpacity(0f);
            }

            internal void Remove2(bool f)
            {
                Target.RoomView.RemoveEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15554));
                Target.RemoveFromSuperview();
            }
        }

        private sealed class AnimationState
        {
            public ObjectView Target;

            /// <summary>
            /// Resets only the vertical scale; ScaleX is left as it is.
            /// </summary>
            internal void ResetScale()
            {
                Target.ScaleY = 1f;
            }
        }

        private sealed class AnimationState2
        {
            public ViewSprite Touch;

            internal void Show()
            {
                Touch.SetNormalizedOpacity(1f);
            }
        }

        private sealed class AlarmState
        {
            public ObjectView Target;

            internal void Shake()
            {
                // The repeat count is set through a static ViewSprite call before the rotation, so
                // it applies to the shake animation being built, which swings to -18 degrees.
                ViewSprite.SetRepeatCount(40u);
                Target.SetRotationAngle(-18f);
            }

            internal void OnShakeFinished(bool finished)
            {
                // After the shake, a 0.1 ease-out step brings the rotation back to 0. The
                // completion is the cached no-op delegate, which is created on first use and then
                // reused.
                ViewSprite.RunAnimationCore(0.1, 0.1, Easing.EaseType.EaseOut, ResetRotation, SortKeys.OnFinishedCached ?? (SortKeys.OnFinishedCached = SortKeys.Shared.IgnoreFinished));
            }

            internal void ResetRotation()
            {
                Target.SetRotationAngle(0f);
            }
        }

        private sealed class BubblepopState
        {
            public ObjectView Target;

            /// <summary>
            /// Grows the bubble to 1.6x scale at half opacity. OnPopFinished then destroys it
            /// whatever the completion flag says.
            /// </summary>
            internal void Pop()
            {
                Target.SetUniformBaseScale(1.6f);
                Target.SetNormalizedOpacity(0.5f);
            }

            internal void OnPopFinished(bool finished)
            {
                Target.Destroy();
            }
        }

        private sealed class Reposition
        {
            public ObjectView Primary;
            public DHObject PrimaryAnchor;
            public ObjectView Secondary;
            public DHObject SecondaryAnchor;
            public ObjectView Tertiary;
            public DHObject TertiaryAnchor;

            /// <summary>
            /// Snaps each view to its anchor's center. Primary and Secondary are optional, but
            /// Tertiary and TertiaryAnchor are used without a null check and must be set, and each
            /// anchor must be set whenever its view is.
            /// </summary>
            internal void Apply()
            {
                if (Primary != null)
                    Primary.SetLogicalPosition(PrimaryAnchor.Center);
                if (Secondary != null)
                    Secondary.SetLogicalPosition(SecondaryAnchor.Center);
                Tertiary.SetLogicalPosition(TertiaryAnchor.Center);
            }
        }

        private sealed partial class AnimationState3
        {
            public ObjectView First;
            public ObjectView Repeated;
            public DHObject RepeatedAnchor;
            public ObjectView Last;

            /// <summary>
            /// Moves First to (26, -5) and Last to (34, -5), tilts both 5 degrees, and centers
            /// Repeated on its anchor. First and Last are optional; Repeated and RepeatedAnchor are
            /// required.
            /// </summary>
            internal void RunBounce()
            {
                if (First != null)
                {
                    First.SetLogicalPosition(new CCPoint(26f, -5f));
                    First.SetRotationAngle(5f);
                }
                Repeated.SetLogicalPosition(RepeatedAnchor.Center);
                if (Last != null)
                {
                    Last.SetLogicalPosition(new CCPoint(34f, -5f));
                    Last.SetRotationAngle(5f);
                }
            }

            internal void OnBounceComplete(bool f)
            {
                // Chains a second 0.1 linear step with CenterViews as the animation and Run as the
                // completion, so the bounce continues after each pass.
                ViewSprite.RunAnimationCore(0.1, 0d, Easing.EaseType.Linear, CenterViews, Run);
            }
        }
    }
}
