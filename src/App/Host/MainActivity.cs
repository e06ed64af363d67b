/*
 * Hosts the CocosSharp game in a landscape Android activity, starts App Center analytics and crash
 * reporting, and keeps the system bars hidden. OnCreate sets the window flags and culture, moves a
 * file in the cache directory on the first creation in the process, and starts App Center with a
 * callback that attaches that moved file to crash reports. It then creates the single static
 * CCApplication once and starts the game. OnResume and the system UI visibility listener reapply
 * the immersive flags whenever the system shows the bars again.
 */
using Android.App;
using Activity = Android.App.Activity;
using Android.Content.PM;
using Android.OS;
using CocosSharp;
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Diagnostics;
using Android.Content;
using Android.Runtime;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Globalization;
using System.Collections.Generic;
using Android.Views;
using AppUtilities;
using App.Sync;
using GameApp;
using SplashScreens;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Host
{
    /// <summary>
    /// SingleTask keeps one instance per task. The listed ConfigurationChanges make rotation,
    /// keyboard and screen size changes reach the running activity instead of recreating it, so the
    /// game view is not rebuilt.
    /// </summary>
    [Activity(Label = "Mainactivity", MainLauncher = false, LaunchMode = LaunchMode.SingleTask, Icon = "@mipmap/icon", ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    internal class MainActivity : AndroidGameActivity, View.IOnSystemUiVisibilityChangeListener
    {
        /// <summary>
        /// Static, so the game application outlives any one activity instance. OnCreate builds it
        /// only while it is null, so it is created at most once per process.
        /// </summary>
        static CCApplication application;

        public MainActivity()
        {
        }

        protected override void OnResume()
        {
            Analytics.TrackEvent(Strings.ReadResourceString(34272));
            // Sets the default culture for threads created after this point. OnCreate sets the
            // same culture again.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(Strings.ReadResourceString(34292));
            // The flags are applied before base.OnResume, and the listener is registered again, so
            // immersive mode is restored each time the activity returns to the foreground.
            ApplyImmersiveFlags(this);
            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
            base.OnResume();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // On Android P and later the window draws into the display cutout area, goes full
            // screen and keeps the screen on. Earlier versions rely on the SystemUiVisibility
            // flags set below.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
            {
                Window.Attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
                Window.AddFlags(WindowManagerFlags.TranslucentStatus);
                Window.AddFlags(WindowManagerFlags.Fullscreen);
                Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(Strings.ReadResourceString(34292));
            // A non-null CurrentActivity means an activity was already created in this process.
            // Only the first creation moves the cache file, so a later re-creation does not
            // overwrite it.
            if (DeviceEnvironment.CurrentActivity != null)
            {
                AppHelper.InitLogging(Strings.ReadResourceString(34430) + System.Environment.StackTrace);
            }
            else
            {
                try
                {
                    var sDir = CacheDir.AbsolutePath + Strings.ReadResourceString(4786);
                    // The target is deleted first, because File.Move throws if the destination
                    // already exists. Any failure, such as a missing source file, is ignored so
                    // startup continues.
                    File.Delete(sDir + Strings.ReadResourceString(34404));
                    File.Move(sDir + Strings.ReadResourceString(4792), sDir + Strings.ReadResourceString(34404));
                }
                catch (Exception) { }
            }
            DeviceEnvironment.CurrentActivity = this;
            AppHelper.InitLogging(Strings.ReadResourceString(34458));
            base.OnCreate(savedInstanceState);
            AppCenter.Start(Strings.ReadResourceString(34512), typeof(Analytics), typeof(Crashes));
            // Must be set after AppCenter.Start. Crashes calls it when it builds a report, to
            // collect attachments.
            Crashes.GetErrorAttachments = CollectErrorAttachments;
            Crashes.SentErrorReport += delegate (object sender, SentErrorReportEventArgs e)
            {
                AppHelper.InitLogging(Strings.ReadResourceString(42556));
                Analytics.TrackEvent(Strings.ReadResourceString(42594), null);
            };
            Crashes.FailedToSendErrorReport += delegate (object sender, FailedToSendErrorReportEventArgs e)
            {
                AppHelper.InitLogging(Strings.ReadResourceString(42626));
                Analytics.TrackEvent(Strings.ReadResourceString(42684) + e.ToString(), null);
            };
            Analytics.TrackEvent(Strings.ReadResourceString(34588));
            View decorView = Window.DecorView;
            // The flags are combined as int because SystemUiFlags and StatusBarVisibility are
            // separate enums.
            int flags = (int)decorView.SystemUiVisibility;
            if (!PackageManager.HasSystemFeature(Strings.ReadResourceString(34306)))
            {
                flags |= (int)SystemUiFlags.LowProfile;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && Build.VERSION.SdkInt < BuildVersionCodes.P)
                {
                    flags |= (int)SystemUiFlags.Fullscreen;
                    flags |= (int)SystemUiFlags.HideNavigation;
                    flags |= (int)SystemUiFlags.Immersive;
                    flags |= (int)SystemUiFlags.ImmersiveSticky;
                }
            }
            decorView.SystemUiVisibility = (StatusBarVisibility)flags;
            // When the static application already exists, no content view is set and the game is
            // not started again. The branch only tracks an event and logs.
            if (application == null)
            {
                application = new CCApplication(true);
                application.ApplicationDelegate = new GameAppDelegate();
                ((GameAppDelegate)application.ApplicationDelegate).SetOnExit(delegate ()
                {
                    // The exit callback first checks the delegate's current scene. If the scene is
                    // not active, it shows its overlay and the app stays in front. Otherwise it
                    // moves the whole task to the background and tells the delegate it entered the
                    // background.
                    SplashScene scene = ((GameAppDelegate)application.ApplicationDelegate).session.Mode;
                    if (!scene.IsActive)
                    {
                        scene.ShowOverlay();
                        return;
                    }
                    AppHelper.InitLogging(Strings.ReadResourceString(7788));
                    global::Microsoft.Xna.Framework.Game.Activity.MoveTaskToBack(true);
                    ((GameAppDelegate)application.ApplicationDelegate).ApplicationDidEnterBackground(application);
                });
                SetContentView(application.AndroidContentView);
                application.StartGame();
            }
            else
            {
                Analytics.TrackEvent(Strings.ReadResourceString(34614));
                AppHelper.InitLogging(Strings.ReadResourceString(34614));
            }
            Window.DecorView.SetOnSystemUiVisibilityChangeListener(this);
            // On Kitkat up to Android O this replaces the flags set above with the sticky
            // immersive set.
            ApplyLegacyImmersiveMode(this);
        }
        public void OnSystemUiVisibilityChange([GeneratedEnum] StatusBarVisibility visibility)
        {
            // Called when the system changes bar visibility, for example after a swipe reveals the
            // bars, so they are hidden again.
            ApplyLegacyImmersiveMode(this);
        }
        public static void ApplyImmersiveFlags(Activity activity)
        {
            View decorView = activity.Window.DecorView;
            int flags = (int)decorView.SystemUiVisibility;
            if (!activity.PackageManager.HasSystemFeature(Strings.ReadResourceString(34306)))
            {
                flags |= (int)SystemUiFlags.LowProfile;
                // Unlike the block in OnCreate, this applies to every version from Kitkat on,
                // including P and later.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    flags |= (int)SystemUiFlags.Fullscreen;
                    flags |= (int)SystemUiFlags.HideNavigation;
                    flags |= (int)SystemUiFlags.Immersive;
                    flags |= (int)SystemUiFlags.ImmersiveSticky;
                }
            }
            decorView.SystemUiVisibility = (StatusBarVisibility)flags;
            ApplyLegacyImmersiveMode(activity);
        }
        /// <summary>
        /// This assigns the flags instead of adding to them. LowProfile, Immersive and any other
        /// existing bits are dropped, leaving only ImmersiveSticky, HideNavigation and Fullscreen.
        /// It does nothing when the checked system feature is present or outside Kitkat up to
        /// Android O.
        /// </summary>
        private static void ApplyLegacyImmersiveMode(Activity activity)
        {
            if (!activity.PackageManager.HasSystemFeature(Strings.ReadResourceString(34306)))
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && Build.VERSION.SdkInt < BuildVersionCodes.P)
                    activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.ImmersiveSticky | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen);
            }
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            AppHelper.InitLogging(Strings.ReadResourceString(34694));
            AppHelper.InitLogging(requestCode.ToString());
            AppHelper.InitLogging(resultCode.ToString());
            if (data != null)
                AppHelper.InitLogging(data.DataString);
            base.OnActivityResult(requestCode, resultCode, data);
            // Runs after the base handler has processed the result.
            GameAppDelegate.ClearRestartFlag();
        }
        protected override void OnNewIntent(Intent intent)
        {
            AppHelper.InitLogging(Strings.ReadResourceString(34378));
            // Stores the new intent on the shared current activity, so code that reads
            // DeviceEnvironment.CurrentActivity.Intent sees the latest launch data.
            DeviceEnvironment.CurrentActivity.Intent = intent;
        }
        /// <summary>
        /// Returns exactly one text attachment in both cases. On success it is the contents of the
        /// file moved in OnCreate. On any failure it is a resource prefix plus the exception
        /// message. Either way the attachment has the same file name.
        /// </summary>
        private IEnumerable<ErrorAttachmentLog> CollectErrorAttachments(ErrorReport report)
        {
            try
            {
                var sDir = CacheDir.AbsolutePath + Strings.ReadResourceString(4786);
                // will throw FileNotFoundException if the file doesn't exist
                var text = File.ReadAllText(sDir + Strings.ReadResourceString(34404));
                Analytics.TrackEvent(Strings.ReadResourceString(34728), null);
                return new[] { ErrorAttachmentLog.AttachmentWithText(text, Strings.ReadResourceString(34404)) };
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent(Strings.ReadResourceString(34770), null);
                return new[] { ErrorAttachmentLog.AttachmentWithText(Strings.ReadResourceString(34820) + ex.Message, Strings.ReadResourceString(34404)) };
            }
        }
    }
}
