namespace BriroVia
{
    // Settings-style holder of the keys used by the custom drags in BriroVia/CustomDrags.Playground.cs
    // (referenced there as pp.Default.A1_x). pp.SetVolume/pp.Position elsewhere are a local variable, not this class.
    internal static class pp
    {
        internal static class Default
        {
            // TempObject key of the seesaw's b2MouseJoint: S(15344), as in the other joint drags.
            public const string A1_joint = "mouseJoint";

            // String key cleared when the rider leaves the seesaw: the custom drag, S(10788), as in the seat drags.
            public const string A1_center = "drag";

            // Number: surface elevation to move to while dragged: S(16356), as in CustomDrags.Trolley.
            public const string A1_product_overlay = "elev";

            // Bool: the drawer was touched but not moved.
            public const string A1_resist_on_state = "resist_on_state";

            // Number: closed drawer's bottom: "handle_y", as in Interactions.Drawer_subview_check.
            public const string A1_bottom = "handle_y";

            // Number: closed drawer's left (the pair of A1_bottom).
            public const string A1_left = "handle_x";

            // Object name of the drinking fountain's water emitter: as in Interactions.Drinking_fountain_z.
            public const string A1_water = "Fountain renderer";
        }
    }
}
