// Stand-in for CocosSharp 1.6 texture loading: reads a PNG's size from its header and decodes its pixels to RGBA when they are asked for.
using System;
using System.IO;
using System.IO.Compression;

namespace CocosSharp
{
    internal static class PngReader
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 24)
            {
                return false;
            }

            for (int i = 0; i < Signature.Length; i++)
            {
                if (data[i] != Signature[i])
                {
                    return false;
                }
            }

            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R')
            {
                return false;
            }

            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            return width >= 0 && height >= 0;
        }

        internal static bool TryReadSize(string path, out int width, out int height)
        {
            byte[] head = new byte[24];
            int read = 0;
            using (FileStream stream = File.OpenRead(path))
            {
                while (read < head.Length)
                {
                    int n = stream.Read(head, read, head.Length - read);
                    if (n <= 0)
                    {
                        break;
                    }

                    read += n;
                }
            }

            if (read < head.Length)
            {
                width = 0;
                height = 0;
                return false;
            }

            return TryReadSize(head, out width, out height);
        }

        // Decodes to straight (non-premultiplied) RGBA, 4 bytes a pixel, rows top to bottom; null when the data cannot be decoded.
        internal static byte[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (!TryReadSize(data, out width, out height))
            {
                return null;
            }

            int bitDepth = 0;
            int colorType = 0;
            int interlace = 0;
            byte[] palette = null;
            byte[] transparency = null;
            MemoryStream idat = new MemoryStream();
            int offset = 8;
            while (offset + 8 <= data.Length)
            {
                int length = ReadInt(data, offset);
                string type = System.Text.Encoding.ASCII.GetString(data, offset + 4, 4);
                int start = offset + 8;
                if (length < 0 || start + length > data.Length)
                {
                    break;
                }

                switch (type)
                {
                    case "IHDR":
                        bitDepth = data[start + 8];
                        colorType = data[start + 9];
                        interlace = data[start + 12];
                        break;
                    case "PLTE":
                        palette = new byte[length];
                        Array.Copy(data, start, palette, 0, length);
                        break;
                    case "tRNS":
                        transparency = new byte[length];
                        Array.Copy(data, start, transparency, 0, length);
                        break;
                    case "IDAT":
                        idat.Write(data, start, length);
                        break;
                }

                if (type == "IEND")
                {
                    break;
                }

                offset = start + length + 4;
            }

            int channels;
            switch (colorType)
            {
                case 0:
                    channels = 1;
                    break;
                case 2:
                    channels = 3;
                    break;
                case 3:
                    channels = 1;
                    break;
                case 4:
                    channels = 2;
                    break;
                case 6:
                    channels = 4;
                    break;
                default:
                    return null;
            }

            byte[] raw;
            try
            {
                idat.Position = 0;
                using (ZLibStream inflater = new ZLibStream(idat, CompressionMode.Decompress))
                using (MemoryStream output = new MemoryStream())
                {
                    inflater.CopyTo(output);
                    raw = output.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }

            int bitsPerPixel = channels * bitDepth;
            int bytesPerPixel = Math.Max(1, bitsPerPixel / 8);
            byte[] pixels = new byte[width * height * 4];
            int rawOffset = 0;
            int[][] passes = interlace == 1
                ? new[] { new[] { 0, 0, 8, 8 }, new[] { 4, 0, 8, 8 }, new[] { 0, 4, 4, 8 }, new[] { 2, 0, 4, 4 }, new[] { 0, 2, 2, 4 }, new[] { 1, 0, 2, 2 }, new[] { 0, 1, 1, 2 } }
                : new[] { new[] { 0, 0, 1, 1 } };
            foreach (int[] pass in passes)
            {
                int passWidth = (width - pass[0] + pass[2] - 1) / pass[2];
                int passHeight = (height - pass[1] + pass[3] - 1) / pass[3];
                if (passWidth <= 0 || passHeight <= 0)
                {
                    continue;
                }

                int rowBytes = (passWidth * bitsPerPixel + 7) / 8;
                byte[] previous = new byte[rowBytes];
                byte[] row = new byte[rowBytes];
                for (int y = 0; y < passHeight; y++)
                {
                    if (rawOffset + 1 + rowBytes > raw.Length)
                    {
                        return pixels;
                    }

                    int filter = raw[rawOffset];
                    Array.Copy(raw, rawOffset + 1, row, 0, rowBytes);
                    rawOffset += 1 + rowBytes;
                    Unfilter(filter, row, previous, bytesPerPixel);
                    for (int x = 0; x < passWidth; x++)
                    {
                        int target = ((pass[1] + y * pass[3]) * width + pass[0] + x * pass[2]) * 4;
                        WritePixel(row, x, colorType, bitDepth, palette, transparency, pixels, target);
                    }

                    byte[] swap = previous;
                    previous = row;
                    row = swap;
                }
            }

            return pixels;
        }

        private static void Unfilter(int filter, byte[] row, byte[] previous, int bpp)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int left = i >= bpp ? row[i - bpp] : 0;
                int up = previous[i];
                int upLeft = i >= bpp ? previous[i - bpp] : 0;
                int value;
                switch (filter)
                {
                    case 1:
                        value = left;
                        break;
                    case 2:
                        value = up;
                        break;
                    case 3:
                        value = (left + up) / 2;
                        break;
                    case 4:
                        int p = left + up - upLeft;
                        int pa = Math.Abs(p - left);
                        int pb = Math.Abs(p - up);
                        int pc = Math.Abs(p - upLeft);
                        value = pa <= pb && pa <= pc ? left : (pb <= pc ? up : upLeft);
                        break;
                    default:
                        value = 0;
                        break;
                }

                row[i] = (byte)(row[i] + value);
            }
        }

        private static int Sample(byte[] row, int index, int bitDepth)
        {
            switch (bitDepth)
            {
                case 16:
                    return row[index * 2];
                case 8:
                    return row[index];
                default:
                    int bit = index * bitDepth;
                    int shift = 8 - bitDepth - (bit & 7);
                    return (row[bit >> 3] >> shift) & ((1 << bitDepth) - 1);
            }
        }

        private static int SampleRaw16(byte[] row, int index)
        {
            return (row[index * 2] << 8) | row[index * 2 + 1];
        }

        private static void WritePixel(byte[] row, int x, int colorType, int bitDepth, byte[] palette, byte[] transparency, byte[] pixels, int target)
        {
            byte r;
            byte g;
            byte b;
            byte a = 255;
            switch (colorType)
            {
                case 0:
                    {
                        int raw = Sample(row, x, bitDepth);
                        int scaled = bitDepth >= 8 ? raw : raw * 255 / ((1 << bitDepth) - 1);
                        r = g = b = (byte)scaled;
                        if (transparency != null && transparency.Length >= 2)
                        {
                            int key = (transparency[0] << 8) | transparency[1];
                            int full = bitDepth == 16 ? SampleRaw16(row, x) : raw;
                            if (full == key)
                            {
                                a = 0;
                            }
                        }

                        break;
                    }
                case 2:
                    r = (byte)Sample(row, x * 3, bitDepth);
                    g = (byte)Sample(row, x * 3 + 1, bitDepth);
                    b = (byte)Sample(row, x * 3 + 2, bitDepth);
                    if (transparency != null && transparency.Length >= 6)
                    {
                        bool wide = bitDepth == 16;
                        int kr = (transparency[0] << 8) | transparency[1];
                        int kg = (transparency[2] << 8) | transparency[3];
                        int kb = (transparency[4] << 8) | transparency[5];
                        int vr = wide ? SampleRaw16(row, x * 3) : r;
                        int vg = wide ? SampleRaw16(row, x * 3 + 1) : g;
                        int vb = wide ? SampleRaw16(row, x * 3 + 2) : b;
                        if (vr == kr && vg == kg && vb == kb)
                        {
                            a = 0;
                        }
                    }

                    break;
                case 3:
                    {
                        int index = Sample(row, x, bitDepth);
                        if (palette != null && index * 3 + 2 < palette.Length)
                        {
                            r = palette[index * 3];
                            g = palette[index * 3 + 1];
                            b = palette[index * 3 + 2];
                        }
                        else
                        {
                            r = g = b = 0;
                        }

                        if (transparency != null && index < transparency.Length)
                        {
                            a = transparency[index];
                        }

                        break;
                    }
                case 4:
                    r = g = b = (byte)Sample(row, x * 2, bitDepth);
                    a = (byte)Sample(row, x * 2 + 1, bitDepth);
                    break;
                default:
                    r = (byte)Sample(row, x * 4, bitDepth);
                    g = (byte)Sample(row, x * 4 + 1, bitDepth);
                    b = (byte)Sample(row, x * 4 + 2, bitDepth);
                    a = (byte)Sample(row, x * 4 + 3, bitDepth);
                    break;
            }

            pixels[target] = r;
            pixels[target + 1] = g;
            pixels[target + 2] = b;
            pixels[target + 3] = a;
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
