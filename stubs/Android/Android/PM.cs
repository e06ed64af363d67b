// Stand-in for Xamarin.Android's Android.Content.PM: this app's package info from its AndroidManifest.xml, other apps only when a test installs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(InstalledPackage package)
        {
            VersionCode = package.VersionCode;
            VersionName = package.VersionName;
        }

        public int VersionCode { get; }

        public string VersionName { get; }
    }

    internal sealed class InstalledPackage
    {
        public InstalledPackage(string name, int versionCode, string versionName, string[] actions, bool isSelf)
        {
            Name = name;
            VersionCode = versionCode;
            VersionName = versionName;
            Actions = actions ?? new string[0];
            IsSelf = isSelf;
        }

        public string Name { get; }

        public int VersionCode { get; }

        public string VersionName { get; }

        public string[] Actions { get; }

        public bool IsSelf { get; }

        // This app's data live in the device's data folder; another app's in a folder of its own beneath it.
        public string DataDir => IsSelf ? DeviceSettings.DataDir : Path.Combine(DeviceSettings.DataDir, "other-apps", Name);
    }

    public class PackageManager : Java.Lang.Object
    {
        private static readonly Dictionary<string, InstalledPackage> others = new Dictionary<string, InstalledPackage>();
        private static InstalledPackage self;
        private static string selfManifest;

        internal PackageManager()
        {
        }

        internal static InstalledPackage Self
        {
            get
            {
                lock (others)
                {
                    if (self == null || selfManifest != DeviceSettings.ManifestPath)
                    {
                        self = ReadManifest(DeviceSettings.ManifestPath);
                        selfManifest = DeviceSettings.ManifestPath;
                    }
                    return self;
                }
            }
        }

        private static InstalledPackage ReadManifest(string path)
        {
            if (!File.Exists(path))
            {
                throw new InvalidOperationException("The app's AndroidManifest.xml was not found at " + path + " (DeviceSettings.ManifestPath)");
            }
            XNamespace android = "http://schemas.android.com/apk/res/android";
            XElement manifest = XDocument.Load(path).Root;
            return new InstalledPackage((string)manifest.Attribute("package"), (int)manifest.Attribute(android + "versionCode"),
                (string)manifest.Attribute(android + "versionName"), new string[0], true);
        }

        internal static void Install(InstalledPackage package)
        {
            lock (others)
            {
                others[package.Name] = package;
            }
        }

        internal static void Reset()
        {
            lock (others)
            {
                others.Clear();
                self = null;
            }
        }

        internal static InstalledPackage Find(string packageName)
        {
            if (packageName == Self.Name)
            {
                return Self;
            }
            lock (others)
            {
                others.TryGetValue(packageName ?? "", out InstalledPackage package);
                return package;
            }
        }

        public bool HasSystemFeature(string name)
        {
            return DeviceSettings.SystemFeatures.Contains(name);
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            InstalledPackage package = Find(packageName);
            if (package == null)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo(package);
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            InstalledPackage package = Find(packageName);
            if (package == null)
            {
                return null;
            }
            string launcher = package.IsSelf ? ComponentClass(FindLauncher(AppAssembly)) : packageName + ".MainActivity";
            var intent = new Intent(Intent.ActionMain) { Package = packageName, Component = new ComponentName(packageName, launcher) };
            intent.Categories.Add(Intent.CategoryLauncher);
            return intent;
        }

        // The component an intent starts: this app's [Activity] classes, or another installed app (which starts nothing here).
        internal ComponentName Resolve(Intent intent)
        {
            if (intent.Component != null)
            {
                InstalledPackage owner = Find(intent.Component.PackageName);
                if (owner == null || (owner.IsSelf && ActivityType(intent.Component) == null))
                {
                    return null;
                }
                return intent.Component;
            }
            if (intent.Action == null)
            {
                return null;
            }
            if (intent.Package == null || intent.Package == Self.Name)
            {
                foreach (Type type in ActivityTypes(AppAssembly))
                {
                    foreach (IntentFilterAttribute filter in type.GetCustomAttributes<IntentFilterAttribute>(false))
                    {
                        if (filter.Actions.Contains(intent.Action) && filter.Categories != null && filter.Categories.Contains(Intent.CategoryDefault))
                        {
                            return new ComponentName(Self.Name, ComponentClass(type));
                        }
                    }
                }
            }
            lock (others)
            {
                foreach (InstalledPackage package in others.Values)
                {
                    if ((intent.Package == null || intent.Package == package.Name) && package.Actions.Contains(intent.Action))
                    {
                        return new ComponentName(package.Name, intent.Action);
                    }
                }
            }
            return null;
        }

        private static Assembly AppAssembly
        {
            get
            {
                if (DeviceSettings.AppAssembly == null)
                {
                    throw new InvalidOperationException("DeviceSettings.AppAssembly is not set: the app's activities cannot be found");
                }
                return DeviceSettings.AppAssembly;
            }
        }

        internal static Type ActivityType(ComponentName component)
        {
            if (component.PackageName != Self.Name)
            {
                return null;
            }
            return ActivityTypes(AppAssembly).FirstOrDefault(t => ComponentClass(t) == component.ClassName);
        }

        internal static string ComponentClass(Type activityType)
        {
            return activityType.GetCustomAttribute<ActivityAttribute>(false)?.Name ?? activityType.FullName;
        }

        internal static IEnumerable<Type> ActivityTypes(Assembly assembly)
        {
            return assembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ActivityAttribute>(false) != null);
        }

        // The activity Android launches: [Activity(MainLauncher = true)], the most derived when one launcher extends another.
        internal static Type FindLauncher(Assembly assembly)
        {
            List<Type> launchers = ActivityTypes(assembly).Where(t => t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher).ToList();
            return launchers.Where(t => !launchers.Any(o => o != t && t.IsAssignableFrom(o))).OrderBy(t => t.FullName, StringComparer.Ordinal).FirstOrDefault();
        }

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
