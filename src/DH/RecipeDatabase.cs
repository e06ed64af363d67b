namespace DH
{
    // Names, types, hold slots and states of the canteen animations in BriroVia/Animations.Canteen.cs
    // (referenced there as DH.RecipeDatabase.X). Values are the member names, as the
    // upper-case literals beside them in the same file ("TABLE", "FORK", "BASKET", "SINKPLACE").
    internal static class RecipeDatabase
    {
        public const string BASKET = "BASKET";
        public const string TABLE = "TABLE";
        public const string FORKPLACE = "FORKPLACE";
        public const string TRAYSTACK = "TRAYSTACK";
        public const string PLATE = "PLATE";
        public const string FORK = "FORK";
        public const string HOLDERS = "HOLDERS";
        public const string SINKPLACE = "SINKPLACE";
        public const string RAK = "RAK";
        public const string TRAY_LEFT_2 = "TRAY_LEFT_2";
        public const string TRAY_LEFT_3 = "TRAY_LEFT_3";
        public const string TRAY_RIGHT_2 = "TRAY_RIGHT_2";
        public const string TRAY_RIGHT_3 = "TRAY_RIGHT_3";
    }
}
