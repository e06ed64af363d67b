namespace BriroVia
{
    /// <summary>Hold slots used in TelvaVex/Interactions.cs.</summary>
    internal static class ItemsGrouping
    {
        /// <summary>Hold slot of a microwave (one item at a time).</summary>
        public const string In1_items = "In1_items";
    }
}
