/*
 * Handlers that update room object views from their object's named values: they toggle a light,
 * start or stop particle emitters, redraw a cup's fill and pour into cups under a pouring view.
 * The emitter handlers reuse the last ParticleEmitter found among the view's subviews and create
 * one only when none exists. Ic_slurpee expects an emitter to be attached already, as
 * Ic_slurpee_init does.
 */
using CocosSharp;
using PolygonRendering;
using Effects.Rain2;

namespace BriroVia
{
	partial class Animations
	{
		public static void Lamp(ObjectView objectView)
		{
			var light = objectView.RoomView.FindObjectViewByName ("light");

			// The flag is flipped first, so the state chosen below follows the new value.
			light.Object.BoolValue ("on", !light.Object.Bool ("on"));
			if (light.Object.Bool ("on")) {
				light.Object.State = "shining";
			} else {
				light.Object.State = "";
			}
			light.UpdateImage ();
		}

		public static void Fishfood(ObjectView view)
		{
			ParticleEmitter emitter = null;
			foreach (var child in view.GetSubviews ()) {
				if (child is ParticleEmitter) {
					emitter = child as ParticleEmitter;
				}
			}
			if (emitter == null) {
				emitter = new ParticleEmitter (view.GetContentBounds ());
				view.AddSubview (emitter);
				emitter.StartAtParticle (new CCPoint (10, 10), typeof(ParticleView), 5, 5, null);
			}
			view.Object.BoolValue ("on", false);
		}

		public static void Ic_slurpee_cup(ObjectView view)
		{
			float h = view.Object.Value ("v");
			// A zero level leaves any existing fill polygon unchanged.
			if (h == 0) {
				return;
			}
			PolygonOutline fill = null;
			foreach (var child in view.Children) {
				if (child is PolygonOutline) {
					fill = child as PolygonOutline;
				}
			}
			if (fill == null) {
				fill = new PolygonOutline (view.GetContentBounds ());
				view.AttachContentNode (fill);
			}
			// k is the level as a fraction of 110; for v = 55, k = 0.5, so the top edge sits at y
			// = 0 and runs from x = -9 to x = 10, a shape that widens as it rises.
			float k = h / 110;
			CCPoint[] points = { new CCPoint (-6, -18), new CCPoint (8, -18), 
				new CCPoint (8 + 4*k, -18 + 36*k), new CCPoint (-6 - 6*k, -18 + 36*k) };
			fill.SetPoints (points);
			// Each colour channel is inverted from the stored r, g, b values.
			fill.SetColor ( new CCColor4F 
				(1 - view.Object.Value ("r"), 1 - view.Object.Value ("g"), 1 - view.Object.Value ("b"), 0.9f) );
		}

		public static void Ic_slurpee(ObjectView view)
		{
			ParticleEmitter emitter = null;
			foreach (var child in view.GetSubviews ()) {
				if (child is ParticleEmitter) {
					emitter = child as ParticleEmitter;
				}
			}

			if(emitter.Stopped()) {
				view.Object.BoolValue ("on", true);
				emitter.Start ();
			} else {
				emitter.Stop ();
				view.Object.BoolValue ("on", false);
			}
		}

		public static void Ic_slurpee_init(ObjectView view)
		{
			ParticleEmitter emitter = null;
			foreach (var child in view.GetSubviews ()) {
				if (child is ParticleEmitter) {
					emitter = child as ParticleEmitter;
				}
			}

			if (emitter == null) {
				// The emitter covers the part of the bounds from Height / 2 upward in y, and
				// particles start at the horizontal centre.
				emitter = new ParticleEmitter (CGRect.Make (0, view.Object.Height / 2, view.Object.Width, view.Object.Height / 2));
				view.AddSubview (emitter);
				emitter.StartAtParticle (new CCPoint (view.Object.Width / 2, 0), typeof(RainDrop),
					10, 1, "bubble2");
			}

			// The emitter is set to match the stored "on" flag.
			if (view.Object.Bool ("on")) {
				emitter.Start ();
			} else {
				emitter.Stop ();
			}
		}

		public static void Ic_slurpee_fill(ObjectView shower)
		{
			if (!shower.Object.Bool ("on")) {
				return;
			}
			foreach (var view in shower.RoomView.GetSubviews ()) {
				if (shower == view) {
					continue;
				}
				// This cast expects every room subview to be an ObjectView.
				ObjectView v = (ObjectView) view;
				if (!v.Object.Movable) {
					continue;
				}
				if (!v.Object.IsType ("cup")) {
					continue;
				}
				// The cup's frame is converted into the pouring view's parent space so that both
				// rectangles are compared in the same coordinates.
				if (!CGRect.IntersectsRect (shower.FindParentView ().ConvertRect (v.GetFrameRect (), v.FindParentView ()), shower.GetFrameRect ())) {
					continue;
				}
				Ic_slurpee_fillFrom (v, shower);
			}
		}
	}
}
