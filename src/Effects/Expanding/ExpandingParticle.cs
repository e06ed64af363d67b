/*
 * Moves a sprite that fades in, holds briefly and fades out while slowly growing and drifting.
 * Reset places it up to 49 units right of its start point with a random leftward and upward speed.
 * Each later Update advances the fade and size, and the particle is parked at (50000,50000) once
 * Alpha reaches zero.
 */
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Expanding
{
    class ExpandingParticle : ParticleView
    {
		/// <summary>
		/// StartScale is not read or written anywhere in this class.
		/// </summary>
		protected float StartScale;
		protected float ExpandSize;

        public ExpandingParticle (CCPoint a, ParticleEmitter b) : base (a, b)
        {
			Contents = SpriteCache.CreateFromName("s/kira1.png").GetOrLoadSprite ();
        }

		public override void Reset() {
			// For a non-negative random value, x lands in -0.98 to 0 and y in -1.98 to -1.0.
			Vector_x = -(float)(AppHelper.NextRandomValue() % 50) / 50;
			Vector_y = -1.0f - (float)(AppHelper.NextRandomValue() % 50) / 50;
			Position = new CCPoint(start.X + (int)(AppHelper.NextRandomValue() % 50), start.Y);
			Alpha = 0;
			Rotation = 0;
			ExpandSize = 180;
			Update();
		}

		public override void Update()
		{
			// ExpandSize starts at 180 and grows by 0.1, so the fade-in phase lasts about 400
			// updates. Alpha tops out near 0.225 after about 23 of them.
			if (ExpandSize < 220) {
				if (Alpha < 0.225)
					Alpha += 0.01f;
			}
			else {
				// At 0.003 per update, the particle goes from about 0.225 to zero in roughly 75
				// updates.
				Alpha -= 0.003f;
				if (Alpha <= 0) {
					this.Position = new CCPoint(50000,50000);
					return;
				}
			}
			ExpandSize+=0.1f;
			Rotation = Rotation + 2;
			Bounds = new CGRect(0f, 0f, ExpandSize, ExpandSize);
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
