/*
 * Animation and setup handlers for room objects: a flower bucket that swaps its flowers at most
 * once an hour, a mouse that sits on free furniture and starts its touch animation when a moving
 * object comes near, a doorbell that wobbles once when its door is opened, a blinking sign, and
 * scales with text labels. Each handler takes an ObjectView and keeps its state in the object's
 * values, state strings and temp objects instead of in fields. The scales handlers share the
 * multiplier "v" and label references stored on the object indexed as "test", so Fs_scales_init
 * has to run before Fs_scales_set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CocosSharp;

using Easing;
using AppUtilities;
using App.Sync;
using Values;
using Palette;
using TextLabels;
using Collections2;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using ExtensionMethods;

namespace BriroVia
{
	partial class Animations
	{
		public static void Flower_bucket(ObjectView bucket)
		{
			var changed = bucket.Object.ObjectValue("t_changed").ToObject() as DateTime?;

			// A stored timestamp less than an hour old (3600 s) ends the call, so a restock
			// happens at most hourly; with no timestamp the bucket restocks at once.
			if (changed.HasValue)
			{
				var elapsed = DateTime.UtcNow.Subtract(changed.Value);

				if (elapsed.TotalSeconds < 3600d) return;
			}
			else
			{
				changed = DateTime.UtcNow;
				bucket.Object.ObjectValue("t_changed", changed);
			}

			bucket.Object.ObjectValue("t_changed", DateTime.UtcNow);

			var holding = bucket.Object.Holding?["stand"] 
				as ObjectList;

			// Every view held on "stand" is destroyed before new copies are added, so repeated
			// restocks do not pile up flowers.
			if (holding != null)
			{
				foreach (DHObject o in holding.GetArray())
				{
					bucket.FindObjectView(o).Destroy();
				}
			}

			var flowers = bucket.Object.Holding?.ObjectForKey(RedK47D6Q0EhlUjlpLq.ReadResourceString(22556))
				as ObjectList;

			// One entry is picked at random and three copies of that same flower are held, so the
			// stand always shows a matching set.
			var flower = flowers[AppHelper.NextRandomValue() % flowers.Count] as DHObject;

			for (int i = 0; i < 3; i++)
			{
				var copy = flower.Copy();

				bucket.Hold(new ObjectView(copy), "stand");
			}
		}

		public static void Mouse_init(ObjectView mouseView)
		{
			var furniture = mouseView.RoomView.Target.FindAllByName("tag0");

			// The loop runs over a copy because items are removed from furniture while iterating;
			// only pieces with no OnSurface stay candidates.
			foreach (var f in new List<DHObject>(furniture))
			{
				if (f.OnSurface != null)
				{
					furniture.Remove(f);
				}
			}

			if (furniture.Count == 0)
			{
				mouseView.SetIsHidden(true);
				return;
			}

			mouseView.Object.State = "";

			var food = furniture[AppHelper.NextRandomValue() % furniture.Count];

			// The checks run from "eating" back to "" so that each call moves a piece one step (""
			// to "used", "used" to "eating"); in the reverse order a fresh piece would jump to
			// "eating" in one call.
			if (food.State.IsEqualToString("eating"))
			{
				food.Value("food");
			}

			if (food.State.IsEqualToString("used"))
			{
				food.State = "eating";
			}

			if (food.State.IsEqualToString(""))
			{
				food.State = "used";
			}

			mouseView.RoomView.FindObjectViewByObject(food).UpdateImage();

			// The mouse sits half its width right of the food's centre and 8 units higher; X is
			// truncated then offset by 0.5, e.g. 100 + 15 = 115 gives 115.5.
			mouseView.Object.Center = new CCPoint((int)(food.Center.X + mouseView.Object.Width / 2f) + 0.5f, food.Center.Y + 8f);
			mouseView.Object.SurfaceElevation = food.SurfaceElevation + 1f;

			mouseView.SetLogicalPosition(mouseView.Object.Center);
			// The cast binds before the multiply: elevation 3.4 gives index 3 * 200 = 600.
			mouseView.Presenter.Index = (int)mouseView.Object.SurfaceElevation * 200;

			mouseView.SetIsHidden(false);
		}

		public static void Mouse(ObjectView mouseView)
		{
			if (mouseView.GetIsHidden())
			{
				return;
			}

			if (!mouseView.GetTouchEnabled())
			{
				return;
			}

			// Values 0 to 8 of ten clear the state and only 9 sets "stressed", about one call in
			// ten.
			if (AppHelper.NextRandomValue() % 10 <= 8)
			{
				mouseView.Object.State = "";
			}
			else
			{
				mouseView.Object.State = "stressed";
			}

			mouseView.UpdateImage();

			// An object named "mouse" only changes its image here; the proximity check below
			// applies to other names.
			if (mouseView.Object.Name.IsEqualToString("mouse"))
			{
				return;
			}

			foreach (var subview in mouseView.RoomView.GetSubviews())
			{
				var screen = subview as ObjectView;

				if (screen == null || !screen.Object.Moving) continue;

				// Any moving object within 200 units horizontally triggers the touch sequence once
				// and ends the scan.
				if (Math.Abs(screen.GetLogicalPosition().X - mouseView.GetLogicalPosition().X) < 200f)
				{
					Mouse_touch(mouseView);
					mouseView.PlaySound();
					return;
				}
			}
		}

		public static void Mouse_touch(ObjectView mouseView)
		{
			var state = new MouseTouchState();
			state.View = mouseView;

			if (state.View.Object.Name.IsEqualToString("mouse"))
			{
				state.View.RoomView.GetOrCreateEffect(RedK47D6Q0EhlUjlpLq.ReadResourceString(22690), false);
			}

			// Turning touch off makes Mouse return early until touch is enabled again, and the
			// 140000 index raises the view above other objects during the animation.
			state.View.SetTouchEnabled(false);
			state.View.Presenter.Index = 140000;

			state.View.Object.State = "mouseover";

			state.View.UpdateImage();

			ViewSprite.RunAnimationCore(0.9, 0d, EaseType.EaseOut, state.MoveOffscreen, state.ResetState);
		}

		public static void Fs_opendoor(ObjectView door)
		{
			if (door.Object.Open) return;
			var bl = door.RoomView.FindObjectViewByName("smart_doorbell");

			if (bl == null) return;

			Fs_doorbell(bl);
		}

		public static void Fs_doorbell(ObjectView bell)
		{
			var state = new DoorbellState();
			state.View = bell;

			// The "opening_done" flag makes the wobble run only once per bell object.
			if (state.View.Object.Bool("opening_done")) return;

			var pos = new CCPoint(0.5f, 0.5f);

			// A bell still anchored at its centre is moved down half its height and re-anchored
			// near its bottom-right corner before it is tilted.
			if (pos.Equals(state.View.Presenter.EffectiveAnchorPoint))
			{
				state.View.AwaitingPlacing = false;

				state.View.SetLogicalPosition(new CCPoint(state.View.GetLogicalPosition().X, state.View.GetLogicalPosition().Y - state.View.Object.Height / 2f));

				state.View.Presenter.ApplyAnchor(new CCPoint(0.99f, 0f));
			}

			state.View.Object.BoolValue("opening_done", true);

			state.View.PlaySound();
			state.View.ResetTransform();

			ViewSprite.RunAnimationCore(0.3, 0d, EaseType.EaseOut | EaseType.Repeat | EaseType.Reverse, state.ResetTilt, state.StartWobble);
		}

		public static void MPC_fs_scales_set(ObjectView scales)
		{
			Fs_scales_set(scales);
		}

		public static void Fs_scales_set(ObjectView scales)
		{
			var proj = DeviceEnvironment.ObjectIndex["test"];

			var v = proj.Value("v") + 1f;

			// The multiplier cycles 1 to 9: from 9 the next step gives 10, which wraps to 1.
			if (v > 9f)
			{
				v = 1f;
			}

			proj.ValueValue("v", (double)v);

			((LabelView)proj.TempObject("scales_text")).SetText(v.ToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(5856)));
		}

		public static void Flash_sign(ObjectView sign)
		{
			// Time is counted in half-second ticks: 12.3 s gives tick 24, 24 % 3 = 0, hidden; 12.6
			// s gives 25, shown; the sign is off one tick in three.
			int f = (int)((DateTime.UtcNow.Second + DateTime.UtcNow.Millisecond / 1000f) * 2) % 3;

			if (f % 3 == 0)
			{
				sign.SetIsHidden(true);
			}
			else
			{
				sign.SetIsHidden(false);
			}
		}

		public static void Fs_scales_init(ObjectView scales)
		{
			var v0 = new LabelView(CGRect.Make(40, 137, 37, 12));
			v0.SetFlag(false);
			v0.SetFont(NamedValue.Create("BarlowCondensed-Bold.ttf", 12));
			v0.SetTextColor(ColorPalette.GetRed());
			v0.SetOutlineColor(CCColor4B.Transparent);
			v0.SetTextAlignment(CCTextAlignment.Right);
			v0.SetText("0");

			var v2 = new LabelView(CGRect.Make(24, 37, 22, 6));
			v2.SetFlag(false);
			v2.SetFont(NamedValue.Create("BarlowCondensed-Bold.ttf", 6));
			v2.SetTextColor(ColorPalette.GetRed());
			v2.SetOutlineColor(CCColor4B.Transparent);
			v2.SetTextAlignment(CCTextAlignment.Left);
			v2.SetText("0");

			var v4 = new LabelView(CGRect.Make(23, 15, 17, 6));
			v4.SetFlag(false);
			v4.SetFont(NamedValue.Create("BarlowCondensed-Bold.ttf", 6));
			v4.SetTextColor(ColorPalette.GetRed());
			v4.SetOutlineColor(CCColor4B.Transparent);
			v4.SetTextAlignment(CCTextAlignment.Left);
			v4.SetText("0");

			var v3 = new LabelView(CGRect.Make(23, 26, 17, 6));
			v3.SetFlag(false);
			v3.SetFont(NamedValue.Create("BarlowCondensed-Bold.ttf", 6));
			v3.SetTextColor(ColorPalette.GetRed());
			v3.SetOutlineColor(CCColor4B.Transparent);
			v3.SetTextAlignment(CCTextAlignment.Left);
			v3.SetText("");

			scales.AddSubview(v0);

			var o = DeviceEnvironment.ObjectIndex["test"];
			o.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(22846), v0);

			scales.AddSubview(v2);
			o.TempObject("scales_text_2", v2);

			// v4 is added to the view but not stored as a temp object, so no handler here can
			// later change its text.
			scales.AddSubview(v4);

			scales.AddSubview(v3);
			o.TempObject("scales_text", v3);

			// The multiplier starts at 1, matching the low end of the range that Fs_scales_set
			// cycles through.
			o.ValueValue("v", 1d);
		}

		public static void MPC_fs_scales(ObjectView scales)
		{
			double amount = scales.Object.Value(RedK47D6Q0EhlUjlpLq.ReadResourceString(22926));

			// Labels are looked up on the scales object under the same keys Fs_scales_init uses;
			// the second label shows the reading times the multiplier, e.g. 2.5 with v = 3 shows
			// 7.5 before formatting.
			var label = scales.Object.TempObject(RedK47D6Q0EhlUjlpLq.ReadResourceString(22846)) as LabelView;
			label.SetText(amount.ToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(5856)));

			label = scales.Object.TempObject("scales_text_2") as LabelView;
			label.SetText((amount * scales.Object.Value("v")).ToString(RedK47D6Q0EhlUjlpLq.ReadResourceString(5856)));
		}
	}
}
