namespace BriroVia
{
    // Keys, names, types and states of the hospital interactions
    // (BriroVia/Interactions.Sleep.cs). Values are the member names,
    // except where the same key is read through the string table elsewhere (noted).
    internal static class k
    {
        // Person type excluded from beds: S(14802), as in Eat.
        public const string pet = "Pet";

        // Hold slots
        public const string bed = "bed";
        public const string xraybed = "xraybed";
        public const string Umbrella_holder = "Umbrella_holder";

        // Object names
        public const string X_ray_bed = "X_ray_bed";
        public const string Anesthesia_Machine = "Anesthesia_Machine";
        public const string Patient_Bed = "Patient_Bed";
        public const string Doctor_Bed = "Doctor_Bed";

        // Types
        public const string Umbrella = "Umbrella";
        public const string anesthesiabed = "anesthesiabed";
        public const string oxygenfilter = "oxygenfilter";

        // Person types (PersonType)
        public const string Patient = "Patient";
        public const string Nurse = "Nurse";
        public const string Doctor = "Doctor";

        // Position_state values
        public const string Lie = "Lie";
        public const string Sleep = "Sleep";
        public const string Not_Sleep = "Not_Sleep";
        public const string Wakeup = "Wakeup";
        public const string Occupied = "Occupied";

        // Number keys
        public const string oxygenfilter_pos = "oxygenfilter_pos";
        public const string anesthesiabed_oxygenfilter_is = "anesthesiabed_oxygenfilter_is";
        public const string anesthesiabed_oxygenfilter_ison = "anesthesiabed_oxygenfilter_ison";
    }
}
