// Stand-in for the phone itself (no Xamarin type): the folders, build, screen, installed apps and content the Android stand-ins answer from.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Android.Content.PM;

namespace Android
{
    public static class DeviceSettings
    {
        private static readonly Dictionary<string, byte[]> content = new Dictionary<string, byte[]>();

        // This app's data folder: files/, cache/ and shared_prefs/ live under it.
        public static string DataDir { get; set; } = Path.Combine(Path.GetTempPath(), "brirovia-device");

        // The app's assets folder (what AssetManager opens).
        public static string AssetRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        // The app's AndroidManifest.xml (package name, versionCode, versionName); copied beside Mono.Android.dll.
        public static string ManifestPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        // The app assembly whose [Activity] classes intents resolve to.
        public static Assembly AppAssembly { get; set; }

        public static int SdkInt { get; set; } = 28;

        public static string Manufacturer { get; set; } = "unknown";

        public static string Model { get; set; } = "Android SDK built for x86_64";

        public static string Locale { get; set; } = "en-US";

        public static int ScreenWidth { get; set; } = 1024;

        public static int ScreenHeight { get; set; } = 768;

        public static float Dpi { get; set; } = 132f;

        public static bool WifiEnabled { get; set; }

        // What the microphone hears (the phone's --mic): 16-bit samples, channels interleaved, at their rate; no samples, silence.
        public static (short[] Samples, int Rate, int Channels) Microphone { get; set; }

        public static HashSet<string> SystemFeatures { get; } = new HashSet<string>
        {
            "android.hardware.touchscreen",
            "android.hardware.touchscreen.multitouch",
            "android.hardware.wifi",
            "android.hardware.screen.landscape"
        };

        // Installs another app (only a test's own call does this): it then has package info, a launch intent, a data folder,
        // and answers the intent actions listed.
        public static void InstallPackage(string packageName, int versionCode, string versionName, params string[] actions)
        {
            PackageManager.Install(new InstalledPackage(packageName, versionCode, versionName, actions, false));
        }

        // Publishes bytes at a content:// URI (what an installed provider would serve).
        public static void PutContent(string uri, byte[] data)
        {
            lock (content)
            {
                content[ContentKey(uri)] = data;
            }
        }

        // Forgets other apps, published content, the microphone's sound and the manifest read so far (a fresh phone for a new test).
        public static void Reset()
        {
            PackageManager.Reset();
            Microphone = default;
            lock (content)
            {
                content.Clear();
            }
        }

        internal static byte[] GetContent(string uri)
        {
            lock (content)
            {
                content.TryGetValue(ContentKey(uri), out byte[] data);
                return data;
            }
        }

        private static string ContentKey(string uri)
        {
            return Uri.UnescapeDataString(uri ?? "");
        }

        internal static void Log(string tag, string message)
        {
            Console.Error.WriteLine("[" + tag + "] " + message);
        }
    }

    // The one clock of the stand-ins' timed behaviour (audio lengths): wall time, as the game's DateTime.Now uses.
    internal static class DeviceClock
    {
        private static readonly Stopwatch watch = Stopwatch.StartNew();

        public static double Seconds => watch.Elapsed.TotalSeconds;
    }
}

namespace Android.Animation
{
    // Imported by the code, nothing used: the namespace only has to exist.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Preferences
{
    // Imported by the code, nothing used: the namespace only has to exist.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Renderscripts
{
    // Imported by the code, nothing used: the namespace only has to exist.
    internal static class NamespacePlaceholder
    {
    }
}

namespace Android.Widget
{
    // Imported by the code, nothing used: the namespace only has to exist.
    internal static class NamespacePlaceholder
    {
    }
}
