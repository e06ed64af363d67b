// Stand-in for Xamarin.Android's Android.App: activities and their lifecycle, the application context, dialogs and the manifest attributes.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Ok = -1,
        Canceled = 0
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public string Name { get; set; }

        public Android.Content.PM.LaunchMode LaunchMode { get; set; }

        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }

        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public bool ExcludeFromRecents { get; set; }

        public bool NoHistory { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }
    }

    public class Application : ContextWrapper
    {
        private static readonly Application context = new Application();

        private Application() : base(null)
        {
        }

        public static Android.Content.Context Context => context;
    }

    public class Activity : ContextThemeWrapper
    {
        private Window window;

        public Window Window => window ?? (window = new Window(this));

        public Intent Intent { get; set; }

        public IWindowManager WindowManager { get; } = new DeviceWindowManager();

        internal bool IsFinishing { get; private set; }

        internal bool Resumed { get; private set; }

        internal Activity ResultTo { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(View view)
        {
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            ActivityThread.RequestFinish(this);
        }

        public bool MoveTaskToBack(bool nonRoot)
        {
            ActivityThread.RequestMoveTaskToBack();
            return true;
        }

        public override void StartActivity(Intent intent)
        {
            StartActivityForResult(intent, -1);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityThread.RequestStart(this, intent, requestCode);
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformResume()
        {
            Resumed = true;
            OnResume();
        }

        internal void PerformPause()
        {
            Resumed = false;
            OnPause();
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Android.Content.Context context)
        {
            Window = new Window(context);
        }

        // The dialog on screen, if any (the device shows and answers it).
        public static Dialog Showing { get; private set; }

        public Window Window { get; }

        public void Show()
        {
            Showing = this;
        }

        public void Cancel()
        {
            if (Showing == this)
            {
                Showing = null;
            }
        }
    }

    public class AlertDialog : Dialog
    {
        private EventHandler<DialogClickEventArgs> positiveHandler;

        private AlertDialog(Android.Content.Context context) : base(context)
        {
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public string PositiveButton { get; private set; }

        // What a finger on the positive button does: the handler runs, then the dialog goes away.
        public void ClickPositiveButton()
        {
            positiveHandler?.Invoke(this, new DialogClickEventArgs());
            Cancel();
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Android.Content.Context context;
            private string title;
            private string message;
            private string positive;
            private EventHandler<DialogClickEventArgs> handler;

            public Builder(Android.Content.Context context)
            {
                this.context = context;
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                positive = text;
                this.handler = handler;
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(context) { Title = title, Message = message, PositiveButton = positive, positiveHandler = handler };
            }
        }
    }
}
