/*
 * Two sprite particles that stay still and flash by the wall clock. The millisecond of the current
 * UTC second becomes a step from 0 to 19, and each view is visible only on even steps in its own
 * part of the second.
 */
using System;
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using App.Particles.Blink;

namespace App.Particles.Blink
{
	class BlinkView : ParticleView
	{
		public BlinkView(CCPoint a, ParticleEmitter b):base(a, b)
		{
			this.Contents = SpriteCache.CreateFromName(RedK47D6Q0EhlUjlpLq.ReadResourceString(32570)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			base.Reset();
			Bounds = new CGRect(0, 0, 267, 258);
			Vector_x = 0;
			Vector_y = 0;
		}

		public override void Update()
		{
			DateTime now = DateTime.UtcNow;
			// A step lasts 50 ms; 537 ms gives 10.74, truncated to step 10.
			int helper = (int)(now.Millisecond / 1000f * 20);
			// Visible on steps 10, 12, 14, 16 and 18.
			this.Visible = (helper % 20) >= 10 && !(helper % 2 > 0);
		}
	}
}

namespace App.Particles.BlinkFast
{
	class BlinkFastView : BlinkView
	{
		public BlinkFastView(CCPoint a, ParticleEmitter b):base(a, b)
		{
		}

		public override void Update()
		{
			DateTime now = DateTime.UtcNow;
			int helper = (int)(now.Millisecond / 1000f * 20);
			// Visible on steps 0 through 10, so six flashes.
			this.Visible = (helper % 20) <= 10 && !(helper % 2 > 0);
		}
	}
}
