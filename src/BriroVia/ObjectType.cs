namespace BriroVia
{
    // Object types compared in BriroVia/Interactions.Cleaning.cs.
    internal static class ObjectType
    {
        // Fruit type: S(29642), as in Canteen_place_in_basket_test.
        public const string Fruit = "Fruit";
    }
}
