/*
 * Sets up and drives a vehicle figure built from named child views. Car_init finds the parts by
 * name, gives each a fixed position, scale and draw index, and moves most of them under a particle
 * view when one exists. It stores six of them on the car's object under keys. When a flag is set,
 * it then reads those six back, swaps two pairs and shifts the other two. Fuel_intake keeps a
 * Box2D mouse joint aimed at the tank's position in room coordinates, and destroys the joint once
 * the attached body moves or drifts too far away.
 */
namespace BriroVia
{
    using System.Collections.Generic;
    using AudioPlayback;
    using Effects2;
    using ExtensionMethods;
    using Collections2;
    using Conversion;
    using Attachments;

    internal partial class Animations
    {
        /// <summary>
        /// Callers must pass a car whose object and room view are set. The method can run again on
        /// the same car. Every matched part gets its center reset from a constant, so the later
        /// swap starts from the same layout each time rather than piling up.
        /// </summary>
        public static void Car_init(ObjectView car)
        {
            ObjectView particles = null;
            CocosSharp.CCRawList<ViewSprite> carparts = car.GetSubviews();
            float scale = 0F;
            CocosSharp.CCPoint position = default(CocosSharp.CCPoint);
            int order = 0;
            ObjectView cj0 = null;
            ObjectView cj1 = null;
            ObjectView cj2 = null;
            ObjectView cj3 = null;
            ObjectView cj4 = null;
            ObjectView cj5 = null;
            // The key tested here is the same one the loop below writes for its first named part.
            // This block therefore runs only while no view is stored under it yet.
            if (car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14838)) == null)
            {
                ObjectItem parts = car.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14852));
                // A marker value means no list is stored yet, so a new one is created and saved.
                // Otherwise the existing list is emptied. Either way the list is empty afterwards.
                if (parts is ObjectMarker)
                {
                    parts = new ObjectList(51);
                    car.Object.ObjectValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14852), parts);
                }
                else
                {
                    ((ObjectList)parts).Clear();
                }

                // A car whose center is above 500 gets a stored value of 1 and a base scale of 1.
                if (car.Object.Center.Y > 500F)
                {
                    car.Object.ValueValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(8220), 1d);
                    car.SetUniformBaseScale(1F);
                }
            }

            // The effect is fetched or created with its volume forced to 0. The code here does not
            // raise the volume again.
            AudioPlayer sound = car.RoomView.GetOrCreateEffect(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(12740), true);
            sound.Volume = 0F;

            // This scans only the direct subviews. If several match, the last one wins. Its center
            // is placed at half the car's width, and at half its own height plus 10. For a car 500
            // wide and particles 40 high, that gives (250, 30).
            foreach (ObjectView x in carparts)
            {
                if (x != null && x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14864)))
                {
                    particles = x;
                    particles.Object.Center = new CocosSharp.CCPoint(car.Object.Width / 2F, particles.Object.Height / 2F + 10F);
                    particles.SetLogicalPosition(particles.Object.Center);
                    particles.SetUsesRenderTexture(true);
                }
            }

            // The descendants are copied into a new list first. The branches reparent views with
            // AddSubview, so the snapshot keeps the set being iterated fixed while the hierarchy
            // changes.
            foreach (ViewSprite part in new List<ViewSprite>(car.CollectDescendants()))
            {
                ObjectView x = part as ObjectView;
                if (x == null)
                {
                    continue;
                }

                // Each branch sets Center, then copies it into the logical position so the two
                // agree. When a particle view exists, the part moves under it and its logical
                // position, as read after reparenting, drops by 10 in Y. If the position is
                // unchanged by the move, (275, 195) becomes (275, 185).
                if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14884)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(275F, 195F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This is the value that the check at the top of the method tests. It is read
                    // back as the first swap candidate.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14838), x);
                    x.SetUniformBaseScale(0.9F);
                    x.Presenter.Index = 190;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14908)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(140F, 200F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This view is read back as the second swapped part.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14932), x);
                    x.SetUniformBaseScale(0.9F);
                    x.Presenter.Index = 190;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14946)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(315F, 165F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This view is swapped with the first stored part when the flag is set. Their
                    // scales 0.9 and 0.8 and their indexes 190 and 170 trade places.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14970), x);
                    x.SetUniformBaseScale(0.8F);
                    x.Presenter.Index = 170;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14984)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(185F, 160F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This view is swapped with the second stored part.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15008), x);
                    x.SetUniformBaseScale(0.8F);
                    x.Presenter.Index = 170;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15022)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(170F, 160F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This view is read back and shifted left by 20.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15052), x);
                    x.SetUniformBaseScale(0.85F);
                    x.Presenter.Index = 180;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15072)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(170F, 160F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    // This view is read back and shifted left by 20 as well.
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15100), x);
                    x.SetUniformBaseScale(0.85F);
                    x.Presenter.Index = 180;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15118)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(170F, 100F);
                    x.SetLogicalPosition(x.Object.Center);
                    if (particles != null)
                    {
                        particles.AddSubview(x);
                        x.SetLogicalPosition(new CocosSharp.CCPoint(x.GetLogicalPosition().X, x.GetLogicalPosition().Y - 10F));
                    }
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15138), x);
                    x.SetUniformBaseScale(0.85F);
                    x.Presenter.Index = 181;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15156)))
                {
                    // This branch and the ones below are not reparented under the particle view.
                    // Most of them use index 800000 and keep their center exactly.
                    x.Object.Center = new CocosSharp.CCPoint(90F, 228F);
                    x.SetLogicalPosition(x.Object.Center);
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15182), x);
                    x.Presenter.Index = 800000;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15198)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(481F, 227F);
                    x.SetLogicalPosition(x.Object.Center);
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15224), x);
                    x.Presenter.Index = 800000;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15240)))
                {
                    // This part is positioned and indexed but not stored under any key.
                    x.Object.Center = new CocosSharp.CCPoint(65F, 127F);
                    x.SetLogicalPosition(x.Object.Center);
                    x.Presenter.Index = 800000;
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15262)))
                {
                    // This part only gets a position. Its scale and index are left as they were.
                    x.Object.Center = new CocosSharp.CCPoint(375F, 120F);
                    x.SetLogicalPosition(x.Object.Center);
                }
                else if (x.Object.Name.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15282)))
                {
                    x.Object.Center = new CocosSharp.CCPoint(34F, 110F);
                    x.SetLogicalPosition(x.Object.Center);
                    x.Presenter.Index = 800000;
                    car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15308), x);
                }
            }

            // Without this flag, the layout set above is final.
            if (!car.Object.Bool(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(13354)))
            {
                return;
            }

            // All six reads must find an ObjectView. A key that was never written, or was written
            // by an earlier call, comes back as whatever is stored, and a null here stops the swap
            // with an exception.
            cj0 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14838)) as ObjectView;
            cj1 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14932)) as ObjectView;
            cj2 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(14970)) as ObjectView;
            cj3 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15008)) as ObjectView;
            cj4 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15052)) as ObjectView;
            cj5 = car.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15100)) as ObjectView;

            // The first part's index, position and scale are saved before it takes the third
            // part's values, so they can be given to the third part afterwards. Without the saved
            // copies, both parts would end up with the third part's values.
            order = cj0.Presenter.Index;
            position = cj0.GetLogicalPosition();
            scale = cj0.GetBaseScaleX();
            cj0.SetLogicalPosition(cj2.GetLogicalPosition());
            cj0.SetUniformBaseScale(cj2.GetBaseScaleX());
            cj0.Presenter.Index = cj2.Presenter.Index;
            cj2.SetLogicalPosition(position);
            cj2.Presenter.Index = order;
            cj2.SetUniformBaseScale(scale);

            // The second and fourth parts swap in the same way.
            order = cj1.Presenter.Index;
            position = cj1.GetLogicalPosition();
            scale = cj1.GetBaseScaleX();
            cj1.SetLogicalPosition(cj3.GetLogicalPosition());
            cj1.Presenter.Index = cj3.Presenter.Index;
            cj1.SetUniformBaseScale(cj3.GetBaseScaleX());
            cj3.SetLogicalPosition(position);
            cj3.Presenter.Index = order;
            cj3.SetUniformBaseScale(scale);

            // Only X changes here. Because the loop resets these parts' centers on every call,
            // each call shifts them by 20 once from the base layout.
            cj4.SetLogicalPosition(new CocosSharp.CCPoint(cj4.GetLogicalPosition().X - 20F, cj4.GetLogicalPosition().Y));
            cj5.SetLogicalPosition(new CocosSharp.CCPoint(cj5.GetLogicalPosition().X - 20F, cj5.GetLogicalPosition().Y));
        }

        /// <summary>
        /// This must be called repeatedly, since each call moves the joint target only once. It
        /// does nothing unless the tank holds a non-empty string and a stored joint.
        /// </summary>
        public static void Fuel_intake(ObjectView tank)
        {
            if (tank.Object.String(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15332)).Length < 1)
            {
                return;
            }

            Box2D.Dynamics.Joints.b2MouseJoint mj = (Box2D.Dynamics.Joints.b2MouseJoint)tank.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15344));
            if (mj == null)
            {
                return;
            }

            // Body B's user data is expected to be the view of the attached body.
            ObjectView body2 = (ObjectView)mj.GetBodyB().UserData;
            // The attached body's position is converted into the tank's coordinate space, so its
            // squared length is the squared distance from the tank's origin.
            CocosSharp.CCPoint closest_point = tank.ConvertPointFrom(body2.GetLogicalPosition(), body2.FindParentView());
            // A squared distance above 1000 means a distance over about 31.6 units. For example,
            // (30, 12) gives 900 + 144 = 1044, which releases the joint. A body that is moving is
            // also released.
            if (body2.Object.Moving || closest_point.X * closest_point.X + closest_point.Y * closest_point.Y > 1000F)
            {
                // The joint is destroyed first, and then its stored reference is cleared. This way
                // a later call stops at the null check instead of using a destroyed joint.
                // Clearing the string makes later calls return at the first check.
                body2.B2Body.World.DestroyJoint(mj);
                tank.Object.TempObject(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15344), null);
                tank.Object.StringValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15332), null);
                body2.Object.BoolValue(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(15368), false);
            }
            else
            {
                // The tank's position is converted into room-view coordinates.
                CocosSharp.CCPoint target_point = tank.FindParentView().ComputeConvertedPoint(tank.GetLogicalPosition(), tank.RoomView);
                // X and Y are divided by 90, and Y is also flipped against the room height. With a
                // room height of 768, the point (180, 588) becomes (2, 2).
                Box2D.Common.b2Vec2 target = new Box2D.Common.b2Vec2(target_point.X / 90F, (tank.Object.Room.GetHeight() - target_point.Y) / 90F);
                mj.SetTarget(target);
            }
        }
    }
}
