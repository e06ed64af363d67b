// Stand-in for Android's activity manager and main looper (no public Xamarin type): starts, pauses, resumes and finishes the app's activities.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    public static class ActivityThread
    {
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Intent> otherApps = new List<Intent>();
        private static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private static readonly List<Action> tickers = new List<Action>();

        // Before an activity's OnResume, and after its OnPause.
        public static event Action<Activity> Resuming;

        public static event Action<Activity> Paused;

        public static Activity Top => stack.Count > 0 ? stack[stack.Count - 1] : null;

        // Intents that went to another app (they start nothing here).
        public static IReadOnlyList<Intent> OtherAppIntents => otherApps.ToList();

        public static bool TaskInBackground { get; private set; }

        public static void Reset()
        {
            stack.Clear();
            otherApps.Clear();
            while (queue.TryDequeue(out _))
            {
            }
            lock (tickers)
            {
                tickers.Clear();
            }
            TaskInBackground = false;
        }

        // The activity Android launches for the app's icon.
        public static Type FindLauncher(Assembly appAssembly)
        {
            return PackageManager.FindLauncher(appAssembly);
        }

        // Starts an activity as the launcher does: constructor, OnCreate(null), OnResume.
        public static Activity Launch(Type activityType, Intent intent)
        {
            // The launching thread is the main thread: what is awaited on it comes back to it, through the queue.
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            PauseTop();
            TaskInBackground = false;
            return Create(activityType, intent, null, -1);
        }

        // The user leaves the app (home button).
        public static void Pause()
        {
            PauseTop();
        }

        // The user comes back to the app.
        public static void Resume()
        {
            TaskInBackground = false;
            ResumeTop();
        }

        // Runs what the main looper has queued: activity starts and finishes, audio callbacks. Called once a frame.
        public static void RunPending()
        {
            Action[] ticking;
            lock (tickers)
            {
                ticking = tickers.ToArray();
            }
            foreach (Action tick in ticking)
            {
                tick();
            }
            int count = queue.Count;
            for (int i = 0; i < count && queue.TryDequeue(out Action action); i++)
            {
                action();
            }
        }

        internal static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        internal static void AddTicker(Action tick)
        {
            lock (tickers)
            {
                if (!tickers.Contains(tick))
                {
                    tickers.Add(tick);
                }
            }
        }

        internal static void RequestStart(Activity caller, Intent intent, int requestCode)
        {
            Post(() => Start(caller, intent, requestCode));
        }

        internal static void RequestFinish(Activity activity)
        {
            Post(() => Finish(activity));
        }

        internal static void RequestMoveTaskToBack()
        {
            Post(() =>
            {
                PauseTop();
                TaskInBackground = true;
            });
        }

        private static void Start(Activity caller, Intent intent, int requestCode)
        {
            ComponentName component = new PackageManager().Resolve(intent);
            Type type = component != null ? PackageManager.ActivityType(component) : null;
            if (type == null)
            {
                if (component != null)
                {
                    otherApps.Add(intent);
                    if (caller != null && requestCode >= 0)
                    {
                        // Nothing of the other app runs here: its activity shows and answers at once, as one that sets no result.
                        PauseTop();
                        Post(() =>
                        {
                            caller.PerformActivityResult(requestCode, Result.Canceled, null);
                            ResumeTop();
                        });
                    }
                }
                DeviceSettings.Log("ActivityManager", (component != null ? "START (another app: nothing runs here) " : "No Activity found to handle ") + intent);
                return;
            }
            DeviceSettings.Log("ActivityManager", "START " + intent);
            TaskInBackground = false;
            Android.Content.PM.LaunchMode mode = type.GetCustomAttribute<ActivityAttribute>(false).LaunchMode;
            Activity existing = stack.LastOrDefault(a => a.GetType() == type);
            bool reuse = existing != null && (mode == Android.Content.PM.LaunchMode.SingleTask || mode == Android.Content.PM.LaunchMode.SingleInstance
                || ((mode == Android.Content.PM.LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0) && existing == Top));
            PauseTop();
            if (!reuse)
            {
                Create(type, intent, caller, requestCode);
                return;
            }
            while (Top != existing)
            {
                stack.RemoveAt(stack.Count - 1);
            }
            existing.PerformNewIntent(intent);
            ResumeTop();
        }

        private static Activity Create(Type type, Intent intent, Activity caller, int requestCode)
        {
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent ?? new Intent(Intent.ActionMain);
            activity.ResultTo = caller;
            activity.RequestCode = requestCode;
            stack.Add(activity);
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                ResumeTop();
            }
            return activity;
        }

        private static void Finish(Activity activity)
        {
            if (!stack.Contains(activity))
            {
                return;
            }
            bool wasTop = activity == Top;
            if (activity.Resumed)
            {
                activity.PerformPause();
                Paused?.Invoke(activity);
            }
            stack.Remove(activity);
            DeviceSettings.Log("ActivityManager", "FINISH " + PackageManager.ComponentClass(activity.GetType()) + " result=" + activity.ResultCode + (activity.ResultData != null ? " " + activity.ResultData : ""));
            if (activity.ResultTo != null && activity.RequestCode >= 0 && stack.Contains(activity.ResultTo))
            {
                activity.ResultTo.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            if (wasTop && !TaskInBackground)
            {
                ResumeTop();
            }
        }

        private static void PauseTop()
        {
            Activity top = Top;
            if (top != null && top.Resumed)
            {
                top.PerformPause();
                Paused?.Invoke(top);
            }
        }

        private static void ResumeTop()
        {
            Activity top = Top;
            if (top != null && !top.Resumed && !top.IsFinishing)
            {
                Resuming?.Invoke(top);
                top.PerformResume();
            }
        }
    }

    // The main looper's SynchronizationContext (Xamarin.Android has one): continuations run with the queued work, once a frame.
    internal sealed class LooperContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            ActivityThread.Post(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
