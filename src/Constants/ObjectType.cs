namespace BriroVia
{
    /// <summary>Object types compared in TelvaVex/Interactions.cs.</summary>
    internal static class ObjectType
    {
        /// <summary>Fruit type: S(29642), as in Canteen_place_in_basket_test.</summary>
        public const string Fruit = "Fruit";
    }
}
