namespace BriroVia
{
    // Keys, names and types of the kitchen interactions (Bin, Ignite, Serve_egg, Hold_in_pan
    // in BriroVia/Interactions.FryingPan.cs). A value that the twin code reads through the
    // string table carries the same text (the twin id is noted beside it).
    internal static class K
    {
        // Bool: the object counts as food and may be binned.
        public const string food = "food";

        // Bool on a stove: it is lit with a flame.
        public const string ignitable = "ignitable";

        // Type of an igniter that works on a stove that is not ignitable.
        public const string vitroceramics = "vitroceramics";

        // Plate type, also its hold slot: S(28006), as in Food_on_plate.
        public const string dependent_food = "Plate";

        // Holder type whose character tray is refreshed: S(5042), as in Food_on_plate and Eat.
        public const string block_holder = "Person";

        // Bool: the binned object is always destroyed, never reset.
        public const string held = "held";

        // Object name of the fire that lights the stove burner.
        public const string fire = "fire";

        // Object name of the stove used when the subject is not the fire.
        public const string resource = "resource";

        // Type of food that goes onto the plate like a dish (Hold_on_plate).
        public const string fryable = "fryable";

        // Sizzle effect played when the food is served: S(28718), as in Food_on_plate.
        public const string table = "fry_sizzl";

        // Hold slot of the pan: S(28740), as in Break_egg.
        public const string pan = "pan_slot_";
    }
}
