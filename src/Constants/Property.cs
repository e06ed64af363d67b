namespace BriroVia
{
    /// <summary>
    /// Keys, names and states of the bathroom interactions
    /// (PelneTix/TelvaVex/Rooms/Bathroom/InteractionSet.cs). Values are the member names,
    /// except where the same key is read through the string table elsewhere (noted).
    /// </summary>
    internal static class Property
    {
        /// <summary>Number: amount left (bubble soap, lather, towel, toilet roll): S(29442), the toilet-roll count of CustomDrags.Toiletpaper.</summary>
        public const string Amount = "hanger_index";

        /// <summary>Number: the refill amount of a toilet-roll holder.</summary>
        public const string MaxQuantity = "MaxQuantity";

        /// <summary>State of a refilled toilet-roll holder: the default image (Toiletpaper sets the others).</summary>
        public const string ToiletRollStateComplete = "";

        /// <summary>Hold slot of a clothes rail: S(29366), as in CustomDrags.Hanger_rail_helper.</summary>
        public const string Hook = "rail";

        /// <summary>Position_state of a towel hung on the wall; the room loader leaves it in place: S(8234).</summary>
        public const string WallHang = "hanging";

        /// <summary>Object-definition key of the created soap bubbles' name: S(14264).</summary>
        public const string ReadableType = "name";

        /// <summary>Object-definition key of the template object id (1001) the bubbles copy: S(39898), as in the DHObject constructor.</summary>
        public const string ItemName = "obj_type";

        /// <summary>Date value: time of the previous bubble blow.</summary>
        public const string PreviousInteraction = "PreviousInteraction";

        /// <summary>Bool and State of a shaver in use.</summary>
        public const string Shaving = "Shaving";

        /// <summary>Background sound of the basin while shaving.</summary>
        public const string Water = "Water";

        /// <summary>Number: how far the towel is retracted.</summary>
        public const string TowelRetracted = "TowelRetracted";

        /// <summary>Type of a towel.</summary>
        public const string Towel = "Towel";

        /// <summary>Bool: the poster is over a wall and can be hung.</summary>
        public const string PosterMovementType = "PosterMovementType";

        /// <summary>Position_state of a poster over a wall.</summary>
        public const string WallMounted = "WallMounted";

        /// <summary>Position_state of a poster dropped away from a wall.</summary>
        public const string Dropped = "Dropped";

        /// <summary>Hold slot of a wall for posters.</summary>
        public const string PosterWall = "PosterWall";
    }
}
