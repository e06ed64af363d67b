/*
 * Static interaction handlers that each take two object views and return whether the interaction
 * took effect. They cover food dropped into a bin, a stove being switched by an object or fire,
 * items placed on a plate, and food moved between pan and plate. Serve_egg hands fryable food to
 * Hold_on_plate, and Break_egg_place passes its arguments to Break_egg in swapped order. After
 * attaching an object to a holder, the handlers set its position in the holder's local space and
 * then refresh its image or position.
 */
using System;
using ExtensionMethods;
using CocosSharp;
using Timing;
using AppUtilities;
using Collections2;
using Nb4W4rDicAHvwKk6dq7;
using LookUpString = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Interactions
	{
		public static bool Bin(ObjectView Object, ObjectView bin)
        {
			// The drop succeeds only when the object and every object it holds carry the food
			// flag. Any non-food part rejects the whole drop before anything is changed.
			if (!Object.Object.Bool(K.food)) return false;

			foreach (DHObject held in Object.Object.AllHeldObjects())
			{
				if(!held.Bool(K.food)) return false;
			}

			GameClock.GetInstance().Detach(Object);

            Object.Object.Center = bin.GetLogicalPosition();
            Object.Object.SurfaceElevation = bin.Object.SurfaceElevation - 1f;

			// Shrinks wide objects to a width of 50; for example, a width of 200 gives a base
			// scale of 0.25.
			if (Object.Object.Width > 50f) Object.SetUniformBaseScale(50f / Object.Object.Width);

			bin.PlaySound();

			bool keepObject = AppHelper.GetBool(LookUpString.ReadResourceString(6406));

			// Held objects are always destroyed. Otherwise a configured flag chooses between
			// destroying and resetting, and either action runs after 0.25 seconds.
			if(Object.Object.Bool(K.held) || !keepObject) Object.ScheduleOnce(Object.Destroy, 0.25f);
			else Object.ScheduleOnce(Object.Reset, 0.25f);

			return true;
		}

		public static bool Ignite(ObjectView Object, ObjectView subject)
        {
			ObjectView stove;

			Object.PlayDropSound();

			// The stove view is looked up by one of two names, chosen by whether the subject is
			// fire.
			if(subject.Object.Name.IsEqualToString(K.fire)) stove = Object.RoomView.FindObjectViewByName(LookUpString.ReadResourceString(28588));
			else stove = Object.RoomView.FindObjectViewByName(K.resource);

			// Returns true in every case, including when no animation runs.
			if(Object.Object.Name.IsEqualToString(LookUpString.ReadResourceString(28620))) return true;

			// The stove animates only when its ignitable flag and the object's vitroceramics type
			// disagree.
			if(!stove.Object.Bool(K.ignitable) && Object.Object.IsType(K.vitroceramics)) Animations.Stove(stove);
			if(stove.Object.Bool(K.ignitable) && !Object.Object.IsType(K.vitroceramics)) Animations.Stove(stove);

			return true;
		}

		public static bool Hold_on_plate(ObjectView thing, ObjectView plateView)
		{
			// Every rejection check runs before the plate or the item is changed.
			if (!plateView.GetTouchEnabled()) return false;

			if (plateView.Object.Position_state.IsEqualToString(LookUpString.ReadResourceString(28650))) return false;

			if (thing.Object.Bool(LookUpString.ReadResourceString(5660))) return false;

			if (thing.Object.Height > 100f) return false;
			if (thing.Object.Width > 100f) return false;

			// The check rejects only above 8 items, so a plate already holding 8 still accepts a
			// ninth.
			if (((ObjectList)plateView.Object.GetObjectsOn(LookUpString.ReadResourceString(28664))).Count > 8) return false;

			CCPoint platePoint = plateView.RoomView.ConvertPointFrom(plateView.GetLogicalPosition(), plateView.GetParentView());
			CCPoint thingPoint = plateView.RoomView.ConvertPointFrom(thing.GetLogicalPosition(), thing.GetParentView());

			// Both points are converted into room coordinates so they can be compared. The item is
			// rejected when the plate's Y is less than the item's.
			if (platePoint.Y < thingPoint.Y) return false;

			plateView.Hold(thing, LookUpString.ReadResourceString(28664));

			thing.Object.Position_state = "";
			thing.UpdateImage();

			// Clamps the item horizontally inside the plate. With plate width 120, item width 40
			// and X 110, the right edge 130 exceeds 120, so X becomes 100.
			if (thing.Object.Center.X + thing.Object.Width / 2f > plateView.Object.Width)
			{
				thing.Object.Center = new CCPoint(plateView.Object.Width - thing.Object.Width / 2f, 0f);
			}

			if (thing.Object.Center.X < thing.Object.Width / 2f)
			{
				thing.Object.Center = new CCPoint(thing.Object.Width / 2f, 0f);
			}

			// Places the item's top 8 units below the plate's top edge.
			thing.Object.Center = new CCPoint(thing.Object.Center.X, plateView.Object.Height - thing.Object.Height / 2f - 8f);

			if (thing.Object.IsType(LookUpString.ReadResourceString(27956)))
			{
				thing.SetRotationAngle(-90f);
				thing.Object.State = LookUpString.ReadResourceString(20164);
				thing.UpdateImage();
				Holders.Fork(thing);

				// Items of this type are instead held 15 units below the plate's top edge.
				thing.Object.Center = new CCPoint(thing.Object.Center.X, plateView.Object.Height - 15f);
			}

			thing.UpdatePosition();
			thing.PlayDropSound();

			return true;
		}

		public static bool Serve_egg(ObjectView plate, ObjectView pan)
        {
			if (pan.GetSubviews().Count == 0) return false;

			if (!plate.Object.IsType(K.dependent_food)) return false;

			if (plate.Object.Position_state.IsEqualToString(LookUpString.ReadResourceString(28650))) return false;

			var dependentFood = plate.Object.Holding?[K.dependent_food];

			if (dependentFood is ObjectList dependents && dependents.Count > 0) return false;

			if (!plate.GetTouchEnabled()) return false;

			// The pan must move no faster than 200 and must not be moving downward.
			if (pan.Object.MovingSpeed() > 200d) return false;
			if (pan.Object.Vector_y < 0f) return false;

			ObjectView food = (ObjectView)pan.GetSubviews()[0];

			if(plate.GetParentView().ComputeConvertedPoint(plate.GetLogicalPosition(), plate.RoomView).Y < food.GetParentView().ComputeConvertedPoint(food.GetLogicalPosition(), plate.RoomView).Y)
			{
				return false;
			}

            if (!food.IntersectsWith(plate)) return false;

			if (food.Object.IsType(K.fryable))
			{
				bool result = Hold_on_plate(food, plate);

				// On success, the fryable food's base scale is reset to 1.
				if (result) food.SetUniformBaseScale(1f);

				return result;
			}

			string churnedProductHolder = null;

			var heldProduct = plate.Object.Holding?.ObjectForKey(LookUpString.ReadResourceString(28700));

			// Other food goes into the named holder slot only when that slot is missing or empty.
			if (heldProduct == null || (heldProduct is ObjectList heldProducts && heldProducts.Count == 0))
			{
				churnedProductHolder = LookUpString.ReadResourceString(28700);
			}

			if (churnedProductHolder == null) return false;

			// The point is taken while the food is still in the pan, and it is applied after the
			// plate holds it.
			CCPoint point = plate.ConvertPointFrom(food.GetLogicalPosition(), food.GetParentView());

			pan.Drop(food);
			plate.Hold(food, churnedProductHolder);

			food.RefreshLayerIndex();

			food.Object.Center = new CCPoint(plate.Object.Width/2f, plate.Object.Height/2f);

			food.SetLogicalPosition(point);
			food.UpdatePosition();

			if(plate.Object.GetHolderOfType(K.block_holder) != null)
			{
				// Marks the plate's block holder for a fetcher update.
				plate.Object.GetHolderOfType(K.block_holder).NeedsFetcherUpdate = true;
			}

			plate.RoomView.GetOrCreateEffect(K.table, false);

			pan.Object.StringValue(LookUpString.ReadResourceString(13860), LookUpString.ReadResourceString(19708));
			pan.StopBackgroundSound();

			return true;
        }

		public static bool Hold_in_pan(ObjectView food, ObjectView pan)
        {
			// Never rejects: the food is attached to the pan slot unconditionally.
			pan.Hold(food, K.pan);
			food.Object.Position_state = "";
			food.UpdateImage();

			return true;
		}

		public static bool Break_egg_place(ObjectView egg, ObjectView pan)
		{
			// Stops the egg first, then calls Break_egg with the pan as the first argument.
			egg.Object.StopMoving();
			return Break_egg(pan, egg);
		}
	}
}
