/*
 * Animation and setup handlers for food-court props, each taking an ObjectView and reading or
 * writing values on its DHObject. The Init_ methods share one pattern: they return early while the
 * shared ObjectHandlers is active, hide and disable the first held object as a template, then add
 * copies of it up to a target count. Take_chopsticks refills through Init_chopsticks on its parent
 * view. Restock_sushi re-runs Init_sushi_counter on a 34-second clock, and that method calls
 * Arrange_sushi to lay trays out by their cake_begin slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Media;
using Android.Preferences;
using CocosSharp;
using Microsoft.AppCenter.Crashes;
using ExtensionMethods;
using BriroVia;
using Notification;
using Effects2;

namespace BriroVia
{
	internal partial class Animations
	{
		
		public static void Rolling_hotdog(ObjectView hotdog)
		{
			hotdog.Object.BoolValue("rolling", true);
			DateTime now = DateTime.UtcNow;
			// Millisecond/200 gives 0 to just under 5, offset by SurfaceElevation, so the flip
			// pattern differs per hotdog; e.g. 700 ms and elevation 4 give 7.5, truncated to 7, so
			// the view is mirrored on X only.
			int gap = (int)(now.Millisecond / 200.0 + hotdog.Object.SurfaceElevation) % 10;
			if (gap < 3)
				hotdog.SetUniformBaseScale(1f);
			else if (gap < 6)
			{
				hotdog.ScaleX = -1;
				hotdog.ScaleY = -1;
			}
			else if (gap < 8)
			{
				hotdog.ScaleX = -1;
				hotdog.ScaleY = 1;
			}
			else
			{
				hotdog.ScaleX = 1;
				hotdog.ScaleY = -1;
			}
		}

		public static void Init_stack(ObjectView view)
		{
			ObjectHandlers hrfs = ObjectHandlers.GetSharedHandler();
			if (hrfs != null && hrfs.IsActive)
				return;
			string holder = view.Object.String("stack");
			var dhobjects = view.Object.GetObjectsOn(holder) as Collections2.ObjectList;
			DHObject first = dhobjects[0] as DHObject;
			var stack = view.FindObjectView(first);
			stack.SetIsHidden(true);
			stack.SetTouchEnabled(false);
			int v = (int)view.Object.Value("object_pile");
			if (v == 0)
				v = 10;
			// The bound is inclusive: with 3 held objects and object_pile 10, the loop adds 8
			// copies for 11 in total.
			for (int n = dhobjects.Count; n <= v; n++)
			{
				DHObject copy = first.Copy();
				view.Hold(new ObjectView(copy), holder);
			}
		}

		public static void Hotdog(ObjectView hotdog)
		{
			// Visible subviews are re-centred and take the hotdog's state, but only those still at
			// child index 0 are handled below; moving a topping to index 1 makes later calls skip
			// it.
			foreach (ObjectView movie in hotdog.GetSubviews())
			{
				if (!movie.GetIsHidden())
				{
					movie.SetLogicalPosition(new CCPoint(hotdog.Object.Width / 2f, hotdog.Object.Height / 2f));
					movie.Object.State = hotdog.Object.State;
					movie.UpdateImage();
				}
				if (movie.GetChildIndex() != 0)
					continue;
				if (movie.Object.Name.IsEqualToString("herb"))
				{
					int herb = (int)hotdog.Object.Value("herb");
					if (herb <= 0)
					{
						movie.SetIsHidden(true);
						continue;
					}
					movie.SetIsHidden(false);
					// A herb value of 2 gives a draw index of 200.
					movie.Presenter.Index = herb * 100;
					movie.SetChildIndex(1);
				}
				else if (movie.Object.Name.IsEqualToString("milk"))
				{
					int labo = (int)hotdog.Object.Value("lab");
					if (labo <= 0)
					{
						movie.SetIsHidden(true);
						continue;
					}
					movie.SetIsHidden(false);
					movie.Presenter.Index = labo * 100;
					movie.SetChildIndex(1);
				}
			}
		}

		public static void Take_burger(ObjectView burger)
		{
			if (!burger.Object.Held)
				return;
			// Only a burger held by an object named register is set moving, stamped with
			// tray_start and trimmed to the 20 newest.
			if (!burger.Object.Held_by.Name.IsEqualToString("register"))
				return;
			burger.Object.State = "";
			burger.Object.StartMoving();
			burger.Object.ObjectValue("tray_start", new Clocks.ClockSource(DateTime.UtcNow));
			RemoveOldestObjectsMax(burger, 20);

			Burgerchute(burger);
		}

		public static void Take_chopsticks(ObjectView straw)
		{
			if (!straw.Object.Held)
				return;
			var chopper = (ObjectView)straw.GetParentView();
			if (!chopper.Object.Name.IsEqualToString("chopstick"))
				return;
			straw.Object.StartMoving();
			DHObject chopper_object = chopper.Object;
			// The parent's object is captured before this refill adds copies to the chopstick
			// pile.
			Init_chopsticks((ObjectView)straw.GetParentView());
			var cns = chopper_object.GetObjectsOn("chopstick") as Collections2.ObjectList;
			if (cns.Count < 2)
				return;

			ObjectView next = null;
			// Starting after the template at index 0, this leaves next as the entry just before
			// the taken straw; if the straw is at index 1, nothing is enabled.
			for (int n = 1; n < cns.Count; n++)
			{
				DHObject c = cns[n] as DHObject;
				if (c == straw.Object)
					break;
				next = chopper.FindObjectView(c);
			}
			if (next != null)
				next.SetTouchEnabled(true);

			List<DHObject> objects = straw.RoomView.Target.FindAllByName(straw.Object.Name).OrderBy<DHObject, object>(SortKeys.Shared.GameKey1).ToList();

			// Oldest objects by GameKey1 are removed first until 20 remain; ones with a view fade
			// out before being destroyed, others are destroyed at once.
			while (objects.Count > 20)
			{
				var holder = new ChopstickHolder();
				var o = objects[0];
				holder.Target = straw.RoomView.FindObjectViewByObject(o);
				if (null == holder.Target)
					o.Destroy();
				else
					ViewSprite.RunAnimationWithCallback(0.5, holder.Hide, holder.Destroy3);
				objects.RemoveAt(0);
			}
		}

		public static void Init_sushi_counter(ObjectView view)
		{
			var fade = new ResetOpacityAction();
			ObjectHandlers hrfs = ObjectHandlers.GetSharedHandler();
			if (hrfs != null && hrfs.IsActive)
				return;
			var movies = (Collections2.ObjectList)view.Object.GetObjectsOn("food tray");
			DHObject first = (DHObject)movies[0];
			var movie = view.FindObjectView(first);
			movie.SetIsHidden(true);
			movie.SetTouchEnabled(false);
			fade.Target = null;

			// Keys 0 to 23 are tray slots; a slot stays true when no held tray claims it.
			Dictionary<int, bool> mdb = new Dictionary<int, bool>(28);
			for (int n = 0; n < 24; n++)
				mdb[n] = true;
			// Index 0 is the hidden template, so it never claims a slot.
			for (int nn = 1; nn < movies.Count; nn++)
			{
				var cake_begin = (int)((DHObject)movies[nn]).Value("cake_begin");
				mdb[cake_begin] = false;
			}
			for (int n = 0; n < 24; n++)
			{
				if (!mdb[n])
					continue;
				DHObject newtray = first.Copy();
				fade.Target = new ObjectView(newtray);
				view.Hold(fade.Target, "food tray");
				newtray.ValueValue("cake_begin", n);
				fade.Target.SetNormalizedOpacity(0);
				// Each new tray starts transparent and fades in over half a second.
				ViewSprite.RunAnimation(0.5, fade.ResetOpacity);
			}
			Arrange_sushi(view);
		}

		public static void Arrange_sushi(ObjectView view)
		{
			var fts = view.GetSubviews();
			foreach (ObjectView ft in fts)
			{
				ft.Object.Center = ft.GetLogicalPosition();
				int ncbegin = (int)ft.Object.Value("cake_begin");
				ft.Object.State = "board"+ (ncbegin / 4 + 1).ToString();
				ft.UpdateImage();
				// Odd slots sit higher and to the left; e.g. slot 5 goes to (48, -6) with index 40
				// and image board2, slot 4 to (57, -14) with index 20.
				ft.SetLogicalPosition(new CCPoint(ncbegin/2 * 24 + (ncbegin%2>0 ? 0:9), ncbegin % 2 > 0 ? -6:-14));
				ft.Presenter.Index = ncbegin % 2 > 0 ? 40 : 20;
			}
		}

		public static void Restock_sushi(ObjectView view)
		{
			var sushi_tray_time = view.Object.ObjectValue("sushi_tray_time") as Clocks.ClockSource;
			// The first call only schedules the restock 34 seconds ahead.
			if (null == sushi_tray_time)
			{
				view.Object.ObjectValue("sushi_tray_time", new Clocks.ClockSource(DateTime.UtcNow.AddSeconds(34)));
				return;
			}

			var now = new Clocks.ClockSource(DateTime.UtcNow);

			if (now.GetTime() < sushi_tray_time.GetTime())
				return;

			view.Object.ObjectValue("sushi_tray_time", new Clocks.ClockSource(DateTime.UtcNow.AddSeconds(34)));
			Init_sushi_counter(view);
		}

		public static void Init_chopsticks(ObjectView view)
		{
			ObjectHandlers rhzm = ObjectHandlers.GetSharedHandler();
			if (rhzm != null && rhzm.IsActive)
				return;
			var cns = (Collections2.ObjectList)view.Object.GetObjectsOn("chopstick");
			DHObject first = (DHObject)cns[0];
			var chopper = view.FindObjectView(first);
			chopper.SetIsHidden(true);
			chopper.SetTouchEnabled(false);
			// Copies are added until the pile holds 10 entries, the hidden template included, each
			// in the holding position state.
			for (int n = cns.Count; n < 10; n++)
			{
				DHObject o = first.Copy();
				var o_view = new ObjectView(o);
				view.Hold(o_view, "chopstick");
				o.Position_state = "holding";
				o_view.UpdateImage();

				// New chopsticks are centred horizontally at a quarter of the holder's height.
				o_view.Object.Center = new CCPoint(view.Object.Width / 2f, view.Object.Height / 4f);
				o_view.SetLogicalPosition(o_view.Object.Center);
			}
		}

	}
}
