/*
 * A FlakeParticle whose horizontal velocity is negated after each base reset, mirroring its
 * sideways drift.
 */
using BriroVia;
using ExtensionMethods;
using CocosSharp;
using FlakeEffects;

namespace App.Particles.Reflect
{
	class ReflectView : FlakeParticle
	{
		public ReflectView(CCPoint a, ParticleEmitter b):base(a, b)
		{
		}

		public override void Reset()
		{
			base.Reset();
			Vector_x = -Vector_x;
		}
	}
}
