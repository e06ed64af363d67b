// Stand-in for CocosSharp 1.6: sprite frames (a texture region and its content size) and the shared frame cache, which holds none.

namespace CocosSharp
{
    public class CCSpriteFrame
    {
        internal CCSpriteFrame(CCTexture2D texture, CCRect textureRectInPixels, CCSize contentSize, bool rotated, string name)
        {
            Texture = texture;
            TextureRectInPixels = textureRectInPixels;
            ContentSize = contentSize;
            IsRotated = rotated;
            Name = name;
        }

        public CCSize ContentSize { get; private set; }

        internal CCTexture2D Texture { get; private set; }

        internal CCRect TextureRectInPixels { get; private set; }

        internal bool IsRotated { get; private set; }

        internal string Name { get; private set; }
    }

    public class CCSpriteFrameCache
    {
        private static readonly CCSpriteFrameCache shared = new CCSpriteFrameCache();

        internal CCSpriteFrameCache()
        {
        }

        public static CCSpriteFrameCache SharedSpriteFrameCache
        {
            get { return shared; }
        }

        public CCSpriteFrame this[string name]
        {
            get
            {
                CCLog.Log("CCSpriteFrameCache: frame '{0}' not found", name);
                return null;
            }
        }
    }
}
