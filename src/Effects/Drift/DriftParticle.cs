/*
 * Moves a sprite named from the owning object's "bg" value, at half opacity. Reset puts it at its
 * start point and calls Update once; each Update slows its horizontal speed and speeds up its
 * vertical movement.
 */
using System;
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Drift
{
    class DriftParticle : ParticleView
    {
        public DriftParticle (CCPoint a, ParticleEmitter b) : base (a, b)
        {
			Contents = SpriteCache.CreateFromName("s/" + b.ParentObjectView.Object.StringValue("bg") + ".png").GetOrLoadSprite ();
			Alpha = 0.5f;
		}

        public override void Reset() {
			Vector_x = 2f;
			Vector_y = 0;
			Position = new CCPoint(start.X, start.Y);
			Bounds = new CGRect(0f, 0f, 7, vector_y + 7);
			Update();
		}

		public override void Update()
		{
			// Horizontal speed drops by 1% per call: 2, 1.98, 1.9602, and so on.
			vector_x *= 0.99f;
			// Once Y is above 10, vertical speed gains 1 per call plus a random quarter step;
			// below that, only the random part applies.
			vector_y += (this.Position.Y > 10 ? 1 : 0) + (float)(AppHelper.NextRandomValue() % 4) / 4;
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
