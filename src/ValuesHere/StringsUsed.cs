namespace ValuesHere
{
    // Keys and values of the noodle/chopsticks interactions in BriroVia/Interactions.Food.cs
    // (imported there with "using static ValuesHere.StringsUsed"). Stick_noodles builds a food object the
    // same way as Scoop_food/Fork_food/Ice_cream, so its keys and values carry the same strings as theirs.
    internal static class StringsUsed
    {
        // Keys of the created object's definition (DHObject constructor): S(14264), S(5206), S(2658), S(28922).
        public const string box_item = "name";
        public const string item_image = "image";
        public const string item_type = "type";
        public const string item_tried = "sound";

        // Bools set on created objects, in the twins' order: S(5826), S(28950), S(10746), S(28110).
        public const string boxes = "t";
        public const string Noodles_eaten = "is_generated";
        public const string boxes_eaten = "disposable";
        public const string edible = "created_by_player";

        // Number set to -10 on the created object: S(5290) (x), as in the twins.
        public const string weight = "x";

        // Values of the created object.
        public const string noodles_item = "noodles";
        public const string noodles_image = "noodles.png";
        // Type of created food: S(28838).
        public const string food_type = "food_item_";
        // Sound of created food: S(28892).
        public const string noodles_sound = "generic_touch";
        // State of the created food: S(22060).
        public const string has_noodles = "full";

        // String key copied from the box to the food (flavour): S(25766).
        public const string noodles = "contents_flavor_id_";

        // Hold slot (and type) of the fork/chopsticks tip: S(27974), where Eat looks for the bite.
        public const string chopsticks_stick = "tip_";

        // States of the noodle box.
        public const string box_empty = "box_empty";
        public const string box_open = "box_open";

        // 5-character state prefix followed by the bite count (State.Substring(5, 1)); the same prefix as S(22972) in Eat.
        public const string noodle_tipped = "bites";

        // String key of the box naming the setting reported when noodles are taken.
        public const string noodle_setting = "noodle_setting";
    }
}
