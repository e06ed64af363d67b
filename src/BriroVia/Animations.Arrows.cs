/*
 * Per-object animation and update routines for room views, each taking the view it drives. The
 * arrow routines hide the "House2" view, choose a state of "Down", "Normal" or "Up" from setting
 * and flag checks, and then refresh the image, position and layout, or remove the arrow.
 * Toggle_mobile flips the "on" flag of the "Mobile" object. Cot_mobile reads that flag to ramp a
 * speed value and advance an angle. Each Cot_mobile_animal call places one figure around the
 * carousel from that angle plus its own offset.
 */
using System;
using CocosSharp;
using DelayedCallbacks;
using AppUtilities;
using Timing;
using App.Sync;
using Effects2;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;

namespace BriroVia
{
    partial class Animations
    {
		public static void Hide_advert (ObjectView ad)
		{
			
			ObjectView current_car = ad.RoomView.FindObjectViewByName ("Car0");
			
			// The first delegate moves the ad to 500 units below the car's centre over 0.3; the
			// second removes the ad from its superview after that.
			ViewSprite.RunAnimationWithCallback (0.3, delegate {
				
				ad.SetLogicalPosition (new CCPoint (ad.GetLogicalPosition ().X, current_car.Object.Center.Y - 500));
			
			}, delegate {
				
				ad.RemoveFromSuperview ();
			});
		}

		public static void Arrow_to_house (ObjectView arrow)
		{
			
			ObjectView house = arrow.RoomView.FindObjectViewByName ("House2");
			
			if (house != null) {

				house.SetIsHidden (true);
			}
			
			if (DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (6976), true)) {
				
				// An arrow already in the target state returns here, so the image update,
				// reposition and delayed layout below run only when the state changes.
				if (arrow.Object.State.IsEqualToString ("Down")) {
					
					return;
				}
				
				arrow.Object.State = "Down";
				
				// Only room index 3 is unlocked in this branch; the other branch locks the target
				// before picking a state.
				if (arrow.Object.Room.GetIndex () == 3) {
					
					arrow.RoomView.Target.SetLocked (false);
				}
			} else {
				
				arrow.RoomView.Target.SetLocked (true);
				
				if (!DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (6976), false)) {
					
					if (arrow.Object.State.IsEqualToString ("Normal")) {
						
						return;
					}
					
					arrow.Object.State = "Normal";
				} else if (AppHelper.GetBool ("")) {
					
					if (arrow.Object.State.IsEqualToString ("Up")) {
						
						return;
					}
					
					arrow.Object.State = "Up";
				} else {
					
					// When none of the checks pick a state, the arrow is removed and the refresh
					// steps are skipped.
					arrow.RemoveFromSuperview ();
					
					return;
				}
			}
			
			arrow.UpdateImage ();
			
			arrow.SetLogicalPosition (arrow.Object.Center);
			
			new DelayedCallback<ObjectView> (arrow.MarkNeedsLayout, 0.2f);
		}

		public static void Arrow_to_street_mall (ObjectView arrow)
		{
			
			arrow.SetLogicalPosition (new CCPoint (arrow.GetLogicalPosition ().X, 800));
		}

		public static void Arrow_to_street (ObjectView arrow)
		{
			
			// Arrows at or below the menu height stay put; higher ones are clamped down to it.
			if (arrow.RoomView.Target.GetMenuHeight () >= arrow.GetLogicalPosition ().Y) {
				
				return;

			} else {
				
				arrow.SetLogicalPosition (new CCPoint (arrow.GetLogicalPosition ().X, (float)arrow.RoomView.Target.GetMenuHeight ()));
				
				arrow.Object.SurfaceElevation = arrow.GetLogicalPosition ().Y;
				
				// The cast truncates the elevation before multiplying, so an elevation of 37.8
				// gives a draw index of 7400.
				arrow.Presenter.Index = (int)arrow.Object.SurfaceElevation * 200;
			}
		}

		public static void Arrow_to_stores (ObjectView arrow)
		{
			
			ObjectView store = arrow.RoomView.FindObjectViewByName ("House2");
			
			if (store != null) {

				store.SetIsHidden (true);
			}
			
			if (DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (5138), true)) {
				
				if (arrow.Object.State.IsEqualToString ("Down")) {
					
					return;
				}
				
				arrow.Object.State = "Down";
			} else if (!DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (5138), false)) {
				
				if (arrow.Object.State.IsEqualToString ("Normal")) {
					
					return;
				}
				
				arrow.Object.State = "Normal";
			} else if (AppHelper.GetBool ("")) {
				
				if (arrow.Object.State.IsEqualToString ("Up")) {
					
					return;
				}
				
				arrow.Object.State = "Up";
			} else {
				
				arrow.RemoveFromSuperview ();
				
				return;
			}
			
			arrow.UpdateImage ();
			
			arrow.SetLogicalPosition (arrow.Object.Center);
			
			new DelayedCallback<ObjectView> (arrow.MarkNeedsLayout, 0.2f);
		}

		public static void Arrow_to_school (ObjectView arrow)
		{
			
			ObjectView school = arrow.RoomView.FindObjectViewByName ("House2");
			
			if (school != null) {

				school.SetIsHidden (true);
			}

			if (DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (7010), true)) {
				
				if (arrow.Object.State.IsEqualToString ("Down")) {
					
					return;
				}
				
				arrow.Object.State = "Down";
			} else if (!DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (7010), false)) {
				
				if (arrow.Object.State.IsEqualToString ("Normal")) {
					
					return;
				}
				
				arrow.Object.State = "Normal";
			} else if (AppHelper.GetBool ("")) {
				
				if (arrow.Object.State.IsEqualToString ("Up")) {
					
					return;
				}
				
				arrow.Object.State = "Up";
			} else {
				
				arrow.RemoveFromSuperview ();
				
				return;
			}

			arrow.UpdateImage ();
			
			arrow.SetLogicalPosition (arrow.Object.Center);
			
			new DelayedCallback<ObjectView> (arrow.MarkNeedsLayout, 0.2f);
		}

		public static void Arrow_to_hospital (ObjectView arrow)
		{
			
			ObjectView hospital = arrow.RoomView.FindObjectViewByName ("House2");
			
			if (hospital != null) {

				hospital.SetIsHidden (true);
			}
			
			if (DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (7046), true)) {
				
				if (arrow.Object.State.IsEqualToString ("Down")) {
					
					return;
				}
				
				arrow.Object.State = "Down";
			} else if (!DeviceEnvironment.IsEnabledWithDefault (RedK47D6Q0EhlUjlpLq.ReadResourceString (7046), false)) {
				
				if (arrow.Object.State.IsEqualToString ("Normal")) {
					
					return;
				}
				
				arrow.Object.State = "Normal";
			} else if (AppHelper.GetBool ("")) {
				
				if (arrow.Object.State.IsEqualToString ("Up")) {
					
					return;
				}
				
				arrow.Object.State = "Up";
			} else {
				
				arrow.RemoveFromSuperview ();
				
				return;
			}
			
			arrow.UpdateImage ();
			
			arrow.SetLogicalPosition (arrow.Object.Center);
			
			new DelayedCallback<ObjectView> (arrow.MarkNeedsLayout, 0.2f);
		}

		public static void Arrow_to_mall (ObjectView arrow)
		{
			ObjectView mall = arrow.RoomView.FindObjectViewByName ("House2");
			
			if (mall != null) {

				mall.SetIsHidden (true);
				
			}
			
			// The state is set with no early return, so the image and position are refreshed on
			// every call.
			arrow.Object.State = "Normal";
			
			arrow.UpdateImage ();
			
			arrow.SetLogicalPosition (arrow.Object.Center);
			
			new DelayedCallback<ObjectView> (arrow.MarkNeedsLayout, 0.2f);
		}

		public static void Cot_mobile (ObjectView carousel)
		{
			
			double horse_x = carousel.Object.Value ("horse_x");
			
			double horse_y = carousel.Object.Value ("horse_y");
			
			if (carousel.Object.Bool ("on")) {
				
				// While on, horse_y climbs by 1 per call up to 114; while off, it falls by 1 to 0,
				// so the speed ramps instead of jumping.
				if (horse_y < 114) {
					horse_y++;
				}
			} else {
				
				if (horse_y > 0) {
					horse_y--;
				}
			}
			
			carousel.Object.ValueValue ("horse_y", horse_y);
			
			// With horse_y at 100 and a delta of 0.02, the angle drops by 1 degree; at 114 and a
			// delta of 0.04, it drops by 2.28.
			horse_x -= horse_y / 100 * GameClock.GetDeltaTime () / 0.02;
			
			if (horse_x < 0) {
				// Adding 360 once wraps the angle back into range after a decrease that passes
				// below zero.
				horse_x += 360;
			}
			
			carousel.Object.ValueValue ("horse_x", horse_x);
		}

		public static void Cot_mobile_animal (ObjectView horse)
		{
			
			DHObject carousel = horse.RoomView.Target.FindObjectByName ("Mobile");
			
			// Each figure's offset spreads the figures around the shared carousel angle.
			float angle_y = (carousel.Value ("horse_x") + horse.Object.Value ("horse_offset")) % 360;
			
			float vectorX = 40 * (float)Math.Cos ((float)angle_y * Math.PI / 180f); // Вывод x координаты
			
			float vectorY = 4 * (float)Math.Sin ((float)angle_y * Math.PI / 180f);
			
			float zoom = (float)Math.Sin ((float)angle_y * Math.PI / 180f);
			
			// Sin of the angle maps elevation to 1..101, so figures at 90 degrees (elevation 101,
			// index 20200) get the highest draw index.
			horse.Object.SurfaceElevation = zoom * 50 + 51;
			
			horse.Presenter.Index = (int)horse.Object.SurfaceElevation * 200;
			
			float rotation = angle_y;
			
			float left = 10;
			
			// Each quadrant is compressed by 80/90, and the first and third are shifted by 10,
			// giving 10..90, 90..170, 190..270 and 270..350. For example, 45 maps to 50.
			float ratio = (90 - left) / 90;
			
			if (angle_y >= 0 && angle_y < 90) {
				
				rotation = angle_y * ratio + left;
			}
			
			if (angle_y >= 90 && angle_y < 180) {
				
				rotation = (angle_y - 90) * ratio + 90;
			}

			if (angle_y >= 180 && angle_y < 270) {
				
				rotation = (angle_y - 180) * ratio + 180 + left;
				
			}
			if (angle_y >= 270 && angle_y < 360) {
				
				rotation = (angle_y - 270) * ratio + 270;
				
			}
			
			horse.SetLogicalPosition (new CCPoint (carousel.Center.X + vectorX, carousel.Center.Y + vectorY + 20));
			
			float scxxx = (float)Math.Sin ((float)angle_y * Math.PI / 180f) / 10 + .7f;

			// Because rotation stays at least 10 degrees from 0 and 180, ScaleX is never below sin
			// 10 (about 0.17) times scxxx in size. Its sign is negative from 190 to 350, which
			// flips the figure. scxxx itself ranges from 0.6 to 0.8.
			horse.ScaleX = (float)Math.Sin ((double)rotation * Math.PI / 180f) * scxxx;
			
			horse.ScaleY = scxxx;
			// Sin of angle plus 90 equals cos of the angle, so the value is cos/3. The next line
			// turns it into a negated angle in degrees, at most about 19.47 either way. At angle 0
			// the skew is about -19.47.
			horse.SkewY = (float)Math.Sin ((angle_y + 90) / 180d * Math.PI) / 3f;
			horse.SkewY = -(float)(Math.Asin ((double)horse.SkewY) * 180d / Math.PI);
		}

		public static void Toggle_mobile (ObjectView v)
		{
			
			DHObject toggle = DeviceEnvironment.GetCachedObject2 (RedK47D6Q0EhlUjlpLq.ReadResourceString (21712));
			
			DHObject c = v.Object.Room.FindObjectByName ("Mobile");
			
			if (!c.Bool ("on")) {
				
				c.BoolValue ("on", true);
				
			} else {
				
				c.BoolValue ("on", false);
			}

			
			var bm = c.Bool ("on");
			
			// The cached object's state string mirrors the new flag as "on" or "off".
			toggle.StringValue ("state", bm ? "on" : "off");
			
			Roomsound (v.RoomView.FindObjectViewByObject (toggle));
		}

		public static void Ic_swirl (ViewSprite view)
		{
			
			// Each 45-degree counter-turn takes 0.2 plus 0.00 to 0.09 for a non-negative random
			// value. Repeating it 10000 times gives a swirl with a per-view speed.
			var aci = new CCRotateBy (0.2f + AppHelper.NextRandomValue () % 10 / 100f, -45f);
			
			var a = new CCRepeat (aci, 10000);
			
			view.RunAction (a);
		}
	}
}
