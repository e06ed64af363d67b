/*
 * Per-frame animation handlers for hospital props, each taking an ObjectView and keeping its state
 * in named values on the view's object. The ECG handler draws a moving trace into a canvas. The
 * mask and ophthalmoscope handlers put idle items back into a named holder. The X-ray bed handler
 * fades and blinks the machine parts while one non-doll person lies on the bed. The init handler
 * links the X-ray camera, bed and bridge views through temp objects.
 */
using AppUtilities;
using App.Rendering;
using App.Sync;
using AudioPlayback;
using CocosSharp;
using Collections2;
using Effects2;
using ExtensionMethods;
using Palette;
using System;
using Timing;

namespace BriroVia
{
	partial class Animations
	{
		public static void Ecg(ObjectView view)
		{
			// Steps build up in "plus" over calls and are all drawn in one pass. For example, a
			// delta of 0.033 rounds 1.65 to 2 steps.
			int steps = (int)Math.Round(GameClock.GetDeltaTime() / 0.02);
			int beats = (int)view.Object.Value("beats");
			beats--;
			steps += (int)view.Object.Value("plus");
			// "beats" counts down, so drawing happens only on the call that brings it to zero,
			// then the count is reset to 5. A skipped off-screen pass still clears "plus", so its
			// steps are lost.
			if (beats > 0)
			{
				view.Object.ValueValue("plus", steps);
				view.Object.ValueValue("beats", beats);
				return;
			}
			view.Object.ValueValue("beats", 5);
			view.Object.ValueValue("plus", 0);
			CCPoint screenPos = view.FindParentView().ComputeConvertedPoint(view.GetLogicalPosition(), view.RoomView.FindParentView().FindParentView());
			// The position is converted into the space of the room view's grandparent, and nothing
			// is drawn when its X lies outside 0 to 1024.
			if (screenPos.X < 0f || screenPos.X > 1024f)
				return;
			RenderCanvas canvas = view.Object.ObjectValue("graph") as RenderCanvas;
			ObjectView nh = view.RoomView.FindObjectViewByName(view.Object.String("Helper_name"));
			DHObject helper = nh.Object.GetObjectOn("Helper");
			int picMax;  // How many frames in one full wave cycle

			picMax = (int)nh.Object.Value("Ticks");
			ObjectView light = view.RoomView.FindObjectViewByName(view.Object.String("Light_name"));
			float[] arr = view.Object.TempObject("graph_data") as float[];
			// Each step writes one sample into a 250-slot ring buffer at column c and advances
			// "ecgX" by one.
			for (int i = 0; i < steps; i++)
			{
				int count_ecg = (int)view.Object.Value("ecgX");
				int c = count_ecg % 250;
				float last = view.Object.Value("ecgY");
				// Random heart rate
				float r = AppHelper.NextRandomValue() % 10 + 10f;
				if (helper != null)
				{
					picMax = (int)nh.Object.Value("Ticks") + (int)helper.Value("Ticks");
					// With a helper, the wave period is the sum of both "Ticks" values. For
					// example, with picMax 40, ecgX 80 gives the peak (60 or more), flashes the
					// light and plays the sound unless "infarct" is set. ecgX 83 gives a dip below
					// 5, and 91 gives a bump of 30 or more.
					if (count_ecg % picMax == 0)
					{
						light.SetNormalizedOpacity(1f);
						r = AppHelper.NextRandomValue() % 10 + 60f;
						bool infarct = view.Object.Bool("infarct");
						if (!infarct)
							view.PlaySound();
					}
					else if (count_ecg % picMax == 3)
						r = AppHelper.NextRandomValue() % 5;
					else if (count_ecg % picMax == 11)
						r = AppHelper.NextRandomValue() % 10 + 30f;
					// After a flash the light loses 0.05 per step until it is at or below 0.5,
					// which takes about ten steps.
					if (light.GetNormalizedOpacity() > 0.5)
						light.SetNormalizedOpacity(light.GetNormalizedOpacity() - 0.05f);
				}
				else
				{
					// Without a helper the trace is a flat line at 10 and the light stays at 0.4.
					r = 10f;
					light.SetNormalizedOpacity(0.4f);
				}
				arr[c] = r;
				view.Object.ValueValue("ecgY", r);
				view.Object.ValueValue("ecgX", count_ecg + 1);
				// On this branch, only a 5 by 25 strip at c/4 is blanked. Two older segments are
				// then redrawn: for c = 10 these are sample 130 in dark green and sample 244 in
				// palette green. Index (k+1)%250 wraps at the buffer end.
				if (DeviceEnvironment.GetOne() != 0)
				{
					canvas.DrawBlackRect(c / 4, 0, 5, 25);
					int k = (c + 120) % 250;
					canvas.SetDrawColor(new CCColor4F(0f, 0.5f, 0f, 1f));
					canvas.DrawLineWidth(k / 4, arr[k] / 4f, (k + 1) / 4, arr[(k + 1) % 250] / 4f, 1f);
					k = (c + 234) % 250;
					canvas.SetDrawColor(ColorPalette.GetGreen());
					canvas.DrawLineWidth(k / 4, arr[k] / 4f, (k + 1) / 4, arr[(k + 1) % 250] / 4f, 1f);
					canvas.SetDrawColor(ColorPalette.GetWhite());
				}
				else
					canvas.ClearCanvas();
				// Samples and heights are scaled by 1/4. At c = 0, (c-1)/4 truncates to 0, so the
				// segment starts at x 0.
				canvas.DrawLineWidth((c - 1) / 4, last / 4f, c / 4, r / 4f, 1f);
			}
			view.GetSubviews()[0].Presenter.SetContent(canvas.CaptureTexture());
		}

		/// <summary>
		/// Always returns false. A moving mask, or one already held by the target holder, is left
		/// alone. A mask held by an "Id" object stays put and only plays its sound, from 1.2 for
		/// Child, 0.9 for Patient and 1.5 otherwise. Any other holder drops it before the named
		/// holder takes it.
		/// </summary>
		public static bool _return_to_mask_holderHolder(ObjectView mask, string holder)
		{
			if (!mask.Object.Moving)
			{
				DHObject mask_holder = mask.Object.Held_by;
				if (mask_holder != null)
				{
					if (MyExtensions.IsEqualToString(mask_holder.Name, holder))
						return false;
					if (mask_holder.IsType("Id"))
					{
						if (!mask.SoundPlaying)
						{
							AudioPlayer sound = mask.PlaySound();
							sound.Position = 1.5f;
							if (MyExtensions.IsEqualToString(mask_holder.PersonType, "Child"))
								sound.Position = 1.2f;
							else if (MyExtensions.IsEqualToString(mask_holder.PersonType, "Patient"))
								sound.Position = 0.9f;
						}
						return false;
					}
					mask.Object.Held_by.Drop(mask.Object);
				}
				ObjectView to_holder = mask.RoomView.FindObjectViewByName(holder);
				to_holder.Hold(mask, "Hold");
			}
			return false;
		}


		/// <summary>
		/// Differs from Return_to_mask_holder2 only in the holder name passed.
		/// </summary>
		public static void Return_to_mask_holder(ObjectView mask)
		{
			_return_to_mask_holderHolder(mask, "MaskHolder.COld");
		}

		public static void Return_to_mask_holder2(ObjectView mask)
		{
			_return_to_mask_holderHolder(mask, "MaskHolder.COld.0");
		}

		/// <summary>
		/// Once the scope is neither held nor moving, the "Drawer.Cabinet" view takes it.
		/// </summary>
		public static void Opthalmoscope(ObjectView scope)
		{
			if (scope.Object.Held)
				return;
			if (scope.Object.Moving)
				return;
			ObjectView drawer =  scope.RoomView.FindObjectViewByName("Drawer.Cabinet");
			drawer.Hold(scope, "Hold");
		}

		public static void Xray_bed(ObjectView bed)
		{
			// Find the table on bed
			var firsttable = bed.FindObjectView((DHObject)((ObjectList)bed.Object.GetObjectsOn("Table"))[0]);

			ObjectView screen = bed.RoomView.FindObjectViewByName("XrayFront.COze");
			ObjectView warning = bed.RoomView.FindObjectViewByName("XrayBack.COze");
			ObjectView glow = bed.RoomView.FindObjectViewByName("XrayHead.COze");
			ObjectList onBed = bed.Object.GetObjectsOn("Person") as ObjectList;
			DHObject patient = null;
			// A patient counts only when exactly one Person is on the bed.
			if (onBed != null && onBed.Count == 1)
				patient = onBed[0] as DHObject;

			if (patient == null || MyExtensions.IsEqualToString(patient.PersonType, "Doll"))
			{
				firsttable.Object.State = "";
				if (screen.GetNormalizedOpacity() > 0d)
					screen.SetNormalizedOpacity(screen.GetNormalizedOpacity() - 0.01f);
				warning.SetIsHidden(true);
				// With no patient or a doll, the table sits behind at index 1 and any doll in
				// front at 1000, while the screen fades out by 0.01 per call.
				firsttable.Presenter.Index = 1;
				if (patient != null)
					bed.FindObjectView(patient).Presenter.Index = 1000;
				glow.SetNormalizedOpacity(0f);
			}
			else
			{
				firsttable.Presenter.Index = 1000;
				if (MyExtensions.IsEqualToString(patient.PersonType, "Grownup") || MyExtensions.IsEqualToString(patient.PersonType, "Kid"))
					firsttable.Object.State = "xray";
				else
					firsttable.Object.State = "xray_small";
				if (screen.GetNormalizedOpacity() < 1d)
					screen.SetNormalizedOpacity(screen.GetNormalizedOpacity() + 0.01f);
				DateTime now = DateTime.UtcNow;
				int seconds = now.Second * 1000;
				now = DateTime.UtcNow;
				// time is milliseconds within the current minute, 0 to 59999. For example, at 1700
				// the warning is hidden (700 > 500) and the glow dims (100 ≤ 800). The glow rises
				// in the second half of each 1600 ms cycle.
				int time = seconds + now.Millisecond;
				warning.SetIsHidden(time % 1000 > 500);
				if (time % 1600 <= 800)
					glow.SetNormalizedOpacity(glow.GetNormalizedOpacity() - 0.02f);
				else
					glow.SetNormalizedOpacity(glow.GetNormalizedOpacity() + 0.02f);
				if (glow.GetNormalizedOpacity() > 1d)
					glow.SetNormalizedOpacity(1f);
				else if (glow.GetNormalizedOpacity() < 0f)
					glow.SetNormalizedOpacity(0f);
				ObjectView rod = bed.RoomView.FindObjectViewByName("Rod.COzl");
				// Any Operator on the rod keeps the warning hidden, whatever the blink phase.
				if (((ObjectList)rod.Object.GetObjectsOn("Operator")).Count > 0)
					warning.SetIsHidden(true);
				ObjectView patientView = bed.FindObjectView(patient);
				// The patient's sprites are made fully transparent while being scanned.
				foreach (ViewSprite part in patientView.GetSubviews())
					part.SetNormalizedOpacity(0f);
			}

			firsttable.UpdateImage();
			// For a bed 100 wide and a table 60 wide, the table's X is 50 + 20 + 8 = 78. The
			// object's Center is then synced to the new position.
			firsttable.SetLogicalPosition(new CCPoint(bed.Object.Width / 2f + (bed.Object.Width - firsttable.Object.Width) / 2f + 8f, bed.Object.Height / 2f + (bed.Object.Height - firsttable.Object.Height) / 2f + 8f));
			firsttable.Object.Center = firsttable.GetLogicalPosition();

			if (!bed.Object.Bool("has_patient"))
				return;
			// With "has_patient" set, the bed's Y moves 0.5 per call: up when BridgeEnabled is
			// false, down when it is true, held within 550 to 570.
			float y = bed.Object.Center.Y;
			if (!bed.Object.Bool("BridgeEnabled"))
				y += 0.5f;
			else
				y -= 0.5f;
			if (y < 550)
				y = 550;
			if (y > 570)
				y = 570;
			bed.Object.Center = new CCPoint(bed.Object.Center.X, y);
			bed.SetLogicalPosition(bed.Object.Center);
		}

		public static void Move_bed_tray(ObjectView table)
		{
		}

		public static void Xray_machine_init(ObjectView camera)
		{
			// The camera stores the bed and bridge views, and the bed stores the camera, as temp
			// objects.
			ObjectView xbed = camera.RoomView.FindObjectViewByName("XBD.COzl");
			ObjectView xbridge = camera.RoomView.FindObjectViewByName("XBR.COzl");
			camera.Object.TempObject("xbed", xbed);
			camera.Object.TempObject("xbridge", xbridge);
			xbed.Object.TempObject("xcamera", camera);
		}
	}
}
