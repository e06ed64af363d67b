/*
 * Declares an activity with no visible UI and no history entry, started through the
 * SETUP_PROVIDER_ACTIVITY intent action, with all behavior inherited from
 * App.Shortcut.ShortcutActivity.
 */
using Android.App;

namespace App.Setup {
	[Activity(Label = "My BriroVia Setup", MainLauncher = false, Name = "com.brirovia.stores.SetupProviderActivity", Icon = "@mipmap/ic_launcher", Theme = "@android:style/Theme.NoDisplay", AlwaysRetainTaskState = true, ExcludeFromRecents = true, NoHistory = true)]
	[IntentFilter(new[] { "com.brirovia.stores.SETUP_PROVIDER_ACTIVITY" }, Categories = new[] { "android.intent.category.DEFAULT" })]
	internal class SetupActivity : App.Shortcut.ShortcutActivity {

	}
}
