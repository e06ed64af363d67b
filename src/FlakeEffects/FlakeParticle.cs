/*
 * Reverses and shrinks the base horizontal speed, so 20 becomes about -11.1, and zeroes the
 * vertical speed.
 */
using CocosSharp;
using BriroVia;

namespace FlakeEffects
{
	class FlakeParticle : ParticleView {
		public FlakeParticle(CCPoint point, ParticleEmitter parent) : base(point, parent) {
		}

		public override void Reset() {
			base.Reset();
			Vector_x = -Vector_x / 1.8f;
			Vector_y = 0;
		}
	}
}
