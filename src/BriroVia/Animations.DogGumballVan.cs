using System;
using CocosSharp;
using Effects2;
using ExtensionMethods;
using Localization = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    // The dog bothered by noise and finding its food, the gumball machine and the ride-on van.
    partial class Animations
    {
        // A noise (alarm, school bell, siren, washing machine, juicer, toaster) or a shower bothers the dog:
        // the dog itself when it is the one passed, otherwise every dog in the room. A sleeping dog wakes
        // and the dog becomes likely to bark for a while: Dog counts __DOGSOUNDTIMEOUT down and turns it
        // into bark chance, and sleeps while its "age" timer lies between 11 and 86.
        public static void Bother_dog(ObjectView source)
        {
            if (source == null || source.RoomView == null)
                return;

            if (IsDog(source))
            {
                BotherDog(source);
                return;
            }

            foreach (ViewSprite n in source.RoomView.CollectDescendants())
            {
                ObjectView dog = n as ObjectView;
                if (dog != null && IsDog(dog))
                    BotherDog(dog);
            }
        }

        private static bool IsDog(ObjectView view)
        {
            return view.Object != null && string.Equals(view.Object.Animator_method, nameof(Dog), StringComparison.OrdinalIgnoreCase);
        }

        private static void BotherDog(ObjectView dog)
        {
            float age = dog.Object.Value("age");
            if (age < 86 & age > 11)
                dog.Object.ValueValue("age", 0d);
            dog.Object.ValueValue("__DOGSOUNDTIMEOUT", 100d);
        }

        // The food nearest to the eater in its room: an object filled with the given contents
        // (a bowl whose contents_flavor is dogfood) or of that type, not emptied and not being dragged.
        public static ObjectView FindFoodFor(string food, ObjectView eater)
        {
            if (eater.RoomView == null)
                return null;

            ObjectView nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (ViewSprite n in eater.RoomView.CollectDescendants())
            {
                ObjectView v = n as ObjectView;
                if (v == null || v == eater || v.GetIsHidden() || v.Object.Moving)
                    continue;
                if (!v.Object.String(Localization.ReadResourceString(25766)).IsEqualToString(food) && !v.Object.IsType(food))
                    continue;
                if (v.Object.Bool(Localization.ReadResourceString(17426)))
                    continue;

                CCPoint point = v.FindParentView().ComputeConvertedPoint(v.GetLogicalPosition(), v.RoomView);
                float distance = Math.Abs(point.X - eater.Object.Center.X) + Math.Abs(point.Y - eater.Object.Center.Y);
                if (distance < nearestDistance)
                {
                    nearest = v;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        // Money put in the gumball machine: the next gumball inside it (state "Falling", hidden by
        // Holders.Gumball) rolls into the chute and can be taken; one left there before is pushed out
        // onto the floor (GumballState).
        public static void Ps_gumball_dispense(ObjectView machine)
        {
            GumballState state = new GumballState();
            state.container = machine;
            foreach (ViewSprite n in machine.GetSubviews())
            {
                ObjectView v = n as ObjectView;
                if (v == null || v.Object.Moving)
                    continue;
                if (v.Object.State.IsEqualToString("Falling"))
                {
                    if (state.itemView == null)
                        state.itemView = v;
                }
                else if (state.dragObject == null)
                {
                    state.dragObject = v.Object;
                }
            }
            if (state.itemView == null)
                return;

            machine.PlaySound();
            state.itemView.Object.State = "";
            state.itemView.UpdateImage();
            state.itemView.SetTouchEnabled(false);
            ViewSprite.RunAnimationCore(0.5, 0.0, Easing.EaseType.CurveEaseIn, new Action(state.ShowItem), new Action<bool>(state.UpdateItemPosition));
        }

        // The ride-on van: one rocking step of the ride (RideVanState). The first step lowers the van onto
        // its springs (van_arrived) and starts its tune; RideVanState.OnVanArrived calls the next step
        // while the tune plays and settles the van when it ends.
        public static void Ps_ride_van_anim(ObjectView van)
        {
            RideVanState state = new RideVanState();
            state.vanView = van;
            if (!van.Object.Bool(Localization.ReadResourceString(5902)))
            {
                van.Object.BoolValue(Localization.ReadResourceString(5902), true);
                van.Object.BoolValue(Localization.ReadResourceString(22134), true);
                van.PlaySound();
            }
            ViewSprite.RunAnimationCore(1.1, 0.0, Easing.EaseType.AllowUserInteraction, new Action(state.BounceVan), new Action<bool>(state.DriveVanIn));
        }
    }
}
