// Stand-in for CocosSharp 1.6: textures (size from the image header, pixels decoded by StbImageSharp into an in-memory Texture2D on demand) and the texture cache.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace CocosSharp
{
    public class CCGraphicsResource : IDisposable
    {
        internal bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            ReleaseResources();
            GC.SuppressFinalize(this);
        }

        internal virtual void ReleaseResources()
        {
        }
    }

    public class CCTexture2D : CCGraphicsResource
    {
        public static bool OptimizeForPremultipliedAlpha = true;

        private Texture2D xnaTexture;
        private byte[] encodedData;
        private string sourcePath;

        public CCTexture2D(byte[] data, CCSurfaceFormat pixelFormat = CCSurfaceFormat.Color, bool mipMap = false)
        {
            IsAntialiased = true;
            ImageInfo? info = data == null ? null : ImageInfo.FromStream(new MemoryStream(data, false));
            if (info.HasValue)
            {
                PixelsWide = info.Value.Width;
                PixelsHigh = info.Value.Height;
                encodedData = data;
            }
            else
            {
                CCLog.Log("CCTexture2D: the data is not an image ({0} bytes); the texture is empty", data == null ? 0 : data.Length);
            }
        }

        public CCTexture2D(Texture2D texture)
        {
            IsAntialiased = true;
            xnaTexture = texture;
            MadeFromPixels = true;
            if (texture != null)
            {
                PixelsWide = texture.Width;
                PixelsHigh = texture.Height;
            }
        }

        // A texture backed by an asset file; the pixels are decoded the first time XNATexture is read.
        internal CCTexture2D(string name, string path)
        {
            IsAntialiased = true;
            Name = name;
            sourcePath = path;
            if (path == null)
            {
                return;
            }

            try
            {
                ImageInfo? info;
                using (FileStream stream = File.OpenRead(path))
                {
                    info = ImageInfo.FromStream(stream);
                }

                if (info.HasValue)
                {
                    PixelsWide = info.Value.Width;
                    PixelsHigh = info.Value.Height;
                }
                else
                {
                    sourcePath = null;
                    CCLog.Log("CCTexture2D: {0} is not an image; the texture is empty", path);
                }
            }
            catch (IOException e)
            {
                sourcePath = null;
                CCLog.Log("CCTexture2D: cannot read {0}: {1}", path, e.Message);
            }
        }

        // A blank render target of the given size.
        internal CCTexture2D(int width, int height)
        {
            IsAntialiased = true;
            PixelsWide = Math.Max(0, width);
            PixelsHigh = Math.Max(0, height);
            MadeFromPixels = true;
            xnaTexture = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, PixelsWide, PixelsHigh, false, SurfaceFormat.Color);
        }

        public bool IsAntialiased { get; set; }

        public int PixelsWide { get; private set; }

        public int PixelsHigh { get; private set; }

        internal string Name { get; private set; }

        // Made from pixels (a Texture2D or a render target) rather than from an image file or image data.
        internal bool MadeFromPixels { get; private set; }

        public Texture2D XNATexture
        {
            get
            {
                if (xnaTexture == null && !IsDisposed && (encodedData != null || sourcePath != null))
                {
                    xnaTexture = DecodeImage();
                }

                return xnaTexture;
            }
        }

        private Texture2D DecodeImage()
        {
            byte[] data = encodedData;
            if (data == null)
            {
                try
                {
                    data = File.ReadAllBytes(sourcePath);
                }
                catch (IOException e)
                {
                    CCLog.Log("CCTexture2D: cannot read {0}: {1}", sourcePath, e.Message);
                    return null;
                }
            }

            Texture2D texture = new Texture2D(CCApplication.XnaDeviceManager.GraphicsDevice, PixelsWide, PixelsHigh, false, SurfaceFormat.Color);
            byte[] pixels;
            try
            {
                pixels = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha).Data;
            }
            catch (Exception e)
            {
                CCLog.Log("CCTexture2D: cannot decode {0}: {1}; its pixels stay transparent", Name ?? sourcePath ?? "image data", e.Message);
                return texture;
            }

            if (OptimizeForPremultipliedAlpha)
            {
                for (int i = 0; i < pixels.Length; i += 4)
                {
                    int alpha = pixels[i + 3];
                    pixels[i] = (byte)(pixels[i] * alpha / 255);
                    pixels[i + 1] = (byte)(pixels[i + 1] * alpha / 255);
                    pixels[i + 2] = (byte)(pixels[i + 2] * alpha / 255);
                }
            }

            texture.SetData(pixels);
            encodedData = null;
            return texture;
        }

        internal void Fill(byte r, byte g, byte b, byte a)
        {
            Texture2D texture = XNATexture;
            if (texture == null)
            {
                return;
            }

            byte[] pixels = new byte[PixelsWide * PixelsHigh * 4];
            for (int i = 0; i < pixels.Length; i += 4)
            {
                pixels[i] = r;
                pixels[i + 1] = g;
                pixels[i + 2] = b;
                pixels[i + 3] = a;
            }

            texture.SetData(pixels);
        }

        internal override void ReleaseResources()
        {
            if (xnaTexture != null)
            {
                xnaTexture.Dispose();
                xnaTexture = null;
            }

            encodedData = null;
        }
    }

    // The engine's texture cache: one texture per asset name.
    internal sealed class CCTextureCache
    {
        internal static readonly CCTextureCache SharedTextureCache = new CCTextureCache();

        private readonly Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>(StringComparer.Ordinal);

        // Never null: a missing file gives an empty 0x0 texture (and a log line).
        internal CCTexture2D AddImage(string fileName)
        {
            string key = fileName ?? string.Empty;
            CCTexture2D texture;
            lock (textures)
            {
                if (textures.TryGetValue(key, out texture) && !texture.IsDisposed)
                {
                    return texture;
                }
            }

            string path = CCContentManager.SharedContentManager.ResolvePath(fileName);
            if (path == null)
            {
                CCLog.Log("CCTextureCache: image not found: {0}", key);
            }

            texture = new CCTexture2D(key, path);
            lock (textures)
            {
                textures[key] = texture;
            }

            return texture;
        }
    }
}
