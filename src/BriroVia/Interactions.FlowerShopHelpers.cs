/*
 * Small nested helper classes, each holding one or two object views, that change position, scale,
 * opacity or rotation. Their methods take either no arguments or a single bool, so they fit Action
 * and Action<bool> callbacks. In every bool method shown here, the flag is ignored.
 * DropInteraction ties these together: it moves a bag slot's view into room space, drops it onto a
 * target view, selects and redraws the pager, and then passes the slot's CenterObject to
 * ViewSprite.RunAnimation.
 */
using System;
using CocosSharp;
using ExtensionMethods;
using Behaviors;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Interactions
	{
		private sealed partial class BagSlotState
		{
			internal void RaiseObject()
			{
				// Lifts the view 10 logical units up the Y axis and leaves X as it is.
				LinkedView.SetLogicalPosition(new CCPoint(LinkedView.GetLogicalPosition().X, LinkedView.GetLogicalPosition().Y + 10f));
			}

			internal void CenterObject()
			{
				// Snaps the view back to its object's centre and then clears any transform applied
				// on top.
				LinkedView.SetLogicalPosition(LinkedView.Object.Center);
				LinkedView.ResetTransform();
			}
		}

		private sealed class DropInteraction
		{
			public ObjectView View;
			public BagSlotState Parent;

			internal void Execute(bool completed)
			{
				// If either view has left its room, the drop is abandoned and the slot view stays
				// untouched.
				if (Parent.LinkedView.RoomView == null || View.RoomView == null)
				{
					return;
				}

				Parent.LinkedView.SetTouchEnabled(true);
				// The position is converted from the parent view's space into room space before
				// Drop, so the later placement uses room coordinates.
				Parent.LinkedView.SetLogicalPosition(Parent.LinkedView.RoomView.ConvertPointFrom(Parent.LinkedView.GetLogicalPosition(), Parent.LinkedView.GetParentView()));
				View.Drop(Parent.LinkedView);
				ObjectPager.Instance.SelectObject(View.Object);
				ObjectPager.Instance.RequestRedraw();
				// The object is placed at the converted point, at the target's surface elevation.
				Parent.LinkedView.Object.PlaceAtMinz(Parent.LinkedView.GetLogicalPosition(), View.Object.SurfaceElevation);
				ViewSprite.RunAnimation(0.1, Parent.CenterObject);
				Parent.LinkedView.RoomView.GetOrCreateEffect(StringTable.ReadResourceString(34106), false);
			}
		}

		private sealed class BagReturnState
		{
			public ObjectView Target;
			public ObjectView Source;

			internal void Animate()
			{
				Target.SetNormalizedOpacity(0.1f);
				Target.SetLogicalPosition(Source.GetLogicalPosition());
				Target.SetUniformBaseScale(0.9f);

				// One named object also gets a non-uniform 0.6 by 0.9 scale and a -18 degree tilt,
				// overriding the uniform 0.9 scale set just above.
				if (Target.Object.Name.IsEqualToString(StringTable.ReadResourceString(42528)))
				{
					((CCNode)Target).ScaleX = 0.6f;
					((CCNode)Target).ScaleY = 0.9f;
					Target.SetRotationAngle(-18f);
				}
			}

			internal void Remove(bool completed)
			{
				// Destroys the view whether or not completed is true.
				Target.Destroy();
			}
		}

		private sealed class BedHoverState
		{
			public ObjectView Target;

			internal void Animate()
			{
				// Shrinks slightly to 0.85; HoverInteraction below uses 0.95 instead.
				Target.SetUniformBaseScale(0.85f);
			}
		}

		private sealed class HoverInteraction
		{
			public ObjectView Target;

			internal void Animate()
			{
				Target.SetUniformBaseScale(0.95f);
			}
		}

		private sealed class CakeReturnState
		{
			public ObjectView Target;

			internal void Animate()
			{
				// Raises the view 10 units, shrinks it to 0.85 and makes it fully transparent.
				Target.SetLogicalPosition(new CCPoint(Target.GetLogicalPosition().X, Target.GetLogicalPosition().Y + 10f));
				Target.SetUniformBaseScale(0.85f);
				Target.SetNormalizedOpacity(0f);
			}
		}

		private sealed class FadeInteraction
		{
			public ObjectView Target;
			public Action OnComplete;
			public Action<bool> OnResult;

			internal void Animate()
			{
				Target.SetNormalizedOpacity(0.1f);
				Target.SetUniformBaseScale(0.9f);
			}

			internal void Remove(bool completed)
			{
				Target.Destroy();
			}
		}

		private sealed class ChopstickContext
		{
			public ObjectView Target;
			public ObjectView Source;

			internal void Animate()
			{
				// Same fade, move and shrink as BagReturnState, without its special case for one
				// named object.
				Target.SetNormalizedOpacity(0.1f);
				Target.SetLogicalPosition(Source.GetLogicalPosition());
				Target.SetUniformBaseScale(0.9f);
			}

			internal void Remove(bool completed)
			{
				Target.Destroy();
			}
		}
	}
}
