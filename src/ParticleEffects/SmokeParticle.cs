/*
 * Smoke particle with its own sprite. After the base reset it reverses and reduces the horizontal
 * speed, stops vertical motion and fixes the size at 5 by 5, which its Update never changes.
 */
using CocosSharp;
using AppUtilities;
using Frames;
using BriroVia;


namespace ParticleEffects
{
	class SmokeParticle : ParticleView {
		public SmokeParticle(CCPoint point, ParticleEmitter parent) : base(point, parent) {
			Contents = SpriteCache.CreateFromName("ICEFX02").GetOrLoadSprite();
		}

		public override void Reset() {
			base.Reset();
			Vector_x = -Vector_x / 1.8F;
			Vector_y = 0;
			Bounds = new CGRect(0, 0, 5, 5);
		}

		public override void Update() {
			vector_x = vector_x * 0.9f;
			vector_y += 0.5f + (AppHelper.NextRandomValue() % 4) / 8;
			Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
