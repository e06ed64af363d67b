/*
 * Static handlers for school-room objects. Each takes an ObjectView, finds related views in its
 * room by name or object, and changes their visibility, position, rotation, opacity, sound or
 * object state. The *_init methods attach child views or hide originals before use. School_bell
 * and Photocopier return early while the view's sound plays, then pass callbacks on a state object
 * to ViewSprite.RunAnimationCore. Clock hands take their angle from the current local time, and
 * the stack initialisers fill a named slot with copies of its first object.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using ExtensionMethods;
using AudioPlayback;
using Notification;
using AppUtilities;
using App.Sync;
using Gameplay;
using Effects2;
using Easing;
using StringResources = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Lightswitch(ObjectView objectView)
		{
			ObjectView lightswitch = objectView.RoomView.FindObjectViewByName(StringResources.ReadResourceString(19526));

			ObjectView light;
			// The DDOn flag is flipped before the lamp lookup, so it changes even when no lamp
			// exists in the room.
			lightswitch.Object.BoolValue("DDOn", !lightswitch.Object.Bool("DDOn"));
			light = objectView.RoomView.FindObjectViewByName("Bedroom_Lamp");
			if (light == null) { return; }
			// Opacity is reset to 1 and then dropped to 0 only when the new DDOn is true, so DDOn
			// true means the lamp is hidden.
			light.SetNormalizedOpacity(1f);
			if (lightswitch.Object.Bool("DDOn")) { light.SetNormalizedOpacity(0f); }
		}

		public static void Play_piano(ObjectView piano)
		{
			var list = new List<string>(new[] {@"Piano_Key_C", @"Piano_Key_D", @"Piano_Key_E", @"Piano_Key_F", @"Piano_KEY_G"});
			AudioPlayer sound;

			// The random value modulo the list count picks a key; for example 7 % 5 = 2 selects
			// "Piano_Key_E".
			sound = piano.RoomView.GetOrCreateEffect(list[AppHelper.NextRandomValue() % list.Count], false);
			sound.Volume = 0.35f;
		}

		public static void Auditorium_togglemusic(ObjectView v)
		{
			DHObject dho = DeviceEnvironment.GetCachedObject2("Auditorium_Extra_Music");
			// Any DDPlay value other than "Play", including an unset one, switches the music to
			// "Play"; only "Play" switches it to "Stop".
			if (!dho.String("DDPlay").IsEqualToString("Play"))
			{
				dho.StringValue("DDPlay", "Play");
				// Roomsound is called after DDPlay has been written, in both branches.
				Roomsound(v.RoomView.FindObjectViewByObject(dho));
			}
			else
			{
				dho.StringValue("DDPlay", "Stop");
				((HomeLayer) v.RoomView.FindParentView()).GetEntryCached("Stop", false);
				Roomsound(v.RoomView.FindObjectViewByObject(dho));
			}
		}

		public static void School_bell_init(ObjectView bell)
		{
			{
				// The stick becomes a subview of the bell, so (42, 8) is in bell coordinates, with
				// the stick's bottom-left corner at that point.
				ObjectView stick = bell.RoomView.FindObjectViewByName("School_Bell_2_Stick");
				bell.AddSubview(stick);
				stick.Presenter.ApplyAnchor(new CCPoint(0, 0));
				stick.SetLogicalPosition(new CCPoint(42, 8));
				// The bell's anchor sits near its bottom centre, so rotations pivot there rather
				// than at its middle.
				bell.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.05f));
			}
		}

		public static void School_bell(ObjectView bell)
		{
			SchoolBellState a = new SchoolBellState();
			a.footerView = bell;

			// A bell that is still sounding ignores the call, so repeated triggers do not stack
			// sounds or animations.
			if (a.footerView.SoundPlaying) { return; }

			a.footerView.PlaySound();
			Bother_dog(a.footerView);
			a.headerView = a.footerView.RoomView.FindObjectViewByName("School_Bell_2_Stick");

			// The state object holds the bell and stick views, so both callbacks can reach them
			// after this method returns.
			ViewSprite.RunAnimationCore(0.04, 0, EaseType.SineInOut, a.PlayIntro, a.OnIntroFinished);
		}

		public static void Photocopier_init(ObjectView view)
		{
			ObjectView o, o2;

			o = view.RoomView.FindObjectViewByName("School_Photocopy_body");
			// The body stays hidden until Photocopier places it and makes it visible.
			o.SetIsHidden(true);

			Collections2.ObjectList copies = view.Object.GetObjectsOn("School_Photocopied_Note") as Collections2.ObjectList;
			if (copies == null) { return; }
			if (copies.Count == 0) { return; }

			// The first note on the copier is hidden and its centre moved to (-1000, -1000). If
			// there are no notes, the method returns before this step.
			o2 = view.FindObjectView((DHObject) copies[0]);
			if (o2 == null) { AppHelper.InitLogging("Photocopier body not found"); return; }

			o2.SetIsHidden(true);
			o2.Object.Center = new CCPoint(-1000, -1000);
		}

		public static void Photocopier(ObjectView view)
		{
			PhotocopierState a;
			a = new PhotocopierState();
			a.truckView = view.RoomView.FindObjectViewByName("School_Photocopy_body");
			if (view.SoundPlaying)
			{ return; }


			else

			{
				view.PlaySound();
				// The body is placed at (765, 350) and unhidden but kept at zero opacity, so
				// nothing shows until the animations change it.
				a.truckView.SetLogicalPosition(new CCPoint(765, 350));
				a.truckView.SetIsHidden(false);
				a.truckView.SetNormalizedOpacity(0f);
				// This expects at least one note on the copier. The direct cast and the [0] index
				// throw otherwise.
				DHObject note = ((Collections2.ObjectList) view.Object.GetObjectsOn("School_Photocopied_Note"))[0] as DHObject;
				a.cargoObject = note.Copy();
				a.cargoView = new ObjectView(a.cargoObject);
				a.cargoView.SetIsHidden(true);
				view.Hold(a.cargoView, "School_Photocopied_Note");
				a.cargoObject.Center = new CCPoint(70, 30);
				// The view is positioned from Center (70, 30). The later Center of (124, 18) is
				// not pushed to the view here.
				a.cargoView.SetLogicalPosition(a.cargoObject.Center);
				a.cargoObject.Position_state = "Piano";
				a.cargoView.UpdateImage();
				a.cargoObject.Center = new CCPoint(124, 18);
				a.cargoView.SetTouchEnabled(false);
				a.cargoView.SetUniformBaseScale(0.88f);

				ViewSprite.RunAnimationCore(0.2, 0.3, EaseType.QuadOut, a.ShowTruck, delegate { });
				// Both animations start in the same call. StartTruckSequence runs as the second
				// callback of the MoveTruckRight animation.
				ViewSprite.RunAnimationCore(2.7, 0.3, EaseType.QuadOut, a.MoveTruckRight, a.StartTruckSequence);
			}
		}

		public static void Clock_init(ObjectView clock)
		{
			ObjectView object_view;
			object_view = clock.RoomView.FindObjectViewByName("School_Clock_Hour_Hand");
			// Only the hour hand is null-checked. The minute and second lookups are used directly.
			if (object_view != null)
			{
				clock.AddSubview(object_view);
				object_view.initialiseAnimators();
			}

			object_view = clock.RoomView.FindObjectViewByName("School_Clock_Minute_Hand");
			clock.AddSubview(object_view);
			object_view.initialiseAnimators();
			object_view = clock.RoomView.FindObjectViewByName("School_Clock_Second_Hand");
			clock.AddSubview(object_view);
			object_view.initialiseAnimators();
		}

		public static void Hour_hand(ObjectView hand)
		{
			hand.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.9f));
			hand.SetLogicalPosition(new CCPoint(hand.FindParentView().GetContentBounds().Size.Width / 2, hand.FindParentView().GetContentBounds().Size.Height / 2));
			// The hour counts 30 degrees plus a fraction for the minutes. At 14:30, (14 % 12 + 30
			// / 60f) × 30 = 2.5 × 30 = 75 degrees.
			hand.SetRotationAngle(30 * (DateTime.UtcNow.ToLocalTime().Hour % 12 + DateTime.UtcNow.ToLocalTime().Minute / 60f));
		}
		public static void Minute_hand(ObjectView hand)
		{
			hand.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.9f));
			hand.SetLogicalPosition(new CCPoint(hand.FindParentView().GetContentBounds().Size.Width / 2, hand.FindParentView().GetContentBounds().Size.Height / 2));
			// The angle is 6 degrees per whole minute, so 15 minutes gives 90 degrees. Seconds do
			// not move the minute hand.
			hand.SetRotationAngle(6 * DateTime.UtcNow.ToLocalTime().Minute);
		}

		public static void Second_hand(ObjectView hand)
		{
			// The anchor at 0.7 of the height, with the position at the parent's centre, makes the
			// hand pivot about the clock centre.
			hand.Presenter.ApplyAnchor(new CCPoint(0.5f, 0.7f));
			hand.SetLogicalPosition(new CCPoint(hand.FindParentView().GetContentBounds().Size.Width / 2, hand.FindParentView().GetContentBounds().Size.Height / 2));
			hand.SetRotationAngle(6 * DateTime.UtcNow.ToLocalTime().Second);
		}



		public static void Init_tray_stack(ObjectView view)
		{
			Collections2.ObjectList objects;
			DHObject o;
			ObjectView sv;
			int m, max;

			var data = ObjectHandlers.GetSharedHandler();
			objects = view.Object.GetObjectsOn("Clean_Tray") as Collections2.ObjectList;
			o = (DHObject) objects[0];
			sv = view.FindObjectView(o);
			// The original tray is hidden and untouchable and serves only as the template for the
			// copies.
			sv.SetIsHidden(true);
			sv.SetTouchEnabled(false);
			max = (int) view.Object.Value("Stacking_size");
			// A Stacking_size of 0 falls back to 10.
			if (max == 0) { max = 10; }

			// The bound is inclusive, so max − Count + 1 copies are added. With Count 1 and max
			// 10, that is 10 copies, 11 trays in all.
			for (m = objects.Count; m <= max; m++)
			{
				var new_ingredient = o.Copy();

				ObjectView source_viewd = new ObjectView(new_ingredient);
				view.Hold(source_viewd, "Clean_Tray");
			}
		}

		public static void Init_saucer_stack(ObjectView view)
		{
			Collections2.ObjectList objects;
			DHObject o;
			ObjectView sv;
			int m, max;

			var data = ObjectHandlers.GetSharedHandler();
			objects = view.Object.GetObjectsOn("Clean_Saucer") as Collections2.ObjectList;
			o = (DHObject) objects[0];
			sv = view.FindObjectView(o);
			sv.SetIsHidden(true);
			sv.SetTouchEnabled(false);
			max = (int) view.Object.Value("Stacking_size");
			// Saucers fall back to 20 when Stacking_size is 0.
			if (max == 0) { max = 20; }

			for (m = objects.Count; m <= max; m++)
			{
				var new_ingredient = o.Copy();

				ObjectView source_viewd = new ObjectView(new_ingredient);
				view.Hold(source_viewd, "Clean_Saucer");
			}
		}
		public static void Init_plate_stack(ObjectView view)
		{
			Collections2.ObjectList objects;
			DHObject o;
			ObjectView sv;
			int m, max;

			var data = ObjectHandlers.GetSharedHandler();
			objects = view.Object.GetObjectsOn("Clean_Plate") as Collections2.ObjectList;
			o = (DHObject) objects[0];
			sv = view.FindObjectView(o);
			sv.SetIsHidden(true);
			sv.SetTouchEnabled(false);
			max = (int) view.Object.Value("Stacking_size");
			if (max == 0) { max = 10; }

			for (m = objects.Count; m <= max; m++)
			{
				var new_ingredient = o.Copy();

				ObjectView source_viewd = new ObjectView(new_ingredient);
				view.Hold(source_viewd, "Clean_Plate");
			}
		}

		public static void Init_cup_stack(ObjectView view)
		{
			Collections2.ObjectList objects;
			DHObject o;
			ObjectView sv;
			int m;

			var data = ObjectHandlers.GetSharedHandler();
			objects = view.Object.GetObjectsOn("Clean_Cup") as Collections2.ObjectList;
			o = (DHObject) objects[0];
			sv = view.FindObjectView(o);
			sv.SetIsHidden(true);
			sv.SetTouchEnabled(false);

			// Cups use a fixed limit of 20, exclusive. A Count of 1 adds 19 copies, 20 cups in
			// all.
			for (m = objects.Count; m < 20; m++)
			{
				var new_ingredient = o.Copy();

				ObjectView source_viewd = new ObjectView(new_ingredient);
				view.Hold(source_viewd, "Clean_Cup");
				// Each copy is set to the "Cupboard" state and its image refreshed, so it appears
				// in that state.
				source_viewd.Object.Position_state = "Cupboard";
				source_viewd.UpdateImage();
			}
		}
	}
}
