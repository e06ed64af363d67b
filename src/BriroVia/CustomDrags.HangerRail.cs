/*
 * Touch handlers for objects that hang on or sit in a parent object view. Hanger_rail moves a
 * hanging view along its rail by the finger's horizontal movement. It uses the recursive
 * Hanger_rail_helper to push neighbouring views aside and keep the chain inside the rail, and it
 * lifts the view off the rail when the finger strays too far. Toiletpaper dispenses a timestamped
 * copy from a counted holder on each touch start and removes one entry once more than seven copies
 * exist. Doll_hack starts a move only when the view lies over one named view; otherwise it resets
 * the view's state.
 */
using System;
using System.Collections.Generic;

using CocosSharp;

using Collections2;
using Nb4W4rDicAHvwKk6dq7;
using Input;
using ExtensionMethods;
using Easing;
using Effects2;
using Gameplay;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	using TouchPhase = global::TouchPhase.TouchPhase;
	internal partial class CustomDrags
	{
		/// <summary>
		/// Pushes the neighbour of the view at objIdx and returns a correction that every view in
		/// the chain adds to its own X. The neighbour is pushed to exactly start units from the
		/// view, then recursed on. The last view returns how far it overhangs a rail end, so one
		/// drag right of 8 whose last view ends at X 103 on a rail 100 wide yields -3 for the whole
		/// chain. The rail's flag picks which index direction counts as rightward.
		/// </summary>
		public static float Hanger_rail_helper(ObjectView rail, int objIdx, float deltax) {
			// The gap is narrowed to 5 once the rail holds more views than (Width - 60) / 10, e.g.
			// more than 10 on a rail 160 wide.
			int start = 10;
			if(((ObjectList)rail.Object.GetObjectsOn(Strings.ReadResourceString(29366))).Count > (rail.Object.Width - 60f) / 10f) {
				start = 5;
			}
			ObjectView objectView = (ObjectView)rail.GetSubviews()[objIdx];
			if(deltax > 0f) {
				CCPoint edge = rail.ConvertPointFrom(new CCPoint(objectView.Object.Center.X + objectView.Object.Width / 2f, 0f), objectView.FindParentView());
				int endIdx = rail.Object.Bool(Strings.ReadResourceString(33524)) ? objIdx + 1 : objIdx - 1;
				if(endIdx >= 0 && endIdx < rail.GetSubviews().Count) {
					ObjectView objectView2 = (ObjectView)rail.GetSubviews()[endIdx];
					// The neighbour is not yet within start of this view, so nothing is pushed and
					// no correction is needed.
					if(!(objectView.Object.Center.X + start > objectView2.Object.Center.X)) {
						return 0f;
					}
					// The effect fires only when the view was more than 11 units from the
					// neighbour before this move, meaning first contact rather than continued
					// pushing.
					if(objectView.Object.Center.X - deltax + 11f < objectView2.Object.Center.X) {
						objectView.RoomView.GetOrCreateEffect(Strings.ReadResourceString(33732), false);
					}
					float push = objectView.Object.Center.X + start - objectView2.Object.Center.X;
					objectView2.Object.Center = new CCPoint(objectView2.Object.Center.X + push, objectView2.Object.Center.Y);
					float num = Hanger_rail_helper(rail, endIdx, push);
					// The neighbour takes the same correction as its caller, so the chain keeps
					// its spacing when it is pulled back from the rail end.
					objectView2.Object.Center = new CCPoint(objectView2.Object.Center.X + num, 0f);
					objectView2.Object.SetPositionOnRail();
					objectView2.SetUniformBaseScale(objectView2.Object.Value(Strings.ReadResourceString(8220)));
					objectView2.SetLogicalPosition(objectView2.Object.Center);
					return num;
				}
				// No further neighbour exists, so this view's right edge, in rail coordinates, is
				// the chain's end; any overhang past Width comes back as a negative shift.
				if(edge.X >= rail.Object.Width) {
					return rail.Object.Width - edge.X;
				}
				return 0f;
			}
			CCPoint edge2 = rail.ConvertPointFrom(new CCPoint(objectView.Object.Center.X - objectView.Object.Width / 2f, 0f), objectView.FindParentView());
			int startIdx = rail.Object.Bool(Strings.ReadResourceString(33524)) ? objIdx - 1 : objIdx + 1;
			if(startIdx >= 0 && startIdx < rail.GetSubviews().Count) {
				ObjectView otherView = (ObjectView)rail.GetSubviews()[startIdx];
				// Mirror of the rightward case: a leftward push only happens when the other view
				// lies within start of this view's left side.
				if(!(objectView.Object.Center.X - start < otherView.Object.Center.X)) {
					return 0f;
				}
				if(objectView.Object.Center.X - deltax - start - 1f > otherView.Object.Center.X) {
					objectView.RoomView.GetOrCreateEffect(Strings.ReadResourceString(33732), false);
				}
				float push2 = objectView.Object.Center.X - start - otherView.Object.Center.X;
				otherView.Object.Center = new CCPoint(otherView.Object.Center.X + push2, otherView.Object.Center.Y);
				float num2 = Hanger_rail_helper(rail, startIdx, push2);
				otherView.Object.Center = new CCPoint(otherView.Object.Center.X + num2, otherView.Object.Center.Y);
				otherView.Object.SetPositionOnRail();
				otherView.SetUniformBaseScale(otherView.Object.Value(Strings.ReadResourceString(8220)));
				otherView.SetLogicalPosition(otherView.Object.Center);
				return num2;
			}
			// A left edge past 0 returns a positive shift that pulls the whole chain back onto the
			// rail.
			if(edge2.X < 0f) {
				return -edge2.X;
			}
			return 0f;
		}

		public static bool Hanger_rail(TouchHandler touch) {
			// A new state object is made on every call, so only values stored on the object itself
			// carry over between touch phases.
			RailDragState state = new RailDragState();
			state.View = (ObjectView)touch.TargetView;
			if(!(state.View.FindParentView() is ObjectView)) {
				return false;
			}
			if(((ObjectList)((ObjectView)state.View.FindParentView()).Object.GetObjectsOn(Strings.ReadResourceString(29366))).Count == 0) {
				return false;
			}
			HomeLayer layer = (HomeLayer)state.View.RoomView.FindParentView();
			if(touch.GetPhase() == TouchPhase.Began) {
				CCPoint cCPoint = touch.GetLocationInView(layer);
				// Stores the touch's vertical offset from the centre so later moves can measure
				// vertical drift from where the finger first grabbed.
				state.View.Object.ValueValue(Strings.ReadResourceString(33746), cCPoint.Y - state.View.Object.Center.Y);
				return true;
			}
			if(touch.GetPhase() == TouchPhase.Moved) {
				CCPoint cCPoint2 = touch.GetLocationInView(layer);
				CCPoint cCPoint3 = touch.GetPreviousLocationInView(layer);
				float num = (cCPoint2.X - cCPoint3.X) / 1f;
				// The helper works on subview indices, so this position must match the rail's
				// subview order.
				int num2 = state.View.FindParentView().GetSubviews().FastIndexOf(state.View);
				// The view moves first, and the helper's returned correction is then added on top.
				state.View.Object.Center = new CCPoint(state.View.Object.Center.X + num, state.View.GetLogicalPosition().Y);
				num = Hanger_rail_helper((ObjectView)state.View.FindParentView(), num2, num);
				state.View.Object.Center = new CCPoint(state.View.Object.Center.X + num, state.View.GetLogicalPosition().Y);
				state.View.Object.SetPositionOnRail();
				state.View.SetUniformBaseScale(state.View.Object.Value(Strings.ReadResourceString(8220)));
				state.View.SetLogicalPosition(state.View.Object.Center);
				bool flag = false;
				// The view is lifted off the rail when the finger drifts more than 40 vertically
				// from its grab offset, or ends up more than 40 beyond either side of the view.
				if(Math.Abs(cCPoint2.Y - state.View.Object.Value(Strings.ReadResourceString(33746)) - state.View.Object.Center.Y) > 40f) {
					flag = true;
				} else {
					CCPoint cCPoint4 = touch.GetLocationInView(state.View);
					if(cCPoint4.X > state.View.Object.Width + 40f || cCPoint4.X < -40f) {
						flag = true;
					}
				}
				if(flag) {
					// Resets the scale value to 1 before detaching, since rail placement may have
					// changed it.
					state.View.Object.ValueValue(Strings.ReadResourceString(8220), 1.0);
					state.View.ResetTransform();
					state.View.SetLogicalPosition(new CCPoint(state.View.GetLogicalPosition().X, state.View.GetLogicalPosition().Y + state.View.Object.Height / 2f));
					state.View.Object.Held_by.DropFrom(state.View.Object, Strings.ReadResourceString(29366));
					state.View.Object.StartMoving();
					state.View.RoomView.AddObjectView(state.View);
					// The high presenter index and centred anchor keep the detached view drawn
					// above the room while it follows the finger, 30 units off the touch point.
					state.View.Presenter.Index = 200000;
					state.View.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.5f));
					state.View.Object.Center = state.View.FindParentView().ConvertPointFrom(new CCPoint(cCPoint2.X, cCPoint2.Y - 30f), layer);
					state.View.SetLogicalPosition(state.View.Object.Center);
					ViewSprite.RunAnimationCore(0.2, 0.0, EaseType.EaseOut, new Action(state.Enlarge), null);
					state.View.Object.StringValue(Strings.ReadResourceString(10788), null);
					state.View.Object.StringValue(Strings.ReadResourceString(11436), null);
					state.View.RoomView.GetOrCreateEffect(Strings.ReadResourceString(31418), true);
				}
				return true;
			}
			if(touch.GetPhase() == TouchPhase.Ended || touch.GetPhase() == TouchPhase.Canceled) {
				// On end or cancel, the current centre becomes the logical position.
				state.View.SetLogicalPosition(new CCPoint(state.View.Object.Center.X, state.View.Object.Center.Y));
			}
			return true;
		}

		public static bool Toiletpaper(TouchHandler touch) {
			ObjectView objectView = (ObjectView)touch.TargetView;
			if(objectView.Object.Moving) {
				return false;
			}
			ObjectView objectView2 = objectView.FindParentView() as ObjectView;
			if(objectView2 == null) {
				return false;
			}
			if(!ExtensionMethods.MyExtensions.IsEqualToString(objectView.Object.Held_by.Name, Strings.ReadResourceString(33782))) {
				return false;
			}
			// The parent's counter limits how many copies can be dispensed; at 0 the touch is
			// consumed but nothing is created.
			int num = (int)objectView2.Object.Value(Strings.ReadResourceString(29442));
			if(num == 0) {
				return true;
			}
			if(touch.GetPhase() != TouchPhase.Began) {
				return false;
			}
			num--;
			objectView2.Object.ValueValue(Strings.ReadResourceString(29442), num);
			// The parent's state changes at exactly 0 and exactly 10 remaining, and its image is
			// redrawn only then.
			if(num == 0) {
				objectView2.Object.State = Strings.ReadResourceString(24484);
				objectView2.UpdateImage();
			}
			if(num == 10) {
				objectView2.Object.State = Strings.ReadResourceString(33822);
				objectView2.UpdateImage();
			}
			// The copy is stamped with the current UTC time so the later date sort can order the
			// copies.
			DHObject dHObject = objectView.Object.Copy();
			dHObject.ObjectValue(Strings.ReadResourceString(12420), DateTime.UtcNow);
			ObjectView objectView3 = new ObjectView(dHObject);
			objectView2.RoomView.AddObjectView(objectView3);
			objectView2.RoomView.Target.AddObject(dHObject);
			objectView2.Hold(objectView3, Strings.ReadResourceString(33834));
			objectView2.PlaySound();
			List<DHObject> list = objectView.RoomView.Target.FindAllByName(objectView.Object.Name);
			list.Sort(DateComparer.Default.CompareDates);
			// Up to seven objects with this name are kept; beyond that, the second entry in date
			// order is removed.
			if(list.Count <= 7) {
				return false;
			}
			ToiletPaperState state = new ToiletPaperState();
			DHObject dHObject2 = list[1];
			state.View = objectView.RoomView.FindObjectViewByObject(dHObject2);
			// With no view to animate, the object is destroyed at once instead of through the 0.5
			// second animation.
			if(state.View == null) {
				dHObject2.Destroy();
				return false;
			}
			ViewSprite.RunAnimationWithCallback(0.5, new Action(state.Remove), new Action<bool>(state.HandleDestroyed));
			return false;
		}

		public static bool Doll_hack(TouchHandler touch) {
			ObjectView objectView = (ObjectView)touch.TargetView;
			if(touch.GetPhase() != TouchPhase.Began) {
				return false;
			}
			ObjectView objectView2 = objectView.RoomView.FindObjectViewByName(Strings.ReadResourceString(33858));
			if(objectView2 != null) {
				// Converts a point offset by half the view's frame height in Y into the named
				// view's space, to test whether the view lies over it.
				CCPoint p = objectView.FindParentView().ComputeConvertedPoint(new CCPoint(objectView.GetLogicalPosition().X, objectView.GetLogicalPosition().Y + objectView.GetFrameRect().Size.Height / 2f), objectView2);
				if(CGRect.ContainsPoint(objectView2.GetContentBounds(), p)) {
					objectView.StartMoving();
					objectView.Object.Drop_position_state = "";
					objectView.Object.Center = objectView.GetLogicalPosition();
					// The move starts 20 units lower in Y than the logical position.
					objectView.Object.Center = new CCPoint(objectView.Object.Center.X, objectView.Object.Center.Y - 20f);
					objectView.UpdatePosition();
					return true;
				}
			}
			// Not over the named view: a string value is cleared and the state is emptied, and the
			// false return leaves the touch unhandled by this handler.
			objectView.Object.StringValue(Strings.ReadResourceString(10788), null);
			objectView.Object.State = "";
			objectView.UpdateImage();
			return false;
		}
	}
}
