/*
 * Falling sprite particles. Reset sets a fixed size and a random starting velocity. Update changes
 * the vertical velocity before moving by both components. FallLargeView keeps this motion with
 * another sprite and a 25×25 size.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using App.Particles.Fall;

namespace App.Particles.Fall
{
	class FallView : ParticleView
	{
		public FallView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			this.Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32476)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			base.Reset();
			Bounds = new CGRect(0, 0, 8, 8);
			// Random values 0, 600 and 1199 give sideways speeds of 3, 0 and about -3.
			Vector_x = 3 - AppHelper.NextRandomValue() % 1200 / 200f;
			// For example, 40 gives -13 - 0.89 ≈ -13.89.
			Vector_y = -13 - AppHelper.NextRandomValue() % 80 / 45f;
		}

		public override void Update()
		{
			// The velocity is changed before the move, so the new value takes effect in this same
			// step.
			vector_y += 0.7f + AppHelper.NextRandomValue() % 4 / 8;
			this.Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}

	}
}

namespace App.Particles.FallLarge
{
	class FallLargeView : FallView
	{
		public FallLargeView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			// This replaces the sprite that the base constructor set.
			this.Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32522)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			base.Reset();
			// This overrides the 8×8 size from base.Reset.
			Bounds = new CGRect(0, 0, 25, 25);
		}
	}
}
