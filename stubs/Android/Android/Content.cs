// Stand-in for Xamarin.Android's Android.Content: contexts over the device's data folder, intents, preferences kept in a file, content URIs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        // The installed package this context belongs to.
        internal virtual InstalledPackage Package => PackageManager.Self;

        public virtual Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Package.DataDir, "files")).FullName);

        public virtual Java.IO.File CacheDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Package.DataDir, "cache")).FullName);

        public virtual string PackageName => Package.Name;

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual AssetManager Assets => AssetManager.Shared;

        public virtual Resources Resources { get; } = new Resources();

        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual void StartActivity(Intent intent)
        {
            Android.App.ActivityThread.RequestStart(null, intent, -1);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return FilePreferences.Open(Path.Combine(Package.DataDir, "shared_prefs", name + ".xml"));
        }

        public virtual Context CreatePackageContext(string packageName, PackageContextFlags flags)
        {
            InstalledPackage package = PackageManager.Find(packageName);
            if (package == null)
            {
                throw new PackageManager.NameNotFoundException("Application package " + packageName + " not found");
            }
            return new PackageContext(package);
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == "wifi")
            {
                return new Android.Net.Wifi.WifiManager();
            }
            return null;
        }

        private sealed class PackageContext : Context
        {
            private readonly InstalledPackage package;

            public PackageContext(InstalledPackage package)
            {
                this.package = package;
            }

            internal override InstalledPackage Package => package;
        }
    }

    public class ContextWrapper : Context
    {
        private readonly Context baseContext;

        public ContextWrapper(Context @base)
        {
            baseContext = @base;
        }

        internal override InstalledPackage Package => baseContext != null ? baseContext.Package : PackageManager.Self;
    }

    [Flags]
    public enum ActivityFlags
    {
        LaunchedFromHistory = 0x100000,
        SingleTop = 0x20000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public enum PackageContextFlags
    {
        IgnoreSecurity = 2
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs()
        {
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        internal const string ActionMain = "android.intent.action.MAIN";
        internal const string CategoryLauncher = "android.intent.category.LAUNCHER";
        internal const string CategoryDefault = "android.intent.category.DEFAULT";

        private readonly Bundle extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; internal set; }

        public string Package { get; internal set; }

        public ComponentName Component { get; internal set; }

        public ActivityFlags Flags { get; set; }

        public Android.Net.Uri Data { get; private set; }

        public string DataString => Data?.ToString();

        internal HashSet<string> Categories { get; } = new HashSet<string>();

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.values[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            extras.values.TryGetValue(name, out object value);
            return value as string;
        }

        public void RemoveExtra(string name)
        {
            extras.values.Remove(name);
        }

        public ComponentName ResolveActivity(PackageManager pm)
        {
            return pm.Resolve(this);
        }

        public override string ToString()
        {
            return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Component != null ? " cmp=" + Component.PackageName + "/" + Component.ClassName : "")
                + (extras.values.Count > 0 ? " (has extras)" : "") + " }";
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutString(string key, string value);

        void Apply();
    }

    // Preferences kept in shared_prefs/<name>.xml in Android's own format; re-read when the file changes underneath.
    internal sealed class FilePreferences : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, FilePreferences> open = new Dictionary<string, FilePreferences>();

        private readonly string path;
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private DateTime loadedStamp = DateTime.MinValue;

        private FilePreferences(string path)
        {
            this.path = path;
        }

        public static FilePreferences Open(string path)
        {
            lock (open)
            {
                if (!open.TryGetValue(path, out FilePreferences prefs))
                {
                    prefs = new FilePreferences(path);
                    open[path] = prefs;
                }
                prefs.Reload();
                return prefs;
            }
        }

        private void Reload()
        {
            DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (stamp == loadedStamp)
            {
                return;
            }
            var read = new Dictionary<string, object>();
            if (stamp != DateTime.MinValue)
            {
                foreach (XElement e in XDocument.Load(path).Root.Elements())
                {
                    string name = (string)e.Attribute("name");
                    switch (e.Name.LocalName)
                    {
                        case "boolean":
                            read[name] = (bool)e.Attribute("value");
                            break;
                        case "int":
                            read[name] = (int)e.Attribute("value");
                            break;
                        case "string":
                            read[name] = e.Value;
                            break;
                    }
                }
            }
            values = read;
            loadedStamp = stamp;
        }

        private T Get<T>(string key, T defValue)
        {
            lock (open)
            {
                if (!values.TryGetValue(key, out object value))
                {
                    return defValue;
                }
                if (value is T typed)
                {
                    return typed;
                }
                throw new InvalidCastException("java.lang.ClassCastException: " + value.GetType().Name + " cannot be cast to " + typeof(T).Name + " (" + key + ")");
            }
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);

        public int GetInt(string key, int defValue) => Get(key, defValue);

        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private void Write(Dictionary<string, object> changes)
        {
            lock (open)
            {
                foreach (KeyValuePair<string, object> change in changes)
                {
                    values[change.Key] = change.Value;
                }
                var map = new XElement("map");
                foreach (KeyValuePair<string, object> entry in values)
                {
                    switch (entry.Value)
                    {
                        case bool b:
                            map.Add(new XElement("boolean", new XAttribute("name", entry.Key), new XAttribute("value", b ? "true" : "false")));
                            break;
                        case int i:
                            map.Add(new XElement("int", new XAttribute("name", entry.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))));
                            break;
                        default:
                            map.Add(new XElement("string", new XAttribute("name", entry.Key), (string)entry.Value));
                            break;
                    }
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
                {
                    new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(writer);
                }
                loadedStamp = File.GetLastWriteTimeUtc(path);
            }
        }

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly FilePreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(FilePreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                changes[key] = value ?? "";
                return this;
            }

            public void Apply()
            {
                owner.Write(changes);
                changes.Clear();
            }
        }
    }

    // Content URIs answer only what was published on the device (DeviceSettings.PutContent); anything else is not found, or
    // for another app's external-storage document, not granted.
    public class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        private static byte[] Find(Android.Net.Uri uri)
        {
            string text = uri?.ToString() ?? "";
            byte[] data = text.StartsWith("content://", StringComparison.Ordinal) ? DeviceSettings.GetContent(text) : null;
            if (data == null && text.StartsWith("content://com.android.externalstorage.documents/", StringComparison.Ordinal))
            {
                throw new Java.Lang.SecurityException("Permission Denial: no access granted to " + text);
            }
            if (data == null)
            {
                throw new Java.IO.FileNotFoundException("No content provider: " + text);
            }
            return data;
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            return new MemoryStream(Find(uri), false);
        }

        public ParcelFileDescriptor OpenFileDescriptor(Android.Net.Uri uri, string mode)
        {
            return new ParcelFileDescriptor(new Java.IO.FileDescriptor(Find(uri)));
        }
    }
}
