/*
 * Holds per-object animation handlers that each take an object view and adjust its model object,
 * position, sound or running actions every time they are called. The vehicle handler moves a car
 * into the view's room once it has driven past the edge of an adjacent room. It shifts the car's X
 * by a room width and raises it so its upper edge reaches at least 820. The washing machine
 * handlers toggle a boolean flag on a companion view found by name, and keep an endless rotation
 * and a sound in step with that flag. Start_insect, Insect and Killbee share an active flag and a
 * falling flag on the insect's object.
 */
using App.Sync;
using AppUtilities;
using Behaviors;
using CocosSharp;
using Effects.ReverseFade;
using Nb4W4rDicAHvwKk6dq7;
using Notification;
using System;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	internal partial class Animations
	{
		/// <summary>
		/// Returns early while the shared handler is active, when there is no car, or when the car
		/// is already in the view's room; otherwise it tries two fixed room transfers by grid
		/// offset, then the left and right neighbours.
		/// </summary>
		public static void _find_vehicleView(DHObject car, ObjectView view)
		{
			var handler = ObjectHandlers.GetSharedHandler();
			if (handler != null && handler.IsActive)
			{
				return;
			}

			if (car == null)
			{
				return;
			}

			if (car.Room == view.Object.Room)
			{
				return;
			}

			// Moving from the room at offset (101,100) into the room at offset (4,-1) places the
			// car at (700,300) whatever its previous position was, and passes 0.3 to ValueValue,
			// against 1 for the reverse move below.
			if (view.Object.Room.GetOffsetY() == -1 && view.Object.Room.GetOffsetX() == 4
				&& car.Room.GetOffsetY() == 100 && car.Room.GetOffsetX() == 101)
			{
				car.Center = new CCPoint(700f, 300f);
				car.Room.MoveObjectTo(car, view.Object.Room);
				view.RoomView.UpdateObjectViews();
				ObjectPager.Instance.RequestRedraw();
				car.ValueValue(Localization.ReadResourceString(8220), 0.3);
				return;
			}

			// The reverse move happens only while the car's centre Y is below 500.
			if (view.Object.Room.GetOffsetY() == 100 && view.Object.Room.GetOffsetX() == 101
				&& car.Center.Y < 500f
				&& car.Room.GetOffsetY() == -1 && car.Room.GetOffsetX() == 4)
			{
				car.Center = new CCPoint(600f, 700f);
				car.Room.MoveObjectTo(car, view.Object.Room);
				view.RoomView.UpdateObjectViews();
				ObjectPager.Instance.RequestRedraw();
				car.ValueValue(Localization.ReadResourceString(8220), 1d);
				return;
			}

			// Low-lane cars must travel 50 units further past the edge before they switch rooms;
			// with width 200 and room width 1024, a low-lane car switches once Center.X > 1174,
			// any other car once Center.X > 924.
			var lowLane = car.Center.Y + car.Height / 2f < 680f;

			// A car in the left neighbour switches when it passes that room's right edge, and the
			// neighbour's width is subtracted so it appears at the left side of this room.
			var neighbor = DeviceEnvironment.GetInstance().FindNeighborTile(view.Object.Room, -1, 0);
			if (neighbor != null && car.Room == neighbor)
			{
				bool leftRoom;
				if (lowLane)
				{
					leftRoom = car.Center.X - car.Width / 2f > car.Room.GetWidth() + 50f;
				}
				else
				{
					leftRoom = car.Center.X + car.Width / 2f > car.Room.GetWidth();
				}

				if (!leftRoom)
				{
					return;
				}

				car.Center = new CCPoint(car.Center.X - car.Room.GetWidth(), car.Center.Y);
				// Raises the car so its upper edge is at least 820: with height 100 and centre Y
				// 600 the upper edge is 650, so the centre becomes 770.
				if (car.Center.Y + car.Height / 2f < 820f)
				{
					car.Center = new CCPoint(car.Center.X, 820f - car.Height / 2f);
				}
				neighbor.MoveObjectTo(car, view.Object.Room);
				view.RoomView.UpdateObjectViews();
				ObjectPager.Instance.RequestRedraw();
				return;
			}

			// Mirrors the left case for a car leaving the right neighbour past X 0, or past -50 in
			// the low lane; here the width of the view's room is added to X.
			neighbor = DeviceEnvironment.GetInstance().FindNeighborTile(view.Object.Room, 1, 0);
			if (neighbor == null || car.Room != neighbor)
			{
				return;
			}

			bool leftNeighbor;
			if (lowLane)
			{
				leftNeighbor = car.Center.X + car.Width / 2f < -50f;
			}
			else
			{
				leftNeighbor = car.Center.X - car.Width / 2f < 0f;
			}

			if (!leftNeighbor)
			{
				return;
			}

			car.Center = new CCPoint(car.Center.X + view.Object.Room.GetWidth(), car.Center.Y);
			if (car.Center.Y + car.Height / 2f < 820f)
			{
				car.Center = new CCPoint(car.Center.X, 820f - car.Height / 2f);
			}
			neighbor.MoveObjectTo(car, view.Object.Room);
			view.RoomView.UpdateObjectViews();
			ObjectPager.Instance.RequestRedraw();
		}

		public static void Exhaust(ObjectView view)
		{
			// The first subview is used as the emitter; it is started only once, while it has no
			// parent view, and is attached to the named view.
			var particles = view.GetSubviews()[0] as ParticleEmitter;

			var room = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(12740));

			if (room == null)
			{
				return;
			}

			if (particles.ParentObjectView == null)
			{
				particles.StartAtParticle(new CCPoint(1024f, 768f), typeof(ReverseFadeParticle), 5, 0.4f, null, room);
			}

			//определим координату трубы
			var pipe = particles.ConvertPointFrom(new CCPoint(11f, 186f), room);
			// This runs on every call, so the particle source follows the named view as it moves.
			particles.Source(pipe);

			// Particles run only while the named view's object has the same flag that the washing
			// machine handlers toggle.
			if (room.Object.Bool(Localization.ReadResourceString(12184)))
			{
				particles.Start();
			}
			else
			{
				particles.Stop();
			}

			// Keeps this view one draw-order index below the named view.
			view.Presenter.Index = room.Presenter.Index - 1;
		}

		public static void MPC_slidingDoor(ObjectView objectView)
		{
			var obj = objectView.Object;

			if (!objectView.SoundPlaying)
			{
				return;
			}

			var sound = objectView.PlaySound();

			// The stop effect plays at the previous volume when the door has halted exactly at one
			// of its two stored edge values; this must come before the next step, which sets the
			// volume from the now-zero speed.
			if (obj.Moving && sound.Volume > 0f && obj.Value(Localization.ReadResourceString(16154)) > 0f && obj.Vector_x == 0f)
			{
				var edge = obj.Center.X - obj.Width / 2f;
				if (edge == obj.Value(Localization.ReadResourceString(11324)) || edge == obj.Value(Localization.ReadResourceString(11348)))
				{
					var stopSound = objectView.RoomView.GetOrCreateEffect(Localization.ReadResourceString(16180), false);
					stopSound.Volume = sound.Volume;
				}
			}

			// For example, Vector_x of -1.5 gives volume 0.5.
			sound.Volume = Math.Abs(obj.Vector_x) / 3f;

			if (sound.Volume < 0.05 && !obj.Moving)
			{
				sound.Stop();
			}
		}

		/// <summary>
		/// Clearing an already set flag before calling Washing_machine makes that call take its
		/// start branch, so the rotation and sound restart on init.
		/// </summary>
		public static void Washing_machine_init(ObjectView view)
		{
			var batch = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(16202));
			if (batch != null)
			{
				if (batch.Object.Bool(Localization.ReadResourceString(12184)))
				{
					batch.Object.BoolValue(Localization.ReadResourceString(12184), false);
					Washing_machine(view);
				}
			}
		}

		/// <summary>
		/// The handler acts only when the two flags differ; with 16220 false and 12184 true, 12184
		/// becomes false and 16220 true, and then Washing_machine toggles the companion.
		/// </summary>
		public static void MPC_washing_machine_mpc(ObjectView laundry)
		{
			var aValue = laundry.Object.Bool(Localization.ReadResourceString(16220));
			var bValue = laundry.Object.Bool(Localization.ReadResourceString(12184));
			if (bValue != aValue)
			{
				laundry.Object.BoolValue(
					Localization.ReadResourceString(12184), bValue == false);

				laundry.Object.BoolValue(
					Localization.ReadResourceString(16220), bValue);

				Washing_machine(laundry);
			}
		}

		public static void Washing_machine_mpc(ObjectView laundry)
		{
			if (laundry.Object.Bool(Localization.ReadResourceString(12184)))
			{
				Bother_dog(laundry);
			}
		}

		/// <summary>
		/// Toggles the companion view: a set flag stops all its actions and the room sound; a clear
		/// flag plays the effect and starts a rotation of -90° every 0.1 s, repeated forever.
		/// </summary>
		public static void Washing_machine(ObjectView view)
		{
			var batch = view.RoomView.FindObjectViewByName(Localization.ReadResourceString(16202));
			if (batch == null)
			{
				return;
			}
			else
			{
				string sound;
				if (batch.Object.Bool(Localization.ReadResourceString(12184)))
				{
					batch.Object.BoolValue(Localization.ReadResourceString(12184), false);
					((CCNode)batch).StopAllActions();
					batch.RoomView.StopSound();
				}
				else
				{
					sound = Localization.ReadResourceString(16234);
					batch.RoomView.GetOrCreateEffect(sound, false);
					batch.Object.BoolValue(Localization.ReadResourceString(12184), true);

					CCRotateBy value = new CCRotateBy(0.1f, -90f);
					CCRepeatForever action = new CCRepeatForever(value);

					((CCNode)batch).RunAction(action);
				}
			}
		}

		/// <summary>
		/// Insect adds 1 to Vector_y on each call while this flag is set, so the vertical speed of
		/// -5 reaches zero after five calls.
		/// </summary>
		public static void Killbee(ObjectView objectView)
		{
			objectView.Object.BoolValue(Localization.ReadResourceString(16276), true);
			objectView.Object.Vector_y = -5f;
			objectView.Object.Vector_x = -5f;
			objectView.RoomView.GetOrCreateEffect(Localization.ReadResourceString(16288), false);
		}

		/// <summary>
		/// Does nothing while the insect is already active; otherwise it places the insect at the
		/// caller's Y and at a random X across the caller's width, so a random value ending in 25
		/// on a view at X 500 with width 80 gives 480.
		/// </summary>
		public static void Start_insect(ObjectView objectView)
		{
			var batch = objectView.RoomView.FindObjectViewByName(Localization.ReadResourceString(16312));
			if (batch == null)
			{
				return;
			}

			if (batch.Object.Bool(Localization.ReadResourceString(16322)))
			{
				return;
			}

			batch.Object.BoolValue(Localization.ReadResourceString(16322), true);
			batch.Object.BoolValue(Localization.ReadResourceString(16276), false);

			batch.SetNormalizedOpacity(1f);
			var x = objectView.GetLogicalPosition().X - objectView.Object.Width / 2f + AppHelper.NextRandomValue() % 100 / 100f * objectView.Object.Width;
			var y = objectView.GetLogicalPosition().Y;
			batch.SetLogicalPosition(new CCPoint(x, y));

			batch.Object.Vector_x = 0f;
			batch.Object.Vector_y = 0f;
		}

		public static void Insect(ObjectView objectView)
		{
			if (objectView.Object.Bool(Localization.ReadResourceString(16322)))
			{
				var batch = objectView.BackgroundSound;

				if (batch == null)
				{
					batch = objectView.PlayBackgroundSound(Localization.ReadResourceString(16338));
				}

				var obj = objectView.Object;
				// Outside a 10-unit margin around 1024×768 the sound fades by 0.02 per call, about
				// 50 calls from full volume; then the active flag is cleared, and the next call
				// hides the insect.
				if (objectView.GetLogicalPosition().X > 1034f || objectView.GetLogicalPosition().X < -10f
					|| objectView.GetLogicalPosition().Y < -10f || objectView.GetLogicalPosition().Y > 778f)
				{
					if (batch.GetVolume() > 0f)
					{
						batch.SetVolume(batch.GetVolume() - 0.02f);
					}
					else
					{
						batch.SetVolume(0f);
						obj.BoolValue(Localization.ReadResourceString(16322), false);
					}
				}
				else
				{
					batch.SetVolume(1f);
				}

				if (obj.Bool(Localization.ReadResourceString(16276)))
				{
					if (batch.GetVolume() > 0f)
					{
						batch.SetVolume(0.02f);
					}
					obj.Vector_y += 1f;
				}
				else
				{
					// Each random step lies between -0.2 and 0.198 per axis, which produces a
					// jittery flight.
					obj.Vector_y += (AppHelper.NextRandomValue() % 200 / 100f - 1f) / 5f;
					obj.Vector_x += (AppHelper.NextRandomValue() % 200 / 100f - 1f) / 5f;
				}

				((CCNode)objectView).ScaleX = ((obj.Vector_x < 0f) ? (-1f) : 1f);

				// The view's ScaleX has already been flipped to face the sign of Vector_x before
				// it is moved.
				objectView.SetLogicalPosition(new CCPoint(objectView.GetLogicalPosition().X + obj.Vector_x, objectView.GetLogicalPosition().Y + obj.Vector_y));
			}
			else
			{
				objectView.SetNormalizedOpacity(0f);
			}
		}
	}
}
