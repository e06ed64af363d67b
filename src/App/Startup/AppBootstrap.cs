using System.Globalization;
using Android.App;
using App.Sync;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Startup
{
    // Process set-up for an activity that another app of the suite may start before (or without)
    // the game's MainActivity: the culture the game formats with, and AppCenter, which the
    // activity reports to. MainActivity.OnCreate does the same for the game itself, so AppCenter
    // is left alone when an activity of the app already runs.
    internal static class AppBootstrap
    {
        private static bool appCenterStarted;

        public static void Initialize(Activity activity)
        {
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(Strings.ReadResourceString(34292));
            if (!appCenterStarted && DeviceEnvironment.CurrentActivity == null)
            {
                AppCenter.Start(Strings.ReadResourceString(34512), typeof(Analytics), typeof(Crashes));
            }
            appCenterStarted = true;
        }
    }
}
