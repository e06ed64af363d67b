/*
 * Burst particles spawned over a parent object view. Each Reset lowers a counter on the parent
 * object by 3 and sizes the emitter's cap from it, so the burst thins as the counter drains;
 * Update grows, moves and finally parks each particle.
 */
using System;
using AppUtilities;
using CocosSharp;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace Effects.Burst
{
	internal class BurstParticle:ParticleView
	{
		protected int Growth;

		public BurstParticle(CCPoint position, ParticleEmitter emitter):base(position, emitter)
		{
			Contents=SpriteCache.CreateFromName(StringTable.ReadResourceString(32760)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			var lifetime=Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(25980));
			lifetime-=3;
			if(lifetime<0)
				lifetime=0;
			Emitter.ParentObjectView.Object.NumberValue(StringTable.ReadResourceString(25980),lifetime);
			// The cap is the counter divided by 10, plus one: 25 drops to 22, giving 3 particles,
			// and anything below 10 leaves 1.
			Emitter.Max_particles=(int)(lifetime/10)+1;
			Alpha=1;
			vector_y=0;
			vector_x=0;
			if(Emitter.Max_particles==1)
			{
				Alpha=0;
				Vector_y=40;
			}
			else
			{
				Alpha=1;
			}
			Growth=0;

			int count=20;
			int yy=emitter.ParentObjectView.Object.IsType(StringTable.ReadResourceString(5678))?40:0;
			// Up to 21 random spots are tried to land on an opaque pixel; the last one is kept
			// even if it is transparent.
			do
			{
				Position=new CCPoint(AppHelper.NextRandomValue()%((int)Emitter.ParentObjectView.Object.Width+1),AppHelper.NextRandomValue()%30+yy);
			}
			while(Emitter.ParentObjectView.IsTransparentAtXAndY((int)Position.X,(int)Position.Y)&&count-->0);

			Bounds=new CGRect(0,0,15,15);
			Update();
		}

		public override void Update()
		{
			if(Alpha==0&&Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(25980))==0)
				return;
			// Growth rises by 1 to 3 per update, so the bounds widen from 10 toward 20 by the time
			// Growth passes 150 and the particle is parked at (-100,-100).
			Growth=Growth+1+(int)(AppHelper.NextRandomValue()%10/4f);
			Bounds=new CGRect(0,0,10+Growth/15f,10+Growth/15f);
			if(Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(14792))==100)
				vector_y=AppHelper.NextRandomValue()%14/4f;
			Position=new CCPoint(Position.X+vector_x,Position.Y+vector_y);
			if(Growth>150)
				Position=new CCPoint(-100,-100);
			if(Emitter.ParentObjectView.Object.BoolValue(StringTable.ReadResourceString(31610)))
			{
				Vector_x=-1;
				Alpha-=0.1f;
			}
		}
	}
}
