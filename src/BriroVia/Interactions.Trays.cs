/*
 * Drop and drag handlers for room objects: each decides whether a dragged view may land on a tray,
 * round tray, drawer, inbox, floor or basket, and returns true only when it accepted and placed
 * the thing. Accepting usually means reparenting with Hold under a mode string, clamping the
 * thing's Center in the holder's units, pushing it to the view and playing a drop sound. Methods
 * that take two DHObject models only answer a yes/no check, while those taking ObjectView views
 * may also move, restyle or destroy them.
 */
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using ExtensionMethods;
using Serilog;

namespace BriroVia
{
	partial class Interactions
	{
		public static bool Hold_on_tray (ObjectView thing, ObjectView trayView)
		{
			// A missing tray or one with touch disabled refuses every drop.
			if (trayView == null || !trayView.GetTouchEnabled ())
				return false;

			if (thing == null)
				return false;

			if (thing.Object.IsType ("centered"))
				return false;

			// Things larger than 100 units in either dimension never fit on a tray.
			if (thing.Object.Height > 100)
				return false;

			if (thing.Object.Width > 100)
				return false;

			DHObject tr = trayView.Object;
			Collections2.ObjectList holding;
			if (tr.Holding != null)
				holding = tr.Holding.ObjectForKey ("things") as Collections2.ObjectList;
			else
				holding = null;
			// Walks down the stack through the first entry of each "things" list, so a drop lands
			// on the topmost item; for example, tray holds [A] and A holds [B] with B holding
			// nothing, so the target becomes B.
			while (holding != null && holding.Count > 0) {
				tr = holding[0] as DHObject;
				if (tr.Holding != null)
					holding = tr.Holding.ObjectForKey ("things") as Collections2.ObjectList;
				else
					holding = null;
			}

			// Geometry and Hold below must use the view of the stack's top item, not the tray
			// itself.
			if (!ReferenceEquals (tr, trayView.Object))
				trayView = trayView.FindObjectView (tr);

			// Both positions are converted into room coordinates so they can be compared in one
			// space.
			CocosSharp.CCPoint pointshelf2 = trayView.RoomView.ConvertPointFrom (trayView.GetLogicalPosition (), trayView.GetParentView ());
			CocosSharp.CCPoint pointheld2 = trayView.RoomView.ConvertPointFrom (thing.GetLogicalPosition (), thing.GetParentView ());
			// Refused when the tray's point has a smaller Y than the thing's.
			if (pointshelf2.Y < pointheld2.Y) {
				return false;
			}
			// The thing's horizontal span must lie inside the target's: a target at X=200 with
			// width 100 spans 150..250, so a thing 40 wide at X=240 reaches 260 and is refused.
			if (pointshelf2.X + trayView.GetFrameRect ().Size.Width / 2 < pointheld2.X + thing.GetFrameRect ().Size.Width / 2) {
				return false;
			} else if (pointshelf2.X - trayView.GetFrameRect ().Size.Width / 2 > pointheld2.X - thing.GetFrameRect ().Size.Width / 2) {
				return false;
			}
			// After Hold, the clamps compare Center against the tray's own width, i.e. in
			// tray-local units.
			trayView.Hold (thing,"centered");
			// Clamps X into [w/2, trayWidth - w/2]; the Y of 0 set here is replaced below. Tray
			// width 120, thing width 30, X=115 becomes 105.
			if (thing.Object.Center.X + thing.Object.Width / 2 > trayView.Object.Width) {
				thing.Object.Center = new CocosSharp.CCPoint (trayView.Object.Width - thing.Object.Width / 2f, 0);
			}
			if (thing.Object.Center.X < thing.Object.Width / 2f) {
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Width / 2f, 0);
			}
			// Puts the thing's top 11 units below the tray's top: tray height 80, thing height 20
			// gives Y=59.
			thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, (trayView.Object.Height - 11f) - thing.Object.Height / 2f);

			// Forks are turned, shown as icons and re-registered, and their Y overrides the value
			// above.
			if (thing.Object.IsType ("fork")) {
				thing.SetRotationAngle (-90);
				thing.Object.State = "icon";
				thing.UpdateImage ();
				Holders.Fork (thing);
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, trayView.Object.Height - 15);
			}
			if (thing.Object.IsType ("magneticshelf")) {
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, 2f);
			}
			// Shelves sit 10 units lower than the general rule gives.
			if (thing.Object.IsType ("shelf")) {
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, thing.Object.Center.Y - 10);
			}
			// The view is updated only once all adjustments to Center are done.
			thing.UpdatePosition ();
			thing.PlayDropSound ();
            
			return true;
		}

		public static bool Hold_on_round_tray (ObjectView thing, ObjectView trayView)
		{
			// Unlike Hold_on_tray, nulls are not checked and there is no vertical rejection.
			if (!trayView.GetTouchEnabled ())
				return false;

			if (thing.Object.IsType ("centered"))
				return false;

            DHObject tr;
            if (thing.Object.Height > 100)
                return false;
            
            if (thing.Object.Width > 100)
                return false;

            tr = trayView.Object;
            Collections2.ObjectList holding;
            if (tr.Holding != null)
                holding = tr.Holding.ObjectForKey ("things") as Collections2.ObjectList;
            else
                holding = null;
            while (holding != null && holding.Count > 0) {
				tr = holding[0] as DHObject;
				if (tr.Holding != null)
					holding = tr.Holding.ObjectForKey ("things") as Collections2.ObjectList;
				else
					holding = null;
            }

			if (!ReferenceEquals (tr, trayView.Object))
				trayView = trayView.FindObjectView (tr);

			CocosSharp.CCPoint pointshelf = trayView.RoomView.ConvertPointFrom (trayView.GetLogicalPosition (), trayView.GetParentView ());
			CocosSharp.CCPoint pointheld = trayView.RoomView.ConvertPointFrom (thing.GetLogicalPosition (), thing.GetParentView ());

			// Allows 40 units of overhang per side: a target spanning 150..250 accepts a thing
			// whose right edge reaches up to 290.
			if (pointshelf.X + trayView.GetFrameRect ().Size.Width / 2f + 40f < pointheld.X + thing.GetFrameRect ().Size.Width / 2f) {
                return false;
			} else if (pointshelf.X - trayView.GetFrameRect ().Size.Width / 2f - 40f > pointheld.X - thing.GetFrameRect ().Size.Width / 2f) {
                return false;
			}

			// The thing's top-centre is converted into the target's coordinates before Hold
			// reparents it.
			CocosSharp.CCPoint positison = trayView.ConvertPointFrom (new CocosSharp.CCPoint (thing.Object.Width / 2f, thing.Object.Height), thing);

			trayView.Hold (thing,"real_fork");

			if (thing.Object.Center.X + thing.Object.Width / 2 > trayView.Object.Width) {
				thing.Object.Center = new CocosSharp.CCPoint (trayView.Object.Width - thing.Object.Width / 2f, 0);
			}
			if (thing.Object.Center.X < thing.Object.Width / 2f) {
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Width / 2f, 0);
			}

			// If that point was inside the target, the thing keeps its top at that height;
			// otherwise it is set 24 units under the top, shifted by a random remainder of
			// division by 20.
			if (trayView.GetContentBounds ().ContainsPoint (positison))
			{
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, positison.Y - thing.Object.Height / 2);
			}
			else
			{
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, trayView.Object.Height - 24f - (thing.Object.Height / 2f) +
				(AppUtilities.AppHelper.NextRandomValue () % 20));
			}
			// Draw order follows Y, taken before the fork and magnetic-shelf overrides.
			thing.Presenter.Index = (int)thing.Object.Center.Y + 50;

			if (thing.Object.IsType ("fork")) {
				thing.SetRotationAngle (-90);
				thing.Object.State = "icon";
				thing.UpdateImage ();
				Holders.Fork (thing);
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, trayView.Object.Height - 15);
			}
			if (thing.Object.IsType ("magneticshelf")) {
				thing.Object.Center = new CocosSharp.CCPoint (thing.Object.Center.X, 2f);
			}
			thing.UpdatePosition ();
			thing.PlayDropSound ();
			
			return true;
		}

		public static bool Floor_test_test (DHObject Object, DHObject subject)
		{
			// True only for the two listed types taller than 190.
			if (Object.IsType ("Object5042") || Object.IsType ("Object10800")) {
				if (Object.Height > 190) {
					return true;
				}
				return false;
			}
			return false;
		}

		public static bool Addfish (ObjectView bag, ObjectView tank) {
			return false;
		}

		public static bool Addfishtest (ObjectView bag, ObjectView subject) {
			return Addfish (bag, subject);
		}

		public static bool Addfishtest_test (DHObject Object, DHObject subject) {
			return Object.Name.IsEqualToString("bag_random");
		}

		public static bool Floor_test (ObjectView Object, ObjectView subject)
		{
			// Acts on the same types only at 190 or shorter, aligning the thing's top 2 units
			// above the subject's top; it returns false even after moving it.
			if (Object.Object.IsType ("Object5042") || Object.Object.IsType ("Object10800")) {
				if (Object.Object.Height <= 190) {
					Object.Object.Center = new CocosSharp.CCPoint (Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
					Object.SetLogicalPosition(Object.Object.Center);
				}
			}
			return false;
		}

		public static bool Floor_test_no_parents_test(DHObject Object, DHObject subject) {
			// True for the two types below 260.
			if ((Object.IsType ("Object10800") || Object.IsType ("Object5042")) && Object.Height < 260) {
				return true;
			}
			return false;
		}

		public static bool Floor_test_pets_test (DHObject Object, DHObject subject) {
			return true;
		}

		public static bool Floor_test_pets(ObjectView Object, ObjectView subject) {
			// Every type except Object5678 gets the top alignment.
			if (!Object.Object.IsType ("Object5678")) {
				Object.Object.Center = new CocosSharp.CCPoint (Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
				Object.SetLogicalPosition(Object.Object.Center);
			}
			return false;
		}
		public static bool Floor_test_no_parents(ObjectView Object, ObjectView subject) {
			if (Object.Object.IsType ("Object5042") || Object.Object.IsType ("Object10800")) {
				// Aligns tops the same way for those types at 260 or taller.
				if (Object.Object.Height >= 260) {
					Object.Object.Center = new CocosSharp.CCPoint(Object.Object.Center.X, subject.Object.Center.Y + subject.Object.Height / 2f - Object.Object.Height / 2f + 2f);
					Object.SetLogicalPosition(Object.Object.Center);
				}
			}
			return false;
		}

		public static bool Drag_perspective (ObjectView person, ObjectView floor) {
			if (!person.Object.IsType ("Object5017")) {
				// Tests the top-centre of the person's frame, converted into the floor's
				// coordinates.
				CocosSharp.CCPoint cCPoint = person.GetParentView ().ComputeConvertedPoint (new CocosSharp.CCPoint (person.GetLogicalPosition ().X, person.GetLogicalPosition ().Y + person.GetFrameRect ().Size.Height / 2f), floor);
				if (floor.GetContentBounds ().ContainsPoint (cCPoint)) {
					// A stored string value is set to "working" while over the floor.
					person.Object.StringValue ("6zhSAqXvjA", "working");
					return true;
				}
			}
			return false;
		}

		public static bool Drag_perspective_stop (ObjectView Object) {
			// Ending the drag resets the same value and puts the view at a high draw index.
			Object.Object.StringValue ("6zhSAqXvjA", "standing");
			Object.Presenter.Index = 200000;
			return true;
		}

		public static bool Principal_drawer(ObjectView thing, ObjectView drawer) {
			// Cast to int truncates: a value of 30 with height 40 gives 50, so a Center.Y of 55
			// differs by 5 and is refused for being under 10.
			int hPosition = (int)(drawer.Object.Value("tIapD8IiZE") + drawer.Object.Height / 2f);
			
			if ((drawer.Object.Center.Y - hPosition) < 10)
				return false;
			
			if (thing.Object.Width > drawer.Object.Width) {
				return false;
			}

			CocosSharp.CCPoint cCPoint = drawer.ConvertPointFrom (thing.GetLogicalPosition (), thing.GetParentView ());
			
			// Things may be up to 20 units taller than the drawer.
			if (thing.Object.Height > drawer.Object.Height + 20) {
				return false;
			}
			// The converted point must lie within the drawer's width, and the thing's top must not
			// rise above the drawer.
			if (cCPoint.X < 0 || cCPoint.X > drawer.Object.Width) {
				return false;
			} else if (cCPoint.Y + thing.Object.Height / 2 > drawer.Object.Height) {
				return false;
			}
			drawer.Hold (thing, "principal");
			thing.PlayDropSound ();
			return true;
		}

		public static bool Intray(ObjectView paper, ObjectView inbox) {
			if (paper.Object.Name.IsEqualToString("paper")) {
				// An inbox with more than 10 subviews takes no more paper.
				if (inbox.GetSubviews().Count > 10) {
					return false;
				}
				CocosSharp.CCPoint cCPoint = paper.GetParentView ().ComputeConvertedPoint (paper.GetLogicalPosition (), inbox);
				// Position in inbox coordinates is refused above the inbox height or outside its
				// width.
				if (cCPoint.Y > inbox.Object.Height) {
					return false;
				} else if (cCPoint.X > inbox.Object.Width) {
					return false;
				} else if (cCPoint.X < 0) {
					return false;
				}
				inbox.Hold (paper, "inbox");
				paper.PlayDropSound ();
				return true;
			}
			return false;
		}

		public static bool Return_lollipop_test(DHObject lollipop, DHObject basket) {
			if (lollipop.IsType("lollipop_introlevel5")) {
				return true;
			}
			return false;
		}

		public static bool Return_lollipop(ObjectView lollipop, ObjectView basket){
			lollipop.Object.Position_state = "on_the_sales_counter";
			lollipop.UpdateImage ();
			// The lollipop is placed at the basket's bottom edge, 10 elevation units below it, at
			// 0.7 scale.
			lollipop.Object.Center = new CocosSharp.CCPoint (basket.GetLogicalPosition ().X, basket.GetLogicalPosition ().Y - basket.Object.Height / 2f);
			lollipop.Object.SurfaceElevation = basket.Object.SurfaceElevation - 10f;
			lollipop.SetUniformBaseScale (0.7f);
			basket.PlaySound ();

			// It is destroyed a quarter second later, after the image and sound change.
			lollipop.ScheduleOnce (lollipop.Destroy, 0.25f);
			return true;
		}
	}
}
