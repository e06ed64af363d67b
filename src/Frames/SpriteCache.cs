using System;
using System.Collections.Generic;
using App.Sync;
using CocosSharp;

namespace Frames
{
    // A named image (UIImage imageNamed:): its size comes from DeviceEnvironment.GetImageSize (the
    // image list, the PNG header or the sprite frame cache); its sprite is made by the engine on
    // first use and kept.
    internal class SpriteCache
    {
        // Names whose size is being looked up on this thread: GetImageSize falls back on
        // SpriteCache.GetContentSize for images it cannot size, which then asks the engine.
        [ThreadStatic]
        private static HashSet<string> namesBeingSized;

        private readonly string imageName;
        private CCSprite sprite;
        private CCSize contentSize;
        private bool sizeKnown;

        private SpriteCache(string imageName)
        {
            this.imageName = imageName;
        }

        // The image of that name (an asset path such as "s/kira1.png", or a sprite frame name); null for no name.
        public static SpriteCache CreateFromName(string name)
        {
            if (name == null)
            {
                return null;
            }
            return new SpriteCache(name);
        }

        // A new sprite showing the named image (the image file, else the sprite frame of that name).
        public static CCSprite CreateSprite(string name)
        {
            return new CCSprite(name);
        }

        // The sprite frame of that name in the engine's frame cache, or null.
        public static CCSpriteFrame GetSpriteFrame(string name)
        {
            if (name == null)
            {
                return null;
            }
            return CCSpriteFrameCache.SharedSpriteFrameCache[name];
        }

        public string GetImageName()
        {
            return imageName;
        }

        // Size of the image in points; zero when there is no such image.
        public CCSize GetContentSize()
        {
            if (sizeKnown)
            {
                return contentSize;
            }
            if (namesBeingSized == null)
            {
                namesBeingSized = new HashSet<string>();
            }
            if (namesBeingSized.Contains(imageName))
            {
                contentSize = GetOrLoadSprite().ContentSize;
            }
            else
            {
                namesBeingSized.Add(imageName);
                try
                {
                    contentSize = DeviceEnvironment.GetImageSize(imageName);
                }
                finally
                {
                    namesBeingSized.Remove(imageName);
                }
            }
            sizeKnown = true;
            return contentSize;
        }

        // The image's sprite, made on first use.
        public CCSprite GetOrLoadSprite()
        {
            if (sprite == null)
            {
                sprite = CreateSprite(imageName);
            }
            return sprite;
        }
    }
}
