/*
 * Drives a drag of an object view through a room, one call per touch phase. Began puts the object
 * into moving state and stores the touch's room X and a grab offset. Moved shifts the view by the
 * touch delta, derives a vertical scale from its height in the room, and holds it on a rail, on a
 * shelf, on a surface or inside a floor band. Ended or Canceled stops the move, may pass the
 * object to an entrance, estimates a horizontal velocity from stored samples, moves the object to
 * a neighbouring room past an edge, and requests page changes. Values stored on the object carry
 * state from one phase to the next.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

namespace BriroVia
{
	partial class CustomDrags
	{
		/// <summary>
		/// Returns false only when the touched view has no room view; every other path, including
		/// phases not handled below, returns true. The target view must be an ObjectView and its
		/// room view's parent a HomeLayer, or the casts throw.
		/// </summary>
		public static bool ProcessTouch(Input.TouchHandler touch)
		{
			// The context is used only at release, as the target of the animation callback.
			DragContext Context = new DragContext();
			Context.View = (ObjectView)touch.TargetView;
			ObjectView CursorSprite = Context.View;

			if (CursorSprite.RoomView == null)
			{
				return false;
			}

			var Layer = (Gameplay.HomeLayer)CursorSprite.RoomView.FindParentView();

			bool Collided = false;
			// A 50-unit strip along the frame's maximum-Y edge, full width; e.g. a frame at Y 700
			// with height 120 gives a strip from 770 to 820.
			CGRect DragBounds = CGRect.Make(CGRect.GetMinX(CursorSprite.GetFrameRect()), CGRect.GetMinY(CursorSprite.GetFrameRect()) + CursorSprite.GetFrameRect().Size.Height - 50f, CursorSprite.GetFrameRect().Size.Width, 50f);
			// Collided is true if any listed top-level object in the room overlaps the strip; it
			// is computed before the phase is checked and is used by both Moved and release.
			List<DHObject> Surfaces = CursorSprite.Object.Room.FindTopLevelByType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33564));

			foreach (DHObject Surface in Surfaces)
			{
				if (CGRect.IntersectsRect(Surface.Rect, DragBounds) == true)
				{
					Collided = true;
				}
			}

			var TouchState = touch.GetPhase();

			if (TouchState == TouchPhase.TouchPhase.Began)
			{
				CursorSprite.Object.StartMoving();
				CursorSprite.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(25130), touch.GetLocationInView(CursorSprite.RoomView).X);

				// Grab point relative to the view's horizontal centre; e.g. X 30 on a 100-wide
				// view gives −20. A mirrored view flips the sign.
				float GrabOffset = touch.GetLocationInView(CursorSprite).X - CursorSprite.GetFrameRect().Size.Width / 2f;

				if (CursorSprite.ScaleX < 0f)
				{
					GrabOffset = -GrabOffset;
				}

				CursorSprite.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33576), GrabOffset);

				return true;
			}

			if (TouchState == TouchPhase.TouchPhase.Moved)
			{
				// A move without a prior Began is reported handled but changes nothing.
				if (CursorSprite.Object.Moving == false)
				{
					return true;
				}

				bool OnRail = false;
				bool OnShelf = false;

				// The name of what the view interacts with picks the rail mode, the shelf mode, or
				// the free rules below.
				if (CursorSprite.InteractingWith != null &&
				ExtensionMethods.MyExtensions.IsEqualToString(CursorSprite.InteractingWith.Object.Name, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33606)) == true)
				{
					OnRail = true;
				}
				else if (CursorSprite.InteractingWith != null &&
				ExtensionMethods.MyExtensions.IsEqualToString(CursorSprite.InteractingWith.Object.Name, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33626)) == true)
				{
					OnShelf = true;
				}

				CCPoint TouchPointPos = touch.GetLocationInView(Layer);
				CCPoint PreviousTouchPointPos = touch.GetPreviousLocationInView(Layer);

				CursorSprite.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(25130), touch.GetLocationInView(CursorSprite.RoomView).X);

				float DeltaY = TouchPointPos.Y - PreviousTouchPointPos.Y;
				float DeltaX = TouchPointPos.X - PreviousTouchPointPos.X;

				// The view moves by the touch delta rather than to the touch point, so the grab
				// offset is kept.
				CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X + DeltaX, CursorSprite.GetLogicalPosition().Y + DeltaY));

				if (OnShelf == true)
				{
					// Shelf scale is (Y + H/2 − 300)/400, capped at 1; e.g. an edge at 600 gives
					// 0.75. The scaled edge is then kept at 485 or above.
					CursorSprite.ScaleY = (float)Math.Min((CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f - 300f) / 400d, 1d);

					if (CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height * CursorSprite.ScaleY / 2d < 485d)
					{
						CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X, 485f - CursorSprite.Object.Height * CursorSprite.ScaleY / 2f));
					}
				}
				else
				{
					// Elsewhere the scale is (Y + H/2 − 100)/680, capped at 1, so it reaches 1 at
					// 780; e.g. 440 gives 0.5.
					CursorSprite.ScaleY = (float)Math.Min((CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f - 100f) / 680d, 1d);
				}

				// When the wide strip touched a surface and the edge is below 880, a 5-unit strip
				// is retested. If nothing touches it, the move and scale are undone and Collided
				// is set back to true, so the object stays on the surface.
				if (Collided == true && CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f < 880f)
				{
					Collided = false;
					DragBounds = CGRect.Make(CGRect.GetMinX(CursorSprite.GetFrameRect()), CGRect.GetMinY(CursorSprite.GetFrameRect()) + CursorSprite.GetFrameRect().Size.Height - 5f, CursorSprite.GetFrameRect().Size.Width, 5f);

					foreach (DHObject Surface in Surfaces)
					{
						if (CGRect.IntersectsRect(Surface.Rect, DragBounds) == true)
						{
							Collided = true;
						}
					}

					if (Collided == false)
					{
						CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X - DeltaX, CursorSprite.GetLogicalPosition().Y - DeltaY));
						CursorSprite.ScaleY = (float)Math.Min((CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f - 100f) / 680d, 1d);
						Collided = true;
					}
				}

				// This flag is cleared on every move and set again only where the free branch
				// pushes back a move below 820.
				CursorSprite.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33644), false);

				// Below full scale, rail and shelf zero the velocity and the stored grab offset;
				// the rail also snaps X to the touch's room X.
				if (OnRail == true)
				{
					if (CursorSprite.ScaleY < 1d)
					{
						CursorSprite.Object.Vector_x = 0f;
						CursorSprite.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33576), 0d);
						CursorSprite.SetLogicalPosition(new CCPoint(touch.GetLocationInView(CursorSprite.RoomView).X, CursorSprite.GetLogicalPosition().Y));
					}
				}
				else if (OnShelf == true)
				{
					if (CursorSprite.ScaleY < 1d)
					{
						CursorSprite.Object.Vector_x = 0f;
						CursorSprite.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33576), 0d);
					}
				}
				else if (Collided == true)
				{
					CursorSprite.Object.ValueValue("looking", CursorSprite.ScaleY);
				}
				else
				{
					// Free movement keeps Y + H/2 between 820 and 880. Above 880 it is clamped.
					// Below 820 it snaps to 820 at full scale; otherwise the move is undone,
					// vertically only when dragging down, and the flag is set.
					if (CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f > 880f)
					{
						CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X, 880f - CursorSprite.Object.Height / 2f));
					}

					if (CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f < 820f)
					{
						if (CursorSprite.ScaleY == 1d)
						{
							CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X, 820f - CursorSprite.Object.Height / 2f));
						}
						else
						{
							if (DeltaY < 0f)
							{
								CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X - DeltaX, CursorSprite.GetLogicalPosition().Y - DeltaY));
							}
							else
							{
								CursorSprite.SetLogicalPosition(new CCPoint(CursorSprite.GetLogicalPosition().X - DeltaX, CursorSprite.GetLogicalPosition().Y));
							}

							CursorSprite.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33644), true);
						}
					}

					CursorSprite.ScaleY = (float)Math.Min((CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f - 100f) / 680d, 1d);
					CursorSprite.Object.ValueValue("looking", CursorSprite.ScaleY);
				}

				// Elevation is read from Center before Center is refreshed from the view below.
				// Draw order is 200 times that elevation.
				CursorSprite.Object.SurfaceElevation = (int)(CursorSprite.Object.Center.Y + CursorSprite.Object.Height * CursorSprite.ScaleY / 2d);
				CursorSprite.Presenter.Index = (int)(200f * CursorSprite.Object.SurfaceElevation);
				CursorSprite.Object.Center = CursorSprite.GetLogicalPosition();

				// ScaleX takes its size from ScaleY and its sign from a stored bool.
				if (CursorSprite.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)) == true)
				{
					CursorSprite.ScaleX = -Math.Abs(CursorSprite.ScaleY);
				}
				else
				{
					CursorSprite.ScaleX = Math.Abs(CursorSprite.ScaleY);
				}

				return true;
			}

			if (TouchState == TouchPhase.TouchPhase.Ended ||
			TouchState == TouchPhase.TouchPhase.Canceled)
			{
				// Shelf detection is repeated because each phase is a separate call.
				bool OnShelf = CursorSprite.InteractingWith != null &&
				ExtensionMethods.MyExtensions.IsEqualToString(CursorSprite.InteractingWith.Object.Name, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33626)) == true;

				Levels.Room2 Car = null;

				CursorSprite.Object.StopMoving();

				if (OnShelf == true)
				{
					CursorSprite.Object.ValueValue("looking", CursorSprite.ScaleY);
				}
				else if (CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f < 820f ||
				CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f > 880f)
				{
					// Outside the 820–880 band, a position inside the named entrance's frame goes
					// to Interactions.Entrance, and a true result ends handling.
					ObjectView Entrance = CursorSprite.RoomView.FindObjectViewByName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(33656));

					if (Entrance != null && CGRect.ContainsPoint(Entrance.GetFrameRect(), CursorSprite.GetLogicalPosition()) == true)
					{
						if (Interactions.Entrance(CursorSprite, Entrance) == true)
						{
							return true;
						}
					}

					// With no surface below, a 0.3-second animation runs with the context's Update
					// as callback, and "looking" is set to 1.
					if (Collided == false)
					{
						if (CursorSprite.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)) == true)
						{
							CursorSprite.ScaleX = -Math.Abs(CursorSprite.ScaleX);
						}

						Effects2.ViewSprite.RunAnimation(0.3, new Action(Context.Update));
						CursorSprite.Object.ValueValue("looking", 1d);
					}
				}

				object Samples = CursorSprite.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14852));
				Collections2.ObjectList SampleList = Samples as Collections2.ObjectList;
				float Momentum = 0f;

				// The loop adds four adjacent differences, which reduce to the first sample minus
				// the fifth; e.g. 120,110,100,90,80 gives (120 − 80)/4 = 10. This needs more than
				// five samples.
				if (SampleList != null && SampleList.Count > 5)
				{
					for (int i = 1; i < 5; i++)
					{
						Momentum += ExtensionMethods.MyExtensions.IntValue(SampleList[i - 1]) - ExtensionMethods.MyExtensions.IntValue(SampleList[i]);
					}

					CursorSprite.Object.Vector_x = Momentum / 4f;
				}

				// Half the width scaled by Vector_x/50; e.g. width 100 at velocity 10 gives 10, so
				// the right crossing lies at room width − 10.
				float EdgeMargin = CursorSprite.Object.Width / 2f * (CursorSprite.Object.Vector_x / 50f);

				Notification.ObjectHandlers.GetSharedHandler();

				// Crossing right looks for the neighbour at (1, 0) and pulls Center back by this
				// room's width.
				if (CursorSprite.GetLogicalPosition().X > CursorSprite.Object.Room.GetWidth() - EdgeMargin)
				{
					Car = App.Sync.DeviceEnvironment.GetInstance().FindNeighborTile(CursorSprite.Object.Room, 1, 0);

					if (Car != null)
					{
						CursorSprite.Object.Center = new CCPoint(CursorSprite.Object.Center.X - CursorSprite.Object.Room.GetWidth(), CursorSprite.Object.Center.Y);
					}
				}
				else if (CursorSprite.GetLogicalPosition().X < -EdgeMargin && CursorSprite.ScaleY > 0.9)
				{
					// Crossing left also needs ScaleY above 0.9; the new X is the neighbour's
					// width plus X, minus 7 times the velocity.
					Car = App.Sync.DeviceEnvironment.GetInstance().FindNeighborTile(CursorSprite.Object.Room, -1, 0);

					if (Car != null)
					{
						CursorSprite.Object.Center = new CCPoint(Car.GetWidth() + CursorSprite.Object.Center.X - 7f * CursorSprite.Object.Vector_x, CursorSprite.Object.Center.Y);
					}
				}

				// With a neighbour, an effect is created under one of two keys, chosen by the
				// object's name. The object then moves rooms, and its view is parked at (0, −1000)
				// and detached.
				if (Car != null)
				{
					if (ExtensionMethods.MyExtensions.IsEqualToString(CursorSprite.Object.Name, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740)) == true)
					{
						CursorSprite.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740), false);
					}
					else
					{
						CursorSprite.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15554), false);
					}

					CursorSprite.Object.Room.MoveObjectTo(CursorSprite.Object, Car);
					CursorSprite.SetLogicalPosition(new CCPoint(0, -1000));
					CursorSprite.RemoveFromSuperview();

					if (CursorSprite.GetLogicalPosition().Y + CursorSprite.Object.Height / 2f < 820f)
					{
						CursorSprite.Object.Center = new CCPoint(CursorSprite.Object.Center.X, 820f - CursorSprite.Object.Height / 2f);
					}

					// Only the device where the touch is local sends the room change.
					if (CursorSprite.MPCisLocalTouch == true)
					{
						App.Sync.DeviceEnvironment.GetSyncSession().SendRoomChange(Car, 0, false);
					}
				}

				// Paging needs more than one page. Pages step by 512 and the view spans 1024. On
				// page 2, X below 1024 goes back and X above 2048 goes forward, and the forward
				// request is sent only for a local touch.
				if (Layer.GetMaxIndex() <= 1)
				{
					return true;
				}

				if (Layer.GetPageIndex() > 0 && CursorSprite.GetLogicalPosition().X < Layer.GetPageIndex() * 512)
				{
					if (CursorSprite.MPCisLocalTouch == true)
					{
						App.Sync.DeviceEnvironment.GetSyncSession().SendPreviousPage();
					}

					return true;
				}

				if (Layer.GetPageIndex() < Layer.GetMaxIndex() &&
				CursorSprite.GetLogicalPosition().X > 1024 + Layer.GetPageIndex() * 512 &&
				CursorSprite.MPCisLocalTouch == true)
				{
					App.Sync.DeviceEnvironment.GetSyncSession().SendNextPage();
				}

				return true;
			}

			return true;
		}
	}
}
