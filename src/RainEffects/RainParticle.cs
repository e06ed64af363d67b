/*
 * Rain particle whose size follows its horizontal speed. The Update call inside base.Reset
 * dispatches to this override before the speeds below are chosen.
 */
using CocosSharp;
using System;
using AppUtilities;
using BriroVia;


namespace RainEffects
{
	class RainParticle : ParticleView {
		public RainParticle(CCPoint point, ParticleEmitter parent) : base(point, parent) {
		}

		public override void Reset() {
			base.Reset();
			Vector_x = -13 - (AppHelper.NextRandomValue() % 3000) / 200f;
			Vector_y = -15 - (AppHelper.NextRandomValue() % 80) / 15f;
		}

		public override void Update() {
			vector_x = vector_x * 0.99f;
			vector_y += 1 + (AppHelper.NextRandomValue() % 4) / 8;
			// A speed of -20 gives a 40 by 40 square, which shrinks as the 0.99 damping slows the
			// particle.
			Bounds = new CGRect(0, 0, Math.Abs(Vector_x * 2), Math.Abs(Vector_x * 2));
			Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
