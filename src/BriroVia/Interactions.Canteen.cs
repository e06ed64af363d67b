/*
 * Interaction handlers for canteen objects, each taking views (or objects) and returning a bool
 * after guard checks. Scoop_food builds a new object from a property bag, adds it to the spatula's
 * room and room view, and has the spatula hold it. Food_on_plate then moves that held view into
 * the first free slot of a plate. Fork_food moves a held view from its holder to the fork. The
 * other handlers tip a fork over a plate, set stacking depth, attach trays to a counter or holder,
 * and shrink and destroy fruit dropped in a basket.
 */
namespace BriroVia
{
	using System;
	using ExtensionMethods;
	using Serilog;
	using CocosSharp;
	using Effects2;
	using Nb4W4rDicAHvwKk6dq7;
	
	internal partial class Interactions
	{
		public static bool Scoop_food(ObjectView spatula, ObjectView subject)
		{
			// Rejects the scoop when the spatula's origin, converted into the subject's
			// coordinates, lies left of the subject's x = 0.
			if (spatula.ComputeConvertedPoint(new CCPoint(0f, 0f), subject).X < 0f)
			{
				return false;
			}
			if (spatula.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(28184)))
			{
				return false;
			}
			// From here the guards return true rather than false, so the interaction counts as
			// handled but nothing is created. This happens when this flag is unset, when Vector_y
			// is outside (0, 8], or when the spatula already holds a view; for example, Vector_y 8
			// passes but 8.5 stops here.
			if (!spatula.Object.Bool(RedK47D6Q0EhlUjlpLq.ReadResourceString(29960)))
			{
				return true;
			}
			if (spatula.Object.Vector_y <= 0f)
			{
				return true;
			}
			if (spatula.Object.Vector_y > 8f)
			{
				return true;
			}
			if (spatula.GetSubviews().Count != 0)
			{
				return true;
			}
			// Two keys get values built by joining resource strings with the subject's string
			// property; four bool flags are set to true and two numbers to -10.
			Storage.PropertyBag item = new Storage.PropertyBag();
			MyExtensions.SetObjectForKey(item, RedK47D6Q0EhlUjlpLq.ReadResourceString(29840) + subject.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(25766)), RedK47D6Q0EhlUjlpLq.ReadResourceString(14264));
			MyExtensions.SetObjectForKey(item, RedK47D6Q0EhlUjlpLq.ReadResourceString(28838), RedK47D6Q0EhlUjlpLq.ReadResourceString(2658));
			MyExtensions.SetObjectForKey(item, RedK47D6Q0EhlUjlpLq.ReadResourceString(29866) + subject.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(25766)) + RedK47D6Q0EhlUjlpLq.ReadResourceString(11892), RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
			MyExtensions.SetObjectForKey(item, RedK47D6Q0EhlUjlpLq.ReadResourceString(28892), RedK47D6Q0EhlUjlpLq.ReadResourceString(28922));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(5826));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(28950));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(10746));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToBoolValue(true), RedK47D6Q0EhlUjlpLq.ReadResourceString(28110));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToNumberValue(-10L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5290));
			MyExtensions.SetValueForKey(item, Conversion.ObjectItem.ToNumberValue(-10L), RedK47D6Q0EhlUjlpLq.ReadResourceString(5296));
			// The object is added to the room first, then its view to the room view, and only then
			// is it positioned and held.
			DHObject value = new DHObject(item, spatula.Object.Room);
			value.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(22060);
			spatula.Object.Room.AddObject(value);
			value.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(25766), subject.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(25766)));
			ObjectView itemView = new ObjectView(value);
			spatula.RoomView.AddObjectView(itemView);
			// Places the new view at (8, height - 4) in spatula space, converted into room-view
			// space; a spatula 20 high gives local point (8, 16).
			itemView.SetLogicalPosition(spatula.RoomView.ConvertPointFrom(new CCPoint(8f, spatula.Object.Height - 4f), spatula));
			spatula.Hold(itemView, RedK47D6Q0EhlUjlpLq.ReadResourceString(10824));
			spatula.UpdateImage();
			itemView.UpdatePosition();
			// Sets a flag on the spatula, and the effect name comes from a string property of the
			// subject.
			spatula.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(29974), true);
			subject.RoomView.GetOrCreateEffect(subject.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(29992)), false);
			return true;
		}

		// 把铲子上的食物放到盘子的空位上
		public static bool Food_on_plate(ObjectView plate, ObjectView spatula)
		{
			// Needs a view already held by the spatula, as left by Scoop_food.
			if (spatula.GetSubviews().Count == 0)
			{
				return false;
			}
			if (!plate.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28006)))
			{
				return false;
			}
			if (MyExtensions.IsEqualToString(plate.Object.Position_state, RedK47D6Q0EhlUjlpLq.ReadResourceString(28650)))
			{
				return false;
			}

			// 如果盘子上已经有食物，直接返回false
			if (plate.Object.Holding?[RedK47D6Q0EhlUjlpLq.ReadResourceString(28006)] is Collections2.ObjectList plateHeldView && plateHeldView.Count > 0)
			{
				return false;
			}

			// 找到第一个空的位置
			string flagType = null;
			// Checks four slot keys in a fixed order; the first key whose list is missing or empty
			// wins.
			foreach (string slotType in new string[]
			{
				RedK47D6Q0EhlUjlpLq.ReadResourceString(30006),
				RedK47D6Q0EhlUjlpLq.ReadResourceString(30020),
				RedK47D6Q0EhlUjlpLq.ReadResourceString(30034),
				RedK47D6Q0EhlUjlpLq.ReadResourceString(30048)
			})
			{
				Collections2.ObjectList slotItems = plate.Object.Holding?.ObjectForKey(slotType) as Collections2.ObjectList;
				if (slotItems == null || slotItems.Count == 0)
				{
					flagType = slotType;
					break;
				}
			}
			if (flagType == null)
			{
				return false;
			}

			if (!plate.GetTouchEnabled())
			{
				return false;
			}
			// The plate accepts food only while it has at most three subviews.
			if (plate.GetSubviews().Count > 3)
			{
				return false;
			}
			// A spatula moving faster than 200, or with Vector_y below 1, is rejected.
			if (spatula.Object.MovingSpeed() > 200d)
			{
				return false;
			}
			if (spatula.Object.Vector_y < 1f)
			{
				return false;
			}

			ObjectView foodView = spatula.GetSubviews()[0] as ObjectView;
			// Both positions are converted through their parents into the plate's room view; the
			// drop is refused when the plate's Y is below the food's Y.
			if (plate.FindParentView().ComputeConvertedPoint(plate.GetLogicalPosition(), plate.RoomView).Y < foodView.FindParentView().ComputeConvertedPoint(foodView.GetLogicalPosition(), plate.RoomView).Y)
			{
				return false;
			}
			if (!foodView.IntersectsWith(plate))
			{
				return false;
			}

			// This target point is computed while the food is still under the spatula, using its
			// current parent view.
			CCPoint center = plate.ConvertPointFrom(foodView.GetLogicalPosition(), foodView.FindParentView());
			spatula.Drop(foodView);

			// 放置食物
			plate.Hold(foodView, flagType);
			// Slot offsets for a 40×30 plate: first slot (20, 18), second (10, 14), third (30,
			// 13), fourth (20, 5.5).
			if (MyExtensions.IsEqualToString(flagType, RedK47D6Q0EhlUjlpLq.ReadResourceString(30006)))
			{
				foodView.Object.Center = new CCPoint(plate.Object.Width / 2f, plate.Object.Height / 2f + 3f);
			}
			else if (MyExtensions.IsEqualToString(flagType, RedK47D6Q0EhlUjlpLq.ReadResourceString(30020)))
			{
				foodView.Object.Center = new CCPoint(plate.Object.Width / 4f, plate.Object.Height / 3f + 4f);
			}
			else if (MyExtensions.IsEqualToString(flagType, RedK47D6Q0EhlUjlpLq.ReadResourceString(30034)))
			{
				foodView.Object.Center = new CCPoint(plate.Object.Width / 4f * 3f, plate.Object.Height / 3f + 3f);
			}
			else if (MyExtensions.IsEqualToString(flagType, RedK47D6Q0EhlUjlpLq.ReadResourceString(30048)))
			{
				foodView.Object.Center = new CCPoint(plate.Object.Width / 2f, plate.Object.Height / 4f - 2f);
			}

			// 更新食物显示和位置
			foodView.UpdateImage();
			// After Center is set, the logical position becomes the point computed before the
			// drop, and then the position is refreshed.
			foodView.SetLogicalPosition(center);
			foodView.UpdatePosition();

			if (plate.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)) != null)
			{
				// Marks the plate's holder of this type so it refreshes its fetcher.
				plate.Object.GetHolderOfType(RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)).NeedsFetcherUpdate = true;
			}
			// Clears the flag that makes Scoop_food return false at its second guard while it is
			// set.
			spatula.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28184), false);
			plate.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(28718), false);
			return true;
		}
		
		public static bool Fork_food(ObjectView food, ObjectView fork)
		{
			// The fork must be empty and moving, and the food must be touchable and held by an
			// object of the plate type.
			if (fork.GetSubviews().Count > 0)
			{
				return false;
			}
			if (!fork.Object.Moving)
			{
				return false;
			}
			if (!food.GetTouchEnabled())
			{
				return false;
			}
			if (!food.Object.IsHeld)
			{
				return false;
			}
			if (!food.Object.Held_by.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(28006)))
			{
				return false;
			}
			CCPoint xyDistance;
			// Probe point (10, 20) in fork space, converted into food space, must fall inside the
			// food's content bounds.
			xyDistance = new CCPoint(10f, 20f);
			CCPoint foodPoint = food.ConvertPointFrom(xyDistance, fork);
			if (!CGRect.ContainsPoint(food.GetContentBounds(), foodPoint))
			{
				return false;
			}
			// Detaches the food from its current holder before the fork takes it; every path of
			// this method returns false.
			food.Object.Held_by.Drop(food.Object);
			fork.Hold(food, RedK47D6Q0EhlUjlpLq.ReadResourceString(27974));
			return false;
		}
		
		public static bool Put_over_plate(ObjectView plate, ObjectView fork)
		{
			// The half-turn action is prepared before the guards, but it runs only when every
			// guard passes.
			HalfTurnViewAction halfTurn = new HalfTurnViewAction();
			halfTurn.HalfTurnTarget = fork;
			if (!fork.Object.Moving)
			{
				return false;
			}
			if (!plate.GetTouchEnabled())
			{
				return false;
			}
			if (fork.GetSubviews().Count > 0)
			{
				return false;
			}
			if (plate.GetSubviews().Count == 0)
			{
				return false;
			}
			// Runs the half turn as a 0.2-second animation.
			ViewSprite.RunAnimation(0.2, new Action(halfTurn.TurnHalf));
			return true;
		}
		
		public static void Put_over_plate_stop(ObjectView subject)
		{
			SubjectContext context = new SubjectContext();
			context.SubjectView = subject;
			// No animation runs when the subject's state matches this string.
			if (subject.Object.State.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(20164)))
			{
				return;
			}
			ViewSprite.RunAnimation(0.2, new Action(context.Execute));
		}
		
		public static bool Prioritise_placement(ObjectView thing, ObjectView surface)
		{
			if (!thing.Object.Stackable)
			{
				return false;
			}
			// The depth comes from a value on the surface. A nonzero depth sets the presenter
			// index to depth × 200, so 3 gives 600; zero leaves the index unchanged.
			int depth = (int)surface.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(30062));
			if (depth != 0)
			{
				thing.Presenter.Index = depth * 200;
			}
			thing.PutDownAtMinZ(depth);
			return true;
		}
		
		public static bool Tray_on_counter(ObjectView tray, ObjectView counter)
		{
			tray.PlayDropSound();
			// Trays of any other type still return true after the drop sound plays.
			if (!tray.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27902)))
			{
				return true;
			}
			counter.Hold(tray, RedK47D6Q0EhlUjlpLq.ReadResourceString(30080));
			// Keeps the tray's X and sets its Y to -10.
			tray.Object.Center = new CCPoint(tray.Object.Center.X, -10f);
			tray.UpdatePosition();
			return true;
		}
		
		public static bool Canteen_place_in_basket_test(DHObject fruit, DHObject basket)
		{
			// Only the fruit's type is tested; the basket argument is ignored.
			return fruit.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(29642));
		}
		
		public static bool Canteen_place_in_basket(ObjectView fruit, ObjectView basket)
		{
			// A basket at (100, 50) with height 20 puts the fruit at (100, 40), 10 below the
			// basket's elevation and at scale 0.7.
			fruit.Object.Center = new CCPoint(basket.GetLogicalPosition().X, basket.GetLogicalPosition().Y - basket.Object.Height / 2f);
			fruit.Object.SurfaceElevation = basket.Object.SurfaceElevation - 10f;
			fruit.SetUniformBaseScale(0.7f);
			((CCNode)fruit).ScheduleOnce(new Action<float>(fruit.Destroy), 0.25f);
			return true;
		}
		
		public static bool Hold_tray(ObjectView trayView, ObjectView holder)
		{
			// Refuses null views, non-tray types, and holders that already have a subview.
			if (trayView == null)
			{
				return false;
			}
			if (holder == null)
			{
				return false;
			}
			if (!trayView.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(27902)))
			{
				return false;
			}
			if (holder.GetSubviews().Count > 0)
			{
				return false;
			}
			holder.Hold(trayView, RedK47D6Q0EhlUjlpLq.ReadResourceString(30098));
			// Centres the tray in the holder, then sets its position state and refreshes its
			// image.
			trayView.Object.Center = new CCPoint(holder.Object.Width / 2f, holder.Object.Height / 2f);
			trayView.UpdatePosition();
			trayView.Object.Position_state = RedK47D6Q0EhlUjlpLq.ReadResourceString(20392);
			trayView.UpdateImage();
			return true;
		}
	}
}
