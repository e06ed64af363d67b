/*
 * Moves a sprite named from the owning object's "Bg" value. Reset puts it at its start point with
 * up to 4 units of sideways jitter and zero speed, then calls Update once. Each Update then speeds
 * up its vertical movement without moving it sideways.
 */
using System;
using CocosSharp;
using BriroVia;
using Android.Graphics;
using Android.Views;
using AppUtilities;
using Frames;

namespace Effects.Rain2
{
    class RainDrop : ParticleView
    {
        public RainDrop (CCPoint a, ParticleEmitter b) : base (a, b)
        {
			Contents = SpriteCache.CreateFromName("s/" + b.ParentObjectView.Object.StringValue("Bg") + ".png").GetOrLoadSprite ();
        }

		public override void Reset() {
			Vector_x = 0;
			Vector_y = 0;
			Position = new CCPoint(start.X + (int)(AppHelper.NextRandomValue() % 5), start.Y);
			// Bounds are set only here and do not change as the speed grows.
			Bounds = new CGRect(0f, 0f, 14, vector_y + 14);
			Update();
        }

   		public override void Update()
		{
			// Once Y is above 10, speed gains 1 per call plus a random 0 to 0.75; below 10 it
			// gains only the random part.
			vector_y += (this.Position.Y > 10 ? 1 : 0) + (float)(AppHelper.NextRandomValue() % 4) / 4;
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
