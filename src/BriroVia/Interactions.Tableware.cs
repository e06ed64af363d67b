/*
 * Interaction handlers for a drag-and-drop room scene. Each static method gets the view of the
 * dragged object and usually a target view. It checks type, position, motion or elapsed time, then
 * moves, reparents, rescales or restates the objects, plays a sound or effect, and reports whether
 * it acted; most return true when they do. Several handlers set Presenter.Index to elevation times
 * 200 to keep draw order matched to depth. Fork_meal and Fork_meal_stop share a timestamp stored
 * on the fork under one key: the first sets and reads it, the second clears it.
 */
using System;
using System.Collections.Generic;
using CocosSharp;

namespace BriroVia
{
	// class to hold any custom functions referenced by game code.
	partial class Interactions {

		/// <summary>
		/// Snaps the pencil onto the box's logical position, one elevation unit below the box, so
		/// the index puts it just under it; for example box elevation 10 gives pencil elevation 9
		/// and index 1800. Wide pencils are scaled down toward a 50-unit width. The pencil is
		/// destroyed after 0.25 seconds, so the snap and sound are seen before it disappears.
		/// </summary>
		public static bool Return_pencil(ObjectView pencil, ObjectView box)
		{
			pencil.Object.Position_state = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5902);
			pencil.UpdateImage();
			pencil.Object.Center = new CCPoint(box.GetLogicalPosition().X,box.GetLogicalPosition().Y);
			pencil.Object.SurfaceElevation = box.Object.SurfaceElevation -1;
			pencil.Presenter.Index = (int)(pencil.Object.SurfaceElevation * 200);

			if (pencil.Object.Width > 50){
				pencil.SetUniformBaseScale(50/pencil.Object.Width);
			}

			box.PlaySound();
			pencil.ScheduleOnce(pencil.Destroy, 0.25f);

				return true;
		}

		/// <summary>
		/// Rejects a tissue moving faster than 80, or a person with an object on it under the
		/// checked key. The nose is a 2x2 rectangle at the person's horizontal middle and vertical
		/// offset v, and v defaults to 65 when the stored value is zero.
		/// </summary>
		public static bool Blow_nose(ObjectView person, ObjectView tissue)
		{
			if (tissue.Object.MovingSpeed() > 80)
			{
					return false;
			}

			if (person.Object.GetObjectOn(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13836)) != null)
			{
					return false;
			}

			int v = (int)person.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27914));
			if (v == 0)
			{
				v = 65;
			}
			CGRect state = CGRect.Make(person.Object.Width / 2 - 1, v, 2, 2);

			// The tissue's frame is converted into the person's coordinates so both rectangles are
			// compared in the same space.
			CGRect noseColidingsNose = tissue.GetParentView().ComputeConvertedRect(tissue.GetFrameRect(), person);
			if (!CGRect.IntersectsRect(noseColidingsNose, state))
			{
				return false;
			}
			// While the sound is still playing, contact counts as handled without restarting the
			// sound or resetting the state.
			if (tissue.SoundPlaying)
			{
				return true;
			}

			tissue.PlaySound();
			tissue.Object.State = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29712);
			tissue.UpdateImage();
		 	return true;
		}

		/// <summary>
		/// Acts only for two object types. The body's center is moved to the drag point just long
		/// enough to find the surface under it, then restored, so only elevation changes here.
		/// </summary>
		public static bool Perspective_drag(ObjectView person, ObjectView v)
		{
			DHObject body = person.Object;
			if (body.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5042)))
			{
			}
			else if (body.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(10800)))
			{
			}
			else
			{
				return false;
			}

			CCPoint cPoint = body.Center;
			body.Center = person.GetLogicalPosition();
			DHObject subjectSurface = body.MoveToSurface();
			float centerY = body.Center.Y;
			float floorLevel = body.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13488));
			// With no surface found, elevation is raised to a nonzero floor level so the body
			// cannot sit below it.
			if (subjectSurface == null && floorLevel != 0 && floorLevel > centerY)// cannot be below the floor
			{
				body.SurfaceElevation = floorLevel;
			}
			body.Center = cPoint;

			float scale = 1;
			// No surface, or a zero first projection value, means no perspective: scale stays 1
			// and index 400000 draws the body above the room's depth-sorted views.
			if (subjectSurface == null || subjectSurface.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13556)) == 0)
			{
				person.Presenter.Index = 400000;
			}
			else
			{
				int minElevation = person.RoomView.GetTopDepthAt(person.GetLogicalPosition());
				if (minElevation != 0 && body.SurfaceElevation < minElevation)
				{
					body.SurfaceElevation = minElevation + 1;
				}

				float ceiling = subjectSurface.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13556)); //projection variables
				float floor = subjectSurface.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13602));
				float surfaceTop = subjectSurface.Center.Y - subjectSurface.Height / 2;

				// Scale interpolates linearly from the ceiling value at the surface top to the
				// floor value at its bottom; with ceiling 0.5, floor 1, top 100, height 200 and
				// elevation 200, scale is 0.5 + 100/200*0.5 = 0.75.
				scale = ceiling + (body.SurfaceElevation - surfaceTop) / subjectSurface.Height * (floor - ceiling);
				// Elevation becomes the scaled bottom edge: drag Y plus half the scaled height.
				body.SurfaceElevation = person.GetLogicalPosition().Y + body.Height * scale / 2;

				// If the new bottom edge is above the room's top depth, it is clamped just past it
				// and the scale is recomputed for the clamped elevation.
				if (minElevation != 0 && body.SurfaceElevation < minElevation)
				{
					body.SurfaceElevation = minElevation + 1;
					scale = ceiling + (body.SurfaceElevation - surfaceTop) / subjectSurface.Height * (floor - ceiling);
				}
				person.Presenter.Index = (int)(body.SurfaceElevation * 200);
			}

			person.SetUniformBaseScale(scale);
			// Scale is stored on the object so it persists beyond the view.
			body.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), scale);
			return false;
		} 

		/// <summary>
		/// Both dock handlers attach the phone under different keys; this one plays the phone's
		/// drop sound, the next one the dock's sound.
		/// </summary>
		public static bool Coffee_pot_dock(ObjectView phone, ObjectView dock)
		{
			dock.Hold(phone, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29724));
			phone.PlayDropSound();
			return true;
		}
		public static bool Dock_phone(ObjectView phone, ObjectView dock)
		{
			dock.Hold(phone, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29746));
			dock.PlaySound();
			return true;
		}

		/// <summary>
		/// Needs a moving fork carrying nothing; once it holds the spawned object, later calls stop
		/// at the subview check.
		/// </summary>
		public static bool Fork_meal(ObjectView fork, ObjectView meal)
		{
			if (!fork.Object.Moving)
				return false;
			if (fork.GetSubviews().Count > 0)
				return false;

			// The first qualifying call stamps the time; elapsed seconds are the negated
			// difference from now.
			DateTime? dropTime = fork.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29768)).ToObject() as DateTime?;
			if (!dropTime.HasValue)
			{
				dropTime = DateTime.UtcNow;
				fork.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29768), (object)dropTime);
			}

			double secs = -dropTime.Value.Subtract(DateTime.UtcNow).TotalSeconds;
			// Under 0.5 seconds nothing happens, after that the fork flips once if unrotated, and
			// only after one second can it pick up food.
			if (secs < 0.5)
				return true;

			if (fork.GetRotationAngle() == 0)
			{
				FlipViewAction flip = new FlipViewAction();
				flip.HalfTurnView = fork;
				Effects2.ViewSprite.RunAnimation(0.2, flip.Execute);
			}

			secs = -dropTime.Value.Subtract(DateTime.UtcNow).TotalSeconds;
			if (secs < 1)
				return true;

			// The point (10,20) in fork coordinates is converted into meal coordinates; it must
			// lie inside the meal while vertical velocity is strictly between 0 and 4.
			CCPoint tip = meal.ConvertPointFrom(new CCPoint(10, 20), fork);
			if (!(fork.Object.Vector_y > 0 && fork.Object.Vector_y < 4))
				return true;
			if (!CGRect.ContainsPoint(meal.GetContentBounds(), tip))
				return true;

			Storage.PropertyBag mutableDictionary = new Storage.PropertyBag();

			List<string> worDs = new List<string>();
			worDs.Add(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29784));
			worDs.Add(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29798));
			worDs.Add(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29816));
			// One of the three words is picked at random and inserted into two of the new object's
			// keys.
			string ana = worDs[AppUtilities.AppHelper.NextRandomValue() % worDs.Count];

			ExtensionMethods.MyExtensions.SetObjectForKey(mutableDictionary, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29840) + ana, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14264));
			ExtensionMethods.MyExtensions.SetObjectForKey(mutableDictionary, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28838), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(2658));
			ExtensionMethods.MyExtensions.SetObjectForKey(mutableDictionary, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29866) + ana + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(11892), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5206));
			ExtensionMethods.MyExtensions.SetObjectForKey(mutableDictionary, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28892), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28922));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToBoolValue(true), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5826));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToBoolValue(true), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28950));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToBoolValue(true), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(10746));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToBoolValue(true), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28110));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToNumberValue(-10L), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5290));
			ExtensionMethods.MyExtensions.SetValueForKey(mutableDictionary, Conversion.ObjectItem.ToNumberValue(-10L), Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5296));

			DHObject vv = new DHObject(mutableDictionary, fork.Object.Room);
			vv.State = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(22060);
			fork.Object.Room.AddObject(vv);

			ObjectView spoon = new ObjectView(vv);
			fork.RoomView.AddObjectView(spoon);
			// The new object is placed at (8, height-4) in fork coordinates, converted to room
			// coordinates, then held by the fork.
			spoon.SetLogicalPosition(fork.RoomView.ConvertPointFrom(new CCPoint(8, fork.Object.Height - 4f), fork));

			fork.Hold(spoon, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27974));

			return true;
		}
		/// <summary>
		/// True only when the first object is of the checked type; the subject is not examined.
		/// </summary>
		public static bool Spatula_rest_test(DHObject Object, DHObject subject)
		{
			if (Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28020))){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets one flag only while something is carried, and clears the other flag on every call.
		/// </summary>
		public static bool Scoop_food_stop(ObjectView Object){
			if (Object.GetSubviews().Count > 0)
				Object.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28184), true);

			Object.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29960), false);

			return true;
		}

		public static bool Spatula_rest(ObjectView Object, ObjectView subject)
		{

			if (Object.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28020)))
			{
				Object.Object.Position_state = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29918);

			}
			else
			{
				return false;
			}
			// Adds a small random vertical offset (remainder mod 5) and rotation (remainder mod
			// 10) so resting objects do not line up exactly.
			Object.SetLogicalPosition(new CCPoint(Object.GetLogicalPosition().X,Object.GetLogicalPosition().Y + AppUtilities.AppHelper.NextRandomValue() % 5));
			Object.SetRotationAngle(AppUtilities.AppHelper.NextRandomValue() % 10);

			subject.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29934), false);
			Object.UpdateImage();
			return true;
		}

		/// <summary>
		/// After Hold, the object's center is synced to where the view now sits.
		/// </summary>
		public static bool Return_plate(ObjectView tray, ObjectView holder)
		{
			if (tray.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(28006))){

				holder.Hold(tray, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20054));
				tray.Object.Center = tray.GetLogicalPosition();
			}
			else
			{
				return false;
			}

			// With two or fewer objects on the holder under this key a drop sound plays; with
			// more, an effect named by the same key is used instead.
			if (((Collections2.ObjectList)holder.Object.GetObjectsOn(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20054))).Count <= 2)
				tray.PlayDropSound();
			else
				tray.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20054), false);
			
			return true;

		}

		public static bool Return_cup(ObjectView cup, ObjectView holder)
		{
			if (!cup.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(16998)))
			{
				return false;
			}

			// Cups whose checked value is above 1 are refused.
			if (cup.Object.Value(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13824)) > 1)
			{
				return false;
			}

			holder.Hold(cup, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20078));
			cup.Object.Center = cup.GetLogicalPosition();
			cup.Object.Position_state = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20098);
			cup.UpdateImage();

			return true;
		}

		/// <summary>
		/// When the state matches the checked string the timestamp and rotation are left as they
		/// are; otherwise clearing the timestamp makes the next Fork_meal restart its timing, and
		/// the rotation animates back over 0.2 seconds.
		/// </summary>
		public static void Fork_meal_stop(ObjectView subject)
		{
			ResetViewAction reset = new ResetViewAction();
			reset.ResettingView = subject;

			if (ExtensionMethods.MyExtensions.IsEqualToString(subject.Object.State, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20164)))
			{
				return;
			}

			subject.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29768), (object)null);
			Effects2.ViewSprite.RunAnimation(0.2, reset.ResetRotation);
		}


		/// <summary>
		/// Refused when carrying something, of the wrong type, or with a logical Y greater than the
		/// holder's.
		/// </summary>
		public static bool Return_fork(ObjectView fork, ObjectView holder)
		{
			if (fork.GetSubviews().Count > 0)
				return false;

			if (!fork.Object.IsType(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(27956)))
			{
				return false;
			}


			if (fork.GetLogicalPosition().Y > holder.GetLogicalPosition().Y)
			{
				return false;
			}

			fork.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(29886), false);
			holder.Hold(fork, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(20116));

			return true;
		}
	}
}
