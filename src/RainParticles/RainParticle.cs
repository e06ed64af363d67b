/*
 * Drops plain rectangular particles with a vertical velocity of -30 from around the start point.
 */
using AppUtilities;
using BriroVia;

namespace RainParticles
{
	class RainParticle : ParticleView
	{
		public RainParticle(CocosSharp.CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
		{
			Alpha = 1f;
			float height = 6 + AppHelper.NextRandomValue() % 10;
			Bounds = new CGRect(0f, 0f, 6f, height);
		}

		public override void Reset()
		{
			Vector_x = 0f;
			Vector_y = -30f;
			// The horizontal offset from start is -11 to 10.
			Position = new CocosSharp.CCPoint(start.X + AppHelper.NextRandomValue() % 22 - 11f, start.Y);
			Update();
		}

		public override void Update()
		{
			// Each step adds the velocity plus an upward jitter of 0 to 2.
			Position = new CocosSharp.CCPoint(Position.X + vector_x, Position.Y + vector_y + AppHelper.NextRandomValue() % 3);
		}
	}
}
