namespace BriroVia
{
    /// <summary>
    /// Keys of the interactions in TelvaVex/Interactions.cs (spray, closet, toy box, straw, till).
    /// Values are the member names, except where the same key is read through the string table elsewhere (noted).
    /// </summary>
    internal static class StatusKey
    {
        /// <summary>Number: spray countdown.</summary>
        public const string Value = "Value";

        /// <summary>Bool: the spray is between two puffs.</summary>
        public const string First_grab = "First_grab";

        /// <summary>String key cleared on the smoke puff: its behaviour, S(11436), as in Spraycleaner.</summary>
        public const string Text = "animator";

        /// <summary>Bool: the object may not go into a closet.</summary>
        public const string Held = "Held";

        /// <summary>Hold slot of a toy box.</summary>
        public const string Objects_in = "Objects_in";

        /// <summary>Bool set on a straw put into a cup.</summary>
        public const string Drinkable = "Drinkable";

        /// <summary>Bool on a till: the money flies to the anchor first.</summary>
        public const string Grabable = "Grabable";
    }
}
