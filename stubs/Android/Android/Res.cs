// Stand-in for Xamarin.Android's Android.Content.Res: the app's assets are files under DeviceSettings.AssetRoot; configuration from the device settings.
using System;
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Shared = new AssetManager();

        private const string AssetUrl = "file:///android_asset/";

        private AssetManager()
        {
        }

        private static string Locate(string fileName)
        {
            string name = fileName ?? "";
            if (name.StartsWith(AssetUrl, StringComparison.Ordinal))
            {
                name = name.Substring(AssetUrl.Length);
            }
            string root = Path.GetFullPath(DeviceSettings.AssetRoot).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string path = Path.GetFullPath(Path.Combine(root, name));
            if (name.Length == 0 || name.StartsWith("/", StringComparison.Ordinal) || !path.StartsWith(root, StringComparison.Ordinal) || !File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return path;
        }

        public Stream Open(string fileName)
        {
            return new FileStream(Locate(fileName), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = Locate(fileName);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fd, long length)
        {
            FileDescriptor = fd;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset => 0;

        public long Length { get; }

        public void Close()
        {
        }
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
        LongNo = 0x10
    }

    public class Resources : Java.Lang.Object
    {
        internal Resources()
        {
        }

        public Configuration Configuration => new Configuration();
    }

    public class Configuration : Java.Lang.Object
    {
        internal Configuration()
        {
        }

        public Java.Util.Locale Locale => new Java.Util.Locale(DeviceSettings.Locale);

        // Size class from the smaller side in dp, as Android computes it.
        public ScreenLayout ScreenLayout
        {
            get
            {
                float dp = Math.Min(DeviceSettings.ScreenWidth, DeviceSettings.ScreenHeight) * 160f / DeviceSettings.Dpi;
                ScreenLayout size = dp >= 720f ? ScreenLayout.SizeXlarge : dp >= 480f ? ScreenLayout.SizeLarge : dp >= 320f ? ScreenLayout.SizeNormal : ScreenLayout.SizeSmall;
                return size | ScreenLayout.LongNo;
            }
        }
    }
}
