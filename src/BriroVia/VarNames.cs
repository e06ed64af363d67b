namespace BriroVia
{
    // Keys, names and sounds of the house animations in BriroVia/Animations.Bedroom.cs.
    // Values are the member names, except where the same key is read through the string table
    // or a literal elsewhere (noted).
    internal static class VarNames
    {
        // Bool of a light or fireplace that is on; also the State of a switch that is on.
        public const string Lightswitch = "Lightswitch";

        // Number: ticks until the fire changes frame: S(17522), as in Animations.Waterfall.
        public const string Burntime = "fire_burn_time";

        // Number: current fire frame: S(13052), as in Animations.Waterfall.
        public const string Lightindex = "frame";

        // Object names of the two linked light switches.
        public const string Childlight = "Childlight";
        public const string Parentslight = "Parentslight";

        // Object name of the television.
        public const string Tv = "Tv";

        // Object name of the blanket's owner.
        public const string Owner = "Owner";

        // Number: index of the chosen music.
        public const string Picture = "Picture";

        // Part of a hat holder where the hat sits.
        public const string Hat = "Hat";

        // Sounds.
        public const string Alarm = "Alarm";
        public const string Buzzsound = "Buzzsound";
        public const string Fire = "Fire";

        // Cached object keeping the background music: "Pizzeria", as in Animations.Housemusic/Roomsound.
        public const string Backgroundsound = "Pizzeria";
    }
}
