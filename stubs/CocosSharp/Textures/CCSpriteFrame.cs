// Stand-in for CocosSharp 1.6: sprite frames (a texture region and its content size) and the shared frame cache.
using System;
using System.Collections.Generic;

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

        private readonly Dictionary<string, CCSpriteFrame> frames = new Dictionary<string, CCSpriteFrame>(StringComparer.Ordinal);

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
                CCSpriteFrame frame;
                if (name != null && frames.TryGetValue(name, out frame))
                {
                    return frame;
                }

                CCLog.Log("CCSpriteFrameCache: frame '{0}' not found", name);
                return null;
            }
        }

        internal bool Contains(string name)
        {
            return name != null && frames.ContainsKey(name);
        }

        internal void AddSpriteFrame(CCSpriteFrame frame, string name)
        {
            frames[name] = frame;
        }
    }
}
