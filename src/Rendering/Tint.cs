namespace Rendering
{
    // A colour multiplier of a sprite node, each channel 0..1 (white = no tint).
    internal struct Tint
    {
        public float R;

        public float G;

        public float B;

        public float A;
    }
}
