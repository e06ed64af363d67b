/*
 * Builds the touch layout of a scene: three full-screen layers under a zoomed container, four
 * arrow buttons, a rotate button and six selectable anchors split between two lists. SetupScene
 * must run first, because BuildLayout reads ZoomSprite and HudLayer, which SetupScene creates.
 * ShowItemDetails, BeginDelayedRefresh and MoveItemBetweenLists share IsPaused. While it is false,
 * a call only schedules LayoutPendingItems and sets it. The next call copies the item's flags into
 * DeviceEnvironment, and MoveItemBetweenLists clears IsPaused again. MoveItemBetweenLists picks
 * one anchor from the flags and reorders both lists around it with ReorderMatchingItems.
 */
using BriroVia;
using System;
using CocosSharp;
using System.Collections.Generic;
using System.Linq;
using Layout = TextLayout;
namespace GamePlacement {
	internal partial class GameScene {
		/// <summary>
		/// Every control is parented under ZoomSprite, so they all scale with it. Positions are set
		/// in order: base frames first, then the wide-background offsets, then the final
		/// adjustments at the end.
		/// </summary>
		void BuildLayout( ) {
			var zoom = ZoomSprite;

			ButtonUp = new TouchInput.GestureNode();
			var upImage = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9688));
			ButtonUp.ConfigureSprite(upImage, Layout.TextAlignment.Left);
			zoom.AddSubview(ButtonUp);
			ButtonUp.RegisterAction(ShowPreviousTile, Input.TouchFlags.TouchUpInside);
			// Buttons start fully transparent. They are still added and wired for taps.
			ButtonUp.SetNormalizedOpacity(0f);

			ButtonDown = new TouchInput.GestureNode();
			var downImage = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9718));
			ButtonDown.ConfigureSprite(downImage, Layout.TextAlignment.Left);
			zoom.AddSubview(ButtonDown);
			ButtonDown.RegisterAction(ShowNextTile, Input.TouchFlags.TouchUpInside);
			ButtonDown.SetNormalizedOpacity(0f);

			ButtonLeft = new TouchInput.GestureNode();
			var leftImage = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9750));
			// The left button is configured, added and wired only when its image has a non-zero
			// width. Its frame is still set and it is hidden below in either case.
			if( leftImage.GetContentSize().Width > 0f) {
				ButtonLeft.ConfigureSprite(leftImage, Layout.TextAlignment.Left);
				zoom.AddSubview(ButtonLeft);
				ButtonLeft.RegisterAction(SelectNearestTile, Input.TouchFlags.TouchUpInside);
				ButtonLeft.SetNormalizedOpacity(0f);
			}

			ButtonRight = new TouchInput.GestureNode();
			var rightImage = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9776));
			ButtonRight.ConfigureSprite(rightImage, Layout.TextAlignment.Left);
			zoom.AddSubview(ButtonRight);
			ButtonRight.RegisterAction(SelectPreviousTile, Input.TouchFlags.TouchUpInside);
			ButtonRight.SetNormalizedOpacity(0f);
			ButtonRight.SetChildIndex(23);

			// This container holds all six anchors. Moving or scaling it moves them as a group.
			pendingSprite = new Effects2.ViewSprite();
			zoom.AddSubview(pendingSprite);
			pendingSprite.SetLogicalPosition(new CCPoint(230f, 37f));

			{
				// The anchors made with a true first argument go to pendingItems, the others to
				// activeItems. MoveItemBetweenLists chooses among the same two groups by IsMuted.
				anchorLeft
				= CreateAnchor(true, false, false);
				pendingSprite.AddSubview(anchorLeft);
				anchorRight
				= CreateAnchor(true, true, false);
				pendingSprite.AddSubview(anchorRight);
				anchorTop
				= CreateAnchor(true, false, true);
				pendingSprite.AddSubview(anchorTop);
				anchorBottom
				= CreateAnchor(false, false, false);
				pendingSprite.AddSubview(anchorBottom);
				anchorFront
				= CreateAnchor(false, true, false);
				pendingSprite.AddSubview(anchorFront);
				anchorBack
				= CreateAnchor(false, false, true);
				pendingSprite.AddSubview(anchorBack);
			}
			pendingItems = new List<Items.ItemData>(new Items.ItemData[] { anchorLeft, anchorRight, anchorTop });
			activeItems = new List<Items.ItemData>(new Items.ItemData[] { anchorBottom, anchorFront, anchorBack });

			// This needs both lists filled, since it removes from and reorders them. It also runs
			// the first highlight.
			MoveItemBetweenLists();

			ButtonRotate = new TouchInput.GestureNode();
			var rotateImage = Frames.SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(9804));
			ButtonRotate.ConfigureSprite(rotateImage, Layout.TextAlignment.Left);
			zoom.AddSubview(ButtonRotate);
			ButtonRotate.SetLogicalPosition(new CCPoint(160f, 40f));
			ButtonRotate.RegisterAction(RotateSelected, Input.TouchFlags.TouchUpInside);

			// One branch uses full-size frames. The other uses roughly half-size frames, scales
			// the anchor container to 0.5 and moves it to (80, 14).
			if( UseFastAnimation()) {
				ButtonUp.SetFrameRect(BriroVia.CGRect.Make(-10f, 260f, 79f, 80f));
				ButtonDown.SetFrameRect(BriroVia.CGRect.Make(954f, 260f, 79f, 80f));
				ButtonLeft.SetFrameRect(BriroVia.CGRect.Make(452f, 0f, 79f, 80f));
				ButtonRight.SetFrameRect(BriroVia.CGRect.Make(452f, 689f, rightImage.GetContentSize().Width, rightImage.GetContentSize().Height));
				ButtonRotate.SetFrameRect(BriroVia.CGRect.Make(0f, 0f, rotateImage.GetContentSize().Width, rotateImage.GetContentSize().Height));
			} else {
				ButtonUp.SetFrameRect(BriroVia.CGRect.Make(-5f, 110f, 40f, 40f));
				ButtonDown.SetFrameRect(BriroVia.CGRect.Make(445f, 110f, 40f, 40f));
				ButtonLeft.SetFrameRect(BriroVia.CGRect.Make(212f, 0f, 40f, 40f));
				ButtonRight.SetFrameRect(BriroVia.CGRect.Make(212f, 280f, rightImage.GetContentSize().Width / 2f, rightImage.GetContentSize().Height / 2f));
				pendingSprite.SetLogicalPosition(new CCPoint(80f, 14f));
				pendingSprite.SetUniformBaseScale(0.5f);
				ButtonRotate.SetFrameRect(BriroVia.CGRect.Make(0f, 0f, rotateImage.GetContentSize().Width * 0.3f, rotateImage.GetContentSize().Height * 0.3f));
			}

			if( BackgroundSprite.GetBaseScaleX() > 1f) {
				// With TimeScale 700, the offset is (768 - 700) / 2 = 34. HudLayer is then
				// anchored at its bottom-right, at (1024, 34), and scaled by 700 / 768 ≈ 0.911.
				var offset = new CCPoint(0f, (768f - App.Sync.DeviceEnvironment.TimeScale) / 2f);
				ButtonLeft.SetLogicalPosition(new CCPoint(ButtonLeft.GetLogicalPosition().X, ButtonLeft.GetLogicalPosition().Y + 30f));
				ButtonRight.SetLogicalPosition(new CCPoint(ButtonRight.GetLogicalPosition().X, ButtonRight.GetLogicalPosition().Y - 25f));
				ButtonRotate.SetLogicalPosition(new CCPoint(ButtonRotate.GetLogicalPosition().X, ButtonRotate.GetLogicalPosition().Y + offset.Y));
				HudLayer.SetLogicalPosition(new CCPoint(HudLayer.GetLogicalPosition().X, HudLayer.GetLogicalPosition().Y - 5f + offset.Y));
				if( pendingSprite != null) {
					pendingSprite.SetLogicalPosition(new CCPoint(pendingSprite.GetLogicalPosition().X, pendingSprite.GetLogicalPosition().Y + 3f + offset.Y));
				}
				(( CCNode)HudLayer).AnchorPoint = new CCPoint( 1f, 0f);
				HudLayer.SetLogicalPosition(new CCPoint(1024f, (768f - App.Sync.DeviceEnvironment.TimeScale) / 2f));
				HudLayer.SetUniformBaseScale(App.Sync.DeviceEnvironment.TimeScale / 768f);
			}

			ButtonLeft.SetIsHidden(true);
			// This is applied after every earlier placement, so it always adds 20 or 15 to the
			// right button's final Y.
			ButtonRight.SetLogicalPosition(new CCPoint(ButtonRight.GetLogicalPosition().X, ButtonRight.GetLogicalPosition().Y + (UseFastAnimation()? 20: 15)));
		}

		/// <summary>
		/// Creates the 1024×768 layers, attaches ZoomSprite to the background and scales it, then
		/// calls BuildLayout.
		/// </summary>
		public void SetupScene() {
			ZoomSprite = new Effects2.ViewSprite(BriroVia.CGRect.Make(0f, 0f, 1024f, 768f));
			Inventory = new Gameplay.HomeLayer(BriroVia.CGRect.Make(0f, 0f, 1024f, 768f));
			HudLayer = new Behaviors.ObjectPager(BriroVia.CGRect.Make(0f, 0f, 1024f, 768f));
			PreviousSprite = new Effects2.ViewSprite(BriroVia.CGRect.Make(0f, 0f, 1024f, 768f));

			// HudLayer is also published through DeviceEnvironment.Profile, so other code reading
			// that property sees this layer.
			App.Sync.DeviceEnvironment.Profile = HudLayer;

			ZoomSprite.AddSubview(Inventory);
			ZoomSprite.AddSubview(HudLayer);
			ZoomSprite.AddSubview(PreviousSprite);
			PreviousSprite.SetTouchEnabled(false);
			(( CCNode)ZoomSprite).AnchorPoint = new CCPoint( 0.5f, 0.5f);
			(( CCNode)Inventory).AnchorPoint = new CCPoint( 0.5f, 0.5f);
			ZoomSprite.SetUniformBaseScale( 1f);

			var  b = GetBackgroundSprite();
			b.AddSubview(ZoomSprite);
			AppUtilities.AppHelper.InitLogging("Z123。。。" + (b.GetFrameRect().size.Width * b.GetBaseScaleX()) +"。。。" + b.GetContentBounds().size.Width/1024d);

			// The scale maps the 1024-unit design width onto the background's drawn width. A
			// background drawing 2048 units at scale X 1 gives a scale of 2.
			var scale = (b.GetContentBounds().size.Width * b.GetBaseScaleX())/1024f;
			ZoomSprite.SetUniformBaseScale(scale);
			if( true) {
				// Three opaque black 1500×2500 rectangles sit at Z order 1000000, above the other
				// content of ZoomSprite. The first one is mirrored with ScaleX -1.
				RectangleDrawing.FilledRectangle a = new RectangleDrawing.FilledRectangle(new CCColor4B(0, 0, 0, 255), 1500, 2500)
				{
					ScaleX = -1f,
					Position = new CCPoint(-512, -500),
					ZOrder = 1000000
				};
				ZoomSprite.AttachContentNode(a);

				RectangleDrawing.FilledRectangle c = new RectangleDrawing.FilledRectangle(new CCColor4B(0, 0, 0, 255), 1500, 2500)
				{
					Position = new CCPoint(512, -1000),
					ZOrder = 1000000
				};
				ZoomSprite.AttachContentNode(c);

				RectangleDrawing.FilledRectangle d = new RectangleDrawing.FilledRectangle(new CCColor4B(0, 0, 0, 255), 1500, 2500)
				{
					Position = new CCPoint(-512, 384),
					ZOrder = 1000000
				};
				ZoomSprite.AttachContentNode(d);
			}

			// Without fast animation, OffsetX becomes 0.46875 and HudLayer is shifted 35 units
			// down.
			if( !UseFastAnimation()) {
				OffsetX = 480.0 / 1024;
				HudLayer.SetFrameRect(BriroVia.CGRect.Make(0f, 35f, 1024f, 768f));
			}

			BuildLayout();
		}

		/// <summary>
		/// When IsPaused is false, the item is ignored. The call only starts the delayed refresh,
		/// which sets IsPaused.
		/// </summary>
		public void ShowItemDetails( Items.ItemData item) {
			if (!( IsPaused)) {
				BeginDelayedRefresh();
				return;
			}

			// These flags drive which anchor MoveItemBetweenLists selects.
			App.Sync.DeviceEnvironment.IsRecording =  item.IsRecording;
			App.Sync.DeviceEnvironment.IsMuted =  item.IsMuted;
			App.Sync.DeviceEnvironment.IsDebug =  item.IsDebug;

			MoveItemBetweenLists();
			return;
		}
		public void MoveItemBetweenLists() {
			var sequence = new ItemHighlightSequence();
			sequence.Owner = this;
			IsPaused = false;

			if( App.Sync.DeviceEnvironment.IsMuted)
			{
				// Recording takes priority over Debug. When neither is set, the left anchor is the
				// default, and bottom in the other branch.
				sequence.Selected =
				App.Sync.DeviceEnvironment.IsRecording ? anchorRight : ( App.Sync.DeviceEnvironment.IsDebug ? anchorTop : anchorLeft)
				;

				pendingItems.Remove( sequence.Selected);
				pendingItems.Insert(0,sequence.Selected);
				// The chosen anchor now leads pendingItems. activeItems is then reordered to
				// follow pendingItems' order.
				ReorderMatchingItems( activeItems,pendingItems);
			}
			else
			{
				sequence.Selected =
				App.Sync.DeviceEnvironment.IsRecording ? anchorFront : ( App.Sync.DeviceEnvironment.IsDebug ? anchorBack : anchorBottom)
				;

				activeItems.Remove( sequence.Selected);
				activeItems.Insert(0,sequence.Selected);
				ReorderMatchingItems( pendingItems,activeItems);
			}

			// Passes 0.5 and the sequence's HighlightSelected to RunAnimation. The sequence keeps
			// this scene as its Owner.
			Effects2.ViewSprite.RunAnimation(0.5, sequence.HighlightSelected);
			return;
		}

		/// <summary>
		/// Sets IsPaused, so the next ShowItemDetails call applies its item instead of refreshing
		/// again.
		/// </summary>
		public void BeginDelayedRefresh() {
			IsPaused = true;

			Effects2.ViewSprite.RunAnimation(0.5, LayoutPendingItems);
		}

		/// <summary>
		/// Rebuilds a in b's order, matching items on the IsRecording and IsDebug pair. For each
		/// item of b, the first unmatched item in a with the same pair is moved out. Items of a
		/// with no match stay in place at the front, and the matched ones are appended in b's
		/// order. If a is [x, y, z] and b's pairs match y, x, z in turn, a becomes [y, x, z].
		/// </summary>
		void ReorderMatchingItems( List<Items.ItemData> a, List<Items.ItemData> b) {

			var  tmp = new List<Items.ItemData>(b.Count);
			for(var i = 0; i < b.Count; i++) {
				var  wanted = b[i];
				for(var j = 0; j < a.Count; j++) {
					var candidate = a[j];
					if( candidate.IsRecording == wanted.IsRecording && candidate.IsDebug == wanted.IsDebug) {
						tmp.Add(candidate);
						a.Remove(candidate);
						// Pushing j past the end leaves the inner loop after the first match, so
						// one item of b claims at most one item of a.
						j = a.Count + 100;
					}
				}
			}
			a.AddRange(tmp);
		}
	}
}
