/*
 * Snowflakes that spawn in one of eight columns from a start point and speed up on each Update,
 * swelling as they do.
 */
using AppUtilities;
using CocosSharp;
using Frames;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace Effects.Snow
{
	internal class SnowFlake:ParticleView
	{
		public SnowFlake(CCPoint position, ParticleEmitter emitter):base(position, emitter)
		{
			Contents=SpriteCache.CreateFromName(StringTable.ReadResourceString(32358)).GetOrLoadSprite();
		}

		public override void Reset()
		{
			Vector_x=0;
			Vector_y=-0.3f-AppHelper.NextRandomValue()%4/10f;
			// Columns sit 16 apart, from start.X+18 to start.X+130.
			this.Position=new CCPoint(start.X+AppHelper.NextRandomValue()%8*16+18,start.Y);
			Update();
		}

		public override void Update()
		{
			vector_y=vector_y-0.02f;
			Vector_x=((float)(AppHelper.NextRandomValue()%8/4f))-1;
			// Size tracks speed: a vector_y of -0.5 gives 2 by 2.
			Bounds=new CGRect(0,0,1-vector_y*2,1-vector_y*2);
			this.Position=new CCPoint(Position.X+vector_x,Position.Y+vector_y);
		}
	}
}
