/*
 * Rain particles that drain a counter on the parent object by 0.1 per Reset and size the emitter's
 * cap from it. A flag on the object turns drops into splashes, and Update accelerates each drop
 * and pushes it sideways while another flag is set.
 */
using System;
using App.Sync;
using AppUtilities;
using CocosSharp;
using Nb4W4rDicAHvwKk6dq7;
using BriroVia;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace Effects.Rain
{
	internal class RainDrop:ParticleView
	{
		public RainDrop(CCPoint position, ParticleEmitter emitter):base(position, emitter)
		{
			Bounds=new CGRect(0, 0, 11, 15);
		}

		public override void Reset()
		{
			var value=Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(14792));
			value-=0.1f;
			if(value<0)
				value=0;
			Emitter.ParentObjectView.Object.NumberValue(StringTable.ReadResourceString(14792),value);
			Emitter.Max_particles=(int)(value/10)+1;
			if(DeviceEnvironment.GetOne()==0)
				Emitter.Max_particles=Emitter.Max_particles/3+1;
			if(Emitter.Max_particles==1)
				Alpha=0;
			else
				Alpha=1;

			Vector_x=0;
			Vector_y=AppHelper.NextRandomValue()%4;
			if(emitter.ParentObjectView.Object.Bool(StringTable.ReadResourceString(26026)))
			{
				// Splash: the vertical speed is reversed and tripled, and the horizontal speed is
				// one of -8 to 6 in steps of 2.
				vector_y=-vector_y*3;
				vector_x=(AppHelper.NextRandomValue()%8-4)*2;
				Bounds=new CGRect(0,0,11,11);
			}
			else
			{
				Bounds=new CGRect(0,0,11,vector_y+11);
			}

			int count=20;
			do
			{
				this.Position=new CCPoint(AppHelper.NextRandomValue()%((int)Emitter.ParentObjectView.Object.Width+1),AppHelper.NextRandomValue()%100);
			}
			while(Emitter.ParentObjectView.IsTransparentAtXAndY((int)Position.X,(int)Position.Y)&&count-->0);

			// This runs after placement and overrides the square splash bounds whenever GetOne is
			// positive.
			if(DeviceEnvironment.GetOne()>0)
				Bounds=new CGRect(0,0,11,vector_y+11);
			Update();
		}

		public override void Update()
		{
			if(Alpha==0&&Emitter.ParentObjectView.Object.Value(StringTable.ReadResourceString(14792))==0)
				return;
			vector_y=vector_y+1+AppHelper.NextRandomValue()%4/4;
			this.Position=new CCPoint(Position.X+vector_x,Position.Y+vector_y);
			if(Emitter.ParentObjectView.Object.BoolValue(StringTable.ReadResourceString(31610)))
				Vector_x=-3;
		}
	}
}
