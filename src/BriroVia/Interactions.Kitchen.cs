/*
 * Static handlers for kitchen interactions, each taking the ObjectViews involved and returning
 * whether the interaction applied. Most check the dropped or moving object's type, name or State,
 * then either attach it to a holder slot with Hold or HoldOn, change its State and redraw it, or
 * set a flag, and finish with a sound or effect. Every false return happens before anything is
 * changed. The "_stop" handlers undo a rotation or clear a flag set by their partner, so that flag
 * lives on the object between the two calls.
 */
namespace BriroVia
{
	using CocosSharp;
	using Effects2;
	using ExtensionMethods;
	using Nb4W4rDicAHvwKk6dq7;

	partial class Interactions
	{
		public static bool Ketchup_on_fries(ObjectView fries, ObjectView bottle)
		{
			if (bottle.Object.Held) return false;
			if (fries.Object.Position_state.IsEqualToString("fries_napkin"))
				return false;
			// The bottle tilts to -110 degrees whenever it touches fries it can pour on, and the
			// matching stop handler sets it back to -90 only while the bottle is moving.
			bottle.SetRotationAngle(-110f);
			// Already-ketchuped fries keep the bottle tilted but get no second suffix, which would
			// otherwise pile up as "_ketchup_ketchup".
			if (fries.Object.State.Contains("_ketchup")) return true;
			// The bottle's origin is mapped into fries coordinates, and ketchup is added only when
			// X > 5 and Y < 25. For example, (12, 20) adds it, while (12, 30) only tilts the
			// bottle.
			var p = fries.ConvertPointFrom(new CCPoint(0, 0), bottle);
			if (p.X <= 5) return true;
			if (p.Y < 25)
			{
				fries.Object.State += "_ketchup";
				fries.UpdateImage();
				bottle.PlaySound();
			}
			return true;
		}

		public static bool Ketchup_on_fries_stop(ObjectView bottle)
		{
			if (bottle.Object.Moving) bottle.SetRotationAngle(-90f);
			return true;
		}

		public static bool Mustard_on_hotdog_stop(ObjectView bottle)
		{
			if (bottle.Object.Moving) bottle.SetRotationAngle(-90f);
			return true;
		}

		public static bool Mall_return_cake(ObjectView cake, ObjectView basket)
		{
			if (!cake.Object.Name.IsEqualToString(basket.Object.String(RedK47D6Q0EhlUjlpLq.ReadResourceString(31454)))) return false;
			ViewSprite.RunAnimation(0.25, delegate { });
			cake.ScheduleOnce(cake.Destroy, 0.25f);
			return true;
		}

		public static bool Return_bowl(ObjectView carton, ObjectView holder)
		{
			// Only a carton in State "10" of the right type is taken; after Hold moves it into the
			// named slot, Center is reset from its new logical position.
			if (!carton.Object.State.IsEqualToString("10")) return false;
			if (!carton.Object.IsType("paperbowl")) return false;
			holder.Hold(carton, "bowls");
			carton.Object.Center = carton.GetLogicalPosition();
			holder.PlaySound();
			return true;
		}

		public static bool Return_carton(ObjectView carton, ObjectView holder)
		{
			if (!carton.Object.State.IsEqualToString("10")) return false;
			if (!carton.Object.IsType("carton")) return false;
			holder.Hold(carton, "cartons");
			carton.Object.Center = carton.GetLogicalPosition();
			holder.PlaySound();
			return true;
		}

		/// <summary>
		/// Unlike bowls and cartons, cups are accepted in any State.
		/// </summary>
		public static bool Return_paper_cup(ObjectView cup, ObjectView holder)
		{
			if (!cup.Object.IsType("cup")) return false;
			holder.Hold(cup, "paper_mugs");
			cup.Object.Center = cup.GetLogicalPosition();
			holder.PlaySound();
			return true;
		}

		public static bool Return_sushi(ObjectView sushi, ObjectView holder)
		{
			if (!sushi.Object.IsType("sushi")) return false;
			var FO = holder.Object.GetObjectsOn("sushi2") as Collections2.ObjectList;
			// The scan starts at index 1. If a sushi with the same "sushi" value is found, it
			// animates and returns true without attaching the new one.
			for (int i = 1; i < FO.Count; ++i)
			{
				if ((int)((DHObject)FO[i]).Value("sushi") == sushi.Object.Value("sushi"))
				{
					ViewSprite.RunAnimationCore(0.3, 0, Easing.EaseType.EaseOut, delegate { }, delegate { });
					return true;
				}
			}
			holder.Object.HoldOn(sushi.Object, "sushi2");
			holder.AddSubview(sushi);
			Animations.Arrange_sushi(holder);
			return true;
		}

		public static bool Chopstick_return(ObjectView sticks, ObjectView box)
		{
			// Chopsticks that still hold a subview cannot go back into the box.
			if (sticks.GetSubviews().Count > 0) return false;
			sticks.Object.Position_state = "box";
			sticks.UpdateImage();
			sticks.SetRotationAngle(-90f);
			ViewSprite.RunAnimationCore(0.3, 0, Easing.EaseType.EaseOut, delegate { }, delegate { });
			box.PlaySound();
			return true;
		}

		public static bool Return_sushitray(ObjectView tray, ObjectView holder)
		{
			if (! tray.Object.Name.IsEqualToString("sushi_removable")) return false;
			holder.Hold(tray, "sushi_other");
			tray.Object.Center = tray.GetLogicalPosition();
			tray.PlayDropSound();
			return true;
		}

		public static bool Return_saucer(ObjectView tray, ObjectView holder)
		{
			if (! tray.Object.IsType("saucer_removable")) return false;
			holder.Hold(tray, "plate");
			tray.Object.Center = tray.GetLogicalPosition();
			// The count includes the saucer just held, so the third saucer on the plate triggers
			// the effect instead of the drop sound.
			if (((Collections2.ObjectList)holder.Object.GetObjectsOn("plate")).Count > 2)
			{
				tray.RoomView.GetOrCreateEffect("sushi_other", false);
			}
			else
			{
				tray.PlayDropSound();
			}
			return true;
		}

		public static bool Hold_on_saucer(ObjectView thing, ObjectView plateView)
		{
			if (!plateView.GetTouchEnabled()) return false;
			// A saucer takes one thing at most, and only a "plate"-type thing.
			if ((plateView.Object.GetObjectsOn("plate") as Collections2.ObjectList).Count > 0) return false;
			if (! thing.Object.IsType("plate")) return false;
			plateView.Hold(thing, "plate");
			if (thing.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(24274)) ||
			    thing.Object.IsType(RedK47D6Q0EhlUjlpLq.ReadResourceString(24252)))
			{
				thing.RoomView.GetOrCreateEffect("sushi_other", false);
			}
			else
			{
				thing.PlayDropSound();
			}
			return true;
		}

		public static bool Hold_on_sushitray(ObjectView thing, ObjectView plateView)
		{
			if (! thing.Object.IsType("sushi")) return false;
			if (!plateView.GetTouchEnabled()) return false;
			// The tray has six slots, so a sixth item is refused.
			if ((plateView.Object.GetObjectsOn("plate") as Collections2.ObjectList).Count > 5) return false;
			bool[] array = new bool[6];
			for (int i = 0; i < 6; ++i)
			{
				array[i] = false;
			}
			foreach (object item in plateView.Object.GetObjectsOn("plate") as Collections2.ObjectList)
			{
				var current = (DHObject)item;
				// Occupied slots are found from each item's Center: bottom-row X values 18, 36 and
				// 54 give slots 0 to 2, and top-row X values 13, 31 and 49 plus 59 give 72/18-1=3
				// up to 5.
				int num3 = (int)current.Center.X;
				if (current.Center.Y > 4f)
				{
					num3 += 59;
				}
				array[num3 / 18 - 1] = true;
			}
			plateView.Hold(thing, "plate");
			for (int i = 0; i < 6; ++i)
			{
				if (!array[i])
				{
					// The first free slot gets its position back by the inverse formula. For
					// example, slot 4 gives X=4*18-41=31 with Y=8, and slot 1 gives X=36 with Y=4.
					thing.Object.Center = new CCPoint(i * 18 + ((i > 2) ? -41 : 18), (i > 2) ? 8f : 4f);
					break;
				}
			}
			thing.UpdatePosition();
			thing.PlayDropSound();
			return true;
		}

		public static bool Fill_noodle_box(ObjectView box, ObjectView spatula)
		{
			// The spatula must be moving slowly (speed 90 or less) with a positive Vector_y.
			if (spatula.Object.MovingSpeed() > 90) return false;
			if (spatula.Object.Vector_y <= 0) return false;
			if (box.Object.Held && box.Object.State.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(32044))) return false;
			if (box.Object.State.IsEqualToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(22636))) return false;
			var food = spatula.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(10824));
			if (food == null) return false;
			var foodView = spatula.GetSubviews()[0] as ObjectView;
			var center = new CCPoint(foodView.Object.Width / 2f, foodView.Object.Height / 2f);
			var p = box.ConvertPointFrom(center, foodView);
			// The center of the food, in box coordinates, must lie in a band 5 to 25 units high
			// across the box's full width.
			if (!CGRect.ContainsPoint(CGRect.Make(0f, 5f, box.GetContentBounds().Size.Width, 20f), p)) return false;
			// The food leaves the spatula's model and view before the box's State changes, so it
			// is not drawn twice.
			spatula.Object.DropFrom(food, RedK47D6Q0EhlUjlpLq.ReadResourceString(10824));
			foodView.RemoveFromSuperview();
			spatula.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(28184), false);
			box.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(22636);
			box.UpdateImage();
			box.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(28718), false);
			return true;
		}

		public static bool Sushi_in_soy(ObjectView soy, ObjectView sushi)
		{
			if (sushi.Object.MovingSpeed() > 50) return false;
			if (sushi.Object.Vector_y < 0) return false;
			// The flag lets the soy effect start once per dip; Sushi_in_soy_stop clears it so the
			// next dip can trigger it again.
			if (! sushi.Object.Bool("sushi_in_soy"))
			{
				sushi.Object.BoolValue("sushi_in_soy", true);
				sushi.RoomView.GetOrCreateEffect("soy_floor", true);
			}
			return true;
		}

		public static bool Sushi_in_soy_stop(ObjectView sushi)
		{
			sushi.Object.BoolValue("sushi_in_soy", false);
			return true;
		}

		public static bool Wheelchair_in_front_of_vehicle(ObjectView car, ObjectView chair)
		{
			// The flag stays set while the chair is in front of the vehicle and is cleared by the
			// stop handler.
			chair.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(32098), true);
			return true;
		}

		public static bool Wheelchair_in_front_of_vehicle_stop(ObjectView chair)
		{
			chair.Object.BoolValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(32098), false);
			return true;
		}
	}
}
