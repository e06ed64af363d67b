/*
 * Spark particle that starts moving against half of the emitter's parent object velocity, with
 * random jitter. Its horizontal speed decays by 0.95 per step, and it fades out by lowering Alpha.
 */
using CocosSharp;
using System;
using AppUtilities;
using Frames;
using BriroVia;


namespace Effects
{
	class SparkParticle : ParticleView
	{
		public SparkParticle(CCPoint point, ParticleEmitter parent) : base(point, parent) {
			Contents = SpriteCache.CreateFromName("STARFX01").GetOrLoadSprite();
			int x = 5 + (AppHelper.NextRandomValue() % 10);
			Bounds = CGRect.Make(0, 0, x, x);
		}

		public override void Reset() {
			if (Opacity < 1) {
				Opacity = 0;
			}
			Vector_x = -emitter.ParentObjectView.Object.Vector_x / 2 + (AppHelper.NextRandomValue() % 10) - 5;
			Vector_y = -emitter.ParentObjectView.Object.Vector_y / 2 + (AppHelper.NextRandomValue() % 10) - 5;
			if (emitter != null) {
				Position = emitter.Point;
			} else {
				Position = start;
			}
			Update();
		}

		public override void Update() {
			vector_x = vector_x * 0.95f;
			vector_y += 0.5f + (AppHelper.NextRandomValue() % 4) / 8;
			Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
			if (Alpha > 0) {
				// From full opacity it takes about 34 steps to reach zero, and Alpha's clamp keeps
				// it from going below zero.
				Alpha -= 0.03f;
			}
		}
	}
}
