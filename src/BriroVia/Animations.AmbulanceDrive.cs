/*
 * Per-frame animation for a vehicle view whose state lives in values stored on its object: a siren
 * flag, an occupancy flag, a facing flag, a list of recent X positions and a stored playback rate.
 * Ambulance reads and rewrites these each call. It blinks eight light views, bounces the body
 * while a seat holds something, and turns the car from its drift over the last 30 samples. It also
 * rotates the wheels, steers a looping audio effect from recent speed, and slides the car with
 * frame-rate-independent friction at room edges. MPC_ambulanceXXX repeats only the volume step,
 * from the stored rate, without changing that rate. Exhaust_init builds an idle particle emitter
 * and hands three cached objects to _find_vehicleView.
 */
using System;
using System.Collections.Generic;
using App.Sync;
using AppUtilities;
using AudioPlayback;
using CocosSharp;
using Collections2;
using Conversion;
using Effects.ReverseFade;
using ExtensionMethods;
using Nb4W4rDicAHvwKk6dq7;
using Timing;
using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Volume follows the stored rate: while the flag is set it rises at most 0.05 per call
		/// toward rate minus 0.5; for example, rate 1.2 and volume 0.3 give 0.35. While the flag is
		/// clear it falls 0.01 per call, the rate is pulled down with it, and the result is clamped
		/// to 0..1.
		/// </summary>
		public static void MPC_ambulanceXXX(ObjectView car)
		{
			AudioPlayer siren = car.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(15554), true);
			siren.Position = car.Object.Value(ResourceStrings.ReadResourceString(15384));
			siren.Looping = true;
			float level = siren.Volume;
			if (car.Object.Bool(ResourceStrings.ReadResourceString(15554)))
			{
				level = siren.Position - 0.5f;
				if (level > siren.Volume)
				{
					level = siren.Volume + 0.05f;
				}
			}
			else
			{
				level -= 0.01f;
				siren.Position = level + 0.5f;
			}
			level = Math.Min(level, 1f);
			level = Math.Max(level, 0f);
			siren.Volume = level;
		}

		public static void Ambulance(ObjectView car)
		{
			ObjectView markerView = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15766));
			ObjectView seatView = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15718));
			// Returns before markerView is touched; the later null test on seatView can never be
			// true.
			if (seatView == null)
			{
				return;
			}
			DHObject occupant = (seatView == null) ? null : seatView.Object.GetObjectOn(ResourceStrings.ReadResourceString(16098));
			markerView.SetIsHidden((occupant == null) || occupant.PersonType.IsEqualToString(ResourceStrings.ReadResourceString(16120)));
			ObjectView light1 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15892));
			ObjectView light2 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15908));
			ObjectView light3 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15924));
			ObjectView light4 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15940));
			ObjectView light5 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15956));
			ObjectView light6 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15972));
			ObjectView light7 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15988));
			ObjectView light8 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(16004));
			if (car.Object.Bool(ResourceStrings.ReadResourceString(15554)))
			{
				// Wall-clock ticks at 20 per second: light1 shows in the first half of each
				// 20-tick cycle and light2 in the second, and both show only on even ticks. For
				// example, 100.3 s gives tick 2006, which is 6 in the cycle and even, so light1
				// shows and light2 hides.
				DateTime utcNow = DateTime.UtcNow;
				double seconds = utcNow.Ticks / 10000000.0;
				ulong tick = (ulong)(seconds * 20.0);
				light1.SetIsHidden(tick % 20UL > 10UL || tick % 2UL != 0UL);
				light2.SetIsHidden(tick % 20UL < 10UL || tick % 2UL != 0UL);
				// Same pattern at 16 and then 25 ticks per second, so the pairs flash out of step;
				// light4 and light8 mirror light3 and light7.
				tick = (ulong)(seconds * 16.0);
				light3.SetIsHidden(tick % 20UL > 10UL || tick % 2UL != 0UL);
				light4.SetIsHidden(light3.GetIsHidden());
				light7.SetIsHidden(tick % 20UL < 10UL || tick % 2UL != 0UL);
				light8.SetIsHidden(light7.GetIsHidden());
				tick = (ulong)(seconds * 25.0);
				light5.SetIsHidden(tick % 20UL > 10UL || tick % 2UL != 0UL);
				light6.SetIsHidden(tick % 20UL < 10UL || tick % 2UL != 0UL);
				Bother_dog(car);
			}
			else
			{
				light1.SetIsHidden(true);
				light2.SetIsHidden(true);
				light3.SetIsHidden(true);
				light4.SetIsHidden(true);
				light5.SetIsHidden(true);
				light6.SetIsHidden(true);
				light7.SetIsHidden(true);
				light8.SetIsHidden(true);
			}

			ObjectView wheelFront = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15182));
			ObjectView wheelBack = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(15224));
			ObjectView seat1 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(14838));
			ObjectView seat2 = (ObjectView)car.Object.TempObject(ResourceStrings.ReadResourceString(14970));
			bool occupied = car.Object.Bool(ResourceStrings.ReadResourceString(12184));
			// On the first frame a seat holds something, the occupancy flag and siren flag are set
			// and the second effect is created once; emptying both seats clears the two flags.
			if (seat1.Object.GetObjectOn(ResourceStrings.ReadResourceString(10824)) != null || seat2.Object.GetObjectOn(ResourceStrings.ReadResourceString(10824)) != null)
			{
				if (!occupied)
				{
					car.Object.BoolValue(ResourceStrings.ReadResourceString(12184), true);
					car.Object.BoolValue(ResourceStrings.ReadResourceString(15554), true);
					car.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(15398), true);
				}
				// For a non-negative random value this gives 0 or 0.4. The body goes up by that
				// amount and the wheels go down by it, so the wheels stay near their base height
				// while the body jitters.
				float bounce = AppHelper.NextRandomValue() % 2 / 2.5f;
				car.SetLogicalPosition(new CCPoint(car.GetLogicalPosition().X, car.Object.Center.Y + bounce));
				wheelFront.SetLogicalPosition(new CCPoint(wheelFront.GetLogicalPosition().X, wheelFront.Object.Center.Y - bounce));
				wheelBack.SetLogicalPosition(new CCPoint(wheelBack.GetLogicalPosition().X, wheelBack.Object.Center.Y - bounce));
			}
			else if (occupied)
			{
				car.Object.BoolValue(ResourceStrings.ReadResourceString(12184), false);
				car.Object.BoolValue(ResourceStrings.ReadResourceString(15554), false);
			}

			// Assumes the stored value is an ObjectList. Newest X goes to the front and the list
			// is capped at 30, so distance is the travel across the last 30 samples. Facing flips
			// only past ±200 to avoid jitter.
			ObjectItem storedValue = car.Object.ObjectValue(ResourceStrings.ReadResourceString(14852));
			ObjectList positions = null;
			if (storedValue is ObjectList)
			{
				positions = (ObjectList)storedValue;
			}
			positions.Insert(0, ObjectItem.ToNumberValue((int)car.GetLogicalPosition().X));
			if (positions.Count > 30)
			{
				positions.RemoveAt(positions.Count - 1);
				int distance = (int)car.GetLogicalPosition().X - positions[positions.Count - 1].IntValue();

				if (car.Object.Moving)
				{
					if (distance > 200)
					{
						car.Object.BoolValue(ResourceStrings.ReadResourceString(13354), false);
					}
					else if (distance < -200)
					{
						car.Object.BoolValue(ResourceStrings.ReadResourceString(13354), true);
					}
				}

			}
			bool facingLeft = car.Object.Bool(ResourceStrings.ReadResourceString(13354));
			if (facingLeft)
			{
				// Facing left mirrors X only: ScaleY stays positive. The wheel angle is X/1.2 in
				// degrees mod 360, negated; X 600 at scale 1 gives -140.
				car.ScaleX = -Math.Abs(car.ScaleX);
				car.ScaleY = -car.ScaleX;
				float angle = -(int)(car.GetLogicalPosition().X / 1.2 / (double)car.ScaleY) % 360;
				wheelBack.SetRotationAngle(angle);
				wheelFront.SetRotationAngle(angle);
			}
			else
			{
				car.ScaleX = Math.Abs(car.ScaleX);
				car.ScaleY = car.ScaleX;
				float angle = (int)(car.GetLogicalPosition().X / 1.2 / (double)car.ScaleY) % 360;
				wheelBack.SetRotationAngle(angle);
				wheelFront.SetRotationAngle(angle);
			}
			string direction = ResourceStrings.ReadResourceString(13366);
			string position_state = ResourceStrings.ReadResourceString(13394);
			if (facingLeft)
			{
				direction = ResourceStrings.ReadResourceString(13354);
				position_state = ResourceStrings.ReadResourceString(13446);
			}
			List<ObjectView> list = new List<ObjectView>
			{
				seat1,
				seat2
			};

			foreach (ObjectView seat in list)
			{
				seat.Object.StringValue(ResourceStrings.ReadResourceString(10824), direction);
				seat.ScaleX = (facingLeft ? (-Math.Abs(seat.ScaleX)) : Math.Abs(seat.ScaleX));
				seat.ScaleY = Math.Abs(seat.ScaleX);
				if (seat.GetSubviews().Count > 0)
				{
					ObjectView passengerView = (ObjectView)seat.GetSubviews()[0];
					passengerView.Object.Position_state = position_state;
					passengerView.UpdateImage();
				}
			}

			// Ambulance_init reruns only when the facing stored under this key changes, and the
			// key is updated first.
			if (car.Object.Bool(ResourceStrings.ReadResourceString(15426)) != facingLeft)
			{
				car.Object.BoolValue(ResourceStrings.ReadResourceString(15426), facingLeft);
				Ambulance_init(car);
			}
			float recentTravel = 0f;
			// The differences telescope to positions[0] minus positions[4], which is the travel
			// over four samples.
			if (positions.Count > 5)
			{
				for (int i = 1; i < 5; i++)
				{
					recentTravel += positions[i - 1].IntValue() - positions[i].IntValue();
				}
			}
			AudioPlayer siren = car.RoomView.GetOrCreateEffect(ResourceStrings.ReadResourceString(15554), true);
			float rate = car.Object.Value(ResourceStrings.ReadResourceString(15384));
			siren.Looping = true;
			// The target rate is 1 plus speed/500; travel 40 gives 1.08. The rate rises by 0.01
			// per call without passing the target. It falls by 0.01 with no floor at the target.
			float targetRate = Math.Abs(recentTravel) / 500f + 1f;
			if (rate < targetRate)
			{
				rate = Math.Min(targetRate, rate + 0.01f);
			}
			else if (rate > targetRate)
			{
				rate -= 0.01f;
			}

			float level = siren.Volume;
			if (car.Object.Bool(ResourceStrings.ReadResourceString(15554)))
			{
				level = rate - 0.5f;
				if (level > siren.Volume)
				{
					level = siren.Volume + 0.05f;
				}
			}
			else
			{
				level -= 0.01f;
				rate = level + 0.5f;
			}
			level = Math.Min(level, 1f);
			level = Math.Max(level, 0f);
			siren.Volume = level;
			siren.Position = rate;
			// Writing the rate back is what lets the next call and MPC_ambulanceXXX resume from
			// it.
			car.Object.ValueValue(ResourceStrings.ReadResourceString(15384), (double)rate);
			// The rest of this method, with draw order, edge handling and sliding, runs only while
			// the object is not Moving.
			if (car.Object.Moving)
			{
				return;
			}
			car.Object.SurfaceElevation = car.Object.Center.Y + car.Object.Height * car.ScaleY / 2f;
			car.Presenter.Index = 200 * (int)car.Object.SurfaceElevation;
			// Friction is scaled to 20 ms frames: at a 40 ms delta it becomes 0.95 squared, or
			// 0.9025 per call.
			double frameFactor = GameClock.GetDeltaTime() / 0.02;
			float friction = 0.95f;
			bool atEdge = false;
			if (car.Object.Center.X < 0f)
			{
				// Left edge: with a left neighbour tile and full scale, a fast leftward car is
				// stopped only when more than 500 units out. Otherwise a car still moving left
				// gets the stronger 0.8 friction, and any other velocity is set to exactly 6 to
				// push it back in.
				if (car.ScaleY > 0.99 && DeviceEnvironment.GetInstance().FindNeighborTile(car.Object.Room, -1, 0) != null)
				{
					if (car.Object.Vector_x < -1f && car.GetLogicalPosition().X < -500f)
					{
						car.Object.Vector_x = 0f;
					}
				}
				else
				{
					if (car.Object.Vector_x < 0f)
					{
						atEdge = true;
					}
					if (car.Object.Vector_x >= 0f)
					{
						car.Object.Vector_x = 6f;
					}
				}
			}
			// Right edge mirrors this with no scale check, using 1524 as the stop limit and -6 as
			// the push.
			if (car.Object.Center.X > car.Object.Room.GetWidth())
			{
				if (DeviceEnvironment.GetInstance().FindNeighborTile(car.Object.Room, 1, 0) == null)
				{
					if (car.Object.Vector_x > 0f)
					{
						atEdge = true;
					}
					if (car.Object.Vector_x <= 0f)
					{
						car.Object.Vector_x = -6f;
					}
				}
				else if (car.Object.Vector_x > 1f && car.GetLogicalPosition().X > 1524f)
				{
					car.Object.Vector_x = 0f;
				}
			}
			if (atEdge)
			{
				friction = 0.8f;
			}
			car.Object.Vector_x = car.Object.Vector_x * (float)Math.Pow((double)friction, frameFactor);
			// Snaps tiny velocities to zero so the car settles instead of creeping forever.
			if (Math.Abs(car.Object.Vector_x) < 0.01)
			{
				car.Object.Vector_x = 0f;
			}
			car.Object.Center = new CCPoint(car.Object.Center.X + car.Object.Vector_x, car.Object.Center.Y);
			car.SetLogicalPosition(new CCPoint(car.Object.Center.X, car.GetLogicalPosition().Y));
		}

		public static void Exhaust_init(ObjectView view)
		{
			// The emitter is started and stopped at once, so it is created without running; the
			// five-particle setup is left in place for later use.
			ParticleEmitter particleEmitter = new ParticleEmitter(CGRect.Make(-1024f, -768f, 3072f, 1768f));
			view.AddSubview(particleEmitter);
			particleEmitter.StartAtParticle(new CCPoint(1024f, 768f), typeof(ReverseFadeParticle), 5, 0.4f, null, null);
			particleEmitter.Stop();

			DHObject vehicle = DeviceEnvironment.GetCachedObject2(ResourceStrings.ReadResourceString(12740));
			_find_vehicleView(vehicle, view);
			vehicle = DeviceEnvironment.GetCachedObject2(ResourceStrings.ReadResourceString(16098));
			_find_vehicleView(vehicle, view);
			vehicle = DeviceEnvironment.GetCachedObject2(ResourceStrings.ReadResourceString(16132));
			_find_vehicleView(vehicle, view);
		}
	}
}
