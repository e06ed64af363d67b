/*
 * Bathroom interaction handlers, each taking the dragged or acting view and its target and
 * returning whether the interaction took effect. Most first convert a position into the target's
 * local space and reject it unless it falls inside a fixed band. Some pass state between calls
 * through the model: Toothpaste sets the brush to "brushing" and Brush clears it. Shave and
 * Shave_stop toggle a shaving flag and swap background-sound volumes. Poster_hover and Poster_hang
 * hand off through a poster flag.
 */
using ExtensionMethods;
using AppUtilities;
using CocosSharp;
using System;

namespace BriroVia
{
    partial class Interactions
    {    

        /// <summary>
        /// Accepts only points in the target's middle half horizontally and not below the band set
        /// by half the first object's height minus 90, and only when that object's Amount is
        /// nonzero; then it spawns a drifting bubble object in the room.
        /// </summary>
        public static bool Blow_bubbles(ObjectView Object, ObjectView subject){

            CCPoint bubble = Object.GetLogicalPosition();
            CCPoint res = Object.FindParentView().ComputeConvertedPoint(bubble, subject);

            if (res.Y < Object.Object.Height / 2 - 90){
                return false;
            }

            if (res.X < subject.Object.Width / 4)
            {
                return false;
            }

            if (res.X > 3 * subject.Object.Width / 4)
            {
                return false;
            }

            if (Object.Object.Value(Property.Amount) == 0)
            {
                return false;
            }

            var now = DateTime.UtcNow;
            var timer = subject.Object.ObjectValue(Property.PreviousInteraction).Unwrap() as DateTime?;

            // Timer trace with a start at t=0: a call at 300 ms emits, at 800 ms returns false, at
            // 2100 ms restarts the timer but still returns false, and at 2300 ms emits again.
            // Bubbles are therefore only produced within 500 ms of a timer start.
            if (timer == null || now.Subtract(timer.Value).TotalMilliseconds > 2000)
            {
                subject.Object.ObjectValue(Property.PreviousInteraction, DateTime.UtcNow);
            }

            if (timer != null)
            {
                var diff = now.Subtract(timer.Value);

                if (diff.TotalMilliseconds > 500)
                {
                    return false;
                }
            }
            
            subject.PlaySound();

            var dict = new Storage.PropertyBag();
            dict.SetObjectForKey("bubbles/bottle_full.png", "full_frame");
            dict.SetObjectForKey("bubbles/bottle_empty.png", "empty_frame");
            dict.SetObjectForKey("bubbles/soap_bubbles_500x400/bubbles0", "default_animation");
            dict.SetObjectForKey("Soap bubbles", Property.ReadableType);
            // minX and minY are the subject's room-space position, offset inward by 10 and raised
            // by the subject's height.
            dict.SetValueForKey(Conversion.ObjectItem.ToDoubleObject(subject.RoomView.ConvertPointFrom(subject.GetLogicalPosition(), subject.FindParentView()).X - 10f), "minX");
            dict.SetValueForKey(Conversion.ObjectItem.ToDoubleObject(subject.RoomView.ConvertPointFrom(subject.GetLogicalPosition(), subject.FindParentView()).Y - subject.Object.Height + 10f), "minY");
            dict.SetValueForKey(Conversion.ObjectItem.ToNumberValue(1001L), Property.ItemName);

            var date = DateTime.UtcNow;
            // Expiry is now plus the random value modulo 5000 ms plus two seconds, so spawned
            // bubbles do not all vanish together.
            date = date.AddMilliseconds((double)(AppHelper.NextRandomValue() % 5000));
            dict.SetValueForKey(Conversion.ObjectItem.FromValue(date.AddSeconds(2)), "expire");

            // For a non-negative random value, speed falls between 0.5 and 0.995.
            dict.SetValueForKey(Conversion.ObjectItem.ToDoubleObject((float)(AppHelper.NextRandomValue() % 100) / 200d + 0.5), "movement_speed");

            var bubbles = new DHObject(dict, Object.Object.Room);
            Object.Object.Room.AddObject(bubbles);

            // Initial velocity: x is 10 to 24 and y is −10 to −19, for non-negative random values.
            bubbles.Vector_x = 10f + AppHelper.NextRandomValue() % 15;
            bubbles.Vector_y = -10f - AppHelper.NextRandomValue() % 10;

            // Bubbles spawned right of room x=512 have their horizontal drift reversed.
            if (subject.RoomView.ConvertPointFrom(subject.GetLogicalPosition(), subject.FindParentView()).X > 512f){
                bubbles.Vector_x = -bubbles.Vector_x;  
            }

            subject.RoomView.AddObjectView(new ObjectView(bubbles));

            return true;    
        }

        /// <summary>
        /// Lets clothes hang past either rail end by up to half their own width, then clamps them
        /// fully onto the rail. For example, with a rail width of 300 and clothes width of 80,
        /// padding is 40. A left edge at −30 is accepted, and the center is then set to 40 so the
        /// left edge lands at 0.
        /// </summary>
        public static bool Hang_clothes(ObjectView clothes, ObjectView rail){

            int padding = (int)(clothes.Object.Width/2);

            CCPoint res = rail.ConvertPointFrom(new CCPoint(clothes.GetFrameRect().origin.X,0), clothes.FindParentView());

            if (res.X < -padding){
                return false;
            }

            CCPoint res2 = rail.ConvertPointFrom(new CCPoint(clothes.GetFrameRect().origin.X + clothes.GetFrameRect().Size.Width,0), clothes.FindParentView());
            if (res2.X > rail.Object.Width + padding){ 
                return false;
            }
            // Lowers the clothes by half their height before the rail takes hold, so they hang
            // from the hook point.
            clothes.SetLogicalPosition(new CCPoint(clothes.GetLogicalPosition().X, clothes.GetLogicalPosition().Y - clothes.Object.Height/2));

            rail.PlaySound();
            rail.Hold(clothes, Property.Hook);

            // This clamp runs after Hold, so the center it sets is in rail-relative coordinates.
            // SetPositionOnRail and UpdatePosition then apply it to the view.
            if (res.X < 0){  
                clothes.Object.Center = new CCPoint(clothes.Object.Width / 2, 0);
            } else if (res2.X > rail.Object.Width){
                clothes.Object.Center = new CCPoint(rail.Object.Width - clothes.Object.Width / 2, 0);
            }

            clothes.Object.SetPositionOnRail();

            clothes.UpdatePosition();

            return true;
        }

        /// <summary>
        /// Only towels are accepted. The towel is centered just above the subject's position,
        /// offset by half its height less 10, and given the subject's surface elevation so it draws
        /// at the same layer.
        /// </summary>
        public static bool Hang_towel(ObjectView xObject, ObjectView subject)
        {
            if (!xObject.Object.IsType(Property.Towel)){
                return false;
            }       
            xObject.Object.Center = new CCPoint(subject.GetLogicalPosition().X, subject.GetLogicalPosition().Y + xObject.Object.Height / 2 - 10);

            xObject.Object.SurfaceElevation = subject.Object.SurfaceElevation;

            xObject.UpdatePosition();
            xObject.Object.Position_state = Property.WallHang;
            return true;
        }

        /// <summary>
        /// Targets a narrow vertical band between half the subject height minus 80 and minus 55,
        /// within the middle half horizontally.
        /// </summary>
        public static bool Shave(ObjectView Object, ObjectView subject)
        {
            var placement = Object.GetLogicalPosition();
            CCPoint res = Object.FindParentView().ComputeConvertedPoint(placement, subject);

            if (res.Y > subject.Object.Height / 2 - 55)
            {
                return false;
            }

            if (res.Y < subject.Object.Height / 2 - 80){
                return false;
            }

            if (res.X < subject.Object.Width / 4)
            {
                return false;
            }
            if (res.X > 3 * subject.Object.Width / 4)
            {
                return false;
            }

            // The water sound is started on every qualifying call. When shaving is already active,
            // the handler returns here without touching volumes again.
            subject.PlayBackgroundSound(Property.Water);

            if (Object.Object.Bool(Property.Shaving)){
                return true;
            }

            // Shaving brings the subject's sound to full volume and mutes the razor's own sound.
            // Shave_stop reverses this pair.
            subject.BackgroundSound.SetVolume(1f);

            if (Object.BackgroundSound != null)
            {
                Object.BackgroundSound.SetVolume(0f);
            }

            Object.Object.BoolValue(Property.Shaving, true);
            Object.Object.State = Property.Shaving;
            Object.UpdateImage();
            return true;
        }

        /// <summary>
        /// Requires InteractingWith to be set and to have a background sound, since its volume is
        /// set without a null check.
        /// </summary>
        public static bool Shave_stop(ObjectView Object){

            Object.InteractingWith.BackgroundSound.SetVolume(0f);
            
            if (Object.BackgroundSound != null)
            {
                Object.BackgroundSound.SetVolume(1f);
            }
            Object.Object.BoolValue(Property.Shaving, false);
            

            // Clearing the state returns the image to its default.
            Object.Object.State = "";
            Object.UpdateImage();
            return true;
        }


        /// <summary>
        /// Loads paste onto the brush once. Later calls fail until Brush clears the "brushing"
        /// state.
        /// </summary>
        public static bool Toothpaste(ObjectView brush, ObjectView paste)
        {
            if (brush.Object.State.IsEqualToString("brushing"))
            {
                return false;
            }

            // The paste's point (1,5), mapped into brush coordinates, must land with x from 0 to
            // 20 and y at most 10. The paste must also be moving slowly, at 50 or less.
            CCPoint a = brush.ConvertPointFrom(new CCPoint(1, 5), paste);
            if (a.X < 0)
            {
                return false;
            }


            if (a.Y > 10 || a.X > 20)
            {
                return false;
            }

            if (paste.Object.MovingSpeed() > 50)
            {
                return false;
            }

            brush.Object.State = "brushing";
            brush.UpdateImage();
            paste.PlaySound();

            return true;
        }



        /// <summary>
        /// Ignored while this person is holding the towel. Otherwise each contact lowers
        /// TowelRetracted and Amount by one. Any result below 1 snaps to 0, so 1.5 becomes 0.5 and
        /// then 0.
        /// </summary>
        public static bool Towel(ObjectView person, ObjectView towel)
        {
            if (towel.Object.Held && towel.Object.Held_by == person.Object)
            {
                return false;
            }

            float x = person.Object.Value(Property.TowelRetracted);
            x--;
            if (x < 1)
            {
                x = 0;
            }
            person.Object.ValueValue(Property.TowelRetracted, x);

            float x2 = person.Object.Value(Property.Amount);
            x2--;
            if (x2 < 1)
            {
                x2 = 0;
            }
            person.Object.ValueValue(Property.Amount, x2);

            // Sound plays only for moderate swipes, faster than 520 but slower than 1000.
            if (towel.Object.MovingSpeed() > 520 && towel.Object.MovingSpeed() < 1000)
            {
                towel.PlaySound();
            }

            return true;
        }

        /// <summary>
        /// Needs a brisk stroke of at least 320 and a contact point not below half the person's
        /// height minus 80. A successful stroke clears the brush state, which re-enables
        /// Toothpaste.
        /// </summary>
        public static bool Brush(ObjectView person, ObjectView brush){
            if (brush.Object.MovingSpeed() < 320)
            {
                return false;
            }

            CCPoint placement = person.GetLogicalPosition();
            CCPoint a = person.FindParentView().ComputeConvertedPoint(placement, brush);

            if (a.Y < person.Object.Height / 2 - 80)
            {
                return false;
            }

            brush.PlaySound();
            brush.Object.State = "";

            return true;
        }

        /// <summary>
        /// Uses the same acceptance region as Blow_bubbles, then refills the first object's Amount
        /// to 100.
        /// </summary>
        public static bool Lather(ObjectView Object, ObjectView subject)
        {
            var placement = Object.GetLogicalPosition();
            CCPoint a = Object.FindParentView().ComputeConvertedPoint(placement, subject);

            if (a.Y < Object.Object.Height / 2 - 90)
            {
                return false;
            }

            if (a.X < subject.Object.Width / 4)
            {
                return false;
            }
            if (a.X > 3 * subject.Object.Width / 4)
            {
                return false;
            }
            subject.PlaySound();

            Object.Object.ValueValue(Property.Amount, 100.0);
            return true;
        }

        public static bool Replace_toilet_roll(ObjectView roll, ObjectView holder)
        {
            // A boolean parsed from a resource string decides whether the old roll is reset or
            // destroyed. Either way the holder is refilled to its MaxQuantity and shown as
            // complete.
            if (AppHelper.GetBool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(6406)))
            {
                roll.Reset();
            }
            else
            {
                roll.Destroy();
            }

            holder.Object.ValueValue(Property.Amount, holder.Object.Value(Property.MaxQuantity));
            holder.Object.State = Property.ToiletRollStateComplete;
            holder.UpdateImage();
            return true;
        }

        /// <summary>
        /// Only applies while the poster is released. It marks the poster wall-mounted, sets the
        /// movement flag that Poster_hang requires, and enlarges it to 1.1 scale as hover feedback.
        /// </summary>
        public static bool Poster_hover(ObjectView poster, ObjectView wall){

            if (poster.Object.Held){
                return false;
            }

            poster.Object.Position_state = Property.WallMounted;

            poster.Object.BoolValue(Property.PosterMovementType, true);

            poster.UpdateImage();

            poster.SetUniformBaseScale(1.1f);

            return true;
        }

        /// <summary>
        /// Reverts a hover only while the poster is still moving, dropping it and clearing the flag
        /// so a later Poster_hang is rejected.
        /// </summary>
        public static bool Poster_hover_stop(ObjectView poster){

            if (poster.Object.Moving == false){
                return false;
            }

            poster.Object.Position_state = Property.Dropped;

            poster.Object.BoolValue(Property.PosterMovementType, false);

            poster.UpdateImage();

            return true;
        }

        /// <summary>
        /// Hangs only after a hover has set the flag, then clears the flag so the hang happens
        /// once.
        /// </summary>
        public static bool Poster_hang(ObjectView poster, ObjectView wall){
            if (poster.Object.Bool(Property.PosterMovementType) == false){
                return false;
            }

            wall.Hold(poster, Property.PosterWall);

            poster.Object.BoolValue(Property.PosterMovementType, false);

            // Each axis is clamped so the poster lies within the wall. For example, with a wall
            // width of 400, a poster width of 100 and a center x of 380, the right edge sits at
            // 430, so the center moves to 350.
            if (poster.Object.Center.X - poster.Object.Width/2 < 0){
                poster.Object.Center = new CCPoint(poster.Object.Width/2, poster.Object.Center.Y);
            }
            if (poster.Object.Center.X + poster.Object.Width/2 > wall.Object.Width){
                poster.Object.Center = new CCPoint(wall.Object.Width - poster.Object.Width/2, poster.Object.Center.Y);
            }

            if (poster.Object.Center.Y - poster.Object.Height/2 < 0){
                poster.Object.Center = new CCPoint(poster.Object.Center.X, poster.Object.Height/2);
            }
            if (poster.Object.Center.Y + poster.Object.Height/2 > wall.Object.Height){
                poster.Object.Center = new CCPoint(poster.Object.Center.X, wall.Object.Height - poster.Object.Height/2);
            }

            poster.UpdatePosition();

            poster.PlayDropSound();

            return true;

        }
        
    }
}
