// Stand-in for CocosSharp 1.6 (modified): CCSprite, a textured quad; its quad is rebuilt through UpdateSpriteTextureQuadsCallback and each visit records a draw.
using System;

namespace CocosSharp
{
    public class CCSprite : CCNode
    {
        private static CCSize defaultTexelToContentSizeRatios = CCSize.One;

        protected bool texQuadDirty = true;

        private CCV3F_C4B_T2F_Quad[] quads = new CCV3F_C4B_T2F_Quad[1];
        private CCTexture2D texture;
        private CCRect textureRectInPixels;
        private bool textureRectSet;
        private bool rotated;
        private bool flipY;

        public CCSprite()
        {
            InitWithTexture(null, null, false);
        }

        public CCSprite(CCTexture2D texture = null, CCRect? texRectInPixels = null, bool rotated = false)
        {
            InitWithTexture(texture, texRectInPixels, rotated);
        }

        public CCSprite(CCSpriteFrame spriteFrame)
        {
            InitWithTexture(null, null, false);
            SpriteFrame = spriteFrame;
        }

        public CCSprite(CCSize contentSize, CCSpriteFrame spriteFrame)
        {
            InitWithTexture(null, null, false);
            SpriteFrame = spriteFrame;
            base.ContentSize = contentSize;
            texQuadDirty = true;
        }

        public CCSprite(string fileName, CCRect? texRectInPixels = null)
        {
            InitWithTexture(CCTextureCache.SharedTextureCache.AddImage(fileName), texRectInPixels, false);
        }

        public static CCSize DefaultTexelToContentSizeRatios
        {
            get { return defaultTexelToContentSizeRatios; }
            set { defaultTexelToContentSizeRatios = value; }
        }

        public CCBlendFunc BlendFunc { get; set; }

        public bool IsAntialiased
        {
            get { return texture != null && texture.IsAntialiased; }
            set
            {
                if (texture != null)
                {
                    texture.IsAntialiased = value;
                }
            }
        }

        public bool FlipY
        {
            get { return flipY; }
            set
            {
                if (flipY != value)
                {
                    flipY = value;
                    texQuadDirty = true;
                }
            }
        }

        public CCTexture2D Texture
        {
            get { return texture; }
            set
            {
                if (texture == value)
                {
                    return;
                }

                texture = value;
                if (value != null && (!textureRectSet || textureRectInPixels.IsZero))
                {
                    SetTextureRect(new CCRect(0f, 0f, value.PixelsWide, value.PixelsHigh), false);
                }

                UpdateBlendFunc();
                texQuadDirty = true;
            }
        }

        internal CCRect TextureRectInPixels
        {
            get { return textureRectInPixels; }
        }

        public CCSpriteFrame SpriteFrame
        {
            get
            {
                return new CCSpriteFrame(texture, textureRectInPixels, ContentSize, rotated, texture == null ? null : texture.Name);
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                texture = value.Texture;
                rotated = value.IsRotated;
                textureRectInPixels = value.TextureRectInPixels;
                textureRectSet = true;
                ContentSize = value.ContentSize;
                UpdateBlendFunc();
                texQuadDirty = true;
            }
        }

        public override CCSize ContentSize
        {
            get { return base.ContentSize; }
            set
            {
                base.ContentSize = value;
                texQuadDirty = true;
            }
        }

        public override byte Opacity
        {
            get { return base.Opacity; }
            set { base.Opacity = value; }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        // Rebuilds the quad: vertex positions over the content size.
        protected virtual void UpdateSpriteTextureQuadsCallback(ref CCV3F_C4B_T2F_Quad[] quads)
        {
            float width = ContentSize.Width;
            float height = ContentSize.Height;
            quads[0].BottomLeft.Vertices = new CCVertex3F(0f, 0f, 0f);
            quads[0].BottomRight.Vertices = new CCVertex3F(width, 0f, 0f);
            quads[0].TopLeft.Vertices = new CCVertex3F(0f, height, 0f);
            quads[0].TopRight.Vertices = new CCVertex3F(width, height, 0f);
        }

        protected override void VisitRenderer(ref CCAffineTransform worldTransform)
        {
            if (texQuadDirty)
            {
                texQuadDirty = false;
                UpdateSpriteTextureQuadsCallback(ref quads);
                if (quads == null || quads.Length == 0)
                {
                    quads = new CCV3F_C4B_T2F_Quad[1];
                }
            }

            CCDrawTarget.Record(this, worldTransform);
            CCDrawTarget.Paint(this, worldTransform);
        }

        private void InitWithTexture(CCTexture2D initialTexture, CCRect? texRectInPixels, bool isRotated)
        {
            InitAnchorPoint(new CCPoint(0.5f, 0.5f), false);
            BlendFunc = CCBlendFunc.AlphaBlend;
            texture = initialTexture;
            rotated = isRotated;
            if (initialTexture != null)
            {
                CCRect rect = texRectInPixels ?? new CCRect(0f, 0f, initialTexture.PixelsWide, initialTexture.PixelsHigh);
                SetTextureRect(rect, true);
            }
            else
            {
                textureRectInPixels = CCRect.Zero;
                textureRectSet = false;
            }

            UpdateBlendFunc();
            texQuadDirty = true;
        }

        private void SetTextureRect(CCRect rectInPixels, bool explicitRect)
        {
            textureRectInPixels = rectInPixels;
            textureRectSet = explicitRect || !rectInPixels.IsZero;
            CCSize ratios = defaultTexelToContentSizeRatios;
            float ratioX = ratios.Width == 0f ? 1f : ratios.Width;
            float ratioY = ratios.Height == 0f ? 1f : ratios.Height;
            base.ContentSize = new CCSize(rectInPixels.Size.Width / ratioX, rectInPixels.Size.Height / ratioY);
            texQuadDirty = true;
        }

        private void UpdateBlendFunc()
        {
            if (texture == null || CCTexture2D.OptimizeForPremultipliedAlpha)
            {
                BlendFunc = CCBlendFunc.AlphaBlend;
            }
            else
            {
                BlendFunc = CCBlendFunc.NonPremultiplied;
            }
        }
    }
}
