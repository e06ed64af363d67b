/*
 * Base class for fading sprites, and subclasses reuse its SpinAngle and Size fields. Reset starts
 * a particle transparent at 50 units, and Update grows it by 0.1 per call. While Size is under 90
 * it fades in, then fades out. Once fully faded, it is moved to (50000,50000) and later Updates
 * return early.
 */
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Fade
{
    class FadeParticle : ParticleView
    {
       	protected float SpinAngle;
		protected float Size;

        public FadeParticle (CCPoint a, ParticleEmitter b) : base(a, b)
        {
			Contents = SpriteCache.CreateFromName("s/kira1.png").GetOrLoadSprite ();
        }

        public override void Reset () {
			// For non-negative random values, x is 0.1 to 0.49 and y is -0.07 to -0.021, a slow
			// mostly sideways drift.
			Vector_x = 0.1f + AppHelper.NextRandomValue() % 40 / 100f;
			Vector_y = -0.07f + (float)(AppHelper.NextRandomValue() % 50) / 1000;
			Bounds = new CGRect(0f, 0f, 66, 66);
			Position = start;
			Alpha = 0.0f;
			Rotation = 0;
			Size = 50f;
			Update();
        }

        public override void Update ()
        {
			// Size reaches 90 after about 400 updates. Alpha hits 1 after about 40 steps of 0.025
			// and then holds there.
			if (Size < 90) {
				if (Alpha < 1)
					Alpha += 0.025f;
			}
			else {
				// Going from 1 to zero at 0.003 per update takes about 334 updates.
				Alpha -= 0.003f;
				if (Alpha <= 0) {
					this.Position = new CCPoint(50000,50000);
					return;
				}
			}
			Size+=.10f;
			// SpinAngle is never reset, so rotation carries on from where a previous run of this
			// instance left off.
			SpinAngle++;
			Bounds = new CGRect(0f, 0f, Size, Size);
			Rotation = SpinAngle;
			this.Position = new CCPoint (this.Position.X + vector_x, this.Position.Y + vector_y );
        }
    }
}
