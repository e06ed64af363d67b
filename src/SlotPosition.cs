namespace Grid
{
    // Grid slot (x, y) of a room in the house, read by Room2.ReadPosition.
    internal struct SlotPosition
    {
        public int X;
        public int Y;

        public int m3W1AkegEp
        {
            get { return X; }
            set { X = value; }
        }

        public int z7J1QAt2Qm
        {
            get { return Y; }
            set { Y = value; }
        }
    }
}
