/*
 * Drops sprite streak particles, 11 wide and 16 to 25 long, with a vertical velocity of -30 from
 * around the start point.
 */
using AppUtilities;
using CocosSharp;
using Frames;
using BriroVia;

namespace StreakParticles
{
	class StreakParticle : ParticleView
	{
		public StreakParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
		{
			Contents = SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32836)).GetOrLoadSprite();
			Alpha = 1f;
			float length = 16 + AppHelper.NextRandomValue() % 10;
			Bounds = new CGRect(0f, 0f, 11f, length);
		}

		public override void Reset()
		{
			Vector_x = 0f;
			Vector_y = -30f;
			// The horizontal offset from start is -25 to 24.
			Position = new CCPoint(start.X + AppHelper.NextRandomValue() % 50 - 25f, start.Y);
			Update();
		}

		public override void Update()
		{
			// Each step adds the velocity plus an upward jitter of 0 to 3.
			Position = new CocosSharp.CCPoint(Position.X + vector_x, Position.Y + vector_y + AppHelper.NextRandomValue() % 4);
		}
	}
}
