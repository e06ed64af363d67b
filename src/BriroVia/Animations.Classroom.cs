/*
 * Runs per-frame behaviour for classroom objects: a globe that scrolls and slows down, an opacity
 * level set from two objects' heights, stacked blinds, and particle emitters for a tank, a shower
 * and a drip. The globe's position and speed are stored as named values on its object. Globe
 * decays and saves them each frame, and MPC_globe re-applies the stored position. Both start a
 * background sound if none is playing and set its volume from the speed. Init_blinds reparents a
 * named child under the blinds and adds eleven copies, which Blinds then spaces out. The particle
 * setups check for an existing subview or emitter before creating one.
 */
using System;
using System.Linq;
using App.Sync;
using Audio;
using BouncingParticles;
using CocosSharp;
using Effects.Burst;
using Effects.Rain;
using Effects.Snow;
using ExtensionMethods;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class Animations
	{
		public static void MPC_globe(ObjectView objectView)
		{
			// Globe_init builds the subviews first when fewer than three exist.
			if (objectView.GetSubviews().Count < 3)
				Globe_init(objectView);
			DHObject globeObject = objectView.Object;
			ObjectView globeView = (ObjectView)globeObject.TempObject(StringTable.ReadResourceString(14508));
			float x = globeObject.Value(StringTable.ReadResourceString(14526));
			float xspeed = globeObject.Value(StringTable.ReadResourceString(14542));
			// Wraps x into one third of the globe object's width: width 300 gives a period of 100,
			// so x 250 becomes 50. C# % keeps the sign, so a negative x stays negative.
			x %= globeView.Object.Width / 3f;
			globeView.SetLogicalPosition(new CCPoint(x, globeView.GetLogicalPosition().Y));

			//Add background sound if not present
			SoundEffect2 sound = objectView.BackgroundSound;
			if (sound == null)
				sound = objectView.PlayBackgroundSound(StringTable.ReadResourceString(14562));
			// Volume follows absolute speed: speed -5 gives volume 0.5.
			sound.SetVolume((float)Math.Abs(xspeed) / 10f);
		}

		public static void Globe(ObjectView objectView)
		{
			// Divides delta time by 0.02, so elapsed time counts 20 ms steps: a 40 ms frame gives
			// 2.
			var elapsedSeconds = Timing.GameClock.GetDeltaTime() / 0.02;
			DHObject globeObject = objectView.Object;
			ObjectView globeView = (ObjectView)globeObject.TempObject(StringTable.ReadResourceString(14508));
			float oldposition = globeObject.Value(StringTable.ReadResourceString(14526));
			float xspeed = globeObject.Value(StringTable.ReadResourceString(14542));
			// Speed decays by 5% per 20 ms step whatever the frame rate: two steps multiply it by
			// about 0.9025.
			xspeed *= (float)Math.Pow(0.95, elapsedSeconds);

			// Speeds under 0.01 in magnitude get special handling. If a sound exists, it is muted
			// and the method returns without saving speed or position. With no sound, speed
			// becomes 0 and the update continues.
			if (xspeed > -0.01 && xspeed < 0.01)
			{
				SoundEffect2 currentSound = objectView.BackgroundSound;
				if (currentSound != null)
				{
					currentSound.SetVolume(0f);
					return;
				}
				xspeed = 0f;
			}

			// Speed is saved so the next frame decays from this value.
			globeObject.ValueValue(StringTable.ReadResourceString(14542), (double)xspeed);
			oldposition += xspeed;
			oldposition %= globeView.Object.Width / 3f;
			globeView.SetLogicalPosition(new CCPoint(oldposition, globeView.GetLogicalPosition().Y));
			globeObject.ValueValue(StringTable.ReadResourceString(14526), (double)oldposition);

			SoundEffect2 sound = objectView.BackgroundSound;
			if (sound == null)
				sound = objectView.PlayBackgroundSound(StringTable.ReadResourceString(14562));
			sound.SetVolume((float)Math.Abs(xspeed) / 10f);
		}

		public static void MPC_classroom_darkness(ObjectView objectView)
		{
			Do_light_source(objectView);
		}
		public static void Classroom_darkness(ObjectView view)
		{
			int bottommargin = 20;
			float value;

			ObjectView closestTable = view.RoomView.FindObjectViewByName(StringTable.ReadResourceString(14584));
			if (closestTable == null)
				return;
			ObjectView pacifierRect = view.RoomView.FindObjectViewByName(StringTable.ReadResourceString(14612));
			if (pacifierRect == null)
				return;
			// Each object's Y, less the 20 margin, is divided by its parent's content height less
			// 20, giving 0 at the margin and 1 at the top. The two fractions are averaged, so 0.2
			// and 0.6 give 0.4.
			value = ((closestTable.GetLogicalPosition().Y - bottommargin) / (closestTable.FindParentView().GetContentBounds().Size.Height - bottommargin));
			value = (value + (pacifierRect.GetLogicalPosition().Y - bottommargin) / (pacifierRect.FindParentView().GetContentBounds().Size.Height - bottommargin)) / 2f;

			// Opacity is written only when it differs.
			if (value != view.GetNormalizedOpacity())
				view.SetNormalizedOpacity(value);
			Do_light_source(view);
		}

		public static void Init_blinds(ObjectView view)
		{
			int bottommargin = 20;
			bool mirror = false;
			string image = StringTable.ReadResourceString(14584);
			// A name match selects the mirrored variant, which uses the other named child and
			// flips it with ScaleX -1.
			if (view.Object.Name.IsEqualToString(StringTable.ReadResourceString(14650)))
			{
				mirror = true;
				image = StringTable.ReadResourceString(14612);
			}

			ObjectView child = view.RoomView.FindObjectViewByName(image);
			// If the child is missing or already held, only the layout is refreshed.
			if (child == null || child.Object.IsHeld)
			{
				Blinds(view);
				return;
			}

			// Reparenting happens only when the child is not yet under an ObjectView.
			if (!(child.FindParentView() is ObjectView))
			{
				view.Object.HoldOn(child.Object, StringTable.ReadResourceString(14676));
				view.AddSubview(child);
				// A child that is not horizontally centred is placed at half the width, with its
				// height taken from a stored value. That height falls back to 20 when the value is
				// 0.
				if (child.Object.Center.X != view.GetContentBounds().Size.Width / 2f)
				{
					int height = (int)view.Object.Value(StringTable.ReadResourceString(14692));
					if (height == 0)
						height = bottommargin;
					child.Object.Center = new CCPoint(view.GetContentBounds().Size.Width / 2f, height);
				}
				child.SetLogicalPosition(child.Object.Center);
				if (mirror)
					child.ScaleX = -1;
			}

			// Index 0 marks the original child so Blinds can find it. The copies start at 2 and
			// are renumbered in Blinds.
			child.Presenter.Index = 0;
			for (int i = 0; i < 11; i++)
			{
				ObjectView copylatestchild = new ObjectView(child.Object.Copy());
				view.Object.HoldOn(copylatestchild.Object, StringTable.ReadResourceString(14676));
				view.AddSubview(copylatestchild);
				if (mirror)
					copylatestchild.ScaleX = -1;
				copylatestchild.Presenter.Index = 2;
			}
			Blinds(view);
		}

		public static void Blinds(ObjectView blinds)
		{
			ObjectView lastchild = null;

			// The last subview with index 0 becomes the reference.
			foreach (ObjectView child in blinds.GetSubviews())
				if (child.Presenter.Index == 0)
					lastchild = child;
			if (lastchild == null)
				return;

			// Maps the reference's Y over 0..height to a vertical scale of 0.5..1: at half height
			// the scale is 0.75.
			float scaling = (float)(lastchild.GetLogicalPosition().Y / blinds.Object.Height) / 2 + 0.5f;
			// The other children sit at lastY/count*i. With 12 subviews, count is 11, so they land
			// at 0, lastY/11, and so on up to 10*lastY/11. They get indices 100, 99 and so on
			// downward.
			int count = blinds.GetSubviews().Count - 1;
			int i = 0;

			foreach (ObjectView child in blinds.GetSubviews())
			{
				if (child == lastchild)
					child.SetLogicalPosition(new CCPoint(blinds.GetContentBounds().Size.Width / 2, child.GetLogicalPosition().Y));
				else
				{
					child.SetLogicalPosition(new CCPoint(blinds.GetContentBounds().Size.Width / 2, lastchild.GetLogicalPosition().Y / count * i));
					child.Presenter.Index = 100 - i;
					i += 1;
				}
				// Keeps the object's stored centre in step with the view's new position.
				child.Object.Center = child.GetLogicalPosition();
				child.ScaleY = scaling;
			}
		}

		public static void TankFish(Effects2.ViewSprite view)
		{
			// Any existing subview means the emitter is already set up.
			if (view.GetSubviews().Count > 0)
				return;

			ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(0, 0, 110, 50));
			view.AddSubview(emitter);
			// When GetOne returns 0, 4 particles are used instead of 7.
			if (DeviceEnvironment.GetOne() == 0)
			{
				emitter.StartAtParticle(new CCPoint(0, 15), typeof(BouncingParticle), 4, 10f, null, (ObjectView)view);
			}
			else
			{
				emitter.StartAtParticle(new CCPoint(0, 15), typeof(BouncingParticle), 7, 10f, null, (ObjectView)view);
			}

			emitter.Start();
			emitter.JumpFrames(50);
		}

		public static void TankBubbles(Effects2.ViewSprite view)
		{
			// No bubbles at all when GetOne returns 0.
			if (DeviceEnvironment.GetOne() == 0)
				return;

			if (view.GetSubviews().Count <= 0)
			{
				ParticleEmitter emitter = new ParticleEmitter(CGRect.Make(0, 0, 140, 100));
				view.AddSubview(emitter);
				emitter.StartAtParticle(new CCPoint(0, 75), typeof(SnowFlake), 40, 1f, null);

				emitter.Start();
				emitter.JumpFrames(50);
			}
		}

		public static void Showerinit(ObjectView view)
		{
			ObjectView child1 = view;
			ParticleEmitter child2 = null;

			// The last ParticleEmitter subview is reused, so only one is created.
			foreach (var child in child1.GetSubviews().ToArray())
				if (child is ParticleEmitter particleEmitterView) child2 = particleEmitterView;

			if (child2 == null)
			{
				child2 = new ParticleEmitter(CGRect.Make(-90, -166, 250, 260));
				child1.AddSubview(child2);

				// A non-zero GetOne gives 60 particles at 3, otherwise 10 at 0.5.
				if (DeviceEnvironment.GetOne() != 0)
				{
					child2.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 60, 3, StringTable.ReadResourceString(14436));
				}
				else
				{
					child2.StartAtParticle(new CCPoint(10, 10), typeof(ParticleView), 10, 0.5f, StringTable.ReadResourceString(14436));
				}
			}
			// A boolean on the object is checked on every call: the emitter starts when it is true
			// and stops otherwise.
			if (child1.Object.Bool(StringTable.ReadResourceString(12184)))
			{
				child2.Start();
				return;
			}

			child2.Stop();
		}

		public static void Drip(ObjectView view)
		{
			ParticleEmitter child3 = null;
			ObjectView parent = view;
			foreach (var child in parent.GetSubviews().ToArray())
				if (child is ParticleEmitter particleEmitterView) child3 = particleEmitterView;
			// An existing emitter means setup already ran, so both emitters are created only once.
			if (child3 != null)
				return;

			// Both emitters cover the object's bounds, one with RainDrop and one with
			// BurstParticle, each with arguments 10 and 0.1.
			child3 = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
			parent.AddSubview(child3);
			child3.StartAtParticle(new CCPoint(0, 0), typeof(RainDrop), 10, 0.1f, null, view);
			child3.Start();

			ParticleEmitter splashEmitter = new ParticleEmitter(CGRect.Make(0, 0, view.Object.Width, view.Object.Height));
			parent.AddSubview(splashEmitter);
			splashEmitter.StartAtParticle(new CCPoint(0, 0), typeof(BurstParticle), 10, 0.1f, null, view);
			splashEmitter.Start();
		}

	}
}
