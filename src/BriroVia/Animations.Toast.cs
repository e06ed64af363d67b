/*
 * Handlers that animate and toggle kitchen objects in a CocosSharp room: a toaster pop, bread
 * browning overlays, a microwave knob, a looping random state change, and barbecue flame and smoke
 * particle emitters. Each static method takes an ObjectView and reads or writes named values,
 * bools and State strings on its DHObject, then refreshes the image or subviews. Bbq finds the
 * emitters that Bbq_smoke_init and Bbqinit add as subviews, so those two must have run before Bbq
 * toggles them.
 */
using System;
using CocosSharp;
using Microsoft.Xna.Framework.Audio;
using ExtensionMethods;
using AppUtilities;
using App.Sync;
using Easing;
using Effects2;
using Effects.Expanding;
using StreakParticles;
using Nb4W4rDicAHvwKk6dq7;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		public static void Poptoaster (ObjectView toaster)
		{
			AnimationState3 state = new AnimationState3 ();
			DHObject firstSlice = toaster.Object.GetObjectOn (Localization.ReadResourceString (18950));
			DHObject lastSlice = toaster.Object.GetObjectOn (Localization.ReadResourceString (18968));
			// Returns only when both slots are empty; one occupied slot is enough to continue.
			if (firstSlice == null && lastSlice == null) {
				return;
			}
			// Without a "lastChange" timestamp there is nothing to pop, so the method stops before
			// touching any view.
			if (toaster.Object.ObjectValue ("lastChange").ToObject () == null) {
				return;
			}
			state.First = toaster.FindObjectView (firstSlice);
			state.Last = toaster.FindObjectView (lastSlice);
			state.RepeatedAnchor = toaster.Object.GetObjectOn (Localization.ReadResourceString (18988));
			state.Repeated = toaster.FindObjectView (state.RepeatedAnchor);
			DateTime? lastBuzzTime = toaster.Object.ObjectValue ("lastChange").ToObject () as DateTime?;
			DateTime now = DateTime.UtcNow;
			TimeSpan elapsed = now.Subtract (lastBuzzTime.Value);
			// Example: a lastChange 3 s before now gives 3 > 2.5, so each present slice is swapped
			// for a copy and two puffs appear; at 2 s the slices stay as they are.
			if (elapsed.TotalSeconds > 2.5) {
				if (state.First != null) {
					DHObject firstCopy = toaster.Object.GetObjectOn (Localization.ReadResourceString (19046));
					// The copy takes the old slice's position state and state and is then held in
					// the same slot, so the slot refers to the copy from here on.
					firstCopy = firstCopy.Copy ();
					firstCopy.Position_state = state.First.Object.Position_state;
					firstCopy.State = state.First.Object.State;
					toaster.Object.HoldOn (firstCopy, Localization.ReadResourceString (18950));
					firstCopy.Center = state.First.Object.Center;
					ObjectView firstView = new ObjectView (firstCopy);
					firstView.SetLogicalPosition (firstView.Object.Center);
					toaster.AddSubview (firstView);
					// The transform is read before the old view is destroyed, so the new view is
					// drawn where the old one was.
					firstView.Presenter.SetTransform (state.First.Presenter.GetTransform ());
					state.First.Destroy ();
					state.First = firstView;
				}
				if (state.Last != null) {
					DHObject lastCopy = toaster.Object.GetObjectOn (Localization.ReadResourceString (19046));
					lastCopy = lastCopy.Copy ();
					lastCopy.Position_state = state.Last.Object.Position_state;
					lastCopy.State = state.Last.Object.State;
					toaster.Object.HoldOn (lastCopy, Localization.ReadResourceString (18968));
					lastCopy.Center = state.Last.Object.Center;
					ObjectView lastView = new ObjectView (lastCopy);
					lastView.SetLogicalPosition (lastView.Object.Center);
					toaster.AddSubview (lastView);
					lastView.Presenter.SetTransform (state.Last.Presenter.GetTransform ());
					state.Last.Destroy ();
					state.Last = lastView;
				}
				// Each call creates a separate puff, and each puff's Vector_y is halved.
				Animations.CreateSmokePuff (toaster).Vector_y /= 2;
				Animations.CreateSmokePuff (toaster).Vector_y /= 2;
			}
			if (state.First != null) {
				state.First.Object.Center = new CCPoint (26, 7);
			}
			if (state.Last != null) {
				state.Last.Object.Center = new CCPoint (32, 5);
			}
			// The anchor moves 13 units down on Y from wherever it is now, on every pop that gets
			// this far.
			state.RepeatedAnchor.Center = new CCPoint (state.RepeatedAnchor.Center.X, state.RepeatedAnchor.Center.Y - 13);
			// Runs a 0.12 linear animation with state.RunBounce as the step and
			// state.OnBounceComplete at the end; state carries the slice views set above.
			ViewSprite.RunAnimationCore (0.12, 0, EaseType.Linear, state.RunBounce, state.OnBounceComplete);
			// Clearing the timestamp makes the next call return at the early check until it is set
			// again.
			toaster.Object.ObjectValue ("lastChange", null);
			if (state.First != null) {
				state.First.SetTouchEnabled (true);
			}
			if (state.Last != null) {
				state.Last.SetTouchEnabled (true);
			}
			toaster.Object.State = "";
			toaster.UpdateImage ();
			toaster.RoomView.GetOrCreateEffect (Localization.ReadResourceString (19070), false);
			Bother_dog (toaster);
		}
		
		
		
		/// <summary>
		/// When the room target's title is "BIVER-IOS", the position state is set to "okh"
		/// unconditionally; elsewhere only while held by a "toaster" object. The image is refreshed
		/// on both paths.
		/// </summary>
		public static void Bread_packet (ObjectView packet)
		{
			if (ExtensionMethods.MyExtensions.IsEqualToString (packet.RoomView.Target.GetTitle (), "BIVER-IOS")) {
				packet.Object.Position_state = "okh";
				packet.UpdateImage ();
				return;
			}
			if ((packet.Object.Held_by != null) ? packet.Object.Held_by.IsType ("toaster") : false) {
				packet.Object.Position_state = "okh";
			}
			packet.UpdateImage ();
		}
		
		public static void Toast (ObjectView bread)
		{
			Cook (bread);
			// Counter of calls spent with "state" at 300; 50 is the point where browning shows.
			float timeSinceUpdate = bread.Object.Value ("timesincecolorupdate");
			CCSprite overlay = bread.Overlaysprite;
			if (timeSinceUpdate >= 50) {
				bool wasHidden = !overlay.Visible;
				overlay.Visible = true;
				// On the first visible call the overlay starts fully transparent, "ON" is cleared
				// and the sound changes once.
				if (wasHidden) {
					bread.Object.BoolValue ("ON", false);
					overlay.Opacity = 0;
					bread.ChangeSound (Localization.ReadResourceString (19152));
				}
				// Steps of 2 from 0 reach 254 after 127 calls and then stop, keeping opacity
				// inside the byte range.
				if (overlay.Opacity < 254) {
					overlay.Opacity += 2;
				}
				return;
			}
			overlay.Visible = false;
			// The counter only advances while "state" is 300. Example: 49 becomes 50, and the next
			// call shows the overlay.
			if (bread.Object.Value ("state") != 300) {
				return;
			}
			timeSinceUpdate++;
			bread.Object.ValueValue ("timesincecolorupdate", timeSinceUpdate);
		}
		
		/// <summary>
		/// Uses the same 50 threshold as Toast but never advances the counter, drives the first
		/// subview instead of an overlay sprite, and does nothing when there are no subviews.
		/// </summary>
		public static void MPC_toast (ObjectView bread)
		{
			EmitterHolder holder = new EmitterHolder ();
			float timeSinceUpdate = bread.Object.Value ("timesincecolorupdate");
			if (bread.GetSubviews ().Count == 0) {
				return;
			}
			holder.target = bread.GetSubviews () [0];
			if (timeSinceUpdate >= 50) {
				bool wasHidden = holder.target.GetIsHidden ();
				holder.target.SetIsHidden (false);
				if (wasHidden) {
					holder.target.SetNormalizedOpacity (0f);
					// Fading starts from 0 only on the call that reveals the view, so later calls
					// do not restart it.
					ViewSprite.RunAnimation (3, holder.FadeIn);
				}
			} else {
				holder.target.SetIsHidden (true);
				holder.target.SetNormalizedOpacity (0f);
			}
		}
		
		public static void Microwave (ObjectView view)
		{
			// Ignored while its sound is still playing or while the "microknob" object is open.
			if (view.SoundPlaying) {
				return;
			}
			ObjectView knob = view.RoomView.FindObjectViewByName ("microknob");
			if (knob.Object.Open) {
				return;
			}
			view.PlaySound ();
			knob.Object.State = "on";
			knob.UpdateImage ();
		}
		
		public static void Waterfall (ObjectView fire)
		{
			// Nothing happens when DeviceEnvironment.GetOne() returns 0.
			if (DeviceEnvironment.GetOne () == 0) {
				return;
			} else {
				// A countdown below 1 triggers a change and is reset to 5; otherwise it drops by
				// one, so after a change the next one comes on the sixth call.
				if (fire.Object.Value (Localization.ReadResourceString (17522)) < 1) {
					int previousState = (int)fire.Object.Value (Localization.ReadResourceString (13052));
					int nextState;
					// Redraws until the value modulo 4 differs from the stored previous state, so
					// two consecutive states never repeat.
					do {
						nextState = AppHelper.NextRandomValue () % 4;
					} while (nextState == previousState);
					fire.Object.ValueValue (Localization.ReadResourceString (13052), nextState);
					fire.Object.ValueValue (Localization.ReadResourceString (17522), 5);
					fire.Object.State = nextState.ToString ();
					fire.UpdateImage ();
				} else {
					fire.Object.ValueValue (Localization.ReadResourceString (17522), fire.Object.Value (Localization.ReadResourceString (17522)) - 1);
				}
			}
		}
		
		
		
		public static void Bbq_smoke_init (ObjectView view)
		{
			ParticleEmitter smoke = new ParticleEmitter (CGRect.Make (-1024, -768, 2048, 1768));
			view.AddSubview (smoke);
			if (DeviceEnvironment.GetOne () > 1) {
				// Emission rate is 25 when GetOne() exceeds 1, else 15; the emitter starts running
				// only if the barbecue's "on" bool is set.
				smoke.StartAtParticle (new CCPoint (1024, 768), typeof (ExpandingParticle), 25 /*Rate*/, 0.01f, null);
			} else {
				smoke.StartAtParticle (new CCPoint (1024, 768), typeof (ExpandingParticle), 15 /*Rate*/, 0.01f, null);
			}
			DHObject bbq = view.RoomView.Target.FindObjectByName (Localization.ReadResourceString (19198));
			if (bbq.Bool ("on")) {
				smoke.Start ();
			}
		}
		
		public static void Bbqinit (ObjectView view)
		{
			ParticleEmitter emitter = null;
			// Keeps the last ParticleEmitter among the subviews, so repeated init calls reuse it
			// instead of stacking new emitters.
			foreach (CCNode node in view.GetSubviews ()) {
				if (node is ParticleEmitter) {
					emitter = (node as ParticleEmitter);
				}
			}
			if ((object)emitter == null) {
				emitter = new ParticleEmitter (CGRect.Make (0, 0, view.Object.Width, view.Object.Height));
				view.AddSubview (emitter);
				// Streaks start at the horizontal center, 40 units up, at rate 12 with the
				// "orange" argument.
				emitter.StartAtParticle (new CCPoint (view.Object.Width / 2, 40), typeof (StreakParticle), 12 /*Rate*/, 12, "orange");
			}
			if (view.Object.Bool ("on")) {
				emitter.Start ();
			} else {
				emitter.Stop ();
			}
		}
		
		public static void Bbq (ObjectView bbq)
		{
			ParticleEmitter burn = null;
			ParticleEmitter smoke = null;
			ObjectView bbqsmoke = bbq.RoomView.FindObjectViewByName ("bbqsmoke");
			foreach (CCNode node in bbqsmoke.GetSubviews ()) {
				if (node is ParticleEmitter) {
					smoke = (node as ParticleEmitter);
				}
			}
			foreach (CCNode node in bbq.GetSubviews ()) {
				if (node is ParticleEmitter) {
					burn = (node as ParticleEmitter);
				}
			}
			// The flame emitter's stopped state decides the toggle; the smoke emitter under
			// "bbqsmoke" and the "on" bool follow it.
			if (burn.Stopped ()) {
				bbq.Object.BoolValue ("on", true);
				burn.Start ();
				smoke.Start ();
			} else {
				burn.Stop ();
				smoke.Stop ();
				bbq.Object.BoolValue ("on", false);
			}
		}
	}
}
