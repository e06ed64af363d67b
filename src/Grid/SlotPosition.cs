namespace Grid
{
    // Grid slot (x, y) of a room in the house, read by Room2.ReadPosition.
    internal struct SlotPosition
    {
        public int X;
        public int Y;
    }
}
