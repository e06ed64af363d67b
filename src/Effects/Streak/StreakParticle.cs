/*
 * Moves a thin sprite named from the owning object's "Bg" value. Reset places it with up to 4
 * units of sideways jitter and an initial vertical speed of 4, then calls Update once. Each Update
 * adds a constant 0.5 to that speed and moves the sprite straight along it.
 */
using System;
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Streak
{
    class StreakParticle : ParticleView
    {
        public StreakParticle (CCPoint a, ParticleEmitter b) : base (a, b)
        {
			Contents = SpriteCache.CreateFromName("s/" + b.ParentObjectView.Object.StringValue("Bg") + ".png").GetOrLoadSprite ();
        }

       public override void Reset()
		{
			Vector_x = 0;
			Position = new CCPoint(start.X + (int)(AppHelper.NextRandomValue() % 5), start.Y);
			Vector_y = 4;
			Bounds = new CGRect(0f, 0f, 6, vector_y + 8);
			Update();
		}

		public override void Update()
		{
			// Vertical speed grows steadily: after the Update inside Reset it is 4.5, then 5.0,
			// 5.5, and so on.
			vector_y += 0.5f;
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
