/*
 * Makes a short-lived FadeParticle that starts at the emitter's point at half opacity. Update
 * fully replaces the base logic: Alpha drops by 0.03 per call, reaching zero after about 17 calls,
 * when the particle is parked. Until then it grows by 1.5 and turns 6 degrees per call.
 */
using System;
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using Effects.Fade;
using AppUtilities;
using Frames;

namespace Effects.ReverseFade
{
    class ReverseFadeParticle : FadeParticle
    {
        public ReverseFadeParticle (CCPoint a, ParticleEmitter b) : base(a, b)
        {
			Contents = SpriteCache.CreateFromName("s/kira1.png").GetOrLoadSprite ();
        }

		public override void Reset() {
			// For a non-negative random value, x is -2.98 to -2.0 and y is -0.98 to 0.
			Vector_x = -2.0f - (float)(AppHelper.NextRandomValue() % 50) / 50;
			Vector_y = -(float)(AppHelper.NextRandomValue() % 50) / 50;
			Rotation = 0;
			Position = emitter.Point;
			Alpha = 0.5f;
			Size = 10;
			Update();
		}

		public override void Update()
		{
			Alpha -= 0.03f;
			if (Alpha <= 0) {
				this.Position = new CCPoint(50000,50000);
				return;
			}

			Size += 1.5f;
			Rotation = Rotation + 6;
			Bounds = new CGRect(0f, 0f, Size, Size);

			// When the owning object's "RG" flag is set, x is subtracted, which mirrors the
			// horizontal direction; the vertical direction stays the same.
			if (emitter.ParentObjectView.Object.BoolValue("RG"))
				this.Position = new CCPoint(this.Position.X - vector_x, this.Position.Y + vector_y);
			else
				this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
