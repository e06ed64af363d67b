namespace BriroVia
{
    // Keys, names and states of the bathroom interactions
    // (BriroVia/Interactions.Bathroom.cs). Values are the member names,
    // except where the same key is read through the string table elsewhere (noted).
    internal static class Property
    {
        // Number: amount left (bubble soap, lather, towel, toilet roll): S(29442), the toilet-roll count of CustomDrags.Toiletpaper.
        public const string Amount = "hanger_index";

        // Number: the refill amount of a toilet-roll holder.
        public const string MaxQuantity = "MaxQuantity";

        // State of a refilled toilet-roll holder: the default image (Toiletpaper sets the others).
        public const string ToiletRollStateComplete = "";

        // Hold slot of a clothes rail: S(29366), as in CustomDrags.Hanger_rail_helper.
        public const string Hook = "rail";

        // Position_state of a towel hung on the wall; the room loader leaves it in place: S(8234).
        public const string WallHang = "hanging";

        // Object-definition key of the created soap bubbles' name: S(14264).
        public const string ReadableType = "name";

        // Object-definition key of the template object id (1001) the bubbles copy: S(39898), as in the DHObject constructor.
        public const string ItemName = "obj_type";

        // Date value: time of the previous bubble blow.
        public const string PreviousInteraction = "PreviousInteraction";

        // Bool and State of a shaver in use.
        public const string Shaving = "Shaving";

        // Background sound of the basin while shaving.
        public const string Water = "Water";

        // Number: how far the towel is retracted.
        public const string TowelRetracted = "TowelRetracted";

        // Type of a towel.
        public const string Towel = "Towel";

        // Bool: the poster is over a wall and can be hung.
        public const string PosterMovementType = "PosterMovementType";

        // Position_state of a poster over a wall.
        public const string WallMounted = "WallMounted";

        // Position_state of a poster dropped away from a wall.
        public const string Dropped = "Dropped";

        // Hold slot of a wall for posters.
        public const string PosterWall = "PosterWall";
    }
}
