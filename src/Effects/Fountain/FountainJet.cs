/*
 * Fountain jet particles whose Reset drains a height value on the parent object by 0.3 per spawn,
 * stopping the emitter at zero, and whose Update speeds each jet up every frame.
 */
using System;
using AppUtilities;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace Effects.Fountain
{
	internal class FountainJet:ParticleView
	{
		public FountainJet(CCPoint position, ParticleEmitter emitter):base(position, emitter)
		{
			Bounds=new CGRect(0, 0, 11, 25);
		}

		public override void Reset()
		{
			var height=Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(18706));
			height-=0.3f;
			if(height<0)
			{
				height=0;
				Emitter.Stop();
			}
			Emitter.ParentObjectView.Object.NumberValue(StringTable.ReadResourceString(18706),height);
			// A height of 5.7 gives 6 particles; above 20 the cap stays at 20.
			Emitter.Max_particles=height>20?20:(int)height+1;
			Vector_x=0;
			Vector_y=AppHelper.NextRandomValue()%4+4;
			// X falls between 10 and Width-11, so the object must be wider than 20.
			this.Position=new CCPoint(AppHelper.NextRandomValue()%(int)(Emitter.ParentObjectView.Object.Width-20)+10,4+AppHelper.NextRandomValue()%4);
			Update();
		}

		public override void Update()
		{
			vector_y=vector_y+1+AppHelper.NextRandomValue()%4/4;
			this.Position=new CCPoint(Position.X+vector_x,Position.Y+vector_y);
		}
	}
}
