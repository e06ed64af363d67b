/*
 * Moves the scene between tiles of a tile map, placing each tile's room view through the inventory
 * layer and the HUD. ReplaceTileMap installs a map and restores a saved level, floor and page,
 * while the next and previous methods page within the current tile before moving to a neighbour
 * found by DeviceEnvironment. IsBusy and the inventory's animation state stop a placement that
 * arrives mid-transition, unless PlaceTileAt is forced.
 */
using System;
using System.Collections.Generic;
using BriroVia;
using CocosSharp;
using App.Sync;
using AppUtilities;
using Levels;
using Rooms;
using Gameplay;
using Effects2;
using Behaviors;
using TouchInput;
using Actions2;
using SplashScreens;
using Nb4W4rDicAHvwKk6dq7;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Items;

namespace GamePlacement
{
	internal partial class GameScene
	{
		protected DeviceEnvironment TileMap;

		protected Room2 SelectedTile;

		protected PhysicsLayer currentRoom;

		protected HomeLayer Inventory;

		protected ViewSprite ZoomSprite;

		protected ObjectPager HudLayer;

		protected ViewSprite PreviousSprite;

		protected IList<WeakReference> ViewReferences;

		protected CGRect Bounds;

		protected CCPoint Position;

		protected bool IsSelecting;

		protected bool IsRotating;

		protected bool IsBusy;

		ViewSprite pendingSprite;
		ItemData anchorLeft;
		ItemData anchorRight;

		ItemData anchorTop;
		ItemData anchorBottom;

		ItemData anchorFront;
		ItemData anchorBack;

		List<ItemData> pendingItems;

		List<ItemData> activeItems;

		protected GestureNode ButtonLeft;
		protected GestureNode ButtonRight;
		protected GestureNode ButtonUp;
		protected GestureNode ButtonDown;
		protected GestureNode ButtonRotate;
		protected GestureNode ButtonDelete;

		protected SequenceNode DragHandler;

		protected ViewSprite ShadowSprite;
		protected ViewSprite BackgroundSprite;

		protected double OffsetX;

		protected double OffsetY;

		protected CCPoint TouchOrigin;

		protected SplashScene CurrentMode;

		protected bool IsLoading;

		public bool IsEnabled;

		protected bool IsPaused;

		/// <summary>
		/// Adding is allowed only when no placement is running and the inventory is not animating.
		/// </summary>
		public bool CanAddPiece()
		{
			if (IsBusy) {
				return false;
			}
			return !Inventory.IsAnimating();
		}

		/// <summary>
		/// True only while a placement is running and the inventory is animating at the same time.
		/// </summary>
		public bool CanRemovePiece()
		{
			if (IsBusy) {
				return Inventory.IsAnimating();
			}
			return false;
		}

		bool UseFastAnimation()
		{
			return true;
		}

		public SplashScene Mode
		{
			get { return CurrentMode; }
			set { CurrentMode = value; }
		}

		public PhysicsLayer CurrentRoom
		{
			get { return currentRoom; }
			set { currentRoom = value; }
		}

		/// <summary>
		/// Purges the stored views of each ObjectView in the old room, then places the saved floor
		/// at the saved page. If that floor is not found, a fixed floor is placed at page 0.
		/// </summary>
		public void ReplaceTileMap(DeviceEnvironment a)
		{
			TileMap = a;
			int level = AppHelper.GetInt (ResourceStrings.ReadResourceString (6568));
			int floor = AppHelper.GetInt (ResourceStrings.ReadResourceString (6588));
			int page = AppHelper.GetInt (ResourceStrings.ReadResourceString (6604));
			if (currentRoom != null) {
				foreach (ViewSprite n in currentRoom.CollectDescendants ()) {
					if (n is ObjectView) {
						((ObjectView)n).Object.PurgeStoredViews ();
					}
				}
			}
			Room2 room = TileMap.FindFloorByLevel (level, floor);
			if (room != null) {
				PlaceTileAt (room, page, false);
			} else {
				PlaceTile (TileMap.FindFloorByLevel (101, 100));
			}
		}

		/// <summary>
		/// Built on the first call and cached, so the later calls skip all scaling.
		/// </summary>
		public ViewSprite GetBackgroundSprite()
		{
			if (BackgroundSprite == null) {
				BackgroundSprite = new ViewSprite (CGRect.Make (0f, 0f, 1024f, 768f));
				CCSize size = DeviceEnvironment.GetScreenSize ();

				float num = size.Width;
				float Height = size.Height;

				DeviceEnvironment.IsTablet ();
				float scaleX = 1f;
				float scaleY = 1f;
				float screenHeight = Height;
				float screenWidth = num;
				// This step rescales width to a screen 768 high, so Height always comes back as
				// 768 and the base scale as 768/700 ≈ 1.097. Example: at 1920x1080, num = 1365.3
				// and 1024 × 1.097 = 1123 is smaller, so EnableLoaded runs and the final scale is
				// √1.097 ≈ 1.047. At 2048x1536, num = 1024, so the scale resets to 1 and TimeScale
				// to 768.
				num /= Height / 768f;
				Height = num / screenWidth * screenHeight;
				num /= scaleX;
				Height /= scaleY;
				BackgroundSprite.SetUniformBaseScale (Height / 700f);
				DeviceEnvironment.TimeScale = 700f;
				if (1024f * BackgroundSprite.GetBaseScaleX () > num) {
					BackgroundSprite.SetUniformBaseScale (1f);
					DeviceEnvironment.TimeScale = 768f;
				} else {
					DeviceEnvironment.EnableLoaded ();
				}
				BackgroundSprite.SetUniformBaseScale ((float)System.Math.Sqrt (BackgroundSprite.GetBaseScaleX ()));
			}
			return BackgroundSprite;
		}

		public void PlaceTile(Room2 a)
		{
			PlaceTileAt (a, 0, false);
		}

		/// <summary>
		/// b is the inventory page to show, and c skips the busy and animation checks. IsBusy is
		/// reset here only when the inventory returns no view, or a view for another room.
		/// Otherwise it stays set while the door animation runs, with the sequence's Run and
		/// ClearFlag as callbacks.
		/// </summary>
		public void PlaceTileAt(Room2 a, int b, bool c = false)
		{
			DoorOpenSequence sequence = new DoorOpenSequence ();
			sequence.Node = a;
			sequence.Owner = this;
			if (a == null) {
				return;
			}
			if (!c) {
				if (IsBusy) {
					AppHelper.InitLogging ("is initializing the scene. Skipping operations");
					return;
				}
				if (Inventory.IsAnimating ()) {
					AppHelper.InitLogging ("is animating. Skipping operations");
					return;
				}
			}
			IsBusy = true;
			// Runs on the outgoing room, and the HUD is detached, before currentRoom is replaced.
			ApplyToGroup (currentRoom);
			HudLayer.SetCurrentRoom (null);
			currentRoom = Inventory.GetItemViewAt (a, b);
			if (currentRoom == null || currentRoom.Target != a) {
				IsBusy = false;
			} else {
				SelectedTile = a;
				HudLayer.SetCurrentRoom (currentRoom);
				UpdateHighlights ();
				ViewSprite.RunAnimationCore (UseFastAnimation () ? 0.6 : 0.3, 0d, Easing.EaseType.Linear, sequence.Run, sequence.ClearFlag);
			}
		}

		/// <summary>
		/// Pages back within the tile while it can. At page 0 it opens the left neighbour near its
		/// end: a width of 2048 gives page 2048/512 − 2 = 2.
		/// </summary>
		public void ShowPreviousTile()
		{
			if (!IsBusy) {
				if (Inventory.IsAnimating ()) {
					return;
				}
				if (Inventory.GetMaxIndex () > 0 && Inventory.GetPageIndex () > 0) {
					Inventory.ShowPreviousPage ();
					ViewSprite.RunAnimationCore (0.6, 0d, Easing.EaseType.Linear, UpdateHighlights, null);
					return;
				}
				Room2 objectLibraryItem = DeviceEnvironment.GetInstance ().FindNeighborTile (SelectedTile, -1, 0);
				if (objectLibraryItem == null) {
					return;
				}
				int b = (int)(objectLibraryItem.GetWidth () / 512f) - 2;
				PlaceTileAt (objectLibraryItem, b, false);
			}
		}

		public void ShowNextTile()
		{
			if (IsBusy || Inventory.IsAnimating ()) {
				return;
			}
			if (Inventory.GetPageIndex () < Inventory.GetMaxIndex ()) {
				Inventory.ShowNextPage ();
				ViewSprite.RunAnimationCore (0.6, 0d, Easing.EaseType.Linear, UpdateCapacityHighlight, null);
				return;
			}
			// Past the last page, the horizontal step grows with the page, so page 3 gives 1 + 3/2
			// = 2 with integer division.
			PlaceTile (DeviceEnvironment.GetInstance ().FindNeighborTile (SelectedTile, 1 + Inventory.GetPageIndex () / 2, 0));
		}

		/// <summary>
		/// Steps one tile vertically and keeps the current page only when the target is wider than
		/// 1024. Otherwise it opens page 0.
		/// </summary>
		public void SelectNearestTile()
		{
			Room2 objectLibraryItem = DeviceEnvironment.GetInstance ().FindNeighborTile (SelectedTile, Inventory.GetPageIndex () / 2, 1);
			int b = 0;
			if (Inventory.GetPageIndex () > 0 && objectLibraryItem != null && objectLibraryItem.GetWidth () > 1024f) {
				b = Inventory.GetPageIndex ();
			}
			PlaceTileAt (objectLibraryItem, b, false);
		}

		/// <summary>
		/// Same as SelectNearestTile, but with a vertical step of −1.
		/// </summary>
		public void SelectPreviousTile()
		{
			Room2 objectLibraryItem = DeviceEnvironment.GetInstance ().FindNeighborTile (SelectedTile, Inventory.GetPageIndex () / 2, -1);
			int b = 0;
			if (Inventory.GetPageIndex () > 0 && objectLibraryItem != null && objectLibraryItem.GetWidth () > 1024f) {
				b = Inventory.GetPageIndex ();
			}
			PlaceTileAt (objectLibraryItem, b, false);
		}
	}
}
