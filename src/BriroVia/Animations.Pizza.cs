/*
 * Drives a pizza-making scene: each static method takes one ObjectView and updates its opacity,
 * visibility, position, state or image from values stored on scene objects. The shared data is the
 * dough's "CookFade" value and its state: Cook_pizza raises CookFade on the dough sitting in the
 * oven and switches the state from "Dough" to "Bits" once it passes 1000. Pizza, the flame, the
 * tick and the icon holder read that value and state back. The blinking indicators use the wall
 * clock rather than a call counter, so their phase does not depend on how often they are called.
 * The MPC_ methods only forward to their counterparts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Sync;
using AppUtilities;
using CocosSharp;
using Counters;
using Effects2;
using ExtensionMethods;
using Frames;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
	partial class Animations
	{
		static void RemoveOldestObjectsMax(ObjectView thing, int max)
		{
			// Sorting ascending by "rawArg" puts the lowest values first, and those are the ones
			// removed. For example, with five same-named objects and max 3, the two lowest are
			// removed.
			var objectsSimilarToThing = thing.RoomView.Target.FindAllByName(thing.Object.Name).OrderBy(
				o => o.Value("rawArg")).ToList();

			while (objectsSimilarToThing.Count > max)
			{
				var hideAction = new HideObjectAction();
				var toDestroy = objectsSimilarToThing[0];
				hideAction.Target = thing.RoomView.FindObjectViewByObject(toDestroy);

				objectsSimilarToThing.RemoveAt(0);

				// If the object has a view, it fades out over 0.5 seconds and is destroyed in the
				// callback. If it has no view, it is destroyed at once.
				if (hideAction.Target != null)
					ViewSprite.RunAnimationWithCallback(0.5, hideAction.Hide, hideAction.Destroy2);
				else
					toDestroy.Destroy();
			}
		}

		/// <summary>
		/// Only forwards to Pizza with the same view.
		/// </summary>
		public static void MPC_pizza(ObjectView pizza)
		{
			Pizza(pizza);
		}

		public static void Pizza(ObjectView pizza)
		{
			var fade = (int)pizza.Object.Value("CookFade");
			CCSprite item = pizza.Overlaysprite;

			// The last subview that is not an ObjectView wins. If there is none, the overlay
			// sprite is used.
			for (var i = 0; i < pizza.GetSubviews().Count; i++)
			{
				if (pizza.GetSubviews()[i] is ObjectView)
					continue;

				item = pizza.GetSubviews()[i];
			}

			if (item == null || item is ObjectView)
				return;

			if (pizza.Object.State.IsEqualToString("Dough"))
			{
				// This maps CookFade 0..1000 onto opacity 0..255. For example, 500 gives 127.5,
				// which is truncated to 127.
				item.Opacity = (byte) (fade / 1000f * 255f);
			}
			else
			{
				item.Opacity = 0;
			}
		}

		public static void Cook_pizza(ObjectView oven)
		{
			if (oven.GetSubviews().Count == 0) return;

			var item = oven.GetSubviews()[0] as ObjectView;

			// Touch is enabled before the state check, so the item becomes touchable whatever its
			// state.
			item.SetTouchEnabled(true);

			if (!item.Object.State.IsEqualToString("Dough"))
				return;

			// Each call adds 2. Starting from 0, the value is exactly 1000 after 500 calls and
			// first exceeds 1000 on call 501.
			item.Object.ValueValue("CookFade", item.Object.Value("CookFade") + 2f);

			if (item.Object.Value("CookFade") > 1000f)
			{
				item.Object.State = "Bits";
				item.UpdateImage();

				item.RoomView.GetOrCreateEffect("done", false);
			}
		}

		public static void MPC_pizzafire(ObjectView fire)
		{
			Pizzafire(fire);
		}

		public static void Pizzafire(ObjectView fire)
		{
			// BurnTime acts as a countdown. After a reset to 5, five calls bring it to 0, and the
			// sixth call picks a new image. The image therefore changes every sixth call.
			if (fire.Object.Value("BurnTime") < 1f)
			{
				int lastRand = (int)fire.Object.Value("lastImageRand");
				int rand = AppHelper.NextRandomValue() % 4;

				// Rerolling until the value differs from the last one guarantees that each new
				// frame (state "0" to "3") differs from the previous frame.
				while (rand == lastRand)
				{
					rand = AppHelper.NextRandomValue() % 4;
				}

				fire.Object.ValueValue("lastImageRand", rand);
				fire.Object.ValueValue("BurnTime", 5);
				fire.Object.State = rand.ToString();
				fire.UpdateImage();
				return;
			}

			fire.Object.ValueValue("BurnTime", fire.Object.Value("BurnTime") - 1f);
		}

		public static void Peel_add_raw_pizza(ObjectView v)
		{
			// Each guard below cancels the spawn: the peel is moving, something is already held at
			// "arg", flour is on the dough, no topping fill is empty, or a matching object is
			// moving.
			if (v.Object.Moving)
				return;

			if (v.Object.GetObjectOn("arg") != null)
				return;

			var o = v.Object.Room.FindObjectByName("Pizza_Dough");

			if (o.GetObjectOn("Pizza_Flour") != null)
				return;

			List<string> emptyToppingIDs = new List<string>() { "Pizza_Topping_Tomato", "Pizza_Topping_Cheese", "Pizza_Topping_Pepperoni" };

			bool foundEmpty = false;

			foreach(string s in emptyToppingIDs)
			{
				DHObject potentialTopping = v.Object.Room.FindObjectByName(s);
				DHObject fill = potentialTopping.GetObjectOn("Pizza_Fill");
				// At least one topping whose fill has Pizza_Amt equal to 0 is required for the
				// spawn to go ahead.
				if(fill != null && fill.Value("Pizza_Amt") == 0)
				{
					foundEmpty = true;
				}
			}

			if (!foundEmpty)
				return;

			foreach (var o1 in v.RoomView.Target.FindAllByName(RedK47D6Q0EhlUjlpLq.ReadResourceString(26904)))
			{
				if (o1.Moving)
					return;
			}

			var nudge = new NudgeUpAction();

			// The object held on the peel is copied, not moved. The copy gets its own view, is
			// held at "arg", starts invisible and is offset by (-10, -10) before the 2-second
			// nudge-up animation runs.
			var copy = v.Object.GetObjectOn(RedK47D6Q0EhlUjlpLq.ReadResourceString(26934)).Copy();

			copy.BoolValue("ToppingUsingMouse", false);

			nudge.Target = new ObjectView(copy);

			v.RoomView.AddObjectView(nudge.Target);

			v.Hold(nudge.Target, "arg");

			nudge.Target.SetNormalizedOpacity(0f);

			nudge.Target.SetLogicalPosition(new CCPoint(nudge.Target.GetLogicalPosition().X - 10f, nudge.Target.GetLogicalPosition().Y - 10f));

			ViewSprite.RunAnimation(2d, nudge.MoveUp);
		}

		public static void Pizzascreen_pizza_flame(ObjectView flame)
		{
			var dough = DeviceEnvironment.GetCachedObject2("Pizza_Dough");
			var pizza = dough.GetObjectOn("Pizza_Flour");

			if (pizza == null || !pizza.State.IsEqualToString("Dough"))
			{
				flame.SetIsHidden(true);
				return;
			}

			flame.SetIsHidden(false);

			double uTms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
			// One cycle lasts one second. When t is above 4, which is 60% of each second, opacity
			// falls by 0.1 per call. For example, at 123.45 s, t is 4.5, so the flame fades.
			double t = (uTms * 10) % 10;

			if (t > 4)
			{
				flame.SetNormalizedOpacity(flame.GetNormalizedOpacity() - 0.1f);
				return;
			}

			flame.SetNormalizedOpacity(1f);
		}

		public static void Pizzascreen_pizza_tick(ObjectView tick)
		{
			var dough = DeviceEnvironment.GetCachedObject2("Pizza_Dough");
			var pizza = dough.GetObjectOn("Pizza_Flour");

			if (pizza == null || !pizza.State.IsEqualToString("Bits"))
			{
				tick.SetIsHidden(true);
				return;
			}

			tick.SetIsHidden(false);

			double uTms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
			// Multiplying by 5 gives a 2-second cycle. For 1.4 s of it, t is above 3 and the tick
			// dims to 0.6. For the other 0.6 s it is fully opaque.
			double t = (uTms * 5) % 10;

			if (t > 3)
			{
				tick.SetNormalizedOpacity(0.6f);
				return;
			}

			tick.SetNormalizedOpacity(1f);
		}

		public static void Pizzascreen_pizza_chevron(ObjectView arrow)
		{
			var peel = DeviceEnvironment.GetCachedObject2("arg");
			var pizza = peel.GetObjectOn("arg");

			if (pizza == null || !pizza.State.IsEqualToString("Dough"))
			{
				arrow.SetIsHidden(true);
				return;
			}

			arrow.SetIsHidden(false);

			double uTms = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000d;
			// Taking the result modulo 9 gives a 1.8-second cycle. The state is "Off" while t is
			// between 2 and 6, "Chevron" from 6 upward, and the third state while t is 2 or below.
			double t = (uTms * 5) % 9;

			if (t < 6 && t > 2)
			{
				arrow.Object.State = "Off";
			}
			else if (t >= 6)
			{
				arrow.Object.State = "Chevron";
			}
			else
			{
				arrow.Object.State = RedK47D6Q0EhlUjlpLq.ReadResourceString(11754);
			}

			arrow.UpdateImage();
		}

		public static void MPC_pizzascreen_pizza(ObjectView iconholder)
		{
			Pizzascreen_pizza(iconholder);
		}

		public static void Pizzascreen_pizza(ObjectView iconholder)
		{
			var dough = DeviceEnvironment.GetCachedObject2("Pizza_Dough");
			var pizza = dough.GetObjectOn("Pizza_Flour");

			// With no flour on the dough, the icon shows only a "Dough"-state item held on the
			// peel, centred in the holder.
			if (pizza == null)
			{
				var peel = DeviceEnvironment.GetCachedObject2("arg");
				pizza = peel.GetObjectOn("arg");

				if (pizza == null || !pizza.State.IsEqualToString("Dough"))
				{
					iconholder.SetIsHidden(true);
					return;
				}

				iconholder.SetUsesRenderTexture(false);
				iconholder.SetIsHidden(false);

				ObjectView pizzaView = iconholder.GetSubviews()[0] as ObjectView;

				pizzaView.SetLogicalPosition(new CCPoint(iconholder.Object.Width / 2f, iconholder.Object.Height / 2f));

				return;
			}

			iconholder.SetIsHidden(false);

			// The clipping node is built only once, the first time the presenter has no owner, and
			// is sized to the clip sprite.
			if (iconholder.Presenter.Owner == null)
			{
				var clipFrame = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(26972));
				var rectClip = new SpriteNode();

				rectClip.Frame = CGRect.Make(0f, 0f, clipFrame.GetContentSize().Width, clipFrame.GetContentSize().Height);
				rectClip.SetContent(clipFrame.GetOrLoadSprite());

				iconholder.Presenter.Owner = rectClip;
			}

			// The clipping node is built only once, the first time the presenter has no owner, and
			// is sized to the clip sprite.
			float cookFade = pizza.Value("CookFade") / 1000f;

			ObjectView flourView = iconholder.GetSubviews()[0] as ObjectView;

			// Both offsets scale with (1 - cookFade). With CookFade 250 and a height of 100, the
			// flour view sits 75 below the holder's middle and the holder sits 75 above its
			// centre. Both offsets reach 0 at CookFade 1000.
			flourView.SetLogicalPosition(new CCPoint(iconholder.Object.Width / 2f, iconholder.Object.Height / 2f - (1f - cookFade) * iconholder.Object.Height));

			iconholder.SetLogicalPosition(new CCPoint(iconholder.GetLogicalPosition().X, iconholder.Object.Center.Y + (1f - cookFade) * iconholder.Object.Height));
		}

		public static void Pizzascreen_pizza_raw(ObjectView pizzaicon)
		{
			var pizza = DeviceEnvironment.GetCachedObject2("Pizza_Dough");
			var flour = pizza.GetObjectOn("Pizza_Flour");

			// Opacity moves 0.01 per call toward 0.3 when there is no flour and toward 0.8 when
			// there is flour. Going from 0.8 down to 0.3 takes about 50 calls.
			if (flour == null && pizzaicon.GetNormalizedOpacity() > 0.3)
			{
				pizzaicon.SetNormalizedOpacity(pizzaicon.GetNormalizedOpacity() - 0.01f);
				return;
			}
			if (pizzaicon.GetNormalizedOpacity() < 0.8 && flour != null)
			{
				pizzaicon.SetNormalizedOpacity(pizzaicon.GetNormalizedOpacity() + 0.01f);
				return;
			}
		}

		/// <summary>
		/// Only forwards to Rolling_hotdog with the same view.
		/// </summary>
		public static void MPC_rolling_hotdog(ObjectView hotdog)
		{
			Rolling_hotdog(hotdog);
		}
	}
}
