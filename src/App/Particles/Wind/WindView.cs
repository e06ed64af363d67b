/*
 * Drifting sprites that respawn at a random x at y = 1, with one random scale tying size to speed,
 * and sway sideways on a cosine curve. Reset fills the per-particle state that Update reads:
 * rotation, sway amplitude, sway phase and flap counter. While recording, particles move faster
 * and fade, and slow ones fade above y = 500. WindWideView spawns over a narrower range at half
 * size and stays visible regardless of x.
 */
using System;
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using App.Sync;
using App.Particles.Wind;

namespace App.Particles.Wind
{
	class WindView : ParticleView
	{
		float aloitusy;
		float multiplier;
		float counter;
		float flaptimer;
		float flapCounter;

		public WindView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			this.Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32612)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			base.Reset();
			this.Position = new CCPoint((float)(AppHelper.NextRandomValue() % ((int)emitter.RoomView().Target.GetWidth() + 400)), 1);
			float helper = AppHelper.NextRandomValue() % 20 / 12f;
			helper += 0.5f;
			Alpha = 1;
			Bounds = BriroVia.CGRect.Make(0, 0, 10 * helper, 10 * helper);
			vector_x = -helper / 2;
			vector_y = 4 * helper;
			Rotation = AppHelper.NextRandomValue() % 350;
			aloitusy = 100;
			multiplier = AppHelper.NextRandomValue() % 3 + 1;
			// The random start phase keeps particles from swaying in step.
			counter = AppHelper.NextRandomValue() % 350 / 180f;
			flapCounter = 0;
		}

		public override void Update()
		{
			bool lispad = DeviceEnvironment.IsRecording;
			if (lispad)
				Alpha *= 0.95f;
			if (this.Position.Y > 500 && vector_y < 4)
				Alpha *= 0.91f;
			float angler = counter;
			// A parabolic cosine approximation of counter, in the range -1 to 1. For counter 0: 0
			// - 0.25 - floor(0.25) = -0.25, then -0.25 × 16 × (0.25 - 0.5) = 1.
			angler *= 0.15915494f;
			angler -= (float)(0.25 + Math.Floor(angler + 0.25));
			angler *= 16 * (Math.Abs(angler) - 0.5f);
			// While flaptimer counts down, flapCounter rises by 0.1 up to about 2 while above 30,
			// then falls by 0.05. This pushes x by vector_y × flapCounter / 2.5.
			if (flaptimer > 0)
			{
				flaptimer--;
				if (flaptimer > 30)
				{
					if (flapCounter < 2)
						flapCounter += 0.1f;
				}
				else if (flapCounter > 0)
				{
					flapCounter -= 0.05f;
				}
				this.Position = new CCPoint(this.Position.X + vector_y * (flapCounter / 2.5f), this.Position.Y);
			}
			float offset = angler * multiplier;
			// At 0.1 per update, one sway cycle takes about 63 updates.
			counter += 0.1f;
			this.Position = new CCPoint(this.Position.X + offset + vector_x * (lispad ? 5 : 1), this.Position.Y + vector_y * (lispad ? 2 : 1));
			// Visible only for x between 100 and width + 100.
			this.Visible = this.Position.X > 100 && this.PositionX - 100 < emitter.RoomView().Target.GetWidth();
		}
	}
}

namespace App.Particles.WindWide
{
	class WindWideView : WindView
	{
		public WindWideView(CCPoint a, ParticleEmitter b):base(a, b)
		{
		}

		public override void Reset()
		{
			base.Reset();
			this.Position = new CCPoint((float)(AppHelper.NextRandomValue() % ((int)emitter.RoomView().Target.GetWidth() + 200)), 1);
			// Halves the size that base.Reset chose.
			Bounds = BriroVia.CGRect.Make(0, 0, Bounds.size.Width * 0.5f, Bounds.size.Height * 0.5f);
		}

		public override void Update()
		{
			base.Update();
			this.Visible = true;
		}
	}
}
