namespace BriroVia
{
    /// <summary>
    /// Keys, names and types of the kitchen interactions (Bin, Ignite, Serve_egg, Hold_in_pan
    /// in TelvaVex/src/BriroVia/Interactions.cs). A value that the twin code reads through the
    /// string table carries the same text (the twin id is noted beside it).
    /// </summary>
    internal static class K
    {
        /// <summary>Bool: the object counts as food and may be binned.</summary>
        public const string food = "food";

        /// <summary>Bool on a stove: it is lit with a flame.</summary>
        public const string ignitable = "ignitable";

        /// <summary>Type of an igniter that works on a stove that is not ignitable.</summary>
        public const string vitroceramics = "vitroceramics";

        /// <summary>Plate type, also its hold slot: S(28006), as in Food_on_plate.</summary>
        public const string dependent_food = "Plate";

        /// <summary>Holder type whose character tray is refreshed: S(5042), as in Food_on_plate and Eat.</summary>
        public const string block_holder = "Person";

        /// <summary>Bool: the binned object is always destroyed, never reset.</summary>
        public const string held = "held";

        /// <summary>Object name of the fire that lights the stove burner.</summary>
        public const string fire = "fire";

        /// <summary>Object name of the stove used when the subject is not the fire.</summary>
        public const string resource = "resource";

        /// <summary>Type of food that goes onto the plate like a dish (Hold_on_plate).</summary>
        public const string fryable = "fryable";

        /// <summary>Sizzle effect played when the food is served: S(28718), as in Food_on_plate.</summary>
        public const string table = "fry_sizzl";

        /// <summary>Hold slot of the pan: S(28740), as in Break_egg.</summary>
        public const string pan = "pan_slot_";
    }
}
