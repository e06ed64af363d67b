/*
 * Helper objects whose fields hold the views, game objects and particle emitters an animation
 * needs, and whose methods are passed to ViewSprite.RunAnimationCore as callbacks. Parameterless
 * methods set a target pose, angle, opacity or emitter scale. Methods taking a bool are the
 * follow-up callbacks: they clear flags, stop emitters or start the next RunAnimationCore call,
 * which is how multi-step sequences such as the doorbell wobble and the smoke sequences are
 * chained. Fader objects keep a reference to the state object that created them so later steps can
 * reach its view and emitter. Every field must be assigned before its methods run, since none of
 * them check for null.
 */
using System;
using CocosSharp;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using PolygonRendering;

namespace BriroVia
{
    partial class Animations
    {
        private sealed partial class BasketState2
        {
            /// <summary>
            /// Makes the view fully transparent and flags its object as destroyed, but leaves the
            /// view itself in place; DestroyView is what removes it.
            /// </summary>
            internal void MarkDestroyed()
            {
                View.SetNormalizedOpacity(0f);
                View.Object.Destroyed = true;
            }

            /// <summary>
            /// Destroys the view whatever the flag's value, so it can serve directly as a
            /// completion callback.
            /// </summary>
            internal void DestroyView(bool finished)
            {
                View.Destroy();
            }
        }

        private sealed class FloatingEffect
        {
            public ObjectView View;
            public DHObject Target;
            public ParticleEmitter Emitter;

            internal void FloatUp()
            {
                // Sets a repeat count of 40 and lifts the view one logical unit, so a view at Y
                // 100 moves to 101.
                ViewSprite.SetRepeatCount(40u);
                View.SetLogicalPosition(new CCPoint(View.GetLogicalPosition().X, View.GetLogicalPosition().Y + 1f));
            }

            internal void PlayFloat(bool finished)
            {
                // The 0.05 and 0.1 arguments are passed through unchanged; FloatDown is the pose
                // to animate toward and OnFloatFinished is the follow-up.
                ViewSprite.RunAnimationCore(0.05, 0.1, Easing.EaseType.QuadOut, FloatDown, OnFloatFinished);
            }

            internal void FloatDown()
            {
                // Lowers by one unit, undoing FloatUp's lift, so Y goes from 101 back to 100.
                View.SetLogicalPosition(new CCPoint(View.GetLogicalPosition().X, View.GetLogicalPosition().Y - 1f));
            }

            internal void OnFloatFinished(bool finished2)
            {
                // Clearing the flag on Target, nulling the string on the view's object and
                // stopping the emitter together end the float effect.
                Target.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(12184), false);
                View.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(17200), null);
                Emitter.Stop();
            }
        }

        /// <summary>
        /// Reference box for a float. OffsetAnimator reads Offset only when its methods run, so
        /// anything holding the same instance can change the angle used before then.
        /// </summary>
        private sealed class OffsetHolder
        {
            public float Offset;
        }

        private sealed class OffsetAnimator
        {
            public ObjectView View;
            public OffsetHolder Holder;

            internal void ApplyOffsetPlusHalf()
            {
                // Uses the offset plus half a degree, e.g. an Offset of 10 gives an angle of 10.5.
                View.SetRotationAngle(Holder.Offset + 0.5f);
            }

            internal void PlayOffset(bool finished)
            {
                // The follow-up is a shared callback rather than one of this class's methods, so
                // the sequence ends after this single step.
                ViewSprite.RunAnimationCore(0.2, 0d, Easing.EaseType.SineOut, ApplyOffset, SortKeys.Shared.IgnoreFinished3);
            }

            internal void ApplyOffset()
            {
                View.SetRotationAngle(Holder.Offset);
            }
        }

        private sealed class ObjectScaler
        {
            public ObjectView View;

            internal void ApplyHalfScale()
            {
                // Sets opacity only; scale is left unchanged.
                View.SetNormalizedOpacity(0.5f);
            }
        }

        private sealed class MouseTouchState
        {
            public ObjectView View;

            internal void MoveOffscreen()
            {
                // Moves the view to the fixed point (-40, 700) in logical coordinates.
                View.SetLogicalPosition(new CCPoint(-40f, 700f));
            }

            internal void ResetState(bool finished)
            {
                // An empty State string followed by UpdateImage makes the view redraw for the
                // object's cleared state.
                View.Object.State = "";
                View.UpdateImage();
            }
        }

        private sealed class DoorbellState
        {
            public ObjectView View;

            internal void ResetTilt()
            {
                View.SetRotationAngle(17.188734f);
            }

            /// <summary>
            /// Runs six further 0.5-long CubicOut steps after this one. Each step passes a
            /// parameterless tilt method and the next WobbleNthStep, giving angles -11.459156,
            /// 5.729578, -5.729578, -5.729578, 5.729578 and -5.729578, before a last step that
            /// resets the transform.
            /// </summary>
            internal void StartWobble(bool finished)
            {
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltNegativeLarge, WobbleSecondStep);
            }

            internal void TiltNegativeLarge()
            {
                View.SetRotationAngle(-11.459156f);
            }

            internal void WobbleSecondStep(bool finished)
            {
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltPositiveSmall, WobbleThirdStep);
            }

            internal void TiltPositiveSmall()
            {
                View.SetRotationAngle(5.729578f);
            }

            internal void WobbleThirdStep(bool finished)
            {
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltNegativeSmall, WobbleFourthStep);
            }

            internal void TiltNegativeSmall()
            {
                View.SetRotationAngle(-5.729578f);
            }

            internal void WobbleFourthStep(bool finished)
            {
                // TiltNegativeSmall and TiltNegativeSmallRepeat set the same angle, so two
                // consecutive steps target -5.729578.
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltNegativeSmallRepeat, WobbleFifthStep);
            }

            internal void TiltNegativeSmallRepeat()
            {
                View.SetRotationAngle(-5.729578f);
            }

            internal void WobbleFifthStep(bool finished)
            {
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltPositiveSmallRepeat, WobbleSixthStep);
            }

            internal void TiltPositiveSmallRepeat()
            {
                View.SetRotationAngle(5.729578f);
            }

            internal void WobbleSixthStep(bool finished)
            {
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, TiltNegativeSmallFinal, WobbleSeventhStep);
            }

            internal void TiltNegativeSmallFinal()
            {
                View.SetRotationAngle(-5.729578f);
            }

            internal void WobbleSeventhStep(bool finished)
            {
                // The final step animates toward ResetTransform instead of another tilt, and its
                // follow-up clears the object's flag.
                ViewSprite.RunAnimationCore(0.5, 0d, Easing.EaseType.CubicOut, HideView, SetHiddenFlag);
            }

            internal void HideView()
            {
                View.ResetTransform();
            }

            internal void SetHiddenFlag(bool finished)
            {
                View.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(22742), false);
            }
        }

        private sealed class AtmState
        {
            public ObjectView View;
            public DHObject Target;
            public TextLabels.LabelView Text;

            internal void CenterTarget()
            {
                View.SetLogicalPosition(new CCPoint(99f, 88f));
                // Reads the position back from the view, so Target.Center matches exactly what the
                // view reports after the move.
                Target.Center = View.GetLogicalPosition();
            }

            internal void EnableTouchAndLabel(bool finished)
            {
                View.SetTouchEnabled(true);
                // The label is optional; when Text is null only touch is re-enabled.
                Text?.SetText(RedK47D6Q0EhlUjlpLq.ReadResourceString(23130));
            }
        }

        private sealed class ObjectRevealer
        {
            public ObjectView View;
            public DHObject Target;
            public ObjectView StateView;

            internal void MoveToTarget()
            {
                // MoveToTarget and SnapToTarget both place the view at Target.Center, so either
                // can be used as the pose for an animation step.
                View.SetLogicalPosition(Target.Center);
            }

            internal void ShowView(bool finished)
            {
                View.SetTouchEnabled(true);
            }

            internal void SnapToTarget()
            {
                View.SetLogicalPosition(Target.Center);
            }

            internal void ResetStateView(bool finished)
            {
                // Re-enables touch on View but clears and redraws StateView, which can be a
                // different view.
                View.SetTouchEnabled(true);
                StateView.Object.State = "";
                StateView.UpdateImage();
            }
        }

        private sealed class RoomFlagSetter
        {
            public ObjectView View;

            internal void SetRoomFlag(bool finished)
            {
                // Gets or creates the named effect on the room view; the returned effect is not
                // kept.
                View.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(42414), false);
            }
        }

        private sealed class ObjectPositioner
        {
            public ObjectView View;
            public DHObject Target;

            internal void MoveAndRaise()
            {
                View.SetLogicalPosition(Target.Center);
                // Places the view on the target and turns it to 90 degrees in one call.
                View.SetRotationAngle(90f);
            }
        }

        /// <summary>
        /// Drives a smoke sequence: StartSmokePuff runs for 6 toward SetEmitterScaleSmall,
        /// SmokePuffFader.FadeSmokePuff runs for 2 toward ResetEmitter, then EndSmokePuff stops the
        /// emitter. Each stage spawns a puff, and if CreateSmokePuff returns null the sequence
        /// stops at that stage after clearing the object's flag.
        /// </summary>
        private sealed class CoffeeFoodprepState
        {
            public ParticleEmitter Emitter;
            public ObjectView View;

            internal void SetEmitterScaleLarge()
            {
                Emitter.ScaleX = 0.51f;
            }

            internal void StartSmokePuff(bool finished)
            {
                // A new fader is made per call, so each sequence has its own Puff while sharing
                // this object's View and Emitter.
                var fader = new SmokePuffFader();
                fader.Owner = this;
                Emitter.Start();
                fader.Puff = Animations.CreateSmokePuff(View);

                if (fader.Puff != null)
                {
                    // Quarters the puff's Vector_y, e.g. 8 becomes 2; the same reduction is
                    // applied to every puff in the sequence.
                    fader.Puff.Vector_y /= 4f;
                    ViewSprite.RunAnimationCore(6d, 0d, Easing.EaseType.SineIn, SetEmitterScaleSmall, fader.FadeSmokePuff);
                }
                else
                {
                    View.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
                }
            }

            internal void SetEmitterScaleSmall()
            {
                Emitter.ScaleX = 0.25f;
            }

            internal void ResetEmitter()
            {
                // Drops the emitter to one particle and a 0.3 horizontal scale for the last 2-long
                // step.
                Emitter.Max_particles = 1;
                Emitter.ScaleX = 0.3f;
            }
        }

        /// <summary>
        /// Each stage overwrites Puff with a freshly created puff; the previous one is no longer
        /// referenced here.
        /// </summary>
        private sealed class SmokePuffFader
        {
            public DHObject Puff;
            public CoffeeFoodprepState Owner;

            internal void FadeSmokePuff(bool finished)
            {
                Puff = Animations.CreateSmokePuff(Owner.View);

                if (Puff != null)
                {
                    Puff.Vector_y /= 4f;
                    ViewSprite.RunAnimationCore(2d, 0d, Easing.EaseType.SineIn, Owner.ResetEmitter, EndSmokePuff);
                }
                else
                {
                    Owner.View.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
                }
            }

            internal void EndSmokePuff(bool finished)
            {
                // The emitter is stopped and the flag cleared even when no final puff could be
                // created.
                Puff = Animations.CreateSmokePuff(Owner.View);

                if (Puff != null)
                {
                    Puff.Vector_y /= 4f;
                }

                Owner.Emitter.Stop();
                Owner.View.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
            }
        }

        /// <summary>
        /// Same sequence shape as CoffeeFoodprepState, but puffs are spawned from StateView and the
        /// flag is cleared on StateView's object. Touch on View is re-enabled only when the full
        /// sequence reaches OnSmokeFadeComplete.
        /// </summary>
        private sealed class CoffeeVendContext
        {
            public ObjectView View;
            public DHObject Target;
            public ParticleEmitter Emitter;
            public ObjectView StateView;

            internal void MoveToTarget()
            {
                View.SetLogicalPosition(Target.Center);
            }

            internal void PlayFireSequence(bool finished)
            {
                // Animates toward RaiseView, whose angle of 0.1 is only a slight turn, then starts
                // the fire stage.
                ViewSprite.RunAnimationCore(0.5, 3.2, Easing.EaseType.SineIn, RaiseView, StartFire);
            }

            internal void RaiseView()
            {
                View.SetRotationAngle(0.1f);
            }

            internal void StartFire(bool finished)
            {
                var smoke = new FireSmokeFader();
                smoke.Controller = this;
                Emitter.Start();
                // Both axes start at 0.5; ResetFireView later sets only ScaleX, to 0.25, leaving
                // ScaleY at 0.5.
                Emitter.ScaleX = 0.5f;
                Emitter.ScaleY = 0.5f;
                smoke.Puff = Animations.CreateSmokePuff(StateView);

                if (smoke.Puff != null)
                {
                    smoke.Puff.Vector_y /= 4f;
                    ViewSprite.RunAnimationCore(6d, 0d, Easing.EaseType.SineIn, ResetFireView, smoke.StartSmokeFade);
                }
                else
                {
                    StateView.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
                }
            }

            internal void ResetFireView()
            {
                // Restores the view's base scale to 1 as the pose for the 6-long step.
                View.SetUniformBaseScale(1f);
                Emitter.ScaleX = 0.25f;
            }

            internal void ResetEmitterScale()
            {
                Emitter.Max_particles = 1;
                Emitter.ScaleX = 0.3f;
            }
        }

        private sealed class FireSmokeFader
        {
            public DHObject Puff;
            public CoffeeVendContext Controller;

            internal void StartSmokeFade(bool finished)
            {
                Puff = Animations.CreateSmokePuff(Controller.StateView);

                if (Puff != null)
                {
                    Puff.Vector_y /= 4f;
                    ViewSprite.RunAnimationCore(2d, 0d, Easing.EaseType.SineIn, Controller.ResetEmitterScale, OnSmokeFadeComplete);
                }
                else
                {
                    // On this early exit View's touch stays as it was; only OnSmokeFadeComplete
                    // enables it.
                    Controller.StateView.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
                }
            }

            internal void OnSmokeFadeComplete(bool finished)
            {
                Puff = Animations.CreateSmokePuff(Controller.StateView);

                if (Puff != null)
                {
                    Puff.Vector_y /= 4f;
                }

                Controller.Emitter.Stop();
                Controller.StateView.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(23920), false);
                // Touch comes back only after the emitter is stopped and the flag cleared.
                Controller.View.SetTouchEnabled(true);
            }
        }

        private sealed class ObjectFader
        {
            public ObjectView View;
            public ObjectView TargetView;

            internal void RaiseRoomView()
            {
                // Acts on the room view containing View, not on View itself.
                View.RoomView.SetNormalizedOpacity(1f);
            }

            internal void HideAndRecenter()
            {
                // Un-hides the target view, places it at (56, -14), and copies that position back
                // into the object's Center so both agree.
                TargetView.SetIsHidden(false);
                TargetView.SetLogicalPosition(new CCPoint(56f, -14f));
                TargetView.Object.Center = TargetView.GetLogicalPosition();
            }

            internal void ShowTarget(bool finished)
            {
                // The target becomes touchable only in this follow-up callback, after its
                // animation step.
                TargetView.SetTouchEnabled(true);
            }
        }

        private sealed partial class RoomTintAction
        {
            /// <summary>
            /// Only its opacity is changed here; ApplySmallScale sets it to 0.3.
            /// </summary>
            public PolygonOutline ScalableNode;
            public ObjectView Target;

            internal void ApplySmallScale()
            {
                ScalableNode.SetNormalizedOpacity(0.3f);
            }
        }
    }
}
