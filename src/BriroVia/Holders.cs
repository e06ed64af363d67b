/*
 * Lays out the objects held by a holder: each public static method takes the holder's ObjectView
 * and positions the views of what it holds. Positioning means setting the model Center, the view
 * position (UpdatePosition or SetLogicalPosition), draw order through Presenter.Index, scale,
 * rotation and touch, and image state through State or Position_state followed by UpdateImage.
 * Most methods walk the holder's subviews and skip entries that are not ObjectViews. The stack
 * methods instead read the holder's "Container" list, drop moving objects, lay out the rest and
 * re-enable touch on the last one. Some methods only forward to another one here: the Food
 * variants and Onplate to Food1, Toaster2 to Toaster, Bagshadow to Baghook, and Bandages through
 * Bandage to PlaceBandage.
 */
using ExtensionMethods;

namespace BriroVia
{
	using CocosSharp;

	partial class Holders
	{
		/// <summary>
		/// Stacks every object in the "Container" list downward at x = 13, starting at y = 2.
		/// Moving objects are included here. Each item drops the next one by an amount set by its
		/// own State: Heart 5, Fish 8, anything else 13. For example, Heart, Fish, Cup gives y = 2,
		/// -3 and -11.
		/// </summary>
		public static void Cone (ObjectView cone)
		{
			var o = cone.Object;
			var objlist = (Collections2.ObjectList)o.GetObjectsOn ("Container");
			var offset = 0;
			for (var i = 0; i < objlist.Count; i++) {
				var obj = objlist [i] as DHObject;
				var v = cone.FindObjectView (obj);
				// Offset holds the sum of the gaps of the items before this one, so changing one
				// item's State moves every item after it.
				obj.Center = new CCPoint (13.0f, (float)(2 - offset));
				if (obj.State.IsEqualToString ("Heart")) {
					offset += 5;
				} else if (obj.State.IsEqualToString ("Fish")) {
					offset += 8;
				} else {
					offset += 13;
				}
				// The view is snapped to the new Center right away rather than through
				// UpdatePosition.
				v.SetLogicalPosition (obj.Center);
				// Presenter.Index grows with list position (0, 10, 20...), and MoveToTop then
				// reorders the view inside its parent to match.
				v.Presenter.Index = i * 10;
				v.FindParentView ().MoveToTop (v);
			}
		}

        /// <summary>
        /// Every held view is drawn at half scale. Views whose object is in the "Falling" state are
        /// also hidden and made untouchable, so they stay in the holder but cannot be seen or
        /// dragged.
        /// </summary>
        public static void Gumball (ObjectView holder)
        {
	        foreach (var item in holder.GetSubviews()) {
		        var v = item as ObjectView;
		        if (v == null) // catch detached item's
			        continue;
		        if (v.Object.State.IsEqualToString ("Falling"))
		        {
			        v.SetIsHidden (true);
			        v.SetTouchEnabled (false);
		        }
		        v.SetUniformBaseScale (0.5f);
	        }
        }
        
		/// <summary>
		/// Snaps each held object that is not being dragged to (30, 36). It then copies the view
		/// position back into the model Center and switches the image to the upright shelf state. A
		/// moving object keeps its place and image.
		/// </summary>
		public static void Toiletroll (ObjectView holder)
		{
			foreach (var item in holder.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				if (!v.Object.Moving) {
					v.SetLogicalPosition (new CCPoint (30.0f, 36.0f));
					// Center is read back from the view, so the model matches whatever position
					// the view actually took.
					v.Object.Center = v.GetLogicalPosition();
					v.Object.Position_state = "UprightHoldeableShelfItem";
					v.UpdateImage ();
				}
			}
		}
		/// <summary>
		/// Stacks the non-moving contents of the "Container" list downward at x = 14, with the
		/// first laid-out item on top (highest index). Touch is disabled on all of them and then
		/// re-enabled on the last one.
		/// </summary>
		public static void Coneholder (ObjectView coneholder)
		{
			var o = coneholder.Object;
		    // Moving objects are removed from a copy while the original list is enumerated, so the
		    // list being looped over is never changed.
		    Collections2.ObjectList objlist = ((Collections2.ObjectList)o.GetObjectsOn ("Container")).Copy ();
		    foreach (DHObject a in ((Collections2.ObjectList)o.GetObjectsOn ("Container"))) {
			    if (a.Moving)
				    objlist.Remove (a);
		    }
		    // When nothing is left to lay out, the method returns before touching any view.
		    if (objlist.Count == 0)
			    return;
		    ObjectView lastView = null;
		    // With "CanCarrySeveral" set, list entry 0 is left out of the layout and the loop
		    // starts at 1.
		    var offset = o.Bool ("CanCarrySeveral") ? 1 : 0;
		    for (var i = offset; i < objlist.Count; i++) {
			    var obj = (DHObject)objlist [i];
			    lastView = coneholder.FindObjectView (obj);
			    // The first laid-out item always lands at y = 13. With offset 0: i = 0 gives 20 -
			    // 7 = 13 and i = 1 gives 6. With offset 1: i = 1 gives -7 + 20 = 13 and i = 2
			    // gives 6.
			    obj.Center = new CCPoint (14.0f, (float)(i * -7 + 20 - (offset == 0 ? 7 : 0)));
			    // When two or more items are laid out, each view is snapped directly. A single
			    // item is moved through UpdatePosition instead.
			    if (objlist.Count > (offset == 0 ? 1 : 2))
				    lastView.SetLogicalPosition (obj.Center);
			    else
				    lastView.UpdatePosition ();
			    // Index falls by 10 per item (200, 190...), so earlier items get higher indexes.
			    // MoveToBottom then also pushes each view to the bottom of its parent's subviews
			    // in loop order.
			    lastView.Presenter.Index = 200 - i * 10;
			    lastView.SetTouchEnabled (false);
			    // Every laid-out object gets an empty State before its image is refreshed.
			    obj.State = "";
			    lastView.UpdateImage ();
			    lastView.FindParentView ().MoveToBottom (lastView);
		    }
		    // lastView is the last item placed. It stays null only if the loop never ran, which
		    // happens when CanCarrySeveral skips the single remaining item.
		    if (lastView != null) {
			    lastView.SetTouchEnabled (true);
			    lastView.Object.State = "";
			    lastView.UpdateImage ();
		    }
		}

		/// <summary>
		/// Stacks the non-moving "Container" contents downward at x = 50, in steps of 7. Every
		/// laid-out item is set to the "Falling" state and made untouchable, and then the last one
		/// is made touchable again.
		/// </summary>
		public static void Traystack (ObjectView trayholder)
		{
			var o = trayholder.Object;
			// The filtered copy is built the same way as in Coneholder, so the list being
			// enumerated is not changed.
			var objlist = ((Collections2.ObjectList)o.GetObjectsOn ("Container")).Copy ();
			foreach (DHObject a in ((Collections2.ObjectList)o.GetObjectsOn ("Container"))) {
				if (a.Moving)
					objlist.Remove (a);
			}
			if (objlist.Count == 0)
				return;
			ObjectView lastView = null;
			var offset = o.Bool ("CanCarrySeveral") ? 1 : 0;
			for (var i = offset; i < objlist.Count; i++) {
				var obj = objlist [i] as DHObject;
				var v = trayholder.FindObjectView (obj);
				// With offset 0 the first item sits at y = -7 (i = 0). With offset 1 the first
				// laid-out item, i = 1, also sits at -7. Either way each later item is 7 lower.
				obj.Center = new CCPoint (50.0f, (float)(i * -7 - (offset == 0 ? 7 : 0)));
				v.UpdatePosition ();
				// Unlike Coneholder, the index rises with list position here (0, 10, 20...).
				v.Presenter.Index = i * 10;
				v.SetTouchEnabled (false);
				obj.State = "Falling";
				v.UpdateImage ();
				lastView = v;
				v.FindParentView ().MoveToBottom (v);
			}
			if (lastView != null) {
				lastView.SetTouchEnabled (true);
			}
		}

		/// <summary>
		/// Stacks the non-moving "Container" contents 4 units apart going down, with a small random
		/// sideways jitter. Only the last plate stays touchable.
		/// </summary>
		public static void Platestack (ObjectView trayholder)
		{
			var o = trayholder.Object;
			var objlist = ((Collections2.ObjectList)o.GetObjectsOn ("Container")).Copy ();

			foreach (DHObject a in ((Collections2.ObjectList)o.GetObjectsOn ("Container"))) {
				if (a.Moving)
					objlist.Remove (a);
			}
			if (objlist.Count == 0)
				return;
			ObjectView lastView = null;
			for (var i = 0; i < objlist.Count; i++) {
				var obj = objlist [i] as DHObject;
				var v = trayholder.FindObjectView (obj);
				// A new Center, and with it a new random x, is chosen only when the plate is not
				// already at its slot height of -4i. Repeated calls therefore keep a plate's
				// jitter for as long as its slot does not change. For example, the third plate (i
				// = 2) keeps its place while its Y is -8.
				if (obj.Center.Y != i * -4)
					obj.Center = new CCPoint (28 + AppUtilities.AppHelper.NextRandomValue() % 3, (float)(i * -4));
				v.UpdatePosition ();
				v.Presenter.Index = i * 10;
				v.SetTouchEnabled (false);
				lastView = v;
				v.FindParentView ().MoveToBottom (v);
			}
			if (lastView != null) {
				lastView.SetTouchEnabled (true);
			}
		}

		/// <summary>
		/// Same stacking as Platestack, but with a fixed x of 28 and with each cup turned 180
		/// degrees.
		/// </summary>
		public static void Cupstack (ObjectView cupholder)
		{
			var o = cupholder.Object;
			var objlist = ((Collections2.ObjectList)o.GetObjectsOn ("Container")).Copy ();
            ObjectView lastView = null;

			foreach (DHObject a in ((Collections2.ObjectList)o.GetObjectsOn ("Container"))) {
				if (a.Moving)
					objlist.Remove (a);
			}
			if (objlist.Count == 0)
				return;
			// Center is reassigned on every call here, so positions are rebuilt from the list
			// order each time.
			for (var i = 0; i < objlist.Count; i++) {
				var obj = objlist [i] as DHObject;
				var v = cupholder.FindObjectView (obj);
				obj.Center = new CCPoint (28, (float)(i * -4));
				v.UpdatePosition ();
				v.Presenter.Index = i * 10;
				v.SetTouchEnabled (false);
                lastView = v;
                v.FindParentView ().MoveToBottom (v);
				v.SetRotationAngle (180);
			}
			if (lastView != null) {
				lastView.SetTouchEnabled (true);
			}
		}
		/// <summary>
		/// Scatters the non-moving "Container" contents around the holder's horizontal middle with
		/// random offsets and tilts. Each one hangs from an anchor near its top, so the tilt swings
		/// about that point.
		/// </summary>
		public static void Forkstack (ObjectView cupholder)
		{
			var o = cupholder.Object;
			var objlist = ((Collections2.ObjectList)o.GetObjectsOn ("Container")).Copy ();

			foreach (DHObject a in ((Collections2.ObjectList)o.GetObjectsOn ("Container"))) {
				if (a.Moving)
					objlist.Remove (a);
			}
			if (objlist.Count == 0)
				return;
			ObjectView lastView = null;
			var maxRotation = 30;
			for (var i = 0; i < objlist.Count; i++) {
				var obj = objlist [i] as DHObject;
				var v = cupholder.FindObjectView (obj);
				// x is half the holder width plus NextRandomValue() % 5 - 2, and y is 25 minus
				// NextRandomValue() % 7.
				obj.Center = new CCPoint ((float)(cupholder.Object.Width / 2 + AppUtilities.AppHelper.NextRandomValue() % 5 - 2), (float)(25 - AppUtilities.AppHelper.NextRandomValue() % 7));
				// The anchor (0.5, 0.8) is applied before positioning, so UpdatePosition and the
				// rotation both use it.
				v.Presenter.ApplyAnchor (new CCPoint (0.5f, 0.8f));
				v.UpdatePosition ();
				v.Presenter.Index = i * 10;
				// The angle is NextRandomValue() % 30 - 15. maxRotation / 2 is integer division of
				// 30, which gives 15.
				v.SetRotationAngle (AppUtilities.AppHelper.NextRandomValue() % maxRotation - maxRotation / 2);
				lastView = v;
			}
			// Only the last view's touch is set here. The earlier views keep whatever touch state
			// they already had.
			if (lastView != null) {
				lastView.SetTouchEnabled (true);
			}
		}
	    /// <summary>
	    /// Stacks the "Container" contents upward from list entry 1 on, 5 units apart at x = 12.
	    /// Entry 0 is never moved, and at least two entries are needed.
	    /// </summary>
	    public static void Cupholder (ObjectView cone)
		{
			var o = cone.Object;
		    Collections2.ObjectList objlist = (Collections2.ObjectList)o.GetObjectsOn("Container");
		    if (objlist.Count < 2)
			    return;
		    ObjectView lastView = null;
		    // position counts only the items actually placed, so a moving item leaves no gap. For
		    // example, with [base, moving, c], c gets position 1, y = 5 and index 210.
		    var position = 1;
		    for (var i = 1; i < objlist.Count; i++) {
			    var obj = (DHObject)objlist [i];
			    if (obj.Moving)
				    continue;
			    var v = cone.FindObjectView (obj);
			    obj.Center = new CCPoint (12f, (float)(position * 5));
			    v.SetLogicalPosition (obj.Center);
			    // Indexes start at 210 and rise by 10, so each higher item draws above the one
			    // below it.
			    v.Presenter.Index = 200 + position * 10;
			    v.SetTouchEnabled (false);
			    lastView = v;
			    position++;
		    }
		    if (lastView != null)
			    lastView.SetTouchEnabled (true);
		}

		/// <summary>
		/// Sets draw order from each held object's Center.Y plus half its height, truncated to int.
		/// For example, Y 40 and height 30 give index 55.
		/// </summary>
		public static void Conveyer (ObjectView trolley)
		{
			foreach (var item in trolley.GetSubviews()) {
				var v = item as ObjectView;
				if(v == null) // catch detached item's
					continue;
				v.Presenter.Index = (int)(v.Object.Center.Y + v.Object.Height / 2);
			}
		}

		/// <summary>
		/// Fans out the views listed under the holder's "Holding" key around one pivot point. The
		/// tilts start at -19 degrees and step up by 20 (-19, 1, 21...).
		/// </summary>
		public static void Bucket (ObjectView bucket)
		{
			var i = -19.0f;
			foreach (var item in bucket.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				// Subviews not in the "Holding" list are skipped before the angle advances, so
				// they do not use up a slot in the fan.
				if (!((Collections2.ObjectList)bucket.Object.Holding.ObjectForKey ("Holding")).Contains (v.Object))
					continue;
				v.Object.Center = new CCPoint (bucket.Object.Width / 2 + 3, 0);
				// Only the view that gets the 1-degree slot (the second one placed) draws at index
				// 10. The others use 0.
				if (i == 1f)
					v.Presenter.Index = 10;
				else
					v.Presenter.Index = 0;
				// A view that already has a non-zero rotation keeps it, so the fan angle is
				// applied only to views still at 0.
				if (v.GetRotationAngle () == 0f)
					v.SetRotationAngle (i);
				i += 20f;
			}
		}

		/// <summary>
		/// Only views whose objects are in the crib's "Fabric" list are moved. They are set to (84,
		/// 23), scaled to 0.8 and tilted 10 degrees, and the model Center is synced from the view.
		/// Other subviews are left alone.
		/// </summary>
		public static void Cribholder (ObjectView crib)
		{
			foreach (var item in crib.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				if (((Collections2.ObjectList)crib.Object.Holding.ObjectForKey ("Fabric")).Contains (v.Object)) {
					v.SetLogicalPosition (new CCPoint (84f, 23f));
					v.Object.Center = v.GetLogicalPosition();
					v.SetUniformBaseScale (0.8f);
					v.SetRotationAngle (10);
					v.Presenter.Index = 1;
				}
			}
		}

		/// <summary>
		/// Same pattern as Cribholder, but for the "OnFabric" list: the views go to (84, 110) with
		/// scale 0.97 and a 5-degree tilt.
		/// </summary>
		public static void Cribshelf (ObjectView crib)
		{
			foreach (var item in crib.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				if (((Collections2.ObjectList)crib.Object.Holding.ObjectForKey ("OnFabric")).Contains (v.Object)) {
					v.SetLogicalPosition (new CCPoint (84f, 110f));
					v.Object.Center = v.GetLogicalPosition();
					v.SetUniformBaseScale (0.97f);
					v.Presenter.Index = 1;
					v.SetRotationAngle (5);
				}
			}
		}

		/// <summary>
		/// Hides every view listed under "Holding" and moves it to (3000, 3000), copying that
		/// position into the model Center.
		/// </summary>
		public static void Stash (ObjectView bucket)
		{
			foreach (var item in bucket.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				if (((Collections2.ObjectList)bucket.Object.Holding.ObjectForKey ("Holding")).Contains (v.Object)) {
					v.SetIsHidden (true);
					v.SetLogicalPosition (new CCPoint (3000, 3000));
					v.Object.Center = v.GetLogicalPosition();
				}
			}
		}
		/// <summary>
		/// Uses exactly the same layout as Baghook.
		/// </summary>
		public static void Bagshadow (ObjectView tray)
		{
			Holders.Baghook (tray);
		}
		/// <summary>
		/// Puts every held view at (9, 47) with scale 0.9. The view named "squid" is drawn at index
		/// 0 and all the others at index 1. The squid view is faded in when the "Container All"
		/// list has any item and faded out when it is empty.
		/// </summary>
		public static void Baghook (ObjectView hook)
		{
			var items = (Collections2.ObjectList)hook.Object.GetObjectsOn ("Container All");
			bool itemExists = items.Count > 0;
			// bottomItem is true only when the first entry of "Container All" is a Bag, and it
			// picks the squid's image state.
			bool bottomItem = itemExists && ((DHObject)items [0]).IsType ("Bag");
			foreach (var item in hook.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.SetUniformBaseScale (0.9f);
				v.Object.Center = new CCPoint (9, 47);
				v.UpdatePosition ();
				// Non-squid views stop here, so only the squid view gets the image and opacity
				// changes below.
				if (!v.Object.Name.IsEqualToString ("squid")) {
					v.Presenter.Index = 1;
					continue;
				}
				v.Presenter.Index = 0;
				if (itemExists) {
					v.Object.Position_state = bottomItem ? "Container Back Row3" : "";
					v.UpdateImage ();
					// v is declared inside the loop body, so each delegate captures its own view,
					// not the last one of the loop.
					Effects2.ViewSprite.RunAnimation (0.5, delegate () {
						v.SetNormalizedOpacity (1f);
					});
				} else {
					Effects2.ViewSprite.RunAnimation (0.1, delegate () {
						v.SetNormalizedOpacity (0f);
					});
				}
			}
		}

		/// <summary>
		/// Centers each held object horizontally and rests it on the hook. Its y is half its own
		/// height plus half the hook's height. Keys draw at index 10 and everything else at 1.
		/// </summary>
		public static void Hook (ObjectView hook)
		{
			foreach (var item in hook.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Center = new CCPoint (hook.Object.Width / 2, v.Object.Height / 2 + hook.Object.Height / 2);
				v.UpdatePosition ();
				if (v.Object.IsType("Key"))
					v.Presenter.Index = 10;
				else
					v.Presenter.Index = 1;
			}
		}

		/// <summary>
		/// Stacks the held items at x = 38, each 3 units lower than the one before (35, 32, 29...),
		/// and clears their image state. Non-ObjectView entries do not advance the offset.
		/// </summary>
		public static void Inbox (ObjectView inbox)
		{
			int offset = 0;
			foreach (var item in inbox.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Position_state = "";
				v.UpdateImage ();
				v.Object.Center = new CCPoint (38, 35 - offset);
				v.UpdatePosition ();
				offset += 3;
			}
		}

		/// <summary>
		/// Pins each held item at (15, -11) in the "Fixed" image state.
		/// </summary>
		public static void Phonedock (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Position_state = "Fixed";
				v.UpdateImage ();
				v.Object.Center = new CCPoint (15, -11);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Moves every held item to (52, 55).
		/// </summary>
		public static void Coffeepot (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (52f, 55f);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Hangs each held item from the top of the holder. y is the holder height minus 0.8 of
		/// half the item's height, which matches the 0.8 "Zoom" stored on the object. The model is
		/// also marked Hidden.
		/// </summary>
		public static void Vend (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, dock.Object.Height - v.Object.Height / 2 * 0.8f);
				v.UpdatePosition ();
				v.Object.Hidden = true;
				// 0.800000011920929 is the float 0.8f widened to double.
				v.Object.ValueValue ("Zoom", 0.800000011920929);
			}
		}
		/// <summary>
		/// Turns every held view 90 degrees and leaves its position alone.
		/// </summary>
		public static void Vendbucket (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews ()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.SetRotationAngle (90);
			}
		}
		/// <summary>
		/// Puts each held item in the "Sticky" state at the holder's horizontal middle, with y
		/// equal to half the item's height, and scales it to 0.9.
		/// </summary>
		public static void Fileholder (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews ()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Position_state = "Sticky";
				v.UpdateImage ();
				v.Object.Center = new CCPoint (dock.Object.Width / 2, v.Object.Height / 2 + 0);
				v.SetUniformBaseScale (0.9f);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Only "Title" objects are moved: their y becomes 35 and their x is kept.
		/// </summary>
		public static void Fileonbed (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				if (v.Object.IsType ("Title")) {
					v.Object.Center = new CCPoint (v.Object.Center.X, 35);
					v.UpdatePosition ();
				}
			}
		}
		/// <summary>
		/// Places each item right of and above the holder's center, shifted by NextRandomValue() %
		/// 20 across and % 12 up, so items do not sit exactly on top of one another.
		/// </summary>
		public static void Carbags (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2 + AppUtilities.AppHelper.NextRandomValue() % 20, dock.Object.Height / 2 + AppUtilities.AppHelper.NextRandomValue() % 12);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Centers every held item in the holder.
		/// </summary>
		public static void Default (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, dock.Object.Height / 2);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Centers each item horizontally and sets y so that the item's top edge (Center.Y plus
		/// half its height) meets the holder's height.
		/// </summary>
		public static void Defaultbase (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, dock.Object.Height - v.Object.Height / 2);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Same as Defaultbase, but 4 units lower.
		/// </summary>
		public static void Onsaucer (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, dock.Object.Height - v.Object.Height / 2 - 4);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Centers each held item and draws it at index -100.
		/// </summary>
		public static void Defaultbehind (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, dock.Object.Height / 2);
				v.UpdatePosition ();
				v.Presenter.Index = -100;
			}
		}

		/// <summary>
		/// Centers each held item horizontally at y = 5.
		/// </summary>
		public static void Helium (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (dock.Object.Width / 2, 5);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Moves every held item to (0, 0).
		/// </summary>
		public static void Pump_holder (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) {
					continue;
				}
				v.Object.Center = new CCPoint (0, 0);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Pins each held item at (18, 23) in the "Fixed" state and snaps the view directly instead
		/// of using UpdatePosition.
		/// </summary>
		public static void Phone_holder (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (18, 23);
				v.Object.Position_state = "Fixed";
				v.UpdateImage ();
				v.SetLogicalPosition (v.Object.Center);
			}
		}
		/// <summary>
		/// Same as Phone_holder, at (25, 50).
		/// </summary>
		public static void Payphone (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (25, 50);
				v.Object.Position_state = "Fixed";
				v.UpdateImage ();
				v.SetLogicalPosition (v.Object.Center);
			}
		}
		/// <summary>
		/// Moves every held item to (0, 0).
		/// </summary>
		public static void Fuel_tank (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (0, 0);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Moves every held item to (10, 35).
		/// </summary>
		public static void Stethoscope_holder (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (10, 35);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Lays body parts onto the bed. x is the bed middle plus 16, shifted 26 left during CPR
		/// and further left by "SpineOffset". y above the middle depends on the part: Hand 15, Head
		/// or Arm 40, anything else 70, each minus 10. For example, width 200, height 100, CPR,
		/// SpineOffset 4 and a Head give (86, 80).
		/// </summary>
		public static void Hospitalbed (ObjectView bed)
		{
			foreach (var item in bed.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				int y = 70;
				int offset = 0;
				if (bed.Object.Bool ("CPR"))
					offset = -26;
				// The SpineOffset value is truncated to int before it is subtracted.
				offset -= (int)bed.Object.Value ("SpineOffset");
				if (v.Object.PersonType.IsEqualToString ("Hand"))
					y = 15;
				if (v.Object.PersonType.IsEqualToString ("Head"))
					y = 40;
				if (v.Object.PersonType.IsEqualToString ("Arm"))
					y = 40;
				v.Object.Center = new CCPoint (bed.Object.Width / 2 + 16 + offset, bed.Object.Height / 2 + y - 10);
				v.SetUniformBaseScale (0.8f);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Same body-part heights as Hospitalbed, but with no CPR or spine shift, x = middle + 6
		/// and scale 0.9. offset stays 0 here.
		/// </summary>
		public static void Hospitalroombed (ObjectView bed)
		{
			foreach (var item in bed.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				int y = 70;
				int offset = 0;
				if (v.Object.PersonType.IsEqualToString ("Hand"))
					y = 15;
				if (v.Object.PersonType.IsEqualToString ("Head"))
					y = 40;
				if (v.Object.PersonType.IsEqualToString ("Arm"))
					y = 40;
				v.Object.Center = new CCPoint (bed.Object.Width / 2 + 6 + offset, bed.Object.Height / 2 + y - 10);
				v.SetUniformBaseScale (0.9f);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Moves each held item to (0, 20) and then sets the "Fixed" image state.
		/// </summary>
		public static void Mixerbowl (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (0, 20);
				v.UpdatePosition ();
				v.Object.Position_state = "Fixed";
				v.UpdateImage ();
			}
		}

		/// <summary>
		/// Moves every held item to (10, 35).
		/// </summary>
		public static void Otoscope_holder (ObjectView dock)
		{
			foreach (var item in dock.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (10, 35);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Moves every held view to (0, -500) and snaps it there.
		/// </summary>
		public static void Stethoscope_cable (ObjectView stethoscope)
		{
			foreach (var item in stethoscope.GetSubviews ()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Center = new CCPoint (0, -500);
				v.SetLogicalPosition (v.Object.Center);
			}
		}
		/// <summary>
		/// Displays the stethoscope when it is being held by a doctor and in position "Fixed"
		/// </summary>
		public static void Stethoscope (ObjectView stethoscope)
		{
			// Once the state becomes "Stethoscope" this condition no longer holds, so the switch
			// happens once per entry into "Fixed".
			if(
				stethoscope.Object.Position_state.IsEqualToString("Fixed")
				&& stethoscope.Object.held_by.PersonType.IsEqualToString("Doctor") 
			)
			{
				stethoscope.Object.Position_state = "Stethoscope";
				stethoscope.UpdateImage ();
			}
		}
		/// <summary>
		/// Scales each item to 0.8 and drops it onto the drawer floor: y is half its frame height
		/// plus NextRandomValue() % 5. x is then clamped so the frame, measured in drawer
		/// coordinates, stays between 0 and 15 short of the drawer's right edge. Every item draws
		/// at index 1.
		/// </summary>
		public static void Principaldrawer (ObjectView surface)
		{
			foreach (var item in surface.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				System.Action activateDrag = delegate() {
					v.SetUniformBaseScale (0.8f);
				};
				Effects2.ViewSprite.RunAnimation (0.1, activateDrag);
				v.Object.Center = new CCPoint (v.Object.Center.X, v.GetFrameRect().size.Height / 2f + AppUtilities.AppHelper.NextRandomValue() % 5);
				// p is taken from the view's current logical position, before UpdatePosition
				// applies the new Center.
				var p = surface.ConvertPointFrom(v.GetLogicalPosition(), v.FindParentView());
				if (p.X - v.GetFrameRect().size.Width / 2f < 0)
					v.Object.Center = new CCPoint (v.GetFrameRect().size.Width / 2f, v.Object.Center.Y);
				if (p.X + v.GetFrameRect().size.Width / 2f > surface.Object.Width - 15)
					v.Object.Center = new CCPoint (surface.Object.Width - 15 - v.GetFrameRect().size.Width / 2f, v.Object.Center.Y);
				v.UpdatePosition ();
				v.Presenter.Index = 1;
			}
		}

		/// <summary>
		/// Stands each umbrella at the bottom middle of the holder. Its rotation is 190 minus
		/// NextRandomValue() % 20, so they lean slightly differently.
		/// </summary>
		public static void Umbrellas(ObjectView surface)
		{
			foreach (var item in surface.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.SetLogicalPosition(new CCPoint(surface.Object.Width / 2, 0));
				v.Object.Center = v.GetLogicalPosition();
				v.SetRotationAngle(190 - AppUtilities.AppHelper.NextRandomValue() % 20);
			}
		}

		/// <summary>
		/// Works like Principaldrawer, with the "Lockersurface" image state. y puts the top of the
		/// 0.8-scaled item at the surface height plus "CycleOffsetY". The clamp keeps the frame
		/// within the full surface width.
		/// </summary>
		public static void Lockersurface (ObjectView surface)
		{
			foreach (var item in surface.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Position_state = "Lockersurface";
				v.UpdateImage ();
				System.Action activateDrag = delegate() {
					v.SetUniformBaseScale (0.8f);
				};
				Effects2.ViewSprite.RunAnimation (0.1, activateDrag);
				v.Object.Center = new CCPoint (v.Object.Center.X, surface.Object.Height - v.Object.Height * 0.8f / 2 + v.Object.Value ("CycleOffsetY"));
				var p = surface.ConvertPointFrom(v.GetLogicalPosition(), v.FindParentView());
				if(p.X - v.GetFrameRect().size.Width / 2 < 0)
					v.Object.Center = new CCPoint (v.GetFrameRect().Size.Width / 2, v.Object.Center.Y);
				if(p.X + v.GetFrameRect().Size.Width / 2 > surface.Object.Width)
					v.Object.Center = new CCPoint (surface.Object.Width - v.GetFrameRect().Size.Width / 2, v.Object.Center.Y);
				v.UpdatePosition ();
			}
		}

		/// <summary>
		/// Views in the "Driver" slot are removed from the cabin. All the others are placed at
		/// (150, 80).
		/// </summary>
		public static void Cabinseats (ObjectView cabin)
		{
			foreach (var item in cabin.GetSubviews()) {
				var o = item as ObjectView;
				if (o == null)
					continue;
				if (o.Object.String ("ItemSlotType").IsEqualToString ("Driver"))
					o.RemoveFromSuperview ();
				else
					o.Object.Center = new CCPoint (150, 80);
				// This also runs for a view that was just removed, which re-applies its unchanged
				// Center.
				o.SetLogicalPosition (o.Object.Center);
			}
		}

		/// <summary>
		/// Passes each held Bandage view to Bandage and skips everything else.
		/// </summary>
		public static void Bandages (ObjectView person)
		{
			foreach (var item in person.GetSubviews()) {
				if (!(item is ObjectView))
					continue;
				if (!((ObjectView)item).Object.IsType ("Bandage"))
					continue;
				Bandage (item as ObjectView);
			}
		}
		/// <summary>
		/// Adjusts the position on this bandage if it is on the doctor or the person
		/// </summary>
		/// <param name="bandage">Bandage in question</param>
		public static void Bandage (ObjectView bandage)
		{
		    // The view is unhidden first, so any path below that returns early leaves it visible.
		    bandage.SetIsHidden(false);
		    var o = bandage.Object;
		    if (!o.IsHeld)
		        return;
		    // A bandage held by anything other than a Doctor only gets its image state cleared and
		    // is not moved.
		    if (!o.held_by.IsType ("Doctor")) {
		        o.Position_state = "";
		        bandage.UpdateImage ();
		        return;
		    }
		    bandage.SetUniformBaseScale (1f);
		    bandage.Presenter.Index = 0;
		    bandage.FindParentView ().MoveToBottom (bandage);
		    CCPoint bcenter = o.Center;
		    // Center and Position_state are saved here so they can be restored at the end when
		    // ctOrCast is set.
		    string savedState = ExtensionMethods.MyExtensions.Copy (o.Position_state);
		    var ctOrCast = bandage.ForFetcher;
		    // Having a holder of the mask type checked here turns ctOrCast off even when
		    // ForFetcher is true.
		    if (ctOrCast && o.GetHolderOfType ("AnnaAnaesthetistMask") != null)
		        ctOrCast = false;
		    var person = o.held_by;
		    // The "OnTable" case returns right after placing, so the ctOrCast restore at the end
		    // never happens for it.
		    if (o.String ("PlaceholderPersonType").IsEqualToString ("OnTable")) {
		        // The bandage goes 3 right of and 30 above the middle of the person's "OnTable"
		        // rect.
		        o.Center = new CCPoint (CGRect.GetMidX (person.GetRectFor ("OnTable").GetRect ()) + 3f, CGRect.GetMidY (person.GetRectFor ("OnTable").GetRect ()) + 30f);
		        o.Position_state = "OnTableTreatedPerson";
		        bandage.SetLogicalPosition (o.Center);
		        bandage.UpdateImage ();
		        if (person.Position_state.IsEqualToString ("Dressed2") || person.Position_state.IsEqualToString ("TreatmentOnTop"))
		            bandage.SetIsHidden (true);
		        return;
		    }
		    string type = person.PersonType;
		    if (person.Bool ("Tilted"))
		        bandage.SetUniformBaseScale (0.85f);
		    // When ctOrCast is true, plain is true too, so the first branch of whichever
		    // placeholder type applies is always taken.
		    bool plain = ctOrCast || person.Position_state == null
		        || person.Position_state.IsEqualToString ("Bed")
		        || person.Position_state.IsEqualToString ("")
		        || person.Position_state.IsEqualToString ("Resting");
		    if (o.String ("PlaceholderPersonType").IsEqualToString ("HoldablePerson")) {
		        if (plain) {
		            // The state name is built from the person type, so a "Chest" person gives
		            // "ChestTreatedPerson".
		            o.Position_state = type + "TreatedPerson";
		            bandage.UpdateImage ();
		            PlaceBandage (o, person,
		                new CCPoint (33, 119), new CCPoint (40, 146),
		                new CCPoint (38, 129), new CCPoint (44, 146),
		                new CCPoint (34, 120), new CCPoint (33, 103));
		        } else if (person.Position_state.IsEqualToString ("Sleeping")) {
		            o.Position_state = type + "TiedPerson";
		            bandage.UpdateImage ();
		            PlaceBandage (o, person,
		                new CCPoint (52, 121), new CCPoint (59, 145),
		                new CCPoint (49, 131), new CCPoint (54, 148),
		                new CCPoint (37, 117), new CCPoint (32, 107));
		        } else if (person.Position_state.IsEqualToString ("OnPerson")) {
		            o.Position_state = type + "TreatedElasticPerson";
		            bandage.UpdateImage ();
		            bandage.ClearScaleMotion ();
		            ((CCNode)bandage).ScaleX = -1f;
		            PlaceBandage (o, person,
		                new CCPoint (person.Width - 151, 135), new CCPoint (person.Width - 145, 156),
		                new CCPoint (person.Width - 160, 140), new CCPoint (51, 156),
		                new CCPoint (person.Width - 107, 124), new CCPoint (person.Width - 107, 114));
		        } else {
		            // For any other person state the bandage is hidden. Its Center is left as it
		            // was, but it is still applied to the view below.
		            bandage.SetIsHidden (true);
		        }
		    } else if (o.String ("PlaceholderPersonType").IsEqualToString ("Treatment")) {
		        if (plain) {
		            o.Position_state = type + "CarePerson";
		            bandage.UpdateImage ();
		            PlaceBandage (o, person,
		                new CCPoint (138, 123), new CCPoint (130, 147),
		                new CCPoint (152, 127), new CCPoint (146, 144),
		                new CCPoint (113, 117), new CCPoint (116, 102));
		        } else if (person.Position_state.IsEqualToString ("Sleeping")) {
		            o.Position_state = type + "TreatedElasticPerson";
		            bandage.UpdateImage ();
		            PlaceBandage (o, person,
		                new CCPoint (148, 135), new CCPoint (142, 157),
		                new CCPoint (158, 139), new CCPoint (154, 157),
		                new CCPoint (106, 123), new CCPoint (106, 112));
		        } else if (person.Position_state.IsEqualToString ("OnPerson")) {
		            o.Position_state = type + "TiedPerson";
		            bandage.ClearScaleMotion ();
		            ((CCNode)bandage).ScaleX = -1f;
		            bandage.UpdateImage ();
		            PlaceBandage (o, person,
		                new CCPoint (person.Width - 55, 121), new CCPoint (person.Width - 64, 144),
		                new CCPoint (person.Width - 50, 131), new CCPoint (150, 148),
		                new CCPoint (person.Width - 36, 118), new CCPoint (person.Width - 31, 108));
		        } else {
		            bandage.SetIsHidden (true);
		        }
		    } else {
		        // For an unknown placeholder type the method returns without placing anything.
		        return;
		    }
		    // The view takes the chosen position. With ctOrCast, the model's Center and state are
		    // then put back, so only the view shows the placed layout.
		    bandage.SetLogicalPosition (o.Center);
		    if (ctOrCast) {
		        o.Center = bcenter;
		        o.Position_state = savedState;
		    }
		}

		/// <summary>
		/// Chooses the bandage Center from the person type. Doctor and Chest use the tilted point
		/// when the person has "Tilted" set, and Head and Arm each have one point. Any other type
		/// leaves Center unchanged.
		/// </summary>
		static void PlaceBandage (DHObject bandage, DHObject person, CCPoint doctor, CCPoint doctorTilted, CCPoint chest, CCPoint chestTilted, CCPoint head, CCPoint arm)
		{
			string type = person.PersonType;
			if (type.IsEqualToString ("Doctor"))
				bandage.Center = person.Bool ("Tilted") ? doctorTilted : doctor;
			else if (type.IsEqualToString ("Chest"))
				bandage.Center = person.Bool ("Tilted") ? chestTilted : chest;
			else if (type.IsEqualToString ("Head"))
				bandage.Center = head;
			else if (type.IsEqualToString ("Arm"))
				bandage.Center = arm;
		}

		/// <summary>
		/// Scales each item to 0.85 and puts its top 10 units below the closet top, plus
		/// "CycleOffsetY". x is clamped within the closet width using the model Width times 0.85
		/// rather than the frame.
		/// </summary>
		public static void Closet (ObjectView surface)
		{
			foreach (var item in surface.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.SetUniformBaseScale (0.85f);
				v.Object.Center = new CCPoint (v.Object.Center.X, surface.Object.Height - v.Object.Height * 0.85f / 2 + v.Object.Value ("CycleOffsetY") - 10);
				var p = surface.ConvertPointFrom(v.GetLogicalPosition(), v.FindParentView());
				if(p.X - v.Object.Width * 0.85f / 2 < 0)
					v.Object.Center = new CCPoint (v.Object.Width * 0.85f / 2, v.Object.Center.Y);
				if(p.X + v.Object.Width * 0.85f / 2 > surface.Object.Width)
					v.Object.Center = new CCPoint (surface.Object.Width - v.Object.Width * 0.85f / 2, v.Object.Center.Y);
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Sets draw order by type, checked in order, so the first match wins: Container 1000 (also
		/// turned -90 degrees), OnPlate 10, Carrot 5, everything else 100. Every item also has its
		/// image state cleared.
		/// </summary>
		public static void Tray (ObjectView tray)
		{
			foreach (var item in tray.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				if (v.Object.IsType ("Container")) {
					v.SetRotationAngle (-90);
					v.Presenter.Index = 1000;
				} else if (v.Object.IsType ("OnPlate")) {
					v.Presenter.Index = 10;
				} else if (v.Object.IsType ("Carrot")) {
					v.Presenter.Index = 5;
				} else {
					v.Presenter.Index = 100;
				}
				v.Object.Position_state = "";
				v.UpdateImage ();
			}
		}
		/// <summary>
		/// Movable items draw at 15 and fixed ones at 5. After that, the first object of the
		/// "Container Top", "Middle" and "Bottom" lists is set to 10, 1 and 0. These run after the
		/// loop, so they override the movable/fixed value.
		/// </summary>
		public static void Food1 (ObjectView tray)
		{
			foreach (var item in tray.GetSubviews()) {
				var v = (ObjectView)item;
				if (v.Object.Movable)
					v.Presenter.Index = 15;
				else
					v.Presenter.Index = 5;
			}
			var list = (Collections2.ObjectList)tray.Object.GetObjectsOn ("Container Top");
			if (list.Count > 0)
				tray.FindObjectView ((DHObject)list [0]).Presenter.Index = 10;
			list = (Collections2.ObjectList)tray.Object.GetObjectsOn ("Container Middle");
			if (list.Count > 0)
				tray.FindObjectView ((DHObject)list [0]).Presenter.Index = 1;
			list = (Collections2.ObjectList)tray.Object.GetObjectsOn ("Container Bottom");
			if (list.Count > 0)
				tray.FindObjectView ((DHObject)list [0]).Presenter.Index = 0;
		}
		/// <summary>
		/// Uses the same layering as Food1.
		/// </summary>
		public static void Food2 (ObjectView tray)
		{
			Holders.Food1 (tray);
		}
		/// <summary>
		/// Uses the same layering as Food1.
		/// </summary>
		public static void Food3 (ObjectView tray)
		{
			Holders.Food1 (tray);
		}
		/// <summary>
		/// Uses the same layering as Food1.
		/// </summary>
		public static void Food4 (ObjectView tray)
		{
			Holders.Food1 (tray);
		}
		/// <summary>
		/// Uses the same layering as Food1.
		/// </summary>
		public static void Foodegg (ObjectView tray)
		{
			Holders.Food1 (tray);
		}
		/// <summary>
		/// Uses the same layering as Food1.
		/// </summary>
		public static void Onplate (ObjectView tray)
		{
			Holders.Food1 (tray);
		}
		/// <summary>
		/// Each cast truncates separately: Y 120.7 and height 31 give 120 - 105 + 15 = 30.
		/// </summary>
		public static void Trolley (ObjectView trolley)
		{
			foreach (var item in trolley.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Presenter.Index = (int)v.Object.Center.Y - 105 + (int)(v.Object.Height / 2);
			}
		}
		/// <summary>
		/// Scales every held view to 0.9 and leaves position and order alone.
		/// </summary>
		public static void Copies (ObjectView trolley)
		{
			foreach (var item in trolley.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.SetUniformBaseScale (0.9f);
			}
		}
		/// <summary>
		/// Pins each held item at (60, 10) in the "Fixed" state.
		/// </summary>
		public static void Mopbucket (ObjectView bucket)
		{
			foreach (var item in bucket.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Object.Center = new CCPoint (60, 10);
				v.Object.Position_state = "Fixed";
				v.UpdateImage ();
				v.UpdatePosition ();
			}
		}
		/// <summary>
		/// Places each item at (26, 17), or at (26, 13) when the pan object is named "egg_new".
		/// Eggs are also scaled to 0.7.
		/// </summary>
		public static void Fryingpan (ObjectView pan)
		{
			foreach (var item in pan.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Object.Center = new CCPoint (26, 17);
				if (ExtensionMethods.MyExtensions.IsEqualToString(pan.Object.Name, "egg_new"))
					v.Object.Center = new CCPoint (26, 13);
				v.UpdatePosition ();
				if (v.Object.IsType ("Egg"))
					v.SetUniformBaseScale (0.7f);
			}
		}
		/// <summary>
		/// "Toaster_Bread_3" draws at -20 and "Toaster_Bread_0" is left untouched. Any other item
		/// draws at -30 when its x is past 26 and at -10 otherwise, and it loses touch when its y
		/// is above 10.
		/// </summary>
		public static void Toaster (ObjectView toaster)
		{
			foreach (var item in toaster.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				if (ExtensionMethods.MyExtensions.IsEqualToString(v.Object.Name, "Toaster_Bread_3")) {
					v.Presenter.Index = -20;
				} else if (!ExtensionMethods.MyExtensions.IsEqualToString(v.Object.Name, "Toaster_Bread_0")) {
					v.Presenter.Index = v.Object.Center.X > 26 ? -30 : -10;
					if (v.Object.Center.Y > 10)
						v.SetTouchEnabled (false);
				}
			}
		}
		/// <summary>
		/// Uses exactly the same layering as Toaster.
		/// </summary>
		public static void Toaster2 (ObjectView toaster)
		{
			Holders.Toaster (toaster);
		}
		/// <summary>
		/// Sets each held item at (52, 28) with scale 0.9, a 5-degree tilt, index 5 and a cleared
		/// image state.
		/// </summary>
		public static void Breadpacket (ObjectView toaster)
		{
			foreach (var item in toaster.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null) // catch detached item's
					continue;
				v.Presenter.Index = 5;
				v.Object.Center = new CCPoint (52, 28);
				v.SetLogicalPosition (v.Object.Center);
				v.Object.Position_state = "";
				v.SetUniformBaseScale (0.9f);
				v.SetRotationAngle (5);
				v.UpdateImage ();
			}
		}
		/// <summary>
		/// Only the first "StrawContainer" object is placed: at the cup's horizontal middle, y =
		/// 10, moved to the bottom of the cup's subviews and given index -100.
		/// </summary>
		public static void Straw (ObjectView cup)
		{
			var list = (Collections2.ObjectList)cup.Object.GetObjectsOn ("StrawContainer");
			if (list.Count == 0)
				return;
			var o = cup.FindObjectView (list [0] as DHObject);
			o.Object.Center = new CCPoint (cup.Object.Width / 2, 10);
			o.UpdatePosition ();
			cup.MoveToBottom (o);
			o.Presenter.Index = -100;
		}
		/// <summary>
		/// Starts from entry 1, so the first straw is left to Straw. Each later straw that is not
		/// moving is centered in the cup at index -100.
		/// </summary>
		public static void Straws (ObjectView cup)
		{
			var list = (Collections2.ObjectList)cup.Object.GetObjectsOn ("StrawContainer");
			for (var i = 1; i < list.Count; i++) {
				var a = list [i] as DHObject;
				if (a.Moving)
					continue;
				var o = cup.FindObjectView (a);
				o.SetLogicalPosition (new CCPoint (cup.Object.Width / 2, cup.Object.Height / 2));
				o.Presenter.Index = -100;
			}
		}
		/// <summary>
		/// Scales each settled item to 0.8 and draws Books squashed to 0.6 height. The bag's State
		/// then follows its fill level: "Holder_Back_Above" at or past "Continuous",
		/// "Holder_Back_Below" at or past "Continuous Half", otherwise empty. For example,
		/// Continuous 6, Half 3 and 4 items give Holder_Back_Below.
		/// </summary>
		public static void ArrangeBag (ObjectView bag)
		{
			var items = bag.GetSubviews ();
			foreach (var item in items) {
				ObjectView a;
				if (item is ObjectView)
					a = item as ObjectView;
				else
					continue;
				if (a.Object.Moving)
					continue;
				a.SetUniformBaseScale (0.8f);
				if (a.Object.IsType ("Book")) {
					((CCNode)a).ScaleX = 1f;
					((CCNode)a).ScaleY = 0.6f;
				}
			}
			// The count comes from the raw "Container" list, so moving items also count toward the
			// fill level.
			var aa = ((Collections2.ObjectList)bag.Object.GetObjectsOn ("Container")).Count;
			if (aa >= bag.Object.Value ("Continuous"))
				bag.Object.State = "Holder_Back_Above";
			else if (aa >= bag.Object.Value ("Continuous Half"))
				bag.Object.State = "Holder_Back_Below";
			else
				bag.Object.State = "";
			bag.UpdateImage ();
		}
		/// <summary>
		/// Same as ArrangeBag, but with scale 0.68 and Books turned 90 degrees instead of squashed.
		/// </summary>
		public static void Schoolbag (ObjectView bag)
		{
			var items = bag.GetSubviews ();
			foreach (var item in items) {
				ObjectView a;
				if (item is ObjectView)
					a = item as ObjectView;
				else
					continue;
				if (a.Object.Moving)
					continue;
				a.SetUniformBaseScale (0.68f);
				if (a.Object.IsType ("Book"))
					a.SetRotationAngle (90);
			}
			var cont = ((Collections2.ObjectList)bag.Object.GetObjectsOn ("Container")).Count;
			if (cont >= bag.Object.Value ("Continuous"))
				bag.Object.State = "Holder_Back_Above";
			else if (cont >= bag.Object.Value ("Continuous Half"))
				bag.Object.State = "Holder_Back_Below";
			else
				bag.Object.State = "";
			bag.UpdateImage ();
		}
		/// <summary>
		/// Only the first subview is positioned: at y = 3 when the fork's State is "Fork",
		/// otherwise at y = 17, centered horizontally.
		/// </summary>
		public static void Fork (ObjectView fork)
		{
			if (fork.GetSubviews().Count == 0)
				return;
			ObjectView h = (ObjectView)fork.GetSubviews()[0];
			if(ExtensionMethods.MyExtensions.IsEqualToString(fork.Object.State, "Fork"))
				h.Object.Center = new CCPoint(fork.Object.Width / 2, 3);
			else
				h.Object.Center = new CCPoint(fork.Object.Width / 2, 17);
			h.SetLogicalPosition (h.Object.Center);
		}
        /// <summary>
        /// Sets each held flag at (80, 24), syncs its model Center and scales it to 1.5.
        /// </summary>
        public static void Flag (ObjectView holder)
		{
			foreach(var item in holder.GetSubviews()){
				var flag = item as ObjectView;
				if(flag == null)
					continue;
				flag.SetLogicalPosition (new CCPoint (80, 24));
				flag.Object.Center = flag.GetLogicalPosition();
				flag.SetUniformBaseScale (1.5f);
			}
        }
        /// <summary>
        /// Rotates the holder view itself by 4 degrees, not its contents.
        /// </summary>
        public static void Rollers(ObjectView item)
        {
            item.SetRotationAngle(4);
        }
		public static void Rail (ObjectView rail)
		{
            // A null rail is logged through InitLogging and nothing else happens.
            if (rail == null) {
                AppUtilities.AppHelper.InitLogging("SARailItemDownStopHere");
                return;
            }
            // The subviews are copied into a new list because the second loop re-adds each view to
            // the rail, which changes the rail's own subview order.
            var p = new System.Collections.Generic.List<Effects2.ViewSprite>(rail.GetSubviews());
            foreach (var item in p) {
                var v = item as ObjectView;
                if(v == null)
                    continue;
                if (v.Object.Moving)
                    continue;
                // Index is the negated x, so the further right a view is, the lower its index.
                v.Presenter.Index = (int)-v.GetLogicalPosition ().X;
                v.Object.Position_state = "Down";
                v.Object.StringValue ("Position_State", "Lowered");
                v.UpdateImage();
            }
            int count = p.Count;
            // Sorts by index, highest first, which puts the leftmost views first.
            p.Sort ((v1, v2) => {
                if(v1.Presenter.Index < v2.Presenter.Index)
                    return 1;
                else if(v1.Presenter.Index > v2.Presenter.Index)
                    return -1;
    			else
    				return 0;
            });
            foreach (var item in p) {
                var i = item as ObjectView;
                if (i == null || i.Object.Moving)
                    continue;
                if (rail.Object.Bool("SnakeToTheRight")) {
                    // With "SnakeToTheRight", each view is appended in left-to-right order and all
                    // indexes become 0.
                    rail.AddSubview(i);
                    i.Presenter.Index = 0;
                } else {
                    // Otherwise each view is inserted at the front, so the rightmost ends first.
                    // Indexes count down by 200 from the full copied count, so 3 subviews give
                    // 600, 400, 200.
                    rail.InsertSubview(i, 0);
                    i.Presenter.Index = count * 200;
                    count--;
                }
                // Anchoring at the bottom middle makes SetPositionOnRail and the "ProgressiveZoom"
                // scale work from the item's base.
                i.Presenter.ApplyAnchor(new CCPoint(0.5f, 0));
                i.Object.SetPositionOnRail();
                i.SetUniformBaseScale(i.Object.Value("ProgressiveZoom"));
                i.UpdatePosition();
            }
    	}

		/// <summary>
		/// Sets each held item at (19, 24) and syncs its model Center.
		/// </summary>
		public static void Candyfloss (ObjectView holder)
		{
			foreach (var item in holder.GetSubviews()) {
				var o = item as ObjectView;
				if (o == null) // catch detached item's
					continue;
				o.SetLogicalPosition (new CCPoint (19f, 24f));
				o.Object.Center = o.GetLogicalPosition();
			}
		}
		/// <summary>
		/// Layers items by the bottom of their frame: 100 plus the frame's max Y plus
		/// "CycleOffsetY", truncated. For example, max Y 42.5 and offset 3 give 145.
		/// </summary>
		public static void Surface (ObjectView surface)
		{
			foreach (var item in surface.GetSubviews()) {
				var v = item as ObjectView;
				if (v == null)
					continue;
				v.Presenter.Index = (int)(100 + CGRect.GetMaxY (v.GetFrameRect ()) + v.Object.Value ("CycleOffsetY"));
			}
		}
	}
}
