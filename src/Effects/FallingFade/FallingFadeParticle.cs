/*
 * Reset places a particle at its emitter with random drift; each Update grows it, fades it in,
 * then out, and parks it far away.
 */
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using Effects.Fade;
using AppUtilities;
using Frames;

namespace Effects.FallingFade
{
    class FallingFadeParticle : FadeParticle
    {
		public FallingFadeParticle(CCPoint a, ParticleEmitter b) : base(a, b)
		{
		}

		public override void Reset()
		{
			// For a non-negative random value, the x drift falls between -2 and 1.98.
			Vector_x = -2.0f + (AppHelper.NextRandomValue() % 200) / 50f;
			Vector_y = -5.0f + (float)(AppHelper.NextRandomValue() % 50) / 100;
			Bounds = new CGRect(0f, 0f, 66, 66);
			this.Position = emitter.Point;

			Rotation = 0;
			Alpha = 0;
			Size = 50f;
			Update();
		}

		public override void Update()
		{
			if (Size < 90) {
				if (Alpha < 0.1)
					Alpha += 0.05f;
			}
			else {
				// Size grows by 2 per update from 50, so fading out starts after 20 updates.
				Alpha -= 0.001f;
				if (Alpha <= 0) {
					this.Position = new CCPoint(50000,50000);
					return;
				}
			}
			Size+=2.0f;
			Rotation = Rotation + 2;
			Vector_y += 0.3f;
			Bounds = new CGRect(0f, 0f, Size, Size);
			Rotation = SpinAngle;

			this.Position = new CCPoint (this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
