/*
 * Interaction handlers on the Interactions partial class. Each returns true when it acts and false
 * when its precondition fails. Fishfoodpour is called repeatedly while the poured object moves,
 * and keeps its progress in keyed values on that object. Fishfoodpour_stop clears those keys so
 * the next pour starts over, and stops the subject's emitter.
 */
using App.Sync;
using AppUtilities;
using CocosSharp;
using Easing;
using Effects2;
using Nb4W4rDicAHvwKk6dq7;
using ParticleEffects;
using System;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
	partial class Interactions
	{
		public static bool Fishfoodpour(ObjectView obj, ObjectView subject)
		{
			if (subject == null)
			{
				return false;
			}

			// If the subject has several ParticleEmitter subviews, the last one found is used.
			ParticleEmitter emitter = null;
			foreach (ViewSprite emitter_check in subject.GetSubviews())
			{
				if (emitter_check is ParticleEmitter)
				{
					emitter = (ParticleEmitter)emitter_check;
				}
			}

			// Key 27842 marks that the easing animation has started, so it runs once per pour. Key
			// 27826 takes the completion flag, so effects wait until it finishes.
			if (!obj.Object.Bool(Localization.ReadResourceString(27826)) && !obj.Object.Bool(Localization.ReadResourceString(27842)))
			{
				ViewSprite.RunAnimationCore(0.3, 0, EaseType.SineOut, () => { obj.UpdatePosition(); }, (did) =>
				{
					obj.Object.BoolValue(Localization.ReadResourceString(27826), did);
				});
				obj.Object.BoolValue(Localization.ReadResourceString(27842), true);
			}

			// Particles fire only when the stored previous Vector_y (key 27860) was positive and
			// the current one is negative. For example, previous 3 and now -1 emits; previous -1
			// and now -2 does not.
			if (obj.Object.Bool(Localization.ReadResourceString(27826)) && obj.Object.Vector_y < 0 && obj.Object.Value(Localization.ReadResourceString(27860)) > 0)
			{
				CCPoint point = obj.ComputeConvertedPoint(new CCPoint(obj.Object.Width / 2f, 0f), subject);
				// Both particle counts are 2 when DeviceEnvironment.GetOne() returns 0, and 5
				// otherwise.
				emitter.StartAtParticle(point, typeof(SmokeParticle), DeviceEnvironment.GetOne() == 0 ? 2 : 5, DeviceEnvironment.GetOne() == 0 ? 2 : 5, null);
				obj.PlaySound();
				emitter.Start();
				emitter.UpdateParticles(0);
				emitter.Stop();
				obj.RoomView.FindObjectViewByName(Localization.ReadResourceString(14812)).Object.ObjectValue(Localization.ReadResourceString(25766), DateTime.UtcNow);
			}

			// Saving Vector_y lets the next call detect the sign change.
			obj.Object.ValueValue(Localization.ReadResourceString(27860), obj.Object.Vector_y);
			return true;
		}

		public static bool Fishfoodpour_stop(ObjectView obj)
		{
			if (obj.InteractingWith == null)
			{
				return false;
			}

			obj.Object.BoolValue(Localization.ReadResourceString(27826), false);
			obj.Object.BoolValue(Localization.ReadResourceString(27842), false);

			// An unrotated object returns false and leaves the emitter untouched.
			if(obj.GetRotationAngle() == 0)
			{
				return false;
			}
			else
			{
				ViewSprite.RunAnimationCore(0.3, 0, EaseType.SineOut, () =>
				{
					ParticleEmitter emitter = null;
					foreach (ViewSprite emitter_check in obj.InteractingWith.GetSubviews())
					{
						if (emitter_check is ParticleEmitter)
						{
							emitter = (ParticleEmitter)emitter_check;
						}
					}
					emitter.Stop();
				}, null);
				return true;
			}
		}

		public static bool Changecd(ObjectView newcd, ObjectView stereo)
		{
			// The same key that types the disc also names, on the stereo, the disc it currently
			// holds.
			if (!newcd.Object.IsType(Localization.ReadResourceString(16660)))
			{
				return false;
			}

			// The position is converted into the stereo's space before reparenting, and the
			// animation then eases it into place.
			newcd.SetLogicalPosition(newcd.GetParentView().ComputeConvertedPoint(newcd.GetLogicalPosition(), stereo));
			stereo.AddSubview(newcd);
			stereo.Object.BoolValue(Localization.ReadResourceString(14352), true);
			Animations.Stereo(stereo);
			ViewSprite.RunAnimationCore(1.2, 0, EaseType.BackOut, () =>
			{
				newcd.UpdatePosition();
			},
			(did) =>
			{
				newcd.SetTouchEnabled(true);
			});
			// Touch stays off during the 1.2-second animation and is restored in its completion
			// callback.
			newcd.SetTouchEnabled(false);

			ObjectView oldcd = stereo.RoomView.FindObjectViewByName(stereo.Object.String(Localization.ReadResourceString(16660)));
			oldcd.SetTouchEnabled(true);
			oldcd.SetLogicalPosition(stereo.RoomView.ConvertPointFrom(oldcd.GetLogicalPosition(), stereo));
			stereo.RoomView.AddObjectView(oldcd);
			stereo.Object.StringValue(Localization.ReadResourceString(16660), newcd.Object.Name);
			// For a non-negative random value the X offset falls between -60 and 59. For example,
			// 250 % 120 = 10, giving -50.
			oldcd.Object.PlaceAt(new CCPoint(oldcd.GetLogicalPosition().X + AppHelper.NextRandomValue() % 120 - 60f, oldcd.GetLogicalPosition().Y));
			oldcd.UpdatePosition();
			return true;
		}

		public static bool Vase(ObjectView xobject, ObjectView subject)
		{
			// Only objects of type 27886 are held, drawn at index 1.
			if (xobject.Object.IsType(Localization.ReadResourceString(27886)))
			{
				subject.Hold(xobject, Localization.ReadResourceString(10824));
				subject.Object.StopMoving();
				xobject.Object.Position_state = Localization.ReadResourceString(25808);
				xobject.UpdateImage();
				subject.PlaySound();
				xobject.UpdatePosition();
				xobject.Presenter.Index = 1;

				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
