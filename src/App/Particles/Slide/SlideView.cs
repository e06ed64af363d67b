/*
 * Sprite particles that respawn at a random x at y = 1 and move in a straight line at constant
 * velocity. One random scale sets the size and speed together. A flag in the room target's source
 * picks a wide scale range or a narrow, slower one, and emitters narrower than 1024 points draw
 * the sprites faint.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using AppUtilities;
using Frames;
using Nb4W4rDicAHvwKk6dq7;

namespace App.Particles.Slide
{
	class SlideView : ParticleView
	{
		public SlideView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32632)).GetOrLoadSprite();
			if (b.GetContentBounds().size.Width < 1024)
				Alpha = 0.2f;
		}

		public override void Reset()
		{
			base.Reset();
			// The +200 lets spawn points fall up to 199 points beyond the target width.
			this.Position = new CCPoint((float)(AppHelper.NextRandomValue() % ((int)emitter.RoomView().Target.GetWidth() + 200)), 1);
			float helper;
			// With the flag set, a random 20 gives 1 + 0.5 = 1.5: a 45×45 sprite moving (-15, 60)
			// per update.
			if (ExtensionMethods.MyExtensions.BoolValue(Emitter.RoomView().Target.GetSource()[RedK47D6Q0EhlUjlpLq.ReadResourceString(5512)]))
				helper = AppHelper.NextRandomValue() % 40 / 20f;
			else
				helper = AppHelper.NextRandomValue() % 20 / 40f;
			// The 0.5 floor keeps every particle at 15×15 or larger.
			helper += 0.5f;
			Bounds = new BriroVia.CGRect(0, 0, 30 * helper, 30 * helper);
			Vector_x = -10 * helper;
			Vector_y = 40 * helper;
		}

		public override void Update()
		{
			this.Position = new CCPoint(this.Position.X + vector_x, this.Position.Y + vector_y);
		}
	}
}
