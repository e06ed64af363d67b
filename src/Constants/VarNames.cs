namespace BriroVia
{
    /// <summary>
    /// Keys, names and sounds of the house animations in Scripts/Animations/Animations.cs.
    /// Values are the member names, except where the same key is read through the string table
    /// or a literal elsewhere (noted).
    /// </summary>
    internal static class VarNames
    {
        /// <summary>Bool of a light or fireplace that is on; also the State of a switch that is on.</summary>
        public const string Lightswitch = "Lightswitch";

        /// <summary>Number: ticks until the fire changes frame: S(17522), as in Animations.Waterfall.</summary>
        public const string Burntime = "fire_burn_time";

        /// <summary>Number: current fire frame: S(13052), as in Animations.Waterfall.</summary>
        public const string Lightindex = "frame";

        /// <summary>Object names of the two linked light switches.</summary>
        public const string Childlight = "Childlight";
        public const string Parentslight = "Parentslight";

        /// <summary>Object name of the television.</summary>
        public const string Tv = "Tv";

        /// <summary>Object name of the blanket's owner.</summary>
        public const string Owner = "Owner";

        /// <summary>Number: index of the chosen music.</summary>
        public const string Picture = "Picture";

        /// <summary>Part of a hat holder where the hat sits.</summary>
        public const string Hat = "Hat";

        /// <summary>Sounds.</summary>
        public const string Alarm = "Alarm";
        public const string Buzzsound = "Buzzsound";
        public const string Fire = "Fire";

        /// <summary>Cached object keeping the background music: "Pizzeria", as in Animations.Housemusic/Roomsound.</summary>
        public const string Backgroundsound = "Pizzeria";
    }
}
