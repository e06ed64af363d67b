/*
 * Scrolls an inner content view inside this view's frame by touch drags, with momentum and elastic
 * bounce at the edges. Added subviews and Children go to the content view, and ContentSize sets
 * its size. TouchesMoved moves the content, and TouchesEnded schedules Decelerate to keep applying
 * the decaying velocity through ScrollBy.
 */
using Input;
using BriroVia;
using CocosSharp;
using Events;
using System;
using Effects2;

namespace App.Scrolling
{
	internal class BounceScrollView : ViewSprite
	{
		private float velocityX;

		private float velocityY;

		private bool isTouching;

		private ViewSprite contentView;

		public CCSize ContentSize
		{
			get
			{
				return contentView.GetFrameRect().Size;
			}
			set
			{
				// Only the size changes, and the current origin is kept.
				contentView.SetFrameRect(new CGRect(contentView.GetFrameRect().origin.X, contentView.GetFrameRect().origin.Y, value.Width, value.Height));
			}
		}

		public BounceScrollView() : this(new CGRect(0f, 0f, 0f, 0f))
		{
		}

		public BounceScrollView(CGRect frame) : base(frame)
		{
			contentView = new ViewSprite();
			// Calls the base method because the override below redirects to the content view.
			base.AddSubview(contentView);
		}

		public override void AddSubview(ViewSprite view)
		{
			contentView.AddSubview(view);
		}

		public CCRawList<ViewSprite> Children
		{
			get
			{
				return contentView.GetSubviews();
			}
		}

		public override void TouchesMoved(TouchEvent touchEvent)
		{
			TouchHandler touch = touchEvent.GetTouch() as TouchHandler;
			float deltaX = touch.GetLocationInView(this).X - touch.GetPreviousLocationInView(this).X;
			float deltaY = touch.GetLocationInView(this).Y - touch.GetPreviousLocationInView(this).Y;
			// The velocity is the most recent delta, so momentum reflects the last move only.
			velocityX = deltaX;
			velocityY = deltaY;
			isTouching = true;
			ScrollBy(deltaX, deltaY, true);
		}

		/// <summary>
		/// While dragging, any move past an edge is quartered. Otherwise, slow overscroll springs
		/// back a tenth of the overshoot, so origin X 40 gives a step of -4, while faster motion
		/// halves the velocity.
		/// </summary>
		private void ScrollBy(float deltaX, float deltaY, bool isDragging)
		{
			CGRect content = contentView.GetFrameRect();
			CGRect frame = GetFrameRect();
			// If the content fits the frame on an axis, it never scrolls on that axis.
			if (content.size.Width <= frame.size.Width)
			{
				deltaX = 0f;
			}
			if (content.size.Height <= frame.size.Height)
			{
				deltaY = 0f;
			}
			if (content.origin.X > 0f)
			{
				if (isDragging)
				{
					if (deltaX > 0f)
					{
						deltaX /= 4f;
					}
				}
				else if (deltaX < 1f)
				{
					velocityX = 0f;
					deltaX = -content.origin.X / 10f;
				}
				else
				{
					velocityX *= 0.5f;
				}
			}
			if (content.origin.Y > 0f)
			{
				if (isDragging)
				{
					if (deltaY > 0f)
					{
						deltaY /= 4f;
					}
				}
				else if (deltaY < 1f)
				{
					velocityY = 0f;
					deltaY = -content.origin.Y / 10f;
				}
				else
				{
					velocityY *= 0.5f;
				}
			}
			if (content.size.Width > frame.size.Width && content.origin.X + content.size.Width < frame.size.Width)
			{
				if (isDragging)
				{
					if (deltaX < 0f)
					{
						deltaX /= 4f;
					}
				}
				else if (deltaX > -1f)
				{
					velocityX = 0f;
					deltaX = -(content.origin.X + content.size.Width - frame.size.Width) / 10f;
				}
				else
				{
					velocityX *= 0.5f;
				}
			}
			if (content.size.Height > frame.size.Height && content.origin.Y + content.size.Height < frame.size.Height)
			{
				if (isDragging)
				{
					if (deltaY < 0f)
					{
						deltaY /= 4f;
					}
				}
				else if (deltaY > -1f)
				{
					velocityY = 0f;
					deltaY = -(content.origin.Y + content.size.Height - frame.size.Height) / 10f;
				}
				else
				{
					velocityY *= 0.5f;
				}
			}
			contentView.SetLogicalPosition(new CCPoint((float)Math.Round(contentView.GetLogicalPosition().X + deltaX), (float)Math.Round(contentView.GetLogicalPosition().Y + deltaY)));
		}

		public bool TryScrollBy(float deltaX, float deltaY)
		{
			CCPoint position = contentView.GetLogicalPosition();
			ScrollBy(deltaX, deltaY, true);
			// Reports whether a drag would move the content, then restores the position. The
			// velocities are unaffected because dragging never changes them.
			bool moved = !position.Equals(contentView.GetLogicalPosition());
			contentView.SetLogicalPosition(position);
			return moved;
		}

		public override void TouchesEnded(TouchEvent touchEvent)
		{
			base.TouchesEnded(touchEvent);
			Schedule(Decelerate, 0f);
			isTouching = false;
		}

		private void Decelerate(float dt)
		{
			velocityX *= 0.96f;
			velocityY *= 0.96f;
			// The velocity still decays during a touch, but the content does not move until the
			// finger lifts.
			if (isTouching)
			{
				return;
			}
			ScrollBy(velocityX, velocityY, false);
		}

		public void ResetVelocity()
		{
			velocityX = (velocityY = 0f);
		}
	}
}
