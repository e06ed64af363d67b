namespace BriroVia
{
    // Keys of the interactions in BriroVia/Interactions.Cleaning.cs (spray, closet, toy box, straw, till).
    // Values are the member names, except where the same key is read through the string table elsewhere (noted).
    internal static class StatusKey
    {
        // Number: spray countdown.
        public const string Value = "Value";

        // Bool: the spray is between two puffs.
        public const string First_grab = "First_grab";

        // String key cleared on the smoke puff: its behaviour, S(11436), as in Spraycleaner.
        public const string Text = "animator";

        // Bool: the object may not go into a closet.
        public const string Held = "Held";

        // Hold slot of a toy box.
        public const string Objects_in = "Objects_in";

        // Bool set on a straw put into a cup.
        public const string Drinkable = "Drinkable";

        // Bool on a till: the money flies to the anchor first.
        public const string Grabable = "Grabable";
    }
}
