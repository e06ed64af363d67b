/*
 * Sparks that respawn at the start point and take one step at once. Each update then adds to the
 * vertical speed and cuts the sideways speed by 3%.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;

namespace App.Particles.Spark
{
	class SparkView : ParticleView
	{
		public SparkView(CCPoint a, ParticleEmitter b):base(a, b)
		{
		}

		public override void Reset()
		{
			Vector_x = 6 - AppHelper.NextRandomValue() % 4 / 4f;
			Vector_y = -(AppHelper.NextRandomValue() % 4) / 4 - 11;
			this.Position = new CCPoint(start.X, start.Y);
			Update();
		}

		public override void Update()
		{
			// The size is set again on every step.
			Bounds = new BriroVia.CGRect(0, 0, 16, 16);
			vector_y += 1 + AppHelper.NextRandomValue() % 4 / 4f;
			// After 23 updates, 0.97^23 ≈ 0.50, so the sideways speed has halved.
			vector_x *= 0.97f;
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
