/*
 * Registers the app's launcher entry as a single-instance, landscape activity with a splash theme
 * that handles keyboard and orientation changes itself, with all behavior inherited from
 * App.Host.MainActivity.
 */
using Android.App;
using Android.Content.PM;

namespace App.Launcher {
	[Activity(Label = "My BriroVia Stores", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher", Theme = "@style/Theme.Splash", AlwaysRetainTaskState = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.SensorLandscape, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	class LauncherActivity : App.Host.MainActivity {

	}
}
