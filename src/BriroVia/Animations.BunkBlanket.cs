/*
 * Two animation handlers that take a view. Blanket_top_bunk checks the room's still "top bottom"
 * bedframes to set the blanket subview's state and the view's vertical scale, and rebuilds the
 * presenter sprite only when that state changes. Cook moves a stored level between 0 and 300 and
 * maps it to background sound volume, muting the sound while the holder has the same mp3.
 */
using CocosSharp;
using System;
using Frames;
using Counters;


namespace BriroVia{
	partial class Animations
	{
		public static void Blanket_top_bunk (ObjectView view)
		{
			// The blanket object is the first subview; with none there is nothing to update.
			if (view.GetSubviews ().Count == 0)
				return;
			
			var this_view = (ObjectView)view.GetSubviews () [0];
			if (this_view == null)
				return;

			// The state is saved before it is recomputed so the image is reloaded only when it
			// actually changes.
			string initial_state = this_view.Object.State.ToString ();

			bool under_bed = false;
			bool top_bunk = false;

			foreach (var item in this_view.Object.Room.Objects) {
				if (!item.IsType ("bedframe"))
					continue;

				if (item.Moving)
					continue;

				if (!item.Position_state.Equals ("top bottom"))
					continue;

				if (item.Vector_y != 0)
					continue;

				// Elevation sets which flag a qualifying bedframe raises; any other elevation
				// raises neither.
				if (item.SurfaceElevation == 585) {
					under_bed = true;
					continue;
				}

				if (item.SurfaceElevation == 586) {
					top_bunk = true;
					continue;
				}
			}

			if (under_bed || top_bunk)
				this_view.Object.State = "top_bunk";
			else
				this_view.Object.State = "";

			// Example: only a 586 frame present gives ScaleY 0.8, but any 585 frame keeps it at 1.
			if (!under_bed && top_bunk) {
				view.ScaleY = 0.8f;
			} else {
				view.ScaleY = 1f;
			}

			if (initial_state.Equals (this_view.Object.State))
				return;

			this_view.UpdateImage ();
			view.Object.StringValue ("size_view", this_view.Object.CurrentImageFile ());

			SpriteCache blanket_image = SpriteCache.CreateFromName (this_view.Object.CurrentImageFile ());
			SpriteNode new_image = new SpriteNode ();

			new_image.Frame = CGRect.Make (0, 0, blanket_image.GetContentSize ().Width, blanket_image.GetContentSize ().Height);

			new_image.SetContent (blanket_image.GetOrLoadSprite ());

			view.Presenter.Owner = new_image;
		}
		
		public static void Cook (ObjectView view)
		{
			float start = (float)view.Object.NumberValue ("end_change");
			float end = start;

			// A positive level starts the sound, and end becomes -1 so the clamped level is always
			// written back.
			if (start > 0) {
				if (view.Object.StringValue ("mp3") != null)
					view.PlayBackgroundSound (view.Object.StringValue ("mp3")).SetVolume (0.1f);

				end = -1f;
			}

			var delta = (float)view.Object.NumberValue ("frame_duration");
			start += delta;

			// The delta is reset after use, so unless it is set again the level falls 1.5 per
			// call, for example 3, then 1.5, then 0.
			view.Object.NumberValue ("frame_duration", -1.5);

			if (start > 300)
				start = 300;
			if (start < 0)
				start = 0;

			if (start != end)
				view.Object.NumberValue ("end_change", (double)start);

			if (view.BackgroundSound == null)
				return;

			// A level of 300 gives volume 1, and 150 gives 0.5.
			view.BackgroundSound.SetVolume (start / 300);

			if (!view.Object.IsHeld)
				return;

			string heldby = view.Object.held_by.StringValue ("mp3");

			// The sound is muted when the holder's mp3 string equals this object's.
			bool isUsing = heldby == null ? false : ExtensionMethods.MyExtensions.IsEqualToString (heldby, view.Object.StringValue ("mp3"));

			if (!isUsing)
				return;

			view.BackgroundSound.SetVolume (0);
		}
	}
}
