/*
 * Drifts a full-size sprite particle upward from its spawn point while it wanders sideways.
 */
using AppUtilities;
using CocosSharp;
using Frames;
using BriroVia;

namespace DriftParticles
{
	class DriftParticle : ParticleView
	{
		public DriftParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter)
		{
			SpriteCache sprite = SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32794));
			float scale = 1f;
			Bounds = new CGRect(0f, 0f, sprite.GetContentSize().Width * scale, sprite.GetContentSize().Height * scale);
			Contents = sprite.GetOrLoadSprite();
		}

		public override void Reset()
		{
			vector_x = AppHelper.NextRandomValue() % 8 / 8f - 0.5f;
			Vector_y = AppHelper.NextRandomValue() % 8 / 16f - 1f;
			Alpha = 1f;
			// It spawns at the start height, 0 to 112 to the right of start in steps of 16.
			Position = new CCPoint(start.X + AppHelper.NextRandomValue() % 8 * 16, start.Y);
			Update();
		}

		public override void Update()
		{
			// The vertical step is drawn fresh each update, from 0 to 0.9. The horizontal speed
			// builds up changes of -1 to 0.9, so the sideways drift wanders.
			vector_y = AppHelper.NextRandomValue() % 10 / 10f;
			vector_x += AppHelper.NextRandomValue() % 20 / 10f - 1f;
			Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
