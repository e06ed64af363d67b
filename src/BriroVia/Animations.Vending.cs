/*
 * Scripted room animations for a printer, its blinking light, a vending machine and coffee
 * vending. Most routines keep their progress on the view's object through a "grace" flag and
 * values such as "scale", and link views through temp-object slots like "put_product",
 * "custom_scale" and "vremove_display". The init routines must run before the per-frame routines
 * that read those slots. Timed motion goes through ViewSprite.RunAnimationCore, with helper
 * objects carrying the step and completion callbacks.
 */
using CocosSharp;
using AppUtilities;
using Effects2;
using ExtensionMethods;
using App.Particles.RainStart;


namespace BriroVia {
	partial class Animations {

		/// <summary>
		/// Custom animation for the Printer
		/// </summary>

		public static void Printer(ObjectView view) {
			var revealer = new ObjectRevealer();
			revealer.StateView = view.RoomView.FindObjectViewByName("Printer");
			// The sound acts as a busy flag, so a second trigger while the printer is still
			// playing does nothing.
			if (revealer.StateView.SoundPlaying) {
				return;
			}
			revealer.StateView.PlaySound();

			// Takes the first object on "Printer" and works on a copy, so the original object is
			// not moved.
			DHObject printerObject = (DHObject) ((Collections2.ObjectList)view.Object.GetObjectsOn( "Printer"))[0];

			revealer.Target = printerObject.Copy();
			revealer.View = new ObjectView(revealer.Target);
			revealer.View.SetIsHidden(true);
			view.AddSubview(revealer.View);
			revealer.View.SetLogicalPosition(new CCPoint(15, 40));
			view.Hold(revealer.View, "yposition");
			// Center is set twice: first to place the hidden view before its image is updated,
			// then to the value Target carries into the animation callbacks.
			revealer.Target.Center = new CCPoint(20, 30);
			revealer.View.SetLogicalPosition(revealer.Target.Center);
			revealer.Target.Position_state = "default";
			revealer.View.UpdateImage();
			revealer.Target.Center = new CCPoint(5, -9);
			revealer.View.SetTouchEnabled(false);
			revealer.View.SetIsHidden(false);

			// Both animations use the same 3.4 and 3 arguments: one moves and shows the copy, the
			// other snaps it into place and resets the printer view.
			ViewSprite.RunAnimationCore(3.4, 3, Easing.EaseType.EaseInOut, revealer.MoveToTarget, revealer.ShowView);
			ViewSprite.RunAnimationCore(3.4, 3, Easing.EaseType.EaseInOut, revealer.SnapToTarget, revealer.ResetStateView);
		}

		/// <summary>
		/// Custom animation for the Printer Light
		/// </summary>

		public static void Printer_light(ObjectView printer) {
			// The state is cleared on every call, so the light shows its default image whenever no
			// sound is playing.
			printer.Object.State = "";

			if (printer.SoundPlaying) {
				// This is a mechanism for controlling the printer light
				var ssec = System.DateTime.UtcNow;
					// x counts tenths of a second, and x % 10 is the tenth within the current
					// second. At 12.37 s, x is 123 and the remainder 3 keeps the default image. At
					// 12.8 s, the remainder 8 turns it "red", so the light is red for four tenths
					// of each second.
					int x = (int) ((ssec.Second + (ssec.Millisecond /1000.0f) ) *10);
				if (x % 10 <= 5) {
					printer.UpdateImage();
				    return;
			    }
				printer.Object.State = "red";
			}
			printer.UpdateImage();

		}
		/// <summary>
		/// Custom animation for the Vending machine
		/// </summary>
		public static void Vend(ObjectView view) {
			// "grace" on either the machine or the product means a vend is already running, so the
			// call does nothing.
			if (view.Object.Bool("grace")) {
				return;
			}
			var product = view.Object.TempObject("put_product") as ObjectView;
			if (product == null) {
				return;
			}
			if (product.Object.Bool("grace")) {
				return;
			}
			view.RoomView.GetOrCreateEffect("put_product_dot", false);
			// Resets the counter that Vend_anim raises by 0.05 on each call.
			view.Object.ValueValue("scale", 1.1);
			product.Object.BoolValue("grace", true);
			view.Object.BoolValue("grace", true);
		}
		public static void Vend_init(ObjectView view) {
			// Every subview is shrunk to 0.8, but the "custom_scale" slot is overwritten each
			// time, so only the last subview is the one Vend_anim later shakes.
			foreach (ObjectView viewx  in view.GetSubviews()) {
				view.Object.TempObject("custom_scale", viewx);
				viewx.SetUniformBaseScale(0.8f);
			}
			view.Object.ValueValue("scale", 1.1);
			view.Object.BoolValue("grace", true);
			// Runs one step with grace set, so "scale" moves from 1.1 to 1.15 and the subview gets
			// one nudge before grace is cleared.
			Vend_anim(view);
			view.Object.BoolValue("grace", false);

			ObjectView pdot = view.RoomView.FindObjectViewByName("put_product_dot");
			view.Object.TempObject("put_product", pdot);
			pdot.Object.BoolValue("grace", false);

		}

		/// <summary>
		/// Custom animation for the Vending machine anim
		/// </summary>
		public static void Vend_anim(ObjectView view) {
			var flagSetter = new RoomFlagSetter();
			flagSetter.View = view;
			// Each call is one frame step and does nothing unless Vend has set grace.
			if (!view.Object.Bool("grace")) {
				return;
			}
			float value = view.Object.Value("scale");
			var scaled = view.Object.TempObject("custom_scale") as ObjectView;
			if (scaled == null) {
				return;
			}
			scaled.SetUniformBaseScale(scaled.GetBaseScaleX() + 0.0006f);
			// Adds a small random tilt on each step while the subview grows by 0.0006.
			scaled.SetRotationAngle(AppHelper.NextRandomValue() % 4 - 2f);
			value += 0.05f;
			view.Object.ValueValue("scale", value);
			// From 1.1 in steps of 0.05, about 124 calls pass before the value exceeds this limit
			// and the product is released.
			if (value <= 7.2831853071795862) {
				return;
			}

			var positioner = new ObjectPositioner();
			ObjectView minus_ = view.Object.TempObject("put_product") as ObjectView;
			minus_.Object.BoolValue("grace", false);
			view.Object.ValueValue("scale", 1.1);
			// Grace is still set here, so this recursive call does one more step (1.1 to 1.15) and
			// returns before grace is cleared.
			Vend_anim(view);
			view.Object.BoolValue("grace", false);

			scaled.SetUniformBaseScale(scaled.Object.Value("custom_scale"));
			positioner.Target = scaled.Object.Copy();
			positioner.View = new ObjectView(positioner.Target);

			ObjectView put_product = view.RoomView.FindObjectViewByName("put_product_dot");
			put_product.AddSubview(positioner.View);
			// Converts the scaled view's position into the dot's coordinates, so the copy starts
			// where the item appeared.
			positioner.View.SetLogicalPosition(put_product.ConvertPointFrom(scaled.GetLogicalPosition(), scaled.GetParentView()));
			put_product.Object.HoldOn(positioner.Target, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24066));
			positioner.View.UpdateImage();
			// Adds a random offset of up to 10 to both coordinates, which scatters where the
			// dropped product comes to rest.
			positioner.Target.Center = new CCPoint(positioner.View.GetLogicalPosition().X + AppHelper.NextRandomValue() % 10,
				put_product.Object.Height - positioner.Target.Width / 2f + AppHelper.NextRandomValue() % 10 - 8f);

			// Duration is the vertical distance divided by 600, giving a constant speed, and the
			// room flag is set when the move ends.
			ViewSprite.RunAnimationCore((positioner.Target.Center.Y - positioner.View.GetLogicalPosition().Y) / 600d, 0, Easing.EaseType.Linear, positioner.MoveAndRaise, flagSetter.SetRoomFlag);
		}





		/// <summary>
		/// Custom animation for the coffee vending stream
		/// </summary>
		public static void Coffee_vend_stream(ObjectView view) {
			ParticleEmitter pe;
			DHObject tipDHO;


			if (view.GetSubviews().Count == 0) {

				return;
			}

			var vind = view.Object.TempObject("vremove_display") as ObjectView;
			// Finds the cup display once from "vremove_fill" and caches it, so later frames skip
			// the name lookup.
			if ((object) vind == null) {
				vind = view.RoomView.FindObjectViewByName("ice_maker_full_cup" + view.Object.String("vremove_fill"));
				view.Object.TempObject("vremove_display", vind);
			}

			pe = view.GetSubviews()[0] as ParticleEmitter;

			tipDHO = vind.Object.GetObjectOn("pos");
			if (tipDHO != null && tipDHO.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24194))) {
				tipDHO = tipDHO.GetObjectOn(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24210));
			}

			// With no tip object, the emitter falls back to a 40-high strip centred at height 20.
			if (tipDHO == null) {
				pe.SetContentBounds(CGRect.Make(0, 0, view.Object.Width, 40));
				pe.SetLogicalPosition(new CCPoint(view.Object.Width / 2.0f, 20));
				return;
			}

			// Defaults are 13/15, "small" gives 12/15 and "large" gives 26/5. For example, a large
			// tip under a "0" title ends with height 22, centred at 11 + 5 = 16.
			int height = 13;

			int inc = 15;

			if (tipDHO.IsType("small")) {

				height = 12;

				inc = 15;

			} else if (tipDHO.IsType("large")) {

				height = 26;

				inc = 5;
			}

			if (tipDHO.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(24274))) {
				view.Presenter.Index = 200;
				height = 43;
				inc = 0;
			} else {
				// The cast truncates SurfaceElevation before the multiply, so the draw index moves
				// in steps of 200.
				view.Presenter.Index = (int) view.Object.SurfaceElevation * 200;
			}

			if (!pe.Stopped() && pe.Max_particles > 1) {
				// Fill progress advances only while the emitter is active with more than one
				// particle.
				Ic_slurpee_fillFrom(vind.FindObjectView(tipDHO), view);
			}

			if (view.RoomView.Target.GetTitle().IsEqualToString("0")) {

				height = height - 4;
			}

			pe.SetContentBounds(CGRect.Make(0, 0, view.Object.Width, height));
			pe.SetLogicalPosition(new CCPoint(view.Object.Width / 2.0f, height / 2.0f + inc));

			if (!view.Object.Bool("grace")) {
				return;
			}
			tipDHO.State = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(17170);
		}

		/// <summary>
		/// Custom animation for every foodprep centered around coffee
		/// </summary>

		public static void Coffee_vend_foodprep_init(ObjectView view) {
		    ParticleEmitter pe = null;
			//steam
			if (pe == null) {
				pe = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, 50));
				view.AddSubview(pe);

			}
			pe.StartAtParticle(new CCPoint(view.Object.Width / 2.0f - 5, 4), typeof(RainStartView), 10, 1, null);
			pe.Presenter.Index = 82000;

			ObjectView modf = view.RoomView.FindObjectViewByName("foodprep_" + view.Object.String("vremove_fill"));
			modf.Object.Bool("grace", false);
		}
		public static void Vend_coffee_foodprep(ObjectView view) {
			var state = new CoffeeFoodprepState();
			state.View = view.RoomView.FindObjectViewByName("foodprep_" + view.Object.String("vremove_fill"));
			if (state.View.Object.Bool("grace")) {
				return;
			}
			state.View.Object.BoolValue("grace", true);

			state.Emitter = null;
			// If several emitters are present, the last one wins.
			foreach (ViewSprite x in state.View.GetSubviews()) {
				if (x is ParticleEmitter) {
					state.Emitter = (ParticleEmitter) x;
				}
			}
			// Caps the emitter and halves its width before the 1.4 s linear animation widens it
			// and then starts the smoke puff.
			state.Emitter.Max_particles = 10;
			view.PlaySound();
			state.Emitter.ScaleX = 0.5f;
			ViewSprite.RunAnimationCore(1.4, 0, Easing.EaseType.Linear, state.SetEmitterScaleLarge, state.StartSmokePuff);
		}


	public static void Coffee_vend_init(ObjectView view) {
		view.SetUsesRenderTexture(true);
		// The first object on "box" is hidden, leaving the steam emitter below as what shows at
		// the cup position.
		DHObject cup_ = (DHObject) ((Collections2.ObjectList)view.Object.GetObjectsOn("box"))[0] ;
			var vx = view.FindObjectView(cup_);
			vx.SetIsHidden(true);
			 ParticleEmitter pe;

				pe = new ParticleEmitter(CGRect.Make(0, -5, view.Object.Width, 26));

				view.AddSubview(pe);
				pe.StartAtParticle(new CCPoint(view.Object.Width / 2.0f - 5, 0), typeof(RainStartView), 10, 1, null);

            pe.SetUniformBaseScale(0.5f);
			pe.Presenter.Index = 200;
	}
}
}
