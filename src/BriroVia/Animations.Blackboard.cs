/*
 * Drives per-object animation callbacks for room props: drifting smoke puffs, a blackboard and an
 * oscilloscope drawn on RenderCanvas textures, background music choice, a sink's water particles
 * and a tilted globe. Each init method builds child views once and stores lasting state on the
 * view's DHObject, so the matching update or tap method can find it again. Board and oscilloscope
 * updates expect the sprite added by their init to be subview 0. Sink expects Sinkinit to have
 * added its particle emitter.
 */
using CocosSharp;
using System;
using AppUtilities;
using App.Rendering;
using App.Sync;
using App.Particles.Rain;
using Gameplay;
using Nb4W4rDicAHvwKk6dq7;
using Storage;
using Effects2;

namespace BriroVia
{
    partial class Animations
    {
        /// <summary>
        /// Returns null when the subject has no RoomView. Otherwise it places an emitter 50 left
        /// and 60 above the subject's position in room coordinates, one elevation step below it. It
        /// gives the emitter a random drift, which Smoke applies on each frame.
        /// </summary>
        public static DHObject CreateSmokePuff(ObjectView subject)
        {
			if (subject.RoomView != null)
			{
				PropertyBag properties = new PropertyBag();
				ExtensionMethods.MyExtensions.SetObjectForKey(properties, "Railway.ParticleEmitter", "Klass");
				ExtensionMethods.MyExtensions.SetObjectForKey(properties, RedK47D6Q0EhlUjlpLq.ReadResourceString(14276), RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
				ExtensionMethods.MyExtensions.SetObjectForKey(properties, "Railway.ParticleEmitter", RedK47D6Q0EhlUjlpLq.ReadResourceString(11436));
				ExtensionMethods.MyExtensions.SetValueForKey(properties, Conversion.ObjectItem.ToDoubleObject(subject.RoomView.ConvertPointFrom(subject.GetLogicalPosition(), subject.FindParentView()).X - 50f), RedK47D6Q0EhlUjlpLq.ReadResourceString(5290));
				ExtensionMethods.MyExtensions.SetValueForKey(properties, Conversion.ObjectItem.ToDoubleObject(subject.RoomView.ConvertPointFrom(subject.GetLogicalPosition(), subject.FindParentView()).Y - 60f), RedK47D6Q0EhlUjlpLq.ReadResourceString(5296));
				ExtensionMethods.MyExtensions.SetValueForKey(properties, Conversion.ObjectItem.ToDoubleObject(subject.Object.SurfaceElevation - 1f), RedK47D6Q0EhlUjlpLq.ReadResourceString(5174));
				ExtensionMethods.MyExtensions.SetValueForKey(properties, Conversion.ObjectItem.ToDoubleObject(0.3), "angle");
				DHObject emitter = new DHObject(properties, subject.Object.Room);
				subject.Object.Room.AddObject(emitter);
				// Each axis draws its own random value. For example, 37 gives (7 - 5) / 10 = 0.2
				// for x, and 7 / -10 - 0.5 = -1.2 for y.
				emitter.Vector_x = (AppHelper.NextRandomValue() % 10 - 5f) / 10f;
				emitter.Vector_y = AppHelper.NextRandomValue() % 10 / -10f - 0.5f;
				// The emitter's view only exists after this refresh, so the lookup below depends
				// on it.
				subject.RoomView.UpdateObjectViews();
				subject.RoomView.FindObjectViewByObject(emitter).SetNormalizedOpacity(0.35f);
				return emitter;
			}
			return null;
        }

        /// <summary>
        /// Runs once per frame for each puff. The puff grows, spins, fades and drifts until its
        /// opacity drops below 0.001.
        /// </summary>
        public static void Smoke(ObjectView smoke)
        {
			DHObject emitter = smoke.Object;
			bool fast = smoke.Object.BoolValue("fast");
			if (smoke.GetNormalizedOpacity() < 0.001)
			{
				smoke.Destroy();
			}
			// Caps opacity at 0.6, and at 0.1 for puffs flagged "fast", before this frame's fade
			// is taken off.
			if (smoke.GetNormalizedOpacity() > 0.6)
			{
				smoke.SetNormalizedOpacity(0.6f);
			}
			if (smoke.GetNormalizedOpacity() > 0.1 && fast)
			{
				smoke.SetNormalizedOpacity(0.1f);
			}
			smoke.SetUniformBaseScale(smoke.GetBaseScaleX() + (fast ? 0.01f : 0.02f));
			// The rotation step grows with frame time: a 1/60 s frame adds about 1.67 degrees.
			smoke.SetRotationAngle(smoke.GetRotationAngle() + (float)(Timing.GameClock.GetDeltaTime() / 0.01));
			ObjectView objectView = smoke;
			float num = smoke.GetNormalizedOpacity();
			float num2;
			if (fast)
			{
				num2 = 0.001f;
			}
			else
			{
				num2 = 0.003f;
			}
			// Fades 0.001 per frame for fast puffs and 0.003 otherwise. A slow puff starting at
			// 0.35 is gone after about 117 frames.
			objectView.SetNormalizedOpacity(num - num2);
			emitter.Center = new CocosSharp.CCPoint(emitter.Center.X + emitter.Vector_x, emitter.Center.Y + emitter.Vector_y);
			// Draw order follows elevation. For example, an elevation of 2.5 gives index 500.
			smoke.Presenter.Index = (int)(emitter.SurfaceElevation * 200f);
			smoke.SetLogicalPosition(emitter.Center);
        }

        /// <summary>
        /// Plays effects board_1 to board_3. It then shows the object's stored canvas, creating one
        /// at the object's size on first use, through a flipped half-scale sprite.
        /// </summary>
        public static void Blackboard_init(ObjectView board)
        {
			for (int i = 1; i < 4; i++)
			{
				string hex = "board_" + i;
				board.RoomView.GetOrCreateEffect(hex, false).Play();
			}
			// The canvas is kept on the DHObject so its drawing survives re-creation of the view.
			RenderCanvas canvas = (RenderCanvas)board.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312)).ToObject();
			if (canvas == null)
			{
				canvas = new RenderCanvas((int)board.Object.Width, (int)board.Object.Height);
				board.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312), canvas);
			}
			ViewSprite sprite = new ViewSprite(board.GetContentBounds());
			board.AddSubview(sprite);
			sprite.ScaleY = -1f;
			sprite.Presenter.SetContent(canvas.CaptureTexture());
			board.AnchorPoint = board.AnchorPoint;
			sprite.ScaleY = -0.5f;
			sprite.ScaleX = 0.5f;
			sprite.Presenter.Sprite.BlendFunc = new CocosSharp.CCBlendFunc(1, 769);
        }
        public static void Board_update(ObjectView board) { }
        
        /// <summary>
        /// Uploads a new texture only when the canvas reports changed pixels, so an idle board
        /// costs no texture capture.
        /// </summary>
        public static void MPC_board_update(ObjectView board)
        {
			RenderCanvas board2 = (RenderCanvas)board.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312)).ToObject();
			if (!board2.IsPixelsDirty())
			{
				return;
			}
			board.GetSubviews()[0].Presenter.SetContent(board2.CaptureTexture());
        }

        /// <summary>
        /// Builds the oscilloscope's 250 by 200 canvas once and marks it with SetSaveEnabled(true).
        /// It shows the canvas through a small, tilted, half-transparent sprite.
        /// </summary>
        public static void Init_oscilloscope(ObjectView view)
        {
			RenderCanvas oscilloscope = (RenderCanvas)view.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312)).ToObject();
			if (oscilloscope == null)
			{
				oscilloscope = new RenderCanvas(250, 200);
				oscilloscope.SetSaveEnabled(true);
				view.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312), oscilloscope);
			}
			ViewSprite current = new ViewSprite(CGRect.Make(0f, 0f, 250f, 200f));
			view.AddSubview(current);
			current.SetUniformBaseScale(0.13f);
			current.SetLogicalPosition(new CocosSharp.CCPoint(43f, 37f));
			current.SetRotationAngle(5f);
			current.SetNormalizedOpacity(0.5f);
			view.AnchorPoint = view.AnchorPoint;
			current.Presenter.Sprite.BlendFunc = new CocosSharp.CCBlendFunc(1, 769);
        }

        public static void MPC_oscilloscope(ObjectView view)
		{
			Oscilloscope(view);
		}

        /// <summary>
        /// Redraws one call in four. The counter is reset to 3 on a redraw, counts down 3, 2, 1, 0
        /// on the next calls, and the next redraw happens when it reaches 0.
        /// </summary>
        public static void Oscilloscope(ObjectView view)
        {
			int num = (int)view.Object.NumberValue("Oscilloscope_refreshCounter");
			if (num <= 0)
			{
				view.Object.NumberValue("Oscilloscope_refreshCounter", 3.0);
				DeviceEnvironment oscilloscope = DeviceEnvironment.GetInstance();
				oscilloscope.ListenMicrophone();
				int num4 = 1;
				RenderCanvas canvas = (RenderCanvas)view.Object.ObjectValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14312));
				canvas.ClearCanvas();
				CCPoint cCPoint = new CCPoint(0f, 0f);
				// The trace starts at mid-height (y = 100). The first segment therefore joins that
				// point to the first sample.
				CCPoint cCPoint2 = new CCPoint(0f, 100f);
				int phase = 0;
				if (view.SoundPlaying)
				{
					// While sound plays, a phase of 0 to 24 taken from the current milliseconds
					// shifts the sine wave, so it appears to scroll.
					phase = (int)(DateTime.UtcNow.Millisecond * 0.025);
				}
				// Random gain from 0 to 1.98. It only scales the noise used when there is no
				// microphone buffer.
				double num3 = AppHelper.NextRandomValue() % 100 / 50.0;
				// Draws 100 segments, with x running from 0 to 247.5 across the 250-pixel canvas.
				for (int i = 0; i < 100; i += num4)
				{
					float num2;
					if (view.SoundPlaying)
					{
						num2 = (float)Math.Sin((double)i / 2.0 + phase);
						cCPoint = cCPoint2;
						cCPoint2 = new CCPoint((float)i * 2.5f, num2 * 30f + 100f);
					}
					else
					{
						if (oscilloscope.SampleBuffer != null)
						{
							// Takes samples at evenly spaced points of a buffer whose size is
							// taken as ViewportHeight times ViewportWidth.
							num2 = oscilloscope.SampleBuffer[i * oscilloscope.ViewportHeight * oscilloscope.ViewportWidth / 100];
						}
						else
						{
							// Noise ranges from -0.05 to 0.049 before the gain. For example, 80
							// gives (0.08 - 0.05) * num3.
							num2 = (float)((AppHelper.NextRandomValue() % 100 / 1000.0 - 0.05) * num3);
						}
						// Above a volume of 0.1, samples are divided by ten times the volume,
						// which keeps loud input from overflowing the display.
						if (oscilloscope.Volume > 0.1)
						{
							num2 = num2 / oscilloscope.Volume / 10f;
						}
						cCPoint = cCPoint2;
						cCPoint2 = new CCPoint((float)i * 2.5f, num2 * 200f + 100f);
					}
					canvas.DrawLine(cCPoint.X, cCPoint.Y, cCPoint2.X, cCPoint2.Y);
				}
				view.GetSubviews()[0].Presenter.SetContent(canvas.CaptureTexture());
			}
			else
			{
				view.Object.NumberValue("Oscilloscope_refreshCounter", (double)(num - 1));
			}
        }

        /// <summary>
        /// When the station flag is set, copies the station's "Bg music" onto the Pizzeria object
        /// and loads that entry. Otherwise it clears the parent layer's current entry.
        /// </summary>
        public static void Housemusic(ObjectView v)
        {
            DHObject station = DeviceEnvironment.GetCachedObject2("Station");
            if (station.BoolValue("Use station background"))
            {
                DHObject pizzeria = DeviceEnvironment.GetCachedObject2("Pizzeria");
                Animations.Ps_stores_background(station.StringValue("Bg music"), pizzeria, (HomeLayer)v.RoomView.FindParentView());
            }
            else
            {
                ((HomeLayer)v.RoomView.FindParentView()).ClearCurrentEntry();
            }
        }

        /// <summary>
        /// Stores the music name on the object before fetching the cached entry, so the object
        /// remembers the choice.
        /// </summary>
        public static void Ps_stores_background(string bg, DHObject obj, HomeLayer stage)
        {
			obj.StringValue("Bg music", bg);
			stage.GetEntryCached(bg, true);
        }

        public static void Roomsound(ObjectView v)
        {
			// Does nothing if no Pizzeria object is cached.
			DHObject dHObject = DeviceEnvironment.GetCachedObject2("Pizzeria");
			if (dHObject != null)
			{
				Animations.Ps_stores_background(v.Object.StringValue(RedK47D6Q0EhlUjlpLq.ReadResourceString(14414)), dHObject, (HomeLayer)v.RoomView.FindParentView());
			}
		}

        /// <summary>
        /// Takes the last ParticleEmitter child, or creates a rain emitter the height of the
        /// object. It then starts or stops the emitter to match the stored "water" flag, so the
        /// running state lasts across view rebuilds.
        /// </summary>
        public static void Sinkinit(ObjectView view)
        {
			ParticleEmitter particleEmitter = null;
			ObjectView objectView = view;
			foreach (CCNode cCNode in objectView.GetSubviews())
			{
				CCNode cCNode2 = cCNode;
				if (cCNode2 is ParticleEmitter)
				{
					particleEmitter = (ParticleEmitter)cCNode2;
				}
			}
			if (particleEmitter == null)
			{
				particleEmitter = new ParticleEmitter(CGRect.Make(26f, 23f, 50f, view.Object.Height));
				objectView.AddSubview(particleEmitter);
				particleEmitter.StartAtParticle(new CCPoint(10f, 10f), typeof(RainView), 10, 1f, RedK47D6Q0EhlUjlpLq.ReadResourceString(14436));
			}
			if (objectView.Object.BoolValue("water"))
			{
				particleEmitter.Start();
			}
			else
			{
				particleEmitter.Stop();
			}
        }

        /// <summary>
        /// Tap handler. It turns the water on or off and keeps "water" in step so that Sinkinit
        /// restores the same state. It does nothing if no emitter exists yet.
        /// </summary>
        public static void Sink(ObjectView view)
        {
			ParticleEmitter particleEmitter = null;
			ObjectView objectView = view;
			foreach (CCNode cCNode in objectView.GetSubviews())
			{
				CCNode cCNode2 = cCNode;
				if (cCNode2 is ParticleEmitter)
				{
					particleEmitter = (ParticleEmitter)cCNode2;
				}
			}
			if (particleEmitter != null)
			{
				if (particleEmitter.Stopped())
				{
					objectView.Object.BoolValue("water", true);
					particleEmitter.Start();
					// Fetches or creates the "pump" effect only when the water turns on.
					view.RoomView.GetOrCreateEffect("pump", false);
				}
				else
				{
					particleEmitter.Stop();
					objectView.Object.BoolValue("water", false);
				}
			}
        }

        /// <summary>
        /// Moves the room's "globe" view into a new container, offset by half its width and height.
        /// It keeps a reference to it as "globe sprite", resets "globe rot" to 0 and tilts the
        /// container -20 degrees.
        /// </summary>
        public static void Globe_init(ObjectView objectView)
        {
			DHObject p_DHObject = objectView.Object;
			ViewSprite ex_Node = new ViewSprite(objectView.GetContentBounds());
			objectView.AddSubview(ex_Node);
			ObjectView globe = objectView.RoomView.FindObjectViewByName("globe");
			globe.SetLogicalPosition(new CocosSharp.CCPoint(-globe.Object.Width / 2f, globe.Object.Height / 2f));
			ex_Node.AddSubview(globe);
			p_DHObject.TempObject("globe sprite", globe);
			p_DHObject.ValueValue("globe rot", 0.0);
			ex_Node.SetRotationAngle(-20f);
        }
    }
}
