namespace BriroVia
{
    // Position_state values (BriroVia/Animations.Juicer.cs: Positions.HOLD).
    // A class in namespace BriroVia: callers in BriroVia find it before any top-level namespace
    // named Positions, so it works whether or not that namespace exists.
    internal static class Positions
    {
        // Position_state of copies filled into a basket: "held", as the literal in the same refill code of BriroVia/Animations.Stacks.cs and S(5902).
        public const string HOLD = "held";
    }
}
