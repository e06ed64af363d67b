/*
 * Shows a paged panel of object views. DrawRect does its work only while the device environment is
 * paused. It rebuilds a backdrop sprite, a header page of root objects, one tab page per object
 * group and a tap button that steps through the pages. ShowPage, ShowObjectPage and ShowNextPage
 * change currentPageIndex and request layout. SelectObject queues objects in selectedObjects;
 * LayoutSubviews swaps their views for fresh ones, empties the queue, then animates every view's
 * opacity and touch state against the current room. Nothing is laid out until SetCurrentRoom has
 * supplied a room, because LayoutSubviews and the end of DrawRect return early while currentRoom
 * is null.
 */
using System;
using System.Collections.Generic;
using CocosSharp;
using BriroVia;
using ExtensionMethods;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Gestures = Input;
using Typography = TextLayout;

namespace Behaviors
{
	internal class ObjectPager : Effects2.ViewSprite
	{
		protected App.Sync.DeviceEnvironment session;
		protected Rooms.PhysicsLayer currentRoom;

		/// <summary>
		/// Content of page 0, taken from GetDefaultObjects on each redraw; BuildObjectViews
		/// replaces entries in place.
		/// </summary>
		protected List<BriroVia.DHObject> rootObjects;
		/// <summary>
		/// One list per tab page: page i (i ≥ 1) shows objectLayers[i - 1].
		/// </summary>
		protected List<List<BriroVia.DHObject>> objectLayers;
		protected List<BriroVia.DHObject> currentLayer;

		/// <summary>
		/// Index 0 is the header page and each later index is the tab for the matching layer, so
		/// Count is objectLayers.Count + 1 after a redraw; HitTest indexes this list by
		/// currentPageIndex.
		/// </summary>
		protected List<Effects2.ViewSprite> pages;
		/// <summary>
		/// Holders queued by SelectObject; LayoutSubviews rebuilds their views and then clears the
		/// list.
		/// </summary>
		protected List<BriroVia.DHObject> selectedObjects;

		protected int currentPageIndex = 0;

		protected Actions2.SequenceNode scroller = null;
		protected TouchInput.GestureNode container = null;

		protected List<string> pageNames;

		protected Effects2.ViewSprite activePage;

		/// <summary>
		/// True only while DrawRect makes its own LayoutSubviews call, which shortens the animation
		/// to 0.01 seconds.
		/// </summary>
		protected bool isLayoutPending = false;

		/// <summary>
		/// Holds the most recently constructed pager.
		/// </summary>
		public static ObjectPager Instance;
		public ObjectPager(BriroVia.CGRect frame) : base(frame)
		{
			App.Sync.DeviceEnvironment.GetInstance();

			Instance = this;

			currentPageIndex = 0;

			selectedObjects = new List<BriroVia.DHObject>();

			SetIsInputBlocked(true);
		}

		/// <summary>
		/// Resolves the object to a holder before queueing it. An object of the resource 10800 type
		/// is swapped for its object on 10824; any other object that is not of the 5042 type is
		/// replaced by its nearest 5042 holder. Null, unresolved or already-queued holders are
		/// ignored.
		/// </summary>
		public void SelectObject (BriroVia.DHObject p_Object)
		{
			BriroVia.DHObject c_Holder = p_Object;
			if (c_Holder == null)
				return;

			if (c_Holder.IsType (Strings.ReadResourceString (10800)))
				c_Holder = c_Holder.GetObjectOn (Strings.ReadResourceString (10824));
			else if (!c_Holder.IsType (Strings.ReadResourceString (5042)))
				c_Holder = c_Holder.GetHolderOfType (Strings.ReadResourceString (5042));

			if (c_Holder == null || selectedObjects.Contains (c_Holder))
				return;

			selectedObjects.Add (c_Holder);

			RequestRedraw ();
		}

		/// <summary>
		/// Detaches a view and its object from the panel. Flagged descendants are dropped from
		/// their parent, two-way InteractingWith links are cleared on both ends, and particle
		/// emitters are removed. The object then moves to the room that FindFloorByLevel returns,
		/// and the view itself is removed.
		/// </summary>
		public void DetachObjects(BriroVia.ObjectView p_object)
		{
			p_object.Object.OverFetcher = false;

			foreach (Effects2.ViewSprite s in p_object.CollectDescendants ()) {
				if (s is BriroVia.ObjectView) {
					BriroVia.ObjectView c_view = (BriroVia.ObjectView)s;
					if (c_view.Object.Bool (Strings.ReadResourceString (10836)))
						((BriroVia.ObjectView)s.FindParentView ()).Drop (c_view);
					if (c_view.InteractingWith != null)
						c_view.InteractingWith.InteractingWith = null;
					c_view.InteractingWith = null;
				} else if (s is BriroVia.ParticleEmitter) {
					s.RemoveFromSuperview ();
				}
			}

			Levels.Room2 sa = App.Sync.DeviceEnvironment.GetInstance().FindFloorByLevel (1000, 1000);

			p_object.Object.Room.MoveObjectTo (p_object.Object, sa);

			p_object.Object.OverFetcher = false;
			p_object.RemoveFromSuperview ();

			RequestRedraw ();
		}

		public override void DrawRect(BriroVia.CGRect a)
		{
			if (!App.Sync.DeviceEnvironment.GetInstance().IsPaused)
				return;

			AppUtilities.AppHelper.InitLogging (Strings.ReadResourceString (11778));

			// Iterates over a copy because views are removed during the loop. Gesture nodes are
			// kept, which is why the button built further down survives redraws.
			foreach (Effects2.ViewSprite c_view in new List<Effects2.ViewSprite> (GetSubviews ())) {
				if (!(c_view is TouchInput.GestureNode))
					c_view.RemoveFromSuperview ();
			}

			Frames.SpriteCache c_scroller_sprite = Frames.SpriteCache.CreateFromName (Strings.ReadResourceString (11822));
			scroller = new Actions2.SequenceNode (c_scroller_sprite);
			AddSubview (scroller);
			MoveToBottom (scroller);
			// Anchors the backdrop to the right edge of a 1024-point-wide area at its natural
			// sprite size.
			scroller.SetFrameRect (BriroVia.CGRect.Make (1024f - c_scroller_sprite.GetContentSize ().Width, 0f, c_scroller_sprite.GetContentSize ().Width, c_scroller_sprite.GetContentSize ().Height));
			scroller.SetTouchEnabled (false);

			if (!App.Sync.DeviceEnvironment.IsAlwaysTrue ()) {
				scroller.SetLogicalPosition (new CCPoint (scroller.GetLogicalPosition ().X, scroller.GetLogicalPosition ().Y - 20f));
				scroller.SetNormalizedOpacity (0.75f);
			}

			rootObjects = App.Sync.DeviceEnvironment.GetInstance ().GetDefaultObjects ();
			objectLayers = App.Sync.DeviceEnvironment.GetInstance ().GetObjectGroups ();
			pageNames = App.Sync.DeviceEnvironment.GetInstance ().GetObjectNames ();

			// Views are placed from right to left, starting 100 points inside the right edge.
			float x = BriroVia.CGRect.GetMaxX (GetContentBounds ()) - 100f;
			pages = new List<Effects2.ViewSprite> ();

			Effects2.ViewSprite c_header = new Effects2.ViewSprite (BriroVia.CGRect.Make (0f, BriroVia.CGRect.GetMinY (scroller.GetContentBounds ()), 1024f, 768f));
			c_header.SetIsInputBlocked (true);
			AddSubview (c_header);
			pages.Add (c_header);
			activePage = c_header;

			if (currentPageIndex == 0) {
				foreach (BriroVia.DHObject c_object in rootObjects) {
					BriroVia.ObjectView o = new BriroVia.ObjectView (c_object, true, Strings.ReadResourceString (11854));
					CCPoint c_point = new CCPoint (x - BriroVia.CGRect.GetWidth (o.GetContentBounds ()) / 4f, BriroVia.CGRect.GetHeight (o.GetContentBounds ()) / 4f + 10f);

					// When the object is held by a 10800-type holder, the holder is shown in its
					// place and lowered by a quarter of the height difference. For example, a
					// holder 200 tall with an object 120 tall is lowered by 20.
					if (c_object.IsHeld && c_object.held_by.IsType (Strings.ReadResourceString (10800))) {
						o = new BriroVia.ObjectView (c_object.held_by, true, Strings.ReadResourceString (11854));
						o.SetLogicalPosition (new CCPoint (c_point.X, c_point.Y - (BriroVia.CGRect.GetHeight (o.GetContentBounds ()) - c_object.Height) / 4f));
					} else {
						o.SetLogicalPosition (c_point);
					}

					c_header.AddSubview (o);
					o.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
					o.FetcherPoint = c_point;
					o.SetUniformBaseScale (0.5f);
					o.FetcherScale = 0.5f;

					// Objects in the current room, or held by a 5042 holder, start invisible and
					// ignore touches.
					if (c_object.Room == currentRoom?.Target ||
						(c_object.IsHeld && c_object.held_by.IsType (Strings.ReadResourceString (5042)))) {
						o.SetNormalizedOpacity (0f);
						o.SetTouchEnabled (false);
					} else {
						o.SetNormalizedOpacity (1f);
						o.SetTouchEnabled (true);
					}

					// Steps left by half the view's width, matching the 0.5 scale set above.
					x -= BriroVia.CGRect.GetWidth (o.GetContentBounds ()) * 0.5f;
				}
			}

			c_header.SetNormalizedOpacity (currentPageIndex == 0 ? 1f : 0f);

			int c_page = 1;
			foreach (List<BriroVia.DHObject> c_layer in objectLayers) {
				Effects2.ViewSprite c_tab = new Effects2.ViewSprite (BriroVia.CGRect.Make (0f, BriroVia.CGRect.GetMinY (scroller.GetContentBounds ()), 1024f, 768f));
				c_tab.SetIsInputBlocked (true);
				AddSubview (c_tab);
				pages.Add (c_tab);

				x = BriroVia.CGRect.GetMaxX (GetContentBounds ()) - 100f;

				// Only the tab for the current page is filled; the other tabs stay empty until a
				// redraw happens with them current.
				if (currentPageIndex == c_page) {
					foreach (BriroVia.DHObject c_object in c_layer) {
						BriroVia.ObjectView o = new BriroVia.ObjectView (c_object, true, Strings.ReadResourceString (11862));

						float c_max_height = 150f;
						// The slot width t comes from integer division of 360 by the item count,
						// so 7 items give 51. The scale s fits the view to a height of 150, then
						// shrinks it to fit the slot width, then caps it at 0.9. For example, a
						// view 300 tall and 100 wide with 4 items gives t = 90 and s = 0.5, a
						// scaled width of 50 and a gap of 40.
						float t = 360 / c_layer.Count;
						float height = o.GetContentBounds ().Size.Height;
						float width = o.GetContentBounds ().Size.Width;

						float s = c_max_height / height;
						if (width * s > t)
							s = t / width;
						if (s > 0.9f)
							s = 0.9f;

						float c_gap = t - width * s;

						if (c_object.IsHeld && c_object.held_by.IsType (Strings.ReadResourceString (10800)))
							o = new BriroVia.ObjectView (c_object.held_by, true, Strings.ReadResourceString (11862));

						c_tab.AddSubview (o);
						o.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));

						// A view whose measurements are NaN stays added to the tab but is not
						// positioned or scaled.
						if (float.IsNaN (s) || float.IsNaN (x) || float.IsNaN (width))
							continue;

						o.SetLogicalPosition (new CCPoint ((float)Math.Ceiling ((double)(x - width * s / 2f)), (float)Math.Ceiling ((double)(height * s / 2f)) + 5f));
						o.SetUniformBaseScale (s);

						// When the view's bounds still match the measured width, this step equals
						// t exactly.
						x -= BriroVia.CGRect.GetWidth (o.GetContentBounds ()) * s + c_gap;

						if (c_object.Room == currentRoom?.Target)
							o.SetNormalizedOpacity (0.2f);

						o.FetcherScale = s;
						o.FetcherPoint = o.GetLogicalPosition ();
					}
				}

				c_page++;
			}

			// The page button is built once; each tap advances to the next page.
			if (container == null) {
				Frames.SpriteCache c_button_sprite = Frames.SpriteCache.CreateFromName (Strings.ReadResourceString (11868));
				container = new TouchInput.GestureNode ();
				container.RegisterAction (new Action (ShowNextPage), Gestures.TouchFlags.Tap);
				container.ConfigureSprite (c_button_sprite, Typography.TextAlignment.Left);
				container.SetFrameRect (BriroVia.CGRect.Make (1024f - c_button_sprite.GetContentSize ().Width, BriroVia.CGRect.GetMinY (scroller.GetFrameRect ()) + (App.Sync.DeviceEnvironment.IsAlwaysTrue () ? 10 : 20), c_button_sprite.GetContentSize ().Width, c_button_sprite.GetContentSize ().Height));
				AddSubview (container);
			}

			if (currentRoom == null)
				return;

			isLayoutPending = true;
			LayoutSubviews ();
			isLayoutPending = false;
		}

		public void ShowPage(int a)
		{
			// Returns early if the page is already current and has its layer set. A page index
			// beyond the layers or names wraps to 0.
			if (currentPageIndex == a && currentLayer != null)
				return;

			if (objectLayers != null && a > objectLayers.Count)
				a = 0;
			if (a >= pageNames.Count)
				a = 0;

			currentPageIndex = a;

			if (currentPageIndex == 0)
				currentLayer = rootObjects;
			else
				currentLayer = objectLayers [currentPageIndex - 1];

			// Reskins the button with the sprite named by the page name plus a fixed suffix.
			if (container != null)
				container.ConfigureSprite (Frames.SpriteCache.CreateFromName (pageNames [a] + Strings.ReadResourceString (11892)), Typography.TextAlignment.Left);

			MarkNeedsLayout ();
		}

		/// <summary>
		/// Jumps to whichever page lists the object. If the object appears in several layers, the
		/// last one wins; if it appears in none, the current page is requested again.
		/// </summary>
		public void ShowObjectPage(BriroVia.DHObject a)
		{
			if (a.IsType (Strings.ReadResourceString (10800)))
				a = a.GetObjectOn (Strings.ReadResourceString (10824));

			int c_wanted = currentPageIndex;

			if (currentLayer != null && currentLayer.Contains (a))
				return;

			if (rootObjects.Contains (a)) {
				c_wanted = 0;
			} else {
				int i = 0;
				foreach (List<BriroVia.DHObject> s in objectLayers) {
					i++;
					if (s.Contains (a))
						c_wanted = i;
				}
			}

			ShowPage (c_wanted);
		}

		private void ShowNextPage()
		{
			int target = currentPageIndex + 1;

			// Wraps to the header page after the last tab.
			if (target >= pages.Count)
				target = 0;

			ShowPage(target);
		}

		public void OnSceneEnter() { }
		public void OnSceneExit() { }
		public void ShowFirstPage() {
			ShowPage(0);
		}

		public override void LayoutSubviews()
		{
			if (currentRoom == null || objectLayers == null)
				return;

			// Objects flagged NeedsFetcherUpdate are queued through SelectObject and then
			// unflagged, so each flag is handled once.
			foreach (List<BriroVia.DHObject> c_layer in objectLayers) {
				foreach (BriroVia.DHObject c_object in c_layer) {
					if (c_object.NeedsFetcherUpdate) {
						SelectObject (c_object);
						c_object.NeedsFetcherUpdate = false;
					}
				}
			}

			Levels.Room2 c_room = currentRoom.Target;
			Notification.ObjectHandlers.GetSharedHandler ();

			// Each view showing a queued object is replaced by a fresh view that copies its scale,
			// fetcher point, opacity and fetcher values. If the old view sits inside a 10800-type
			// view, that parent is the one replaced.
			foreach (BriroVia.DHObject o in selectedObjects)
			{
				foreach (Effects2.ViewSprite s in CollectDescendants ()) {
					BriroVia.ObjectView c_view = s as BriroVia.ObjectView;
					if (c_view == null || c_view.Object != o)
						continue;

					BriroVia.ObjectView x;
					if (o.IsHeld && o.held_by.IsType (Strings.ReadResourceString (10800)))
						x = new BriroVia.ObjectView (o.held_by, true, c_view.GetObjectName ());
					else
						x = new BriroVia.ObjectView (o, true, c_view.GetObjectName ());

					if (c_view.FindParentView () is BriroVia.ObjectView &&
						((BriroVia.ObjectView)c_view.FindParentView ()).Object.IsType (Strings.ReadResourceString (10800)))
						c_view = (BriroVia.ObjectView)c_view.FindParentView ();

					c_view.FindParentView ().AddSubview (x);
					x.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
					x.SetUniformBaseScale (c_view.GetBaseScaleX ());
					x.SetLogicalPosition (c_view.FetcherPoint);
					x.SetNormalizedOpacity (c_view.GetNormalizedOpacity ());
					x.FetcherScale = c_view.FetcherScale;
					x.FetcherPoint = c_view.FetcherPoint;

					if (o.IsHeld && o.held_by.IsType (Strings.ReadResourceString (10800)))
						x.SetLogicalPosition (new CCPoint (x.FetcherPoint.X, x.FetcherPoint.Y - (BriroVia.CGRect.GetHeight (x.GetContentBounds ()) - o.Height) / 4f));

					c_view.RemoveFromSuperview ();
				}
			}

			selectedObjects.Clear ();

			List<BriroVia.DHObject> c_objects = new List<BriroVia.DHObject> ();
			c_objects.AddRange (rootObjects);
			foreach (List<BriroVia.DHObject> c_layer in objectLayers)
				c_objects.AddRange (c_layer);

			scroller.SetNormalizedOpacity (currentPageIndex == 0 ? 0.8f : 0.5f);

			// The descendants are captured before the animation starts, so views added later are
			// not touched by it.
			CCRawList<Effects2.ViewSprite> c_collect_list = CollectDescendants ();

			double c_duration = 0.25;
			if (isLayoutPending)
				c_duration = 0.01;

			// Only top-level object views matching an object, directly or through its object on
			// 10824, are updated. An object in the current room stays untouchable, at 0.7 while
			// OverFetcher and otherwise hidden; the same applies on page 0 to objects held by a
			// 5042 holder. Every other object becomes fully visible and touchable.
			Effects2.ViewSprite.RunAnimationCore (c_duration, 0d, Easing.EaseType.EaseOut, () =>
				{
					foreach (BriroVia.DHObject object_work in c_objects)
					{
						foreach (Effects2.ViewSprite o in c_collect_list)
						{
							if (!(o is BriroVia.ObjectView))
								continue;

							BriroVia.ObjectView c_view = (BriroVia.ObjectView)o;
							if (c_view.Object != object_work && c_view.Object.GetObjectOn (Strings.ReadResourceString (10824)) != object_work)
								continue;

							if (o.FindParentView () is BriroVia.ObjectView)
								continue;

							float c_current = o.GetNormalizedOpacity ();
							float c_alpha;
							bool c_on_first_page = o.FindParentView () == pages [0];

							if (object_work.Room == currentRoom.Target || object_work.Room == c_room ||
								(c_on_first_page && object_work.IsHeld && object_work.held_by.IsType (Strings.ReadResourceString (5042))))
							{
								if (object_work.Room == currentRoom.Target && object_work.OverFetcher)
								{
									o.SetTouchEnabled (false);
									c_alpha = 0.7f;
								}
								else
								{
									c_alpha = 0f;
									o.SetTouchEnabled (false);
								}
							}
							else
							{
								c_alpha = 1f;
								o.SetTouchEnabled (true);
							}

							// A hidden result becomes opacity 0 on the header page and 0.2 on tab
							// pages; a positive alpha is written only when it changes.
							if (c_alpha != c_current && c_alpha > 0f)
								o.SetNormalizedOpacity (c_alpha);

							if (c_alpha == 0f)
								o.SetNormalizedOpacity (c_on_first_page ? 0f : 0.2f);
						}
					}
				}, null);
		}

		/// <summary>
		/// Any room change triggers a full redraw.
		/// </summary>
		public void SetCurrentRoom(Rooms.PhysicsLayer a)
		{
			currentRoom = a;
			RequestRedraw();
		}

		/// <summary>
		/// After this call, LayoutSubviews does nothing until a redraw reloads the lists.
		/// </summary>
		public void ReleaseObjects()
		{
			rootObjects = null;
			objectLayers = null;

			pages = null;
			currentLayer = null;

			MarkNeedsLayout ();
		}

		/// <summary>
		/// Every root entry with the same PersonType as the object is replaced by that object, and
		/// the new list is stored. A hidden, untouchable view of the object is then added at
		/// pObject's fetcher point and scale.
		/// </summary>
		public void BuildObjectViews(BriroVia.ObjectView pObject)
		{
			BriroVia.DHObject o = pObject.Object;
			bool c_adjust = false;

			if (o.IsType (Strings.ReadResourceString (10800))) {
				o = o.GetObjectOn (Strings.ReadResourceString (10824));
				c_adjust = true;
			}

			string personType = o.PersonType;
			List<BriroVia.DHObject> new_category = new List<BriroVia.DHObject> (5);

			foreach (BriroVia.DHObject w in rootObjects) {
				if (personType.IsEqualToString (w.PersonType)) {
					new_category.Add (o);
				} else {
					new_category.Add (w);
				}
			}

			rootObjects.Clear ();
			rootObjects.AddRange (new_category);
			App.Sync.DeviceEnvironment.StoreObjects (new_category);

			BriroVia.ObjectView new_fetcher;
			if (o.IsHeld && o.held_by.IsType (Strings.ReadResourceString (10800)))
				new_fetcher = new BriroVia.ObjectView (o.held_by, true, pObject.GetObjectName ());
			else
				new_fetcher = new BriroVia.ObjectView (o, true, pObject.GetObjectName ());

			pObject.FindParentView ().AddSubview (new_fetcher);
			new_fetcher.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
			new_fetcher.FetcherScale = pObject.FetcherScale;
			new_fetcher.FetcherPoint = pObject.FetcherPoint;
			new_fetcher.SetLogicalPosition (new_fetcher.FetcherPoint);

			if (c_adjust)
				new_fetcher.SetLogicalPosition (new CCPoint (new_fetcher.FetcherPoint.X, new_fetcher.FetcherPoint.Y - (BriroVia.CGRect.GetHeight (new_fetcher.GetContentBounds ()) - o.Height) / 4f));

			new_fetcher.SetUniformBaseScale (new_fetcher.FetcherScale);
			new_fetcher.SetNormalizedOpacity (0f);
			new_fetcher.SetTouchEnabled (false);

			// When pObject lies off the active page, matching PersonType views on the active page
			// are also swapped for hidden 0.5-scale views of the object.
			if (pObject.FindParentView () == activePage)
				return;

			Effects2.ViewSprite c_page = activePage;
			foreach (Effects2.ViewSprite v in new List<Effects2.ViewSprite> (c_page.GetSubviews ())) {
				// Casts every subview of the active page to ObjectView.
				BriroVia.ObjectView c_existing = (BriroVia.ObjectView)v;
				if (!personType.IsEqualToString (c_existing.Object.PersonType))
					continue;

				BriroVia.ObjectView c_add;
				if (o.IsHeld && o.held_by.IsType (Strings.ReadResourceString (10800)))
					c_add = new BriroVia.ObjectView (o.held_by, true);
				else
					c_add = new BriroVia.ObjectView (o, true);

				c_page.AddSubview (c_add);
				c_add.DrawRect (new BriroVia.CGRect (0f, 0f, 0f, 0f));
				c_add.SetLogicalPosition (c_existing.FetcherPoint);
				c_add.SetUniformBaseScale (0.5f);
				c_add.FetcherScale = 0.5f;
				c_add.FetcherPoint = c_existing.FetcherPoint;

				if (o.IsHeld && o.held_by.IsType (Strings.ReadResourceString (10800)))
					c_add.SetLogicalPosition (new CCPoint (c_add.FetcherPoint.X, c_add.FetcherPoint.Y - (BriroVia.CGRect.GetHeight (c_add.GetContentBounds ()) - o.Height) / 4f));

				c_add.SetNormalizedOpacity (0f);
				c_add.SetTouchEnabled (false);

				v.RemoveFromSuperview ();
			}
		}

		/// <summary>
		/// Tests the current page's subviews first and then any gesture nodes among the pager's own
		/// subviews. The point is converted into each child's space, and the first non-null hit is
		/// returned.
		/// </summary>
		public override Effects2.ViewSprite HitTest(CCPoint a)
		{
			Effects2.ViewSprite c_last_hit_test;

			foreach (Effects2.ViewSprite m in pages[currentPageIndex].GetSubviews ()) {
				c_last_hit_test = m.HitTest(m.ConvertPointFrom (a, this));
				if (c_last_hit_test != null)
					return c_last_hit_test;
			}
			foreach (Effects2.ViewSprite o in GetSubviews()) {
				if (o is TouchInput.GestureNode) {
					if ((c_last_hit_test = o.HitTest(o.ConvertPointFrom(a, this))) != null)
						return c_last_hit_test;
				}
			}

			return null;
		}

	}
}
