// Stands in for the program's P/Invoke layer to its native video decoder (the TV video of J18), a native
// library that is not here. It decodes nothing: a decoder handle is never made (IntPtr.Zero), Decode reports
// Failed, and frame queries give an empty frame, so Tv_init_video logs the failure and the TV shows no video.
using System;

namespace Status
{
    internal static class NativeBridge
    {
        internal enum DecodeStatus
        {
            Success,
            Completed,
            Failed
        }

        // Creates a decoder.
        public static IntPtr swDmixVu9 ()
        {
            return IntPtr.Zero;
        }

        // Sets up a decoder (flags).
        public static void hFwSuINF8 (IntPtr decoder, int flags)
        {
        }

        // Flushes a decoder.
        public static void vKBaE1Zpb (IntPtr decoder)
        {
        }

        // Frees a decoder.
        public static void Jo3Ea05CZ (IntPtr decoder)
        {
        }

        // Decodes from data[offset..length): one frame (Success), the end of the stream (Completed) or Failed; bytesUsed: bytes taken.
        public static DecodeStatus Decode (IntPtr decoder, byte [] data, int offset, int length, out int bytesUsed)
        {
            bytesUsed = 0;
            return DecodeStatus.Failed;
        }

        // The current frame as YUV planes.
        public static IntPtr OxpNiVpQL (IntPtr decoder, out uint width, out uint height, out uint stride)
        {
            width = 0;
            height = 0;
            stride = 0;
            return IntPtr.Zero;
        }

        // The current frame as RGBA pixels.
        public static IntPtr WDCAZ6NbK (IntPtr decoder, out uint width, out uint height, out uint stride)
        {
            width = 0;
            height = 0;
            stride = 0;
            return IntPtr.Zero;
        }

        // Frame width in 16-pixel blocks.
        public static uint uctrhJgb2 (IntPtr decoder)
        {
            return 0;
        }

        // Frame height in 16-pixel blocks.
        public static uint qwH1WgSjU (IntPtr decoder)
        {
            return 0;
        }

        // The visible part of the frame.
        public static void VYkQWWQ1N (IntPtr decoder, out uint valid, out uint width, out uint height, out uint stride, out uint offset)
        {
            valid = 0;
            width = 0;
            height = 0;
            stride = 0;
            offset = 0;
        }
    }
}
