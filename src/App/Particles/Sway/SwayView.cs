/*
 * Slow drifting particles. Reset offsets each one to a random side of its base position and points
 * its sideways drift away from that base. Update adds a small amount to the vertical speed before
 * each move.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;

namespace App.Particles.Sway
{
	class SwayView : ParticleView
	{
		public SwayView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			this.Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32436)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			base.Reset();
			Bounds = new CGRect(0, 0, 8, 8);
			// Random values 0, 600 and 1199 give 1, 0.5 and almost 0.
			Vector_x = (3 - AppHelper.NextRandomValue() % 1200 / 400f) / 3f;
			// Remainders 0–4 place the particle 17 points right, and other values place it 22
			// points left with the drift reversed.
			if (AppHelper.NextRandomValue() % 10 <= 4)
				this.Position = new CCPoint(Position.X + 17, Position.Y);
			else
			{
				Vector_x = -Vector_x;
				this.Position = new CCPoint(Position.X - 22, Position.Y);
			}
			Vector_y = -1 - AppHelper.NextRandomValue() % 80 / 85f;
		}

		public override void Update()
		{
			vector_y += 0.3f + AppHelper.NextRandomValue() % 4 / 8;
			this.Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
