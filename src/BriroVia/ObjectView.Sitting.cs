using System.Collections.Generic;
using CocosSharp;
using App.Sync;
using Behaviors;
using Collections2;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia.Points;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class ObjectView : ViewSprite
	{
		public void Sit(ObjectView seatView)
		{
			// Captured before Hold changes the parent, so the old spot can be re-expressed in the
			// new parent's space once the view is held.
			CCPoint startPosition = GetLogicalPosition();
			CCRawList<ViewSprite> chldrn = GetSubviews();
			ObjectList childPoints = new ObjectList(chldrn.Count);
			for (int i = 0; i < chldrn.Count; i++)
			{
				// Converted to room coordinates so they still hold after reparenting; entry i
				// matches chldrn[i] for the ghost loop below.
				childPoints.Add(new PointValue(ComputeConvertedPoint(chldrn[i].GetLogicalPosition(), RoomView)));
			}
			// If this seat's slot is taken and it names another seat whose slot is empty, sitting
			// is redirected there instead.
			if (seatView.Object.GetObjectOn(ResourceStrings.ReadResourceString(10824)) != null)
			{
				string otherSeatName = seatView.Object.StringValue(ResourceStrings.ReadResourceString(41464));
				if (otherSeatName != null)
				{
					ObjectView otherSeat = seatView.RoomView.FindObjectViewByName(otherSeatName);
					if (otherSeat != null && otherSeat.Object.GetObjectOn(ResourceStrings.ReadResourceString(10824)) == null)
					{
						Sit(otherSeat);
						return;
					}
				}
			}
			CCPoint seatPoint = new CCPoint((float)seatView.Object.NumberValue(ResourceStrings.ReadResourceString(13380)), (float)seatView.Object.NumberValue(ResourceStrings.ReadResourceString(20224)));
			// A current occupant of this seat type is refreshed and selected before Hold replaces
			// it; this object gets the same treatment afterward.
			if (seatView.Object.IsType(ResourceStrings.ReadResourceString(10800)))
			{
				DHObject occupant = seatView.Object.GetObjectOn(ResourceStrings.ReadResourceString(10824));
				if (occupant != null)
				{
					occupant.Updated();
					ObjectPager.Instance.SelectObject(occupant);
				}
			}
			seatView.Hold(this, ResourceStrings.ReadResourceString(10824));
			if (seatView.Object.IsType(ResourceStrings.ReadResourceString(10800)))
			{
				Object.Updated();
				ObjectPager.Instance.SelectObject(Object);
			}
			SetLogicalPosition(RoomView.ComputeConvertedPoint(startPosition, FindParentView()));
			Object.NumberValue(ResourceStrings.ReadResourceString(8220), 1d);
			SetUniformBaseScale(1f);
			Object.Position_state = ResourceStrings.ReadResourceString(13334) + seatView.Object.StringValue(ResourceStrings.ReadResourceString(10824));
			UpdateImage();
			float offsetX = 0f;
			float offsetY = 0f;
			// Odd sizes shift by half a cell, e.g. Width 3 gives offsetX 0.5 while Width 4 gives
			// 0.
			if ((int)Object.Width % 2 == 1)
			{
				offsetX = 0.5f;
			}
			if ((int)Object.Height % 2 == 1)
			{
				offsetY = 0.5f;
			}
			Object.Center = new CCPoint(seatPoint.X - (float)Object.NumberValue(ResourceStrings.ReadResourceString(41422)) + offsetX, seatPoint.Y - (float)Object.NumberValue(ResourceStrings.ReadResourceString(29228)) + offsetY);
			Object.Drop_position_state = Object.Position_state;
			// The view sits at Center only while ghosts are created, then goes back so
			// UpdatePosition performs the move.
			CCPoint Position = GetLogicalPosition();
			SetLogicalPosition(Object.Center);
			if (seatView.Object.NumberValue(ResourceStrings.ReadResourceString(39670)) != 0d)
			{
				CreateHoldingGhostViews();
				for (int j = 0; j < chldrn.Count; j++)
				{
					ObjectView childView = chldrn[j] as ObjectView;
					if (childView == null || childView.Ghost == null)
					{
						continue;
					}
					CCPoint ghostPosition = childView.Ghost.GetLogicalPosition();
					// Each ghost jumps to its child's pre-sit room point, then animates over 0.3
					// back to where it was created.
					childView.Ghost.SetLogicalPosition(((PointValue)childPoints[j]).GetPoint());
					RunAnimation(0.3, () => childView.Ghost.SetLogicalPosition(ghostPosition));
				}
			}
			SetLogicalPosition(Position);
			UpdatePosition();
		}

		private void CreateHoldingGhostViews()
		{
			float num = 0f;
			if (Object.IsHeld)
			{
				// Stays zero when the object is not held, so no ghosts are made.
				num = (float)Object.held_by.NumberValue(ResourceStrings.ReadResourceString(39670));
			}
			if (num == 0f)
			{
				return;
			}
			List<string> list = new List<string>();
			list.Add(ResourceStrings.ReadResourceString(11394));
			list.Add(ResourceStrings.ReadResourceString(11414));
			foreach (string item in list)
			{
				DHObject objectOn = Object.GetObjectOn(item);
				if (objectOn == null)
				{
					continue;
				}
				ObjectView objectView = FindObjectView(objectOn);
				if (objectView == null)
				{
					continue;
				}
				// Views with a physics body are left as they are and get no ghost.
				if (objectView.B2Body != null)
				{
					continue;
				}
				ObjectView objectView2 = objectView.CreateGhostView();
				objectView2.SetUniformBaseScale(GetBaseScaleX());
				// Draw order scales with the holder's value, e.g. 1.5 gives index 300.
				objectView2.Presenter.Index = (int)(num * 200f);
			}
		}

		public ObjectView CreateGhostView()
		{
			// An existing ghost is only moved to the object's Center, so repeated calls never
			// stack ghosts.
			if (Ghost != null)
			{
				Ghost.SetLogicalPosition(FindParentView().ComputeConvertedPoint(Object.Center, Ghost.FindParentView()));
				return Ghost;
			}
			ObjectView ghostView = new ObjectView(Object, false, ResourceStrings.ReadResourceString(41496));
			foreach (ViewSprite child in CollectDescendants())
			{
				ObjectView childView = child as ObjectView;
				// Visible descendants with physics bodies are dropped from their parents before
				// the original is hidden.
				if (childView != null && childView.B2Body != null && !child.GetIsHidden())
				{
					((ObjectView)child.FindParentView()).Drop(childView);
				}
			}
			Ghost = ghostView;
			if (RoomView == null)
			{
				DeviceEnvironment.Options.CurrentRoom.AddObjectView(ghostView);
			}
			else
			{
				RoomView.AddObjectView(ghostView);
			}
			ghostView.SetLogicalPosition(ghostView.FindParentView().ConvertPointFrom(GetLogicalPosition(), FindParentView()));
			SetIsHidden(true);
			SetTouchEnabled(false);
			// The original is hidden, made untouchable and parked far off-screen; the ghost links
			// back to it and copies its drag flags.
			SetLogicalPosition(new CCPoint(-10000f, -10000f));
			ghostView.GhostOf = this;
			ghostView.MPClocalDrag = MPClocalDrag;
			ghostView.MPCisLocalTouch = MPCisLocalTouch;
			return ghostView;
		}
	}
}
