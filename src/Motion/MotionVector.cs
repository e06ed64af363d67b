namespace Motion
{
    // Averaged drag movement of a DHObject (DHObject.MovingVector): mean angle and mean length
    // of the recent position trail. A value type, so an unset field reads as the zero vector.
    internal struct MotionVector
    {
        public double Angle;
        public double Length;
    }
}
