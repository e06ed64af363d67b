using System;
using System.Collections.Generic;
using BriroVia;
using CocosSharp;
using App.Sync;
using AppUtilities;
using Levels;
using Effects2;
using Events;
using Input;
using Frames;
using Items;
using Timing;
using SplashScreens;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace GamePlacement
{
	internal partial class GameScene
	{
		// Builds the scene (house picture, navigation buttons, tray, weather picker) and loads the house
		// from the asset S(10064) (HouseLoadSequence), restoring the saved play state over it.
		public void Initialize()
		{
			SetupScene ();
			HouseLoadSequence load = new HouseLoadSequence ();
			load.Owner = this;
			load.HouseName = ResourceStrings.ReadResourceString (10064);
			load.Load ();
			Inventory.Schedule (ShowRequestedRoom);
		}

		// A room asked for from outside (HandleLaunchExtra writes it into the preferences S(6568)/S(6588)/S(6604)
		// and sets IsEnabled) is shown once the house is still, unless it is the room shown.
		void ShowRequestedRoom(float dt)
		{
			if (!IsEnabled || IsBusy || Inventory.IsAnimating ()) {
				return;
			}
			IsEnabled = false;
			Room2 room = DeviceEnvironment.GetInstance ().FindFloorByLevel (AppHelper.GetInt (ResourceStrings.ReadResourceString (6568)), AppHelper.GetInt (ResourceStrings.ReadResourceString (6588)));
			if (room != null && room != SelectedTile) {
				PlaceTileAt (room, AppHelper.GetInt (ResourceStrings.ReadResourceString (6604)), false);
			}
		}

		// Shows the house's room: when no room is shown (first start, or after ReleaseSelection) the room
		// of the preferences S(6568)/S(6588)/S(6604) or else the start room (101,100) is placed.
		// A room already shown only brings its views up to date with the house, unless reload is set
		// and the house was loaded again: then the new house's room at the same place is shown.
		public void Refresh(bool reload)
		{
			if (Inventory == null) {
				return;
			}
			DeviceEnvironment house = DeviceEnvironment.GetInstance ();
			if (currentRoom == null || currentRoom.Target == null) {
				IsLoading = false;
				GameClock.GetInstance ().EndDrag ();
				ReplaceTileMap (house);
				if (CurrentMode != null) {
					CurrentMode.ShowHousePicture (SelectedTile);
				}
				return;
			}
			Room2 shown = currentRoom.Target;
			Room2 same = house.FindFloorByLevel (shown.GetOffsetX (), shown.GetOffsetY ());
			if (reload && same != null && same != shown) {
				int page = Inventory.GetPageIndex ();
				ApplyToGroup (currentRoom);
				currentRoom = null;
				HudLayer.SetCurrentRoom (null);
				Inventory.ClearViews ();
				PlaceTileAt (same, page, true);
				return;
			}
			currentRoom.MarkLayoutDirty ();
			HudLayer.RequestRedraw ();
		}

		// The app goes to the background (after ReleaseSelection): remembers the room and page shown,
		// which ReplaceTileMap and ClearSelectedNode place again.
		public void Suspend()
		{
			if (SelectedTile == null) {
				return;
			}
			AppHelper.SetInt (ResourceStrings.ReadResourceString (6568), SelectedTile.GetOffsetX ());
			AppHelper.SetInt (ResourceStrings.ReadResourceString (6588), SelectedTile.GetOffsetY ());
			AppHelper.SetInt (ResourceStrings.ReadResourceString (6604), Inventory.GetPageIndex ());
		}

		// Puts down whatever the fingers hold, clears the drag markers and the selection.
		public void EndSelection()
		{
			ApplyToGroup (currentRoom);
			if (ViewReferences != null) {
				CompactViewRefs ();
			}
			DeviceEnvironment.SelectedObject = null;
		}

		// The button at the top left of the room: back to the title screen.
		public void RotateSelected()
		{
			if (CurrentMode != null) {
				CurrentMode.ShowOverlay ();
			}
		}

		// The information about the app and the suite (installed apps, version, device) in a dialog:
		// the title's info button, shown when the apps of the suite do not match.
		public static void Trace()
		{
			AppHelper.ShowDialog (DeviceEnvironment.BuildDiagnosticInfo ());
		}

		// What the title's parent gate opens once held long enough: a dialog for the parents, with the
		// diagnostics (the long hold of over 10 s, which also sets S(9286), shows the version only).
		// Closing it gives the title its play and gate buttons back.
		public void OpenParentMenu(bool withDiagnostics)
		{
			string text;
			if (withDiagnostics) {
				text = DeviceEnvironment.BuildDiagnosticInfo ();
			} else {
				text = DeviceEnvironment.CurrentActivity.PackageManager.GetPackageInfo (DeviceEnvironment.CurrentActivity.PackageName, 0).VersionName;
			}
			SplashScene title = CurrentMode;
			AppHelper.ShowDialog (text, onClose: delegate {
				if (title != null) {
					title.OnPanelHidden (true);
				}
			});
		}

		// One icon of the weather / time-of-day picker: day or night, with rain or snow or neither.
		// The first tap opens the picker, a tap on an icon then chooses it (ShowItemDetails).
		ItemData CreateAnchor(bool day, bool rain, bool snow)
		{
			ItemData item = new ItemData (day, rain, snow);
			string name = (day ? "weather_day" : "weather_night") + (rain ? "_rain" : (snow ? "_snow" : "")) + ".png";
			SpriteCache icon = SpriteCache.CreateFromName (name);
			item.ConfigureSprite (icon, TextLayout.TextAlignment.Left);
			item.SetFrameRect (CGRect.Make (0f, 0f, icon.GetContentSize ().Width, icon.GetContentSize ().Height));
			item.RegisterAction (delegate {
				ShowItemDetails (item);
			}, TouchFlags.TouchUpInside);
			return item;
		}

		// The end of a touch on an object (DispatchCommand), also made up by ApplyToGroup for objects
		// still held: the drop. A custom drag ends itself; swinging and sliding things stop where they
		// are; anything else interacts with what it is dropped on and is put down (PutDown), or, over
		// the tray, goes back to the storage room.
		public void UpdatePlacement(TouchEvent touchEvent)
		{
			TouchHandler touch = touchEvent.GetTouch() as TouchHandler;
			if (touch == null || !(touch.TargetView is ObjectView)) {
				return;
			}
			ObjectView view = (ObjectView)touch.TargetView;
			if (view.GhostOf != null) {
				return;
			}
			if (view.Ghost != null) {
				view = view.Ghost;
			}
			UnregisterView (view);
			DHObject o = view.Object;
			if (o == null || o.Destroyed) {
				return;
			}
			if (!o.Movable) {
				if (!view.ForFetcher) {
					view.UpdateImage ();
				}
				return;
			}

			string dragKey = o.StringValue (ResourceStrings.ReadResourceString (10788));
			if (dragKey != null && !dragKey.Equals ("") && !view.ForFetcher && CustomDrags.DoDrag (dragKey, touch)) {
				bool interacted = view.DoInteractions (false);
				foreach (ObjectView subView in view.GetSubViewsForInteractions ()) {
					interacted |= subView.DoInteractions (false);
				}
				HudLayer.RequestRedraw ();
				return;
			}

			if (o.BoolValue (ResourceStrings.ReadResourceString (10974))) {
				o.StopMoving ();
				view.UpdateImage ();
				return;
			}
			if (o.IsHeld && o.held_by.BoolValue (ResourceStrings.ReadResourceString (10974))) {
				o.held_by.StopMoving ();
				o.StopMoving ();
				view.UpdateImage ();
				return;
			}
			if (o.StringValue (ResourceStrings.ReadResourceString (11094)) != null) {
				view.UpdateImage ();
				return;
			}

			float dragScale = view.GetBaseScaleX ();
			view.DoInteractions (false);
			foreach (ObjectView subView in view.GetSubViewsForInteractions ()) {
				subView.DoInteractions (false);
			}
			if (o.IsHeld) {
				// taken by a holder: it stays where the holder laid it out, at its own size unless the holder set one
				if (view.GetBaseScaleX () == dragScale) {
					view.SetUniformBaseScale ((float)o.NumberValue (ResourceStrings.ReadResourceString (8220)));
				}
				o.StopMoving ();
			}
			if (o.Destroyed || view.RoomView == null || o.IsHeld) {
				HudLayer.RequestRedraw ();
				return;
			}
			DragContext drop = new DragContext ();
			drop.View = view;
			drop.Data = o;
			ViewSprite.RunAnimationCore (0.1, 0d, Easing.EaseType.Quadratic, drop.AnimateValue, null);
			view.PutDown ();
			if (o.Moving) {
				o.StopMoving ();
			}
			if (!o.Destroyed && view.RoomView != null) {
				view.UpdateImage ();
			}
			if (DeviceEnvironment.SelectedObject == o) {
				DeviceEnvironment.SelectedObject = null;
			}
			HudLayer.RequestRedraw ();
		}
	}
}
