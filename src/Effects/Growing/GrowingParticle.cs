/*
 * Works like the expanding sprite, except that Reset spreads the start point up to 199 units to
 * the right. Reset also never assigns Vector_x, so horizontal movement keeps whatever value it
 * already has. Size grows from 180 by 0.1 per update; Alpha rises to about 0.225 below size 220
 * and then falls by 0.003 until the particle is parked at (50000,50000).
 */
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Growing
{
    class GrowingParticle : ParticleView
    {
		/// <summary>
		/// ReferenceSize is not read or written in this class.
		/// </summary>
		protected float ReferenceSize;
		protected float CurrentSize;

        public GrowingParticle (CCPoint a, ParticleEmitter b) : base (a, b)
        {
			Contents = SpriteCache.CreateFromName("s/kira1.png").GetOrLoadSprite ();
        }

		public override void Reset() {
			// For a non-negative random value, vertical speed is -1.98 to -1.0 and stays fixed
			// afterward.
			Vector_y = -1.0f - (float)(AppHelper.NextRandomValue() % 50) / 50;
			Rotation = 0;
			CurrentSize = 180;
			Position = new CCPoint(start.X + (int)(AppHelper.NextRandomValue() % 200), start.Y);
			Alpha = 0;
			Update();
		}

		public override void Update()
		{
			if (CurrentSize < 220) {
				if (Alpha < 0.225)
					Alpha += 0.01f;
			}
			else {
				Alpha -= 0.003f;
				if (Alpha <= 0)
				{
					this.Position = new CCPoint(50000,50000);
					return;
				}
			}
			CurrentSize+=0.1f;
			Rotation = Rotation + 2;
			Bounds = new CGRect(0f, 0f, CurrentSize, CurrentSize);
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
