/*
 * Static helpers for an Android app that depend on DeviceEnvironment.CurrentActivity being set.
 * They write a file log, read bundled assets, keep typed values in one private SharedPreferences
 * file and show a single alert dialog. The dialog is held in one shared field so that a new dialog
 * or a dismiss call replaces or cancels the previous one. They also read the screen size class,
 * pick a localized text from a PropertyBag and provide random numbers and hashes.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using App.Host;
using App.Sync;
using ExtensionMethods;
using Java.Util;
using Serilog;
using Serilog.Events;
using System;
using System.IO;
using Application = Android.App.Application;

namespace AppUtilities {
    internal abstract class AppHelper {
        /// <summary>
        /// One Random shared by all calls, so values from NextRandomValue continue a single
        /// sequence instead of reseeding each time.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Set once the Serilog logger is built, so later calls only log and do not configure
        /// again.
        /// </summary>
        private static bool loggingInitialized = false;
        /// <summary>
        /// The most recent dialog from ShowDialog; it is kept after cancelling, so DismissDialog
        /// can run again on the same one.
        /// </summary>
        private static Android.App.Dialog currentDialog;

        public static void InitLogging(string message) {
            if (!loggingInitialized) {
                // With no activity there is no cache directory, so the message is dropped and
                // setup is tried again on the next call.
                if (DeviceEnvironment.CurrentActivity == null) return;
                string str = DeviceEnvironment.CurrentActivity.CacheDir.AbsolutePath + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4786);
                // The file sink logs every level from Verbose up, and its last argument is the
                // file size limit of 7340032 bytes, which is 7 MiB.
                Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.File(str + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4792), LogEventLevel.Verbose, Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4810), null, 7340032L).CreateLogger();
                loggingInitialized = true;
            }
            Serilog.Log.Information(message);
        }

        public static Stream OpenAsset(string name) {
            AssetManager assets = Application.Context.Assets;
            Stream result;
            // Any failure, such as a missing asset, gives null rather than an exception; callers
            // must check for null and close the stream.
            try {
                result = assets.Open(name);
            } catch {
                result = null;
            }
            return result;
        }

        public static long GetAssetLength(string name) {
            AssetManager assets = Application.Context.Assets;
            // Unlike OpenAsset, exceptions from OpenFd reach the caller.
            AssetFileDescriptor assetFileDescriptor = assets.OpenFd(name);
            long length = assetFileDescriptor.Length;
            assetFileDescriptor.Close();
            return length;
        }

        public static bool AssetExists(string name) {
            // Existence is tested by opening the asset, and any stream that opens is closed at
            // once.
            Stream stream = OpenAsset(name);
            if (stream != null) {
                stream.Close();
            }
            return stream != null;
        }

        private static ISharedPreferences GetPreferences() {
            return DeviceEnvironment.CurrentActivity.GetSharedPreferences(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(4984), FileCreationMode.Private);
        }

        public static bool GetBool(string key) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            // A missing key and a stored false both return false; GetInt and GetString likewise
            // return 0 and an empty string.
            return iSharedPreferences.GetBoolean(key, false);
        }

        public static void SetBool(string key, bool value) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            ISharedPreferencesEditor iSharedPreferencesEditor = iSharedPreferences.Edit();
            iSharedPreferencesEditor.PutBoolean(key, value);
            // Apply commits the change to memory at once and writes it to disk in the background.
            iSharedPreferencesEditor.Apply();
        }

        public static int GetInt(string key) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            return iSharedPreferences.GetInt(key, 0);
        }

        public static void SetInt(string key, int value) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            ISharedPreferencesEditor iSharedPreferencesEditor = iSharedPreferences.Edit();
            iSharedPreferencesEditor.PutInt(key, value);
            iSharedPreferencesEditor.Apply();
        }

        public static string GetString(string key) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            string @string = iSharedPreferences.GetString(key, "");
            return @string;
        }

        public static void SetString(string key, string value) {
            ISharedPreferences iSharedPreferences = GetPreferences();
            ISharedPreferencesEditor iSharedPreferencesEditor = iSharedPreferences.Edit();
            iSharedPreferencesEditor.PutString(key, value);
            iSharedPreferencesEditor.Apply();
        }

        public static Dialog ShowDialog(string message, string title = "My BriroVia Plus", Action onClose = null) {
            AlertDialog.Builder builder = new AlertDialog.Builder(DeviceEnvironment.CurrentActivity);
            builder.SetTitle(title);
            builder.SetMessage(message);
            EventHandler<Android.Content.DialogClickEventArgs> value = delegate {
                MainActivity.ApplyImmersiveFlags(DeviceEnvironment.CurrentActivity);
                onClose?.Invoke();
            };
            builder.SetPositiveButton(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5004), value);
            // Only one dialog is tracked, so an open one is cancelled before it is replaced.
            currentDialog?.Cancel();
            currentDialog = builder.Create();
            // The window is unfocusable while it is shown and takes the activity's
            // SystemUiVisibility; the flag is cleared afterwards so the button can be pressed.
            currentDialog.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            currentDialog.Show();
            currentDialog.Window.DecorView.SystemUiVisibility = DeviceEnvironment.CurrentActivity.Window.DecorView.SystemUiVisibility;
            currentDialog.Window.ClearFlags(WindowManagerFlags.NotFocusable);
            return currentDialog;
        }

        public static void DismissDialog() {
            if (currentDialog != null) {
                currentDialog.Cancel();
                MainActivity.ApplyImmersiveFlags(DeviceEnvironment.CurrentActivity);
            }
        }

        public static bool IsLargeScreen() {
            int noOfFlags = 15;
            // 15 is the screen size mask; sizes 3 (large) and 4 (xlarge) give true, while small,
            // normal and undefined give false.
            int dependentFlags = (int) DeviceEnvironment.CurrentActivity.Resources.Configuration.ScreenLayout & noOfFlags;
            return dependentFlags >= 3;
        }

        public static string GetLocalizedString(Storage.PropertyBag texts) {
            Configuration configuration = DeviceEnvironment.CurrentActivity.Resources.Configuration;
            Locale locale = configuration.Locale;
            string language = locale.Language;
            if (language.IsEqualToString(Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5012))) {
                language = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5020);
            }
            // For a locale with language fr and country CA, the lookup tries fr, the separator and
            // CA, then fr alone, and finally the default key.
            string key = language + Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5028) + locale.Country;
            if (texts.ContainsKey(key))
            {
                return texts[key].ToString();
            }
            if (texts.ContainsKey(language))
            {
                return texts[language].ToString();
            }
            return texts[Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq.ReadResourceString(5034)].ToString();
        }

        public static int NextRandomValue() {
            // The upper bound is exclusive, so results run from 0 to 65534.
            return random.Next(0, 65535);
        }

        public static int HashOfSuffix(string text) {
            // The first character is dropped, so "#abc" hashes "abc"; an empty string makes
            // Substring throw.
            text = text.Substring(1);
            return text.GetHashCode();
        }

        public static string GetFilesDirPath() {
            return DeviceEnvironment.CurrentActivity.FilesDir.AbsolutePath;
        }
    }
}
