namespace BriroVia
{
    // Hold slots used in BriroVia/Interactions.Cleaning.cs.
    internal static class ItemsGrouping
    {
        // Hold slot of a microwave (one item at a time).
        public const string In1_items = "In1_items";
    }
}
