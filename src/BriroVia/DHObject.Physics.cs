using System;
using System.Text;
using Motion;
using Conversion;
using BinaryPlist;
using App.Sync;
using Nb4W4rDicAHvwKk6dq7;
using ExtensionMethods;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;
using Collections2;

namespace BriroVia
{
	// base object class for all DH objects
	internal partial class DHObject : ObjectItem
	{
		// This mehod calculates the cumulative weight of the object + everything it is holding
		public float TotalWeight()
		{
			// we start with 0kg
			float sum = 0, objWeight = 0, fill = 0;
			// the object's own weight counts only while neither it nor its holder is moving
			if (!moving && (held_by == null || !held_by.Moving))
			{
				// take the weight value of the object
				objWeight = (float)NumberValue(StringTable.ReadResourceString(22956));
				// without a value, calculate the weight from the object size
				if (objWeight == 0f)
				{
					objWeight = width * height / 5000f;
				}
				// apply the weight factor for this type of object
				if (IsType(StringTable.ReadResourceString(16998)))
				{
					objWeight = objWeight * (float)NumberValue(StringTable.ReadResourceString(13824)) / 100f;
				}

				// if the state of object is set, apply state weight factor
				if (State.Length > 5)
				{
					if (State.Substring(0, 5).IsEqualToString(StringTable.ReadResourceString(22972)))
					{
						fill = int.Parse(State.Substring(5));
						// empty still keeps an eighth of the weight
						if (fill == 4f)
						{
							fill = 3.5f;
						}
						objWeight *= (4f - fill) / 4f;
					}
				}

				sum += objWeight;
			}

			// add the weight of everything this object holds
			foreach (DHObject i in AllHeldObjects())
			{
				sum += i.TotalWeight();
			}

			return sum;
		}
		
		// calculate moving speed from the position track
		public double MovingSpeed()
		{
			// calculate only if we didn't do that before
			if (positionTrailFlag)
			{
				return positionTrailSpeed;
			}
			
			// track data has to be provided
			if (positionTrail.Count >= 2)
			{
				// store the speed value
				double speed = 0.0;

				// Add all movement speed values
				foreach (ObjectList p in positionTrail)
				{
					speed += p[2].FloatValue();
				}

				// average it to number of track values
				positionTrailSpeed =  speed / positionTrail.Count;
				positionTrailFlag = true;
				return positionTrailSpeed;
			}
			
			return 0.0;
		}

		// calculate moving vector from the position track
		public MotionVector MovingVector()
		{
			// track data has to be provided
			if (positionTrail.Count >= 2)
			{
				// sum up the track values and average them
				double s = 0.0, a = 0.0;
				foreach (ObjectList p in positionTrail)
				{
					s += p[0x3].FloatValue();
					a += p[0x4].FloatValue();
				}
				positionTrailVector.Angle = a / (float)positionTrail.Count;
				positionTrailVector.Length = s / (float)positionTrail.Count;
				return positionTrailVector;
			}
			return new MotionVector();
		}

		// sets MPC object time to mimic game
		public void  MPCsetTime(DateTime date)
		{
			MPCtime = date;
		}

		// gets object time to mimic game
		public DateTime? ObjectTime()
		{
			// if there is time available from the game, return it
			if (MPCtime != null)
			{
				return MPCtime;
			}
			else
			{
				// or the current time
				return DateTime.Now;
			}
		}

		// we need destructor for DHObject to remove the released object from the cache
		~DHObject()
		{
			DeviceEnvironment.RemoveFromCache(this);
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
		}

		internal override void ToBinary(BinaryOutput outPlist)
		{
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
		}

		public override bool Equals(ObjectItem obj)
		{
			return ReferenceEquals(this, obj);
		}

	}
}
