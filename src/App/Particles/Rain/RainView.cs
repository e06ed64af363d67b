/*
 * Rain drops that respawn near a start point with a random vertical speed that grows on each
 * update, and each move marks the emitter dirty. RainStartView supplies the sprite and start
 * point, then calls Reset itself. DeviceEnvironment.GetOne() chooses between a speed-stretched
 * streak at 0.6 alpha and a fixed 32×32 sprite.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using App.Sync;
using App.Particles.Rain;

namespace App.Particles.Rain
{
	class RainView : ParticleView
	{
		public RainView(CCPoint a, ParticleEmitter b):base(a, b)
		{
		}

		public override void Reset()
		{
			Vector_x = 0;
			// A remainder of 2 gives an initial speed of 3.
			Vector_y = AppHelper.NextRandomValue() % 4 + 1;
			this.Position = new CCPoint(start.X + AppHelper.NextRandomValue() % 10, start.Y);
			// With speed 3, the drop becomes a 14×17 streak, so faster drops are longer.
			if (DeviceEnvironment.GetOne() > 0)
				Bounds = new BriroVia.CGRect(0, 0, 14, vector_y + 14);
			// Takes one step at once, so a respawned drop has already moved off its spawn point.
			Update();
		}

		public override void Update()
		{
			vector_y += 1 + AppHelper.NextRandomValue() % 4 / 4;
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
			emitter.MarkDirty();
		}
	}
}

namespace App.Particles.RainStart
{
	class RainStartView : RainView
	{
		public RainStartView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32652)).GetOrLoadSprite();
			// start must be set before Reset below, because Reset reads it.
			start = a;
			Emitter = b;
			if (DeviceEnvironment.GetOne() <= 0)
				Bounds = new BriroVia.CGRect(0, 0, 32, 32);
			else
				Alpha = 0.6f;
			Reset();
		}
	}
}
