using ResourceStrings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace BriroVia
{
    // The _stop of the two interactions ObjectView.DoInteractions makes up itself (ConfigData.CreateFromString):
    // InteractingWithInteraction calls Name_stop(the moved view) when the moved view leaves what it was over.
    internal partial class Interactions
    {
        // A seat carried over a person it fits is shown on the person (TryOn); carried away, it is taken off again.
        public static void FitToSeat_stop(ObjectView seat)
        {
            TryOn_stop(seat);
        }

        // A person carried to a plant's fruit takes the picking pose; carried away, the carried pose again.
        public static void Pick_stop(ObjectView person)
        {
            if (person.Object.IsHeld || !person.Object.Moving)
                return;

            person.Object.Position_state = ResourceStrings.ReadResourceString(5902);
            person.UpdateImage();
        }
    }
}
