// Stand-in for CocosSharp 1.6: the vertex and quad structs a sprite builds (kept, never sent to a GPU).
namespace CocosSharp
{
    public struct CCVertex3F
    {
        internal CCVertex3F(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }
    }

    public struct CCV3F_C4B_T2F
    {
        public CCVertex3F Vertices;
    }

    public struct CCV3F_C4B_T2F_Quad
    {
        public CCV3F_C4B_T2F TopLeft;
        public CCV3F_C4B_T2F BottomLeft;
        public CCV3F_C4B_T2F TopRight;
        public CCV3F_C4B_T2F BottomRight;
    }
}
