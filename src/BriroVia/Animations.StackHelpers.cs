/*
 * These nested classes hold the state for short animations. Each keeps public fields for the views
 * it touches and offers parameterless methods used as animation blocks and bool-taking methods
 * used as completion callbacks for ViewSprite.RunAnimation and RunAnimationCore. Several repeat
 * one pattern: the block fades a view to zero opacity and flags its model Destroyed, and the
 * completion then removes the view. Other completions start the next animation, so a sequence runs
 * as block, completion, next block. Callers must fill the fields before handing these methods off.
 */
using AppUtilities;
using CocosSharp;
using Effects2;
using System;

namespace BriroVia
{
    partial class Animations
    {
		private sealed partial class AnimationState3
		{
			/// <summary>
			/// Either end may be null. Each view present is snapped back to its model's Center.
			/// </summary>
			internal void CenterViews()
			{
				if (this.First != null)
				{
					this.First.SetLogicalPosition(this.First.Object.Center);
				}
				if (this.Last != null)
				{
					this.Last.SetLogicalPosition(this.Last.Object.Center);
				}
			}
			
			internal void Run(bool f2)
			{
				// The flag is ignored. A 0.05s animation with no delay runs FadeViews, which
				// zeroes both rotations. The completion is a shared Action<bool> built on first
				// use and cached in OnFinishedBool.
				ViewSprite.RunAnimationCore(0.05, 0.0, Easing.EaseType.CurveEaseInOut, new Action(this.FadeViews), (Animations.SortKeys.OnFinishedBool ?? (Animations.SortKeys.OnFinishedBool = new Action<bool>(Animations.SortKeys.Shared.IgnoreFinished))));
			}
			
			internal void FadeViews()
			{
				if (this.First != null)
				{
					this.First.SetRotationAngle(0.0f);
				}
				if (this.Last != null)
				{
					this.Last.SetRotationAngle(0.0f);
				}
			}
		}

		private sealed class EmitterHolder
		{
			public ViewSprite target;
			
			internal void FadeIn()
			{
				this.target.SetNormalizedOpacity(1.0f);
			}
		}

		private sealed class PencilAnimationState
		{
			public ObjectView view;
			
			/// <summary>
			/// The model is flagged Destroyed at once, while the view itself is only removed later,
			/// when DestroyView runs as the completion.
			/// </summary>
			internal void FadeOutAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class SyringeAnimationState
		{
			public ObjectView view;
			
			internal void FadeOutAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class BackdropState
		{
			public ObjectView label;
			public int layoutMode;
			public ObjectView slotOne;
			public ObjectView slotTwo;
			public ObjectView slotThree;
			public ObjectView slotFour;
			public int stage;
			public ObjectView container;
			
			internal void ShowLabel()
			{
				this.label.SetRotationAngle(70.0f);
			}
			
			/// <summary>
			/// The flag is ignored. A 0.5s animation turns the label from the 70 set by ShowLabel
			/// back to 0.
			/// </summary>
			internal void StartFade(bool f)
			{
				ViewSprite.RunAnimation(0.5, new Action(this.HideLabel));
			}
			
			internal void HideLabel()
			{
				this.label.SetRotationAngle(0.0f);
			}
			
			/// <summary>
			/// layoutMode picks the slot to move out and stage picks the slot to move in. Any value
			/// outside 1–4 leaves that side null, and its move is skipped. For example, layoutMode
			/// 2 and stage 3 send slotTwo to y = -100, keeping its x. slotThree gets y = the
			/// container's max Y minus half its height, so 400 and 60 give 370. If both numbers
			/// match, the same view is moved twice and the incoming position wins, because it is
			/// set last.
			/// </summary>
			internal void LayoutSlots()
			{
				ObjectView outgoing = null;
				ObjectView incoming = null;
				if (this.layoutMode == 1)
				{
					outgoing = this.slotOne;
				}
				else if (this.layoutMode == 2)
				{
					outgoing = this.slotTwo;
				}
				else if (this.layoutMode == 3)
				{
					outgoing = this.slotThree;
				}
				else if (this.layoutMode == 4)
				{
					outgoing = this.slotFour;
				}
				if (this.stage == 1)
				{
					incoming = this.slotOne;
				}
				else if (this.stage == 2)
				{
					incoming = this.slotTwo;
				}
				else if (this.stage == 3)
				{
					incoming = this.slotThree;
				}
				else if (this.stage == 4)
				{
					incoming = this.slotFour;
				}
				if (outgoing != null)
				{
					outgoing.SetLogicalPosition(new CCPoint(outgoing.GetLogicalPosition().X, -100.0f));
				}
				if (incoming != null)
				{
					incoming.SetLogicalPosition(new CCPoint(incoming.GetLogicalPosition().X, CGRect.GetMaxY(this.container.GetContentBounds()) - incoming.Object.Height / 2f));
				}
			}
		}

		private sealed class SchoolBellState
		{
			public ObjectView headerView;
			public ObjectView footerView;
			
			internal void PlayIntro()
			{
				ViewSprite.SetRepeatCount(53u);
				this.headerView.SetRotationAngle(18.0f);
				this.footerView.SetRotationAngle(2.0f);
			}
			
			internal void OnIntroFinished(bool finished)
			{
				// OnFinishedBool is the same cache that AnimationState3.Run uses. Whichever
				// callback fills it first, IgnoreFinished or IgnoreFinished2, is reused by both.
				// ResetViews runs over 0.04s after a 0.1s delay.
				ViewSprite.RunAnimationCore(0.04, 0.1, Easing.EaseType.CurveEaseOut | Easing.EaseType.AllowUserInteraction, new Action(this.ResetViews), (Animations.SortKeys.OnFinishedBool ?? (Animations.SortKeys.OnFinishedBool = new Action<bool>(Animations.SortKeys.Shared.IgnoreFinished2))));
			}
			
			internal void ResetViews()
			{
				this.headerView.SetRotationAngle(0.0f);
				this.footerView.SetRotationAngle(0.0f);
			}
		}

		private sealed class PhotocopierState
		{
			public ObjectView truckView;
			public ObjectView cargoView;
			public DHObject cargoObject;
			
			internal void ShowTruck()
			{
				this.truckView.SetNormalizedOpacity(1.0f);
			}
			
			internal void MoveTruckRight()
			{
				// Shifts the truck 70 to the right and keeps its y.
				this.truckView.SetLogicalPosition(new CCPoint(this.truckView.GetLogicalPosition().X + 70.0f, this.truckView.GetLogicalPosition().Y));
			}
			
			/// <summary>
			/// Two animations start together. The cargo moves to its model's Center, scaled to 0.9
			/// and tilted 4, over 2s after a 0.8s delay, and LandCargo follows. The truck fades out
			/// over 0.3s, and EnableTruck follows.
			/// </summary>
			internal void StartTruckSequence(bool f)
			{
				this.cargoView.SetIsHidden(false);
				ViewSprite.RunAnimationCore(2.0, 0.8, Easing.EaseType.CurveLinear, new Action(this.DropCargo), new Action<bool>(this.LandCargo));
				ViewSprite.RunAnimationCore(0.3, 0.0, Easing.EaseType.CurveLinear, new Action(this.HideTruck), new Action<bool>(this.EnableTruck));
			}
			
			internal void DropCargo()
			{
				this.cargoView.SetLogicalPosition(this.cargoObject.Center);
				this.cargoView.SetUniformBaseScale(0.9f);
				this.cargoView.SetRotationAngle(4.0f);
			}
			
			internal void LandCargo(bool f2)
			{
				this.cargoView.SetTouchEnabled(true);
				// Touch is enabled before a 0.1s ease-in to ResetCargo, which has no completion.
				ViewSprite.RunAnimationCore(0.1, 0.0, Easing.EaseType.CurveEaseIn, new Action(this.ResetCargo), null);
			}
			
			internal void ResetCargo()
			{
				// The model center is overwritten with the fixed point first and the view is
				// synced to it, so model and view agree afterwards.
				this.cargoObject.Center = new CCPoint(125.0f, 19.0f);
				this.cargoView.SetLogicalPosition(this.cargoObject.Center);
				this.cargoView.SetRotationAngle(0.0f);
			}
			
			internal void HideTruck()
			{
				this.truckView.SetNormalizedOpacity(0.0f);
			}
			
			internal void EnableTruck(bool f3)
			{
				// Runs after the fade reaches zero and hides the truck outright.
				this.truckView.SetIsHidden(true);
			}
		}

		private sealed class BasketState
		{
			public ObjectView view;
			
			internal void FadeOutAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class LollipopAnimation
		{
			public ObjectView view;
			
			internal void FadeOutAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class ArrowAnimationState
		{
			public ObjectView firstView;
			public ObjectView secondView;
			
			internal void FadeInThenOut()
			{
				this.firstView.SetNormalizedOpacity(1.0f);
				this.secondView.SetNormalizedOpacity(0.0f);
			}
			
			internal void EnableSecondView(bool finished)
			{
				// As completion, this hides the second view once its fade to zero ends.
				this.secondView.SetIsHidden(true);
			}
		}

		private sealed class StrawState
		{
			public ObjectView view;
			
			internal void FadeOutAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class TillState
		{
			public ObjectView centeredView;
			public ObjectView flaggedView;
			
			internal void CenterView()
			{
				this.centeredView.SetLogicalPosition(this.centeredView.Object.Center);
			}
			
			/// <summary>
			/// Sets the "Reverse" bool on the flagged view's model to false. ClearFlagNow does the
			/// same.
			/// </summary>
			internal void ClearFlag(bool f)
			{
				this.flaggedView.Object.BoolValue("Reverse", false);
			}
			
			internal void RecenterView()
			{
				this.centeredView.SetLogicalPosition(this.centeredView.Object.Center);
			}
			
			internal void ClearFlagNow(bool f)
			{
				this.flaggedView.Object.BoolValue("Reverse", false);
			}
		}

		private sealed class GumballState
		{
			public ObjectView itemView;
			public DHObject dragObject;
			public ObjectView container;
			
			internal void ShowItem()
			{
				this.itemView.SetIsHidden(false);
				this.itemView.SetLogicalPosition(new CCPoint(32.0f, 160.0f));
			}
			
			internal void UpdateItemPosition(bool f)
			{
				// The drop work runs only when a drag object exists and has stopped moving. Its
				// view must be found and must have a parent. The item animation below runs in
				// every case.
				if (this.dragObject != null && !this.dragObject.Moving)
				{
					ObjectView droppedView = this.container.FindObjectView(this.dragObject);
					if (droppedView != null && droppedView.FindParentView() != null)
					{
						this.container.Drop(droppedView);
						// The view is placed at the model's old center before the center is
						// replaced. With non-negative random values, the new center falls in x
						// 340–359 and y 632–641.
						droppedView.SetLogicalPosition(droppedView.Object.Center);
						droppedView.Object.Center = new CCPoint(340 + AppHelper.NextRandomValue() % 20, 632 + AppHelper.NextRandomValue() % 10);
						droppedView.Object.SurfaceElevation = droppedView.Object.Center.Y + 5.0f;
						// The cast applies before the multiply. For a center y of 635, the
						// elevation is 640 and the Index is 128000.
						droppedView.Presenter.Index = (int)droppedView.Object.SurfaceElevation * 200;
						droppedView.UpdatePosition();
					}
				}
				// Over 0.25s the item rises from y 160, set in ShowItem, to 168. Touch is then
				// enabled.
				ViewSprite.RunAnimationCore(0.25, 0.0, Easing.EaseType.CurveLinear | Easing.EaseType.AllowUserInteraction, new Action(this.MoveItemUp), new Action<bool>(this.EnableItem));
			}
			
			internal void MoveItemUp()
			{
				this.itemView.SetLogicalPosition(new CCPoint(32.0f, 168.0f));
			}
			
			internal void EnableItem(bool f2)
			{
				this.itemView.SetTouchEnabled(true);
			}
		}

		private sealed class CupState
		{
			public ObjectView view;
			
			internal void RaiseView()
			{
				this.view.SetLogicalPosition(new CCPoint(this.view.GetLogicalPosition().X, this.view.GetLogicalPosition().Y + 10.0f));
			}
		}

		private sealed class CupStackState
		{
			public ObjectView view;
			
			internal void HideAndDestroy()
			{
				this.view.SetNormalizedOpacity(0.0f);
				this.view.Object.Destroyed = true;
			}
			
			internal void DestroyView(bool c)
			{
				this.view.Destroy();
			}
		}

		private sealed class RideVanState
		{
			public ObjectView vanView;
			
			internal void BounceVan()
			{
				// When the resource-keyed bool is set, the van drops 8 and the bool is cleared, so
				// the drop happens once until it is set again. SettleVan later lifts it back by 8.
				if (this.vanView.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22134)))
				{
					this.vanView.SetLogicalPosition(new CCPoint(this.vanView.GetLogicalPosition().X, this.vanView.GetLogicalPosition().Y - 8.0f));
					this.vanView.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22134), false);
				}
				this.vanView.SetRotationAngle(3.4377468f);
			}
			
			internal void DriveVanIn(bool f)
			{
				// The flag is ignored. Over 1.1s the van swings to the opposite tilt, and then
				// OnVanArrived runs.
				ViewSprite.RunAnimationCore(1.1, 0.0, Easing.EaseType.AllowUserInteraction, new Action(this.ReverseBounce), new Action<bool>(this.OnVanArrived));
			}
			
			internal void ReverseBounce()
			{
				this.vanView.SetRotationAngle(-3.4377468f);
			}
			
			internal void OnVanArrived(bool f2)
			{
				// When no sound is playing, the bool keyed by 22114 is set and the one keyed by
				// 5902 is cleared. This steers the branch below toward settling.
				if (!this.vanView.SoundPlaying)
				{
					this.vanView.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22114), true);
					this.vanView.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5902), false);
				}
				// When set, the van settles over 1.3s and the bool is cleared. Otherwise
				// Ps_ride_van_anim is called again on the same view, which repeats the ride.
				if (this.vanView.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22114)))
				{
					ViewSprite.RunAnimationCore(1.3, 0.0, Easing.EaseType.AllowUserInteraction, new Action(this.SettleVan), new Action<bool>(this.ClearVanFlag));
				}
				else
				{
					Animations.Ps_ride_van_anim(this.vanView);
				}
			}
			
			internal void SettleVan()
			{
				// The transform is reset before the 8-unit lift that undoes BounceVan's drop.
				this.vanView.ResetTransform();
				this.vanView.SetLogicalPosition(new CCPoint(this.vanView.GetLogicalPosition().X, this.vanView.GetLogicalPosition().Y + 8.0f));
			}
			
			internal void ClearVanFlag(bool f3)
			{
				this.vanView.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22114), false);
			}
		}

		private sealed partial class BasketState2
		{
			public ObjectView View;
			private static Animations.BasketState2 destroyerInstance;
		}
    }
}
