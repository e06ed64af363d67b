/*
 * Handles an external launch request and then finishes. It first sets an OK result carrying a
 * fixed data URI. It then reads a string extra and splits it on '/'. With three or more parts, it
 * starts an activity whose action is built from the second part and forwards the remaining parts
 * as a single extra. Otherwise it only tracks and logs the last part. HandleLaunchRequest runs
 * from both OnCreate and OnResume.
 */
using System;
using Android.App;
using Android.Content;
using Microsoft.AppCenter.Analytics;
using AppUtilities;
using App.Sync;
using App.Startup;
using Strings = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Shortcut
{
    [Activity(Label = "TaskPer3rdApp")]
    class ShortcutActivity : Activity
    {
        public ShortcutActivity() { }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // AppBootstrap.Initialize runs before base.OnCreate, and CurrentActivity is set before
            // HandleLaunchRequest, so code using DeviceEnvironment sees this activity.
            AppBootstrap.Initialize(this);
            base.OnCreate(savedInstanceState);
            DeviceEnvironment.CurrentActivity = this;
            HandleLaunchRequest();
        }

        protected override void OnResume()
        {
            AppHelper.InitLogging(Strings.ReadResourceString(34840));
            base.OnResume();
            HandleLaunchRequest();
        }

        private void HandleLaunchRequest()
        {
            string strPackageName = PackageName;
            AppHelper.InitLogging(Strings.ReadResourceString(34862) + strPackageName);
            Intent resultIntent = new Intent();
            string strOriginUrl = Strings.ReadResourceString(34906);
            resultIntent.SetData(Android.Net.Uri.Parse(strOriginUrl));
            // The result is set before any parsing, so the caller gets Ok even when no activity is
            // launched.
            SetResult(Android.App.Result.Ok, resultIntent);
            string appVersionName;
            try
            {
                Android.Content.PM.PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, 0);
                appVersionName = pInfo.VersionName;
            }
            catch (Android.Content.PM.PackageManager.NameNotFoundException ex)
            {
                ex.PrintStackTrace();

                appVersionName = Strings.ReadResourceString(34960);
            }
            DeviceEnvironment.Prepare();
            Intent intent = Intent;
            AppHelper.InitLogging(intent.GetStringExtra(Strings.ReadResourceString(6628)));
            // A missing extra becomes "", and splitting that gives [""]. Split always returns at
            // least one element, so dataArray[dataArray.Length - 1] below always exists.
            string[] dataArray = (intent.GetStringExtra(Strings.ReadResourceString(6628)) ?? "").Split('/');
            // Element 0 is never used. For example, "x/pkg/a/b" gives ["x","pkg","a","b"]: the
            // action is "pkg" plus a resource suffix, and the forwarded extra is the resource
            // prefix followed by "a" and then "b", each preceded by the resource separator.
            if (dataArray.Length > 2)
            {
                Intent launchIntent = new Intent(dataArray[1] + Strings.ReadResourceString(7540));
                string strKeyValueString = Strings.ReadResourceString(7394);
                for (int i = 2; i < dataArray.Length; i++)
                    strKeyValueString = strKeyValueString + Strings.ReadResourceString(4786) + dataArray[i];
                launchIntent.PutExtra(Strings.ReadResourceString(6628), strKeyValueString);
                StartActivity(launchIntent);
                AppHelper.InitLogging(Strings.ReadResourceString(34978) + dataArray[1]);
            }
            else
            {
                // With one or two parts no activity is started. For "x/pkg" this tracks and logs
                // "pkg", and for a missing extra it tracks and logs "".
                Analytics.TrackEvent(Strings.ReadResourceString(35008) + dataArray[dataArray.Length - 1], null);
                AppHelper.InitLogging(Strings.ReadResourceString(35038) + dataArray[dataArray.Length - 1]);
            }
            Finish();
        }
    }
}
