/*
 * Small helper classes whose methods run as steps of object and room animations. Each class holds
 * the ObjectView it acts on and sets that view's opacity, logical position, scale, touch state or
 * stored property. Hide steps make the view invisible and flag its object as destroyed, and a
 * later completion callback removes the view.
 */
using System;
using AppUtilities;
using CocosSharp;
using Counters;

namespace BriroVia
{
	partial class Animations
	{
		private sealed partial class RoomTintAction
		{
			internal void Apply(bool completed)
			{
				if (Target != null && Target.RoomView != null && ScalableNode != null)
				{
					// The effect name ends in 1 or 2 for a non-negative random value, so one of
					// two variants is picked.
					Target.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(42442) + (AppHelper.NextRandomValue() % 2 + 1).ToString(), false);
					// Tints the node to a third grey at full alpha, for example white (1,1,1)
					// becomes (0.33,0.33,0.33).
					ScalableNode.SetColor(new CCColor4F(0.33f, 0.33f, 0.33f, 1f));
				}
			}
		}

		private sealed class HideObjectAction
		{
			public ObjectView Target;

			internal void Hide()
			{
				Target.SetNormalizedOpacity(0f);
				// The object is only flagged here; Destroy2 removes the view once the action
				// completes.
				Target.Object.Destroyed = true;
			}

			internal void Destroy2(bool completed)
			{
				Target.Destroy();
			}
		}

		private sealed class NudgeUpAction
		{
			public ObjectView Target;

			internal void MoveUp()
			{
				Target.SetNormalizedOpacity(1f);
				// Shifts diagonally by ten logical units on each axis, so (100,50) becomes
				// (110,60).
				Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X + 10f, Target.GetLogicalPosition().Y + 10f));
			}
		}

		private sealed class ChopstickHolder
		{
			public ObjectView Target;

			internal void Hide()
			{
				Target.SetNormalizedOpacity(0f);
				Target.Object.Destroyed = true;
			}

			internal void Destroy3(bool completed)
			{
				Target.Destroy();
			}
		}

		private sealed class ResetOpacityAction
		{
			public ObjectView Target;
			public Action OnComplete;

			internal void ResetOpacity()
			{
				Target.SetNormalizedOpacity(1f);
			}
		}

		private sealed class ChuteContext
		{
			public ObjectView Target;
			public int Step;

			internal void Raise()
			{
				Target.SetNormalizedOpacity(1f);
			}

			internal void Shake()
			{
				// The offset grows with Step, so Step 2 moves by (-14,+28).
				Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X - 7 * Step, Target.GetLogicalPosition().Y + 14 * Step));
				// Touch is turned on only at Step 3 and off at every other step.
				Target.SetTouchEnabled(Step == 3);
			}
		}

		private sealed class ReturnToCenterAction
		{
			public ObjectView Target;

			internal void ReturnToCenter()
			{
				Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X - 7f, Target.GetLogicalPosition().Y + 14f));
				// Copies the shifted view position into the object's Center so model and view
				// agree.
				Target.Object.Center = Target.GetLogicalPosition();
				SpriteNode presenter = Target.Presenter;
				// Raises the draw index by 100.
				presenter.Index = presenter.Index + 100;
				Target.SetNormalizedOpacity(1f);
			}
		}

		private sealed class ScreenHolder
		{
			public ObjectView View;
		}

		private sealed class OpacityHolderAction
		{
			public ObjectView Target;
			public ScreenHolder Holder;

			internal void FadeIn()
			{
				Target.SetNormalizedOpacity(1f);
				Target.SetUniformBaseScale(1f);
			}
		}

		private sealed class ActionHolder
		{
			public string PropertyKey;
			public OpacityHolderAction OpacityHolder;

			internal void Apply(bool completed)
			{
				// Resets the property to false only while the view is still in a room.
				if (OpacityHolder.Holder.View.RoomView != null)
				{
					OpacityHolder.Holder.View.Object.BoolValue(PropertyKey, false);
				}
			}
		}
	}
}
