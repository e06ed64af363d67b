/*
 * Small sealed holder classes keep one or more ObjectView references so their methods can be
 * passed as callbacks to Effects2.ViewSprite.RunAnimationCore. Methods without parameters set a
 * pose (rotation, position, scale or opacity), while methods taking a bool finished have the shape
 * of completion handlers. PopupSequenceAction, PaymentContext and JuicerContext each pass both
 * kinds to RunAnimationCore. Some completion handlers start a further animation, so a chain such
 * as ShowPopup, then MoveToRest and FinishPopup, then ResetRotation runs as one sequence. The
 * public fields must be assigned before any callback runs, because most methods use them with no
 * null check.
 */
using System;

using CocosSharp;

namespace BriroVia
{
	partial class Interactions
	{
		private sealed class HideViewAction
		{
			public ObjectView ViewToHide;

			internal void Execute()
			{
				ViewToHide.ResetTransform();
			}
		}

		private sealed class MakeupState
		{
			public ObjectView RotatingView;

			internal void Execute()
			{
				RotatingView.SetRotationAngle(180f);
			}
		}

		private sealed class OverMakeupStopState
		{
			public ObjectView ResetView;

			internal void Execute()
			{
				ResetView.SetRotationAngle(0f);
			}
		}

		private sealed class NegateViewRotationAction
		{
			public ObjectView NegatingView;

			internal void Execute()
			{
				NegatingView.SetRotationAngle(-145f);
			}
		}

		private sealed class SaltStopState
		{
			public ObjectView ZeroingView;

			internal void Execute()
			{
				ZeroingView.SetRotationAngle(0f);
			}
		}

		private sealed class CenterAndDestroyAction
		{
			public ObjectView ViewToCenter;

			/// <summary>
			/// Moves the view back to its model's Center and sets its base scale to half size.
			/// </summary>
			internal void CenterAndShrink()
			{
				ViewToCenter.SetLogicalPosition(ViewToCenter.Object.Center);
				ViewToCenter.SetUniformBaseScale(0.5f);
			}

			/// <summary>
			/// The finished flag is ignored. A boolean read through AppHelper.GetBool from a
			/// resource string picks the outcome: true keeps the view and only resets it, false
			/// destroys it.
			/// </summary>
			internal void OnFinished(bool finished)
			{
				if (AppUtilities.AppHelper.GetBool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6406)))
				{
					ViewToCenter.Reset();
				}
				else
				{
					ViewToCenter.Destroy();
				}
			}
		}

		private sealed class FlipViewAction
		{
			public ObjectView HalfTurnView;

			internal void Execute()
			{
				HalfTurnView.SetRotationAngle(180f);
			}
		}

		private sealed class ResetViewAction
		{
			public ObjectView ResettingView;

			internal void ResetRotation()
			{
				ResettingView.SetRotationAngle(0f);
			}
		}

		private sealed class HalfTurnViewAction
		{
			public ObjectView HalfTurnTarget;

			internal void TurnHalf()
			{
				HalfTurnTarget.SetRotationAngle(180f);
			}
		}

		private sealed class SubjectContext
		{
			public ObjectView SubjectView;

			internal void Execute()
			{
				SubjectView.SetRotationAngle(0f);
			}
		}

		private sealed class SpawnRoomViewAction
		{
			public ObjectView RoomHostView;
			public ObjectView SpawnTarget;

			internal void ResetRotation()
			{
				RoomHostView.SetRotationAngle(0f);
			}

			internal void RotateNearlyFull()
			{
				RoomHostView.SetRotationAngle(179f);
			}

			internal void MoveToOrigin()
			{
				SpawnTarget.SetLogicalPosition(new CCPoint(1f, 1f));
			}

			/// <summary>
			/// Returns early when the host has no RoomView, because the seat lookup goes through
			/// that RoomView. It is SpawnTarget, not the host, that sits on the seat found for the
			/// cached object.
			/// </summary>
			internal void PlaceRoomView(bool finished)
			{
				if (RoomHostView.RoomView == null)
				{
					return;
				}

				ObjectView seat = RoomHostView.RoomView.FindObjectViewByObject(App.Sync.DeviceEnvironment.GetCachedObject2(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42460)));

				SpawnTarget.Sit(seat);
			}

			internal void MoveToCorner()
			{
				RoomHostView.SetLogicalPosition(new CCPoint(1447f, 462f));
			}

			/// <summary>
			/// Re-enables touch, stops motion and copies the view's current position into
			/// Object.Center, so the model holds the spot where the animation left the view before
			/// the branch below. When the object is not of the type named by resource 5042, it gets
			/// Vector_x 13 and scale 1 and stops there. Otherwise it is seated as in PlaceRoomView
			/// and a value named by resource 8220 is set to 1.
			/// </summary>
			internal void UpdateRoomView(bool finished)
			{
				RoomHostView.SetTouchEnabled(true);
				RoomHostView.Object.StopMoving();
				RoomHostView.Object.Center = RoomHostView.GetLogicalPosition();

				if (!RoomHostView.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
				{
					RoomHostView.Object.Vector_x = 13f;
					RoomHostView.SetUniformBaseScale(1f);
					return;
				}

				if (RoomHostView.RoomView == null)
				{
					return;
				}

				ObjectView seat = RoomHostView.RoomView.FindObjectViewByObject(App.Sync.DeviceEnvironment.GetCachedObject2(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42460)));

				RoomHostView.Sit(seat);
				RoomHostView.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), 1d);
			}
		}

		private sealed class PopupSequenceAction
		{
			public ObjectView PopupView;

			internal void MoveToStart()
			{
				PopupView.SetLogicalPosition(new CCPoint(872f, 270f));
			}

			/// <summary>
			/// Jumps to (964, 440), then starts a second animation that uses MoveToRest as its step
			/// callback and FinishPopup as its completion. MoveToRest in turn starts a linear
			/// animation that uses ResetRotation and has no completion handler.
			/// </summary>
			internal void ShowPopup(bool finished)
			{
				PopupView.SetLogicalPosition(new CCPoint(964f, 440f));

				Effects2.ViewSprite.RunAnimationCore(0.7, 0.85, Easing.EaseType.EaseIn, MoveToRest, FinishPopup);
			}

			internal void MoveToRest()
			{
				PopupView.SetLogicalPosition(new CCPoint(741f, 485f));

				Effects2.ViewSprite.RunAnimationCore(0.5, 1d, Easing.EaseType.Linear, ResetRotation, null);
			}

			internal void ResetRotation()
			{
				PopupView.SetRotationAngle(0f);
			}

			/// <summary>
			/// Mirrors UpdateRoomView, but here Center is written before StopMoving, the non-seated
			/// case gets Vector_x -13, and the seat lookup uses resource 42496.
			/// </summary>
			internal void FinishPopup(bool finished)
			{
				PopupView.SetTouchEnabled(true);
				PopupView.Object.Center = PopupView.GetLogicalPosition();
				PopupView.Object.StopMoving();

				if (!PopupView.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
				{
					PopupView.Object.Vector_x = -13f;
					PopupView.SetUniformBaseScale(1f);
					return;
				}

				if (PopupView.RoomView == null)
				{
					return;
				}

				ObjectView seat = PopupView.RoomView.FindObjectViewByObject(App.Sync.DeviceEnvironment.GetCachedObject2(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42496)));

				PopupView.Sit(seat);
				PopupView.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), 1d);
			}
		}

		private sealed class ScaleViewAction
		{
			public ObjectView ScaledView;

			internal void ApplyScale()
			{
				ScaledView.SetUniformBaseScale(1f);
				ScaledView.SetNormalizedOpacity(0.7f);
			}
		}

		/// <summary>
		/// Holds two paths. In the first, AlignToAnchor and StartFade animate into OnMoved and then
		/// OnFadeDone. In the second, Animate is paired with DestroyView. Both paths end by
		/// destroying MovingView.
		/// </summary>
		private sealed class PaymentContext
		{
			public ObjectView MovingView;
			public ObjectView AnchorView;
			public ObjectView AnimatedView;

			internal void AlignToAnchor()
			{
				MovingView.SetLogicalPosition(AnchorView.GetLogicalPosition());
				MovingView.SetUniformBaseScale(0.5f);
			}

			internal void StartFade(bool finished)
			{
				Animations.Ps_till(AnimatedView);

				// Sets MovingView's presenter index one past the anchor's, which places it
				// directly after the anchor in presenter order while it moves.
				MovingView.Presenter.Index = AnchorView.Presenter.Index + 1;

				Effects2.ViewSprite.RunAnimationCore(1d, 0d, Easing.EaseType.Quad, OnMoved, OnFadeDone);
			}

			internal void OnMoved()
			{
				MovingView.SetLogicalPosition(AnchorView.GetLogicalPosition());
				// Marks the model destroyed and disables touch before the completion handler
				// removes the view, so the view can't be touched during the last frames.
				MovingView.Object.Destroyed = true;
				MovingView.SetTouchEnabled(false);
			}

			internal void OnFadeDone(bool finished)
			{
				MovingView.Destroy();
			}

			internal void Animate()
			{
				MovingView.SetUniformBaseScale(0.5f);
				MovingView.SetNormalizedOpacity(0f);
				MovingView.SetLogicalPosition(AnchorView.GetLogicalPosition());
				MovingView.Object.Destroyed = true;
				MovingView.SetTouchEnabled(false);
			}

			internal void DestroyView(bool finished)
			{
				MovingView.Destroy();
			}
		}

		private sealed class FlipScaleYAction
		{
			public ObjectView TargetView;

			/// <summary>
			/// Negates ScaleY here, and OnFlipFinished negates it again, so running both in turn
			/// restores the sign: for example 1 becomes -1 and then 1.
			/// </summary>
			internal void FlipScaleY()
			{
				TargetView.ScaleY = -TargetView.ScaleY;
			}

			internal void StartFlipAnimation(bool finished)
			{
				double Duration_0 = 0.1;
				double Duration_1 = 0.5;

				Easing.EaseType states = Easing.EaseType.EaseInOut | Easing.EaseType.Quad;

				// The completion lambda is empty, so nothing happens after the flip except the
				// OnFlipFinished step.
				Effects2.ViewSprite.RunAnimationCore(Duration_0, Duration_1, states, OnFlipFinished, finished2 => { });
			}

			internal void OnFlipFinished()
			{
				TargetView.ScaleY = -TargetView.ScaleY;
			}
		}

		private sealed class DelayedFadeAction
		{
			public ObjectView FadeView;
			public ObjectView SourceView;

			internal void RunFade()
			{
				FadeView.SetNormalizedOpacity(0.1f);
				FadeView.SetLogicalPosition(SourceView.GetLogicalPosition());
				FadeView.SetUniformBaseScale(0.9f);
			}

			internal void OnDone(bool finished)
			{
				FadeView.Destroy();
			}
		}

		private sealed class FloatUpAction
		{
			public ObjectView FloatingView;

			internal void MoveUp()
			{
				// Adds 10 to Y and keeps X. For example, (100, 200) becomes (100, 210).
				FloatingView.SetLogicalPosition(new CCPoint(FloatingView.GetLogicalPosition().X, FloatingView.GetLogicalPosition().Y + 10f));
			}

			/// <summary>
			/// Restores the position from the model's Center and resets the transform, which undoes
			/// the offsets that MoveUp added.
			/// </summary>
			internal void Finish()
			{
				FloatingView.SetLogicalPosition(FloatingView.Object.Center);
				FloatingView.ResetTransform();
			}
		}

		private sealed class BagCallbackContext
		{
			public ObjectView ItemView;
			public FloatUpAction FloatAction;

			/// <summary>
			/// Touch is re-enabled first, so the floating view is usable even when the early return
			/// below is taken. The method returns if either view lacks a RoomView, because both are
			/// needed for the coordinate conversion and the drop.
			/// </summary>
			internal void UpdateDrop(bool finished)
			{
				FloatAction.FloatingView.SetTouchEnabled(true);

				if (FloatAction.FloatingView.RoomView == null || ItemView.RoomView == null)
				{
					return;
				}

				// Converts the position from the parent view's space into room space before Drop,
				// so the item lands where it was shown.
				FloatAction.FloatingView.SetLogicalPosition(FloatAction.FloatingView.RoomView.ConvertPointFrom(FloatAction.FloatingView.GetLogicalPosition(), FloatAction.FloatingView.GetParentView()));

				ItemView.Drop(FloatAction.FloatingView);

				Behaviors.ObjectPager.Instance.SelectObject(ItemView.Object);
				Behaviors.ObjectPager.Instance.RequestRedraw();

				// Places the object at its minimum z over the target's SurfaceElevation. The 0.1
				// animation below then runs Finish to settle the view.
				FloatAction.FloatingView.Object.PlaceAtMinz(FloatAction.FloatingView.GetLogicalPosition(), ItemView.Object.SurfaceElevation);

				Effects2.ViewSprite.RunAnimation(0.1, FloatAction.Finish);

				FloatAction.FloatingView.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(34106), false);
			}
		}

		private sealed class JuicerContext
		{
			public ObjectView SlideView;
			public CCPoint TargetPosition;
			public ObjectView TextView;

			internal void ApplyPosition()
			{
				SlideView.SetUniformBaseScale(0.8f);
				SlideView.SetLogicalPosition(TargetPosition);
			}

			/// <summary>
			/// Ignores finished and chains RaiseText as the step callback and OnSlideDone as the
			/// completion.
			/// </summary>
			internal void StartSlide(bool finished)
			{
				Effects2.ViewSprite.RunAnimationCore(0.3, 0d, Easing.EaseType.EaseIn | Easing.EaseType.Quad, RaiseText, OnSlideDone);
			}

			internal void RaiseText()
			{
				// Raises the slide by 70 on Y. For example, Y 300 becomes 370.
				SlideView.SetLogicalPosition(new CCPoint(SlideView.GetLogicalPosition().X, SlideView.GetLogicalPosition().Y + 70f));
			}

			/// <summary>
			/// After destroying the slide, copies the string stored under resource key 17200 from
			/// the slide's object to the text view's object, then runs the Fs_juicer animation on
			/// the text view.
			/// </summary>
			internal void OnSlideDone(bool finished)
			{
				SlideView.Destroy();

				TextView.Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(17200), SlideView.Object.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(17200)));

				Animations.Fs_juicer(TextView);
			}
		}

		private sealed class ScanContext
		{
			public ObjectView ScanView;

			internal void StartScan()
			{
				ScanView.SetNormalizedOpacity(0.1f);
			}

			/// <summary>
			/// Hands the scanned view to Animations.Sm_scan_init once the scan animation completes.
			/// </summary>
			internal void OnScanDone(bool finished)
			{
				Animations.Sm_scan_init(ScanView);
			}
		}

		private sealed partial class BagSlotState
		{
			public ObjectView LinkedView;
		}
	}
}
