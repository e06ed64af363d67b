// Stand-in for CocosSharp 1.6 (modified): an off-screen target whose texture keeps its pixels in memory (cleared by BeginWithClear, set by the program); visits between Begin and End draw into its pixels (CCRenderTexture.Raster.cs), not on screen.
namespace CocosSharp
{
    public partial class CCRenderTexture
    {
        private readonly CCDrawTarget target = new CCDrawTarget(false);

        public CCRenderTexture(CCSize contentSize, CCSize textureSizeInPixels, CCSurfaceFormat colorFormat = CCSurfaceFormat.Color, CCDepthFormat depthFormat = CCDepthFormat.None, CCRenderTargetUsage usage = CCRenderTargetUsage.DiscardContents)
        {
            Texture = new CCTexture2D((int)textureSizeInPixels.Width, (int)textureSizeInPixels.Height);
            Sprite = new CCSprite(Texture);
            Sprite.ContentSize = contentSize;
            this.contentSize = contentSize;
            target.Painter = Paint;
        }

        public CCSprite Sprite { get; private set; }

        public CCTexture2D Texture { get; private set; }

        public void Begin()
        {
            Open();
            target.Begin(false);
        }

        public void BeginWithClear(byte r, byte g, byte b, byte a, float depth = 1f, int stencil = 0)
        {
            Texture.Fill(r, g, b, a);
            Open();
            target.Begin(true);
        }

        public void End()
        {
            Close();
            target.End();
        }

        // Fork-only: flushes queued draw commands; every operation here is immediate, so the texture already holds its pixels.
        public void ForceRender()
        {
        }
    }
}
