// Stand-in for MonoGame-Android's Microsoft.Xna.Framework.Graphics: no GPU, a texture keeps its pixels in memory.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 0,
        Bgr565 = 1
    }

    public class GraphicsDevice
    {
    }

    public abstract class Texture : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipmap, SurfaceFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
            pixels = new byte[width * height * (format == SurfaceFormat.Bgr565 ? 2 : 4)];
        }

        public int Width { get; }

        public int Height { get; }

        public SurfaceFormat Format { get; }

        public void GetData<T>(T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            pixels.AsSpan(0, Math.Min(pixels.Length, target.Length)).CopyTo(target);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            SetData(data, 0, data.Length);
        }

        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct
        {
            ReadOnlySpan<byte> source = MemoryMarshal.AsBytes(data.AsSpan(startIndex, elementCount));
            source.Slice(0, Math.Min(source.Length, pixels.Length)).CopyTo(pixels);
        }
    }
}

namespace Microsoft.Xna.Framework
{
    using Microsoft.Xna.Framework.Graphics;

    public class GraphicsDeviceManager
    {
        public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();
    }
}
