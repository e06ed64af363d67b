/*
 * Moves a sprite particle inside its emitter's content bounds, choosing active or idle motion each
 * step from values on the emitter's parent object. Age rises while active and falls while idle,
 * and passing Lifetime starts a random Cooldown that blocks activity. Velocity is damped, reseeded
 * when it stalls, shown as facing and tilt, and reflected at the bounds.
 */
using System;
using AppUtilities;
using CocosSharp;
using Frames;
using BriroVia;

namespace BouncingParticles
{
	class BouncingParticle : ParticleView
	{
		/// <summary>
		/// Steps of activity allowed before a cooldown, set once to 200 through 699 for a
		/// non-negative random value.
		/// </summary>
		protected int Lifetime;
		protected int Age;
		protected int Cooldown;

		public BouncingParticle(CCPoint origin, ParticleEmitter particleEmitter) : base(origin, particleEmitter, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32794))
		{
			SpriteCache sprite;
			if (particleEmitter.spriteBatchNode.ChildrenCount >= 4)
				sprite = SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32814));
			else
				sprite = SpriteCache.CreateFromName(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(32794));
			// An integer remainder of 0 to 9, divided by 20 and plus 0.5, gives 0.5 to 0.95; a
			// draw ending in 7 gives 0.85.
			float scale = AppHelper.NextRandomValue() % 10 / 20f + 0.5f;
			Lifetime = AppHelper.NextRandomValue() % 500 + 200;
			Age = 0;
			Cooldown = 0;
			ZPosition = ((CCNode)particleEmitter).ChildrenCount * 20;
			Contents = sprite.GetOrLoadSprite();
			Bounds = new CGRect(0f, 0f, ((CCNode)this).ContentSize.Width * scale, ((CCNode)this).ContentSize.Height * scale);
		}

		public override void Reset()
		{
			vector_x = AppHelper.NextRandomValue() % 8 / 8f - 0.5f;
			Vector_y = AppHelper.NextRandomValue() % 8 / 16f - 1f;
			Alpha = 1f;
			// The spawn point is offset from start by 0 to 112 horizontally in steps of 16 and by
			// 0 to 40 vertically in steps of 8.
			Position = new CCPoint(start.X + AppHelper.NextRandomValue() % 8 * 16, start.Y + AppHelper.NextRandomValue() % 6 * 8);
			Update();
		}

		public override void Update()
		{
			bool active = false;

			if (emitter.ParentObjectView.Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14824)) == 0.0)
			{
				if (Cooldown == 0 && emitter.ParentObjectView.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(25766)) is Clocks.ClockSource)
				{
					DateTime eventTime = ((Clocks.ClockSource)emitter.ParentObjectView.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(25766))).GetTime();
					TimeSpan timeSpan = eventTime.Subtract(DateTime.Now);
					// True for clock times in the future or no more than ten seconds in the past.
					if (timeSpan.TotalSeconds > -10.0)
					{
						active = true;
						if (Age > Lifetime)
						{
							active = false;
							Cooldown = AppHelper.NextRandomValue() % 50 * 10;
						}
					}
				}
			}
			else
			{
				// Above 392 the horizontal speed is reversed and tripled, then clamped to plus or
				// minus 5, so 2 becomes -5.
				if (emitter.ParentObjectView.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14824)) > 392f)
				{
					vector_x *= -3f;
					if (vector_x > 5.0)
						vector_x = 5f;
					if (vector_x < -5.0)
						vector_x = -5f;
					vector_y = AppHelper.NextRandomValue() % 8 / 8f - 0.5f;
				}
				// The number is written back one lower, so each idle step counts it down.
				emitter.ParentObjectView.Object.NumberValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14824), (double)(emitter.ParentObjectView.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14824)) - 1f));
			}

			if (active)
				Age++;
			else
				Age--;
			if (Age < 0)
				Age = 0;
			Cooldown--;
			if (Cooldown < 0)
				Cooldown = 0;

			vector_y *= 0.99f;
			vector_x *= 0.99f;

			if (active)
			{
				vector_y = -(AppHelper.NextRandomValue() % 8 / 13f);
				if (System.Math.Abs(vector_x) < 0.0002 + AppHelper.NextRandomValue() % 8 / 30.0)
				{
					vector_x = AppHelper.NextRandomValue() % 50 / 40f;
					if (AppHelper.NextRandomValue() % 100 > 50)
						vector_x = -vector_x;
					vector_y = AppHelper.NextRandomValue() % 8 / 8f - 0.5f;
				}
			}
			else if (System.Math.Abs(vector_x) < 0.2 + AppHelper.NextRandomValue() % 8 / 30.0)
			{
				float previousVelocityX = vector_x;
				vector_x = AppHelper.NextRandomValue() % 50 / 40f;
				if (previousVelocityX < 0f || AppHelper.NextRandomValue() % 100 > 80)
					vector_x = -vector_x;
				vector_y = AppHelper.NextRandomValue() % 8 / 8f - 0.5f;
			}

			if (vector_x < 0f)
				ScaleX = -System.Math.Abs(ScaleX);
			else
				ScaleX = System.Math.Abs(ScaleX);

			// An active particle near the bottom tilts 55 degrees toward the side it faces.
			if (active && Position.Y < 5f)
			{
				if (ScaleX < 0f)
					Rotation = -55f;
				else
					Rotation = 55f;
			}
			else
			{
				Rotation = 0f;
			}

			// A step that would leave the emitter's content bounds is reflected; with no emitter,
			// a default rectangle is used.
			if (Position.X + vector_x < 0f)
				vector_x = -vector_x;
			if (Position.X + vector_x > CGRect.GetMaxX(emitter?.GetContentBounds() ?? default(CGRect)))
				vector_x = -vector_x;
			if (Position.Y + vector_y < 0f)
				vector_y = -vector_y;
			if (Position.Y + vector_y > CGRect.GetMaxY(emitter?.GetContentBounds() ?? default(CGRect)))
				vector_y = -vector_y;

			Position = new CCPoint(Position.X + vector_x, Position.Y + vector_y);
		}
	}
}
