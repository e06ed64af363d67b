// Stand-in for the app's binding (Status.NativeBridge) to its native video decoder, the library the TV's video
// (NativeBuffers.NativeBuffer, Tv_init_video, Tv_android) was decoded with; the library is not here. This one decodes
// the placeholder video format of the app's assets: "RGBA", then the frame width and height (little-endian uint32,
// multiples of 16), then whole frames of width*height RGBA pixels. A decode at the start of the stream reads the header
// and the first frame (Completed: the decoder has its first picture); each later decode reads one frame (Success);
// anything else is Failed. Frame queries give the last decoded frame in unmanaged memory, as the library did.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Status
{
    public static class NativeBridge
    {
        public enum DecodeStatus
        {
            Success,
            Completed,
            Failed
        }

        private const int HeaderLength = 12;

        private sealed class Decoder
        {
            public int Width;
            public int Height;
            public IntPtr Rgba = IntPtr.Zero;
            public IntPtr Yuv = IntPtr.Zero;

            public void Free()
            {
                if (Rgba != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(Rgba);
                    Marshal.FreeHGlobal(Yuv);
                }
                Rgba = IntPtr.Zero;
                Yuv = IntPtr.Zero;
                Width = 0;
                Height = 0;
            }
        }

        private static readonly Dictionary<long, Decoder> decoders = new Dictionary<long, Decoder>();
        private static long nextHandle = 1;

        private static Decoder Find(IntPtr decoder)
        {
            lock (decoders)
            {
                decoders.TryGetValue(decoder.ToInt64(), out Decoder found);
                return found;
            }
        }

        // Creates a decoder.
        public static IntPtr swDmixVu9()
        {
            lock (decoders)
            {
                long handle = nextHandle++;
                decoders[handle] = new Decoder();
                return new IntPtr(handle);
            }
        }

        // Sets up a decoder (flags).
        public static void hFwSuINF8(IntPtr decoder, int flags)
        {
        }

        // Flushes a decoder: its picture is dropped.
        public static void vKBaE1Zpb(IntPtr decoder)
        {
            Find(decoder)?.Free();
        }

        // Frees a decoder.
        public static void Jo3Ea05CZ(IntPtr decoder)
        {
            lock (decoders)
            {
                if (decoders.Remove(decoder.ToInt64(), out Decoder found))
                {
                    found.Free();
                }
            }
        }

        // Decodes from data[offset..offset+length) (cut at the data's end); bytesUsed: bytes taken.
        public static DecodeStatus Decode(IntPtr decoder, byte[] data, int offset, int length, out int bytesUsed)
        {
            bytesUsed = 0;
            Decoder state = Find(decoder);
            if (state == null || data == null || offset < 0 || length <= 0 || offset >= data.Length)
            {
                return DecodeStatus.Failed;
            }
            int end = (int)Math.Min((long)data.Length, (long)offset + length);
            int at = offset;
            bool header = end - at >= HeaderLength && data[at] == 'R' && data[at + 1] == 'G' && data[at + 2] == 'B' && data[at + 3] == 'A';
            if (header)
            {
                int width = BitConverter.ToInt32(data, at + 4);
                int height = BitConverter.ToInt32(data, at + 8);
                if (width <= 0 || height <= 0 || width % 16 != 0 || height % 16 != 0 || width > 4096 || height > 4096)
                {
                    return DecodeStatus.Failed;
                }
                state.Free();
                state.Width = width;
                state.Height = height;
                state.Rgba = Marshal.AllocHGlobal(width * height * 4);
                state.Yuv = Marshal.AllocHGlobal(width * height * 3 / 2);
                at += HeaderLength;
            }
            int frame = state.Width * state.Height * 4;
            if (frame == 0 || end - at < frame)
            {
                return DecodeStatus.Failed;
            }
            Marshal.Copy(data, at, state.Rgba, frame);
            bytesUsed = at + frame - offset;
            return header ? DecodeStatus.Completed : DecodeStatus.Success;
        }

        // The current frame as YUV planes (the stand-in's are blank).
        public static IntPtr OxpNiVpQL(IntPtr decoder, out uint width, out uint height, out uint stride)
        {
            Decoder state = Find(decoder);
            width = state == null ? 0 : (uint)state.Width;
            height = state == null ? 0 : (uint)state.Height;
            stride = width;
            return state == null ? IntPtr.Zero : state.Yuv;
        }

        // The current frame as RGBA pixels.
        public static IntPtr WDCAZ6NbK(IntPtr decoder, out uint width, out uint height, out uint stride)
        {
            Decoder state = Find(decoder);
            width = state == null ? 0 : (uint)state.Width;
            height = state == null ? 0 : (uint)state.Height;
            stride = width * 4;
            return state == null ? IntPtr.Zero : state.Rgba;
        }

        // Frame width in 16-pixel blocks.
        public static uint uctrhJgb2(IntPtr decoder)
        {
            Decoder state = Find(decoder);
            return state == null ? 0 : (uint)(state.Width / 16);
        }

        // Frame height in 16-pixel blocks.
        public static uint qwH1WgSjU(IntPtr decoder)
        {
            Decoder state = Find(decoder);
            return state == null ? 0 : (uint)(state.Height / 16);
        }

        // The visible part of the frame: the whole frame here, so no crop is given (valid 0).
        public static void VYkQWWQ1N(IntPtr decoder, out uint valid, out uint width, out uint height, out uint stride, out uint offset)
        {
            valid = 0;
            width = 0;
            height = 0;
            stride = 0;
            offset = 0;
        }
    }
}
