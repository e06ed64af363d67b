// Stand-in for Xamarin.Android's Android.OS, Android.Net, Android.Net.Wifi, Android.Util, Android.Graphics and Android.Runtime members the code uses.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        O = 26,
        P = 28
    }

    public class Build : Java.Lang.Object
    {
        public static string Manufacturer => DeviceSettings.Manufacturer;

        public static string Model => DeviceSettings.Model;

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)DeviceSettings.SdkInt;
        }
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        internal ParcelFileDescriptor(Java.IO.FileDescriptor fd)
        {
            FileDescriptor = fd;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public void Close()
        {
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        private sealed class StringUri : Uri
        {
            private readonly string text;

            public StringUri(string text)
            {
                this.text = text ?? "";
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        internal WifiManager()
        {
        }

        public bool IsWifiEnabled => DeviceSettings.WifiEnabled;
    }
}

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }
}

namespace Android.Graphics
{
    // No bitmap decoder here: a bitmap is RGB565 pixels kept in memory.
    public sealed class Bitmap : Java.Lang.Object
    {
        private readonly byte[] pixels;

        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new byte[RowBytes * height];
        }

        public int Width { get; }

        public int Height { get; }

        public int RowBytes => Width * 2;

        public void CopyPixelsToBuffer(Java.Nio.Buffer dst)
        {
            ((Java.Nio.ByteBuffer)dst).Put(pixels);
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
