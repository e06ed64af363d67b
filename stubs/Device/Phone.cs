// Stand-in for the phone (no real counterpart): launches the app's activity as Android does and drives its frames, touches and keys.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Android;
using Android.App;
using Activity = Android.App.Activity;
using Android.Content;
using CocosSharp;
using Microsoft.AppCenter.Crashes;
using Microsoft.Xna.Framework.Input;
using AndroidGameActivity = Microsoft.Xna.Framework.AndroidGameActivity;
using XnaGame = Microsoft.Xna.Framework.Game;

namespace Device
{
    public sealed class Phone
    {
        public const float FrameTime = 1f / 60f;
        public const int ScreenWidth = 1024;
        public const int ScreenHeight = 768;

        private static Phone active;

        private readonly Stopwatch clock = new Stopwatch();
        private long frames;
        private bool gameInBackground;

        // A fresh phone: the app assembly (BriroVia.dll) installed, data under dataDir, assets under assetRoot; no other app installed.
        public Phone(string dataDir = null, string assetRoot = null)
        {
            AppAssembly = Assembly.Load("BriroVia");
            DeviceSettings.Reset();
            ActivityThread.Reset();
            DeviceSettings.AppAssembly = AppAssembly;
            DeviceSettings.DataDir = Path.GetFullPath(dataDir ?? DeviceSettings.DataDir);
            DeviceSettings.AssetRoot = Path.GetFullPath(assetRoot ?? Path.Combine(AppContext.BaseDirectory, "Assets"));
            DeviceSettings.ScreenWidth = ScreenWidth;
            DeviceSettings.ScreenHeight = ScreenHeight;
            Directory.CreateDirectory(DeviceSettings.DataDir);
            DeviceHost.AssetRoot = DeviceSettings.AssetRoot;
            DeviceHost.ScreenWidth = ScreenWidth;
            DeviceHost.ScreenHeight = ScreenHeight;
            GamePad.BackButton = ButtonState.Released;
            active = this;
            ActivityThread.Paused -= OnActivityPaused;
            ActivityThread.Paused += OnActivityPaused;
            ActivityThread.Resuming -= OnActivityResuming;
            ActivityThread.Resuming += OnActivityResuming;
        }

        public Assembly AppAssembly { get; }

        // Frames keep wall-clock pace (the game reads DateTime.Now); false runs them as fast as they compute.
        public bool RealTime { get; set; } = true;

        public TextWriter Output { get; set; } = Console.Out;

        // Extras put on the launch intent (what a sibling app or a shortcut adds).
        public Dictionary<string, string> LaunchExtras { get; } = new Dictionary<string, string>();

        public Activity Current => ActivityThread.Top;

        public IReadOnlyList<Intent> OtherAppIntents => ActivityThread.OtherAppIntents;

        public AlertDialog Dialog => Android.App.Dialog.Showing as AlertDialog;

        public bool GameInForeground => ActivityThread.Top is AndroidGameActivity top && top == XnaGame.Activity && !ActivityThread.TaskInBackground && !gameInBackground;

        public static Type FindLauncher(Assembly appAssembly)
        {
            return ActivityThread.FindLauncher(appAssembly);
        }

        // Starts the app as its launcher icon does (or the named activity): constructor, OnCreate(null), OnResume.
        public Activity Launch(string activityTypeName = null, Intent intent = null)
        {
            Type type = activityTypeName == null ? FindLauncher(AppAssembly) : AppAssembly.GetType(activityTypeName, true);
            if (intent == null)
            {
                Context context = Application.Context;
                intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            }
            foreach (KeyValuePair<string, string> extra in LaunchExtras)
            {
                intent.PutExtra(extra.Key, extra.Value);
            }
            Activity activity = null;
            Guard(() => activity = ActivityThread.Launch(type, intent));
            clock.Restart();
            frames = 0;
            return activity;
        }

        // Another app starting one of this app's activities (or anything) with an intent.
        public void StartActivity(Intent intent)
        {
            Application.Context.StartActivity(intent);
            Guard(ActivityThread.RunPending);
        }

        // Another app opening this one with an extra (KEY=VALUE), as a sibling app's room does: the launch intent, single-top.
        public void Open(string extra)
        {
            Context context = Application.Context;
            Intent intent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
            intent.PutExtra(extra.Substring(0, extra.IndexOf('=')), extra.Substring(extra.IndexOf('=') + 1));
            StartActivity(intent.AddFlags(ActivityFlags.SingleTop));
        }

        public void InstallPackage(string packageName, int versionCode, string versionName, params string[] actions)
        {
            DeviceSettings.InstallPackage(packageName, versionCode, versionName, actions);
        }

        public void PutContent(string uri, byte[] data)
        {
            DeviceSettings.PutContent(uri, data);
        }

        // What the microphone hears: the samples of a 16-bit PCM WAV file, at its rate and channels.
        public void HearWav(byte[] wav)
        {
            int rate = 0;
            int channels = 0;
            int at = wav.Length >= 12 && Encoding.ASCII.GetString(wav, 0, 4) == "RIFF" ? 12 : wav.Length;
            while (at + 8 <= wav.Length)
            {
                string chunk = Encoding.ASCII.GetString(wav, at, 4);
                int size = (int)Math.Min(BitConverter.ToUInt32(wav, at + 4), wav.Length - at - 8);
                if (chunk == "fmt " && size >= 16 && BitConverter.ToInt16(wav, at + 8) == 1 && BitConverter.ToInt16(wav, at + 22) == 16)
                {
                    channels = BitConverter.ToInt16(wav, at + 10);
                    rate = BitConverter.ToInt32(wav, at + 12);
                }
                else if (chunk == "data" && rate > 0)
                {
                    var samples = new short[size / 2];
                    Buffer.BlockCopy(wav, at + 8, samples, 0, samples.Length * 2);
                    DeviceSettings.Microphone = (samples, rate, channels);
                    return;
                }
                at += 8 + size + (size & 1);
            }
            throw new ArgumentException("not a 16-bit PCM WAV file");
        }

        public void Frame()
        {
            Guard(ActivityThread.RunPending);
            if (GameInForeground)
            {
                Guard(() => DeviceHost.Frame(FrameTime));
            }
            frames++;
            if (RealTime)
            {
                if (!clock.IsRunning)
                {
                    clock.Start();
                }
                TimeSpan due = TimeSpan.FromSeconds(frames * (double)FrameTime);
                TimeSpan ahead = due - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                {
                    Thread.Sleep(ahead);
                }
            }
        }

        public void Wait(double seconds)
        {
            long count = (long)Math.Round(seconds / FrameTime);
            for (long i = 0; i < count; i++)
            {
                Frame();
            }
        }

        // S seconds of frames at wall-clock pace even under --fast: what times itself by wall time (sounds, the TV, a download) runs its course.
        public void Pace(double seconds)
        {
            bool realTime = RealTime;
            RealTime = true;
            clock.Restart();
            frames = 0;
            try
            {
                Wait(seconds);
            }
            finally
            {
                RealTime = realTime;
            }
        }

        public void Tap(float x, float y)
        {
            Guard(() => DeviceHost.TouchBegan(x, y));
            Frame();
            Guard(() => DeviceHost.TouchEnded(x, y));
            Frame();
        }

        // A finger held down in one place for `seconds` (the parent gate wants a long press).
        public void Hold(float x, float y, double seconds)
        {
            Guard(() => DeviceHost.TouchBegan(x, y));
            Wait(seconds);
            Guard(() => DeviceHost.TouchEnded(x, y));
            Frame();
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            const int steps = 10;
            Down(x1, y1);
            for (int i = 1; i <= steps; i++)
            {
                Move(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
            }
            Up(x2, y2);
        }

        // A finger put down, moved and lifted in separate steps, so it can stay on an object while other steps run.
        public void Down(float x, float y)
        {
            Guard(() => DeviceHost.TouchBegan(x, y));
            Frame();
        }

        public void Move(float x, float y)
        {
            Guard(() => DeviceHost.TouchMoved(x, y));
            Frame();
        }

        public void Up(float x, float y)
        {
            Guard(() => DeviceHost.TouchEnded(x, y));
            Frame();
        }

        // The back key: GamePad Back held for one frame, and the activity's OnBackPressed when the app overrides it.
        public void Back()
        {
            GamePad.BackButton = ButtonState.Pressed;
            Activity top = ActivityThread.Top;
            if (top != null && top.GetType().GetMethod(nameof(Activity.OnBackPressed), Type.EmptyTypes).DeclaringType != typeof(Activity))
            {
                Guard(top.OnBackPressed);
            }
            try
            {
                Frame();
            }
            finally
            {
                GamePad.BackButton = ButtonState.Released;
            }
        }

        // Home button: OnPause, then the game goes to the background.
        public void Pause()
        {
            Guard(ActivityThread.Pause);
        }

        // Back to the app: the game comes to the foreground, then OnResume.
        public void Resume()
        {
            Guard(ActivityThread.Resume);
        }

        public IReadOnlyList<string> Screen()
        {
            return DeviceHost.VisibleSprites();
        }

        // A finger on the showing dialog's positive button.
        public void PressDialogButton()
        {
            AlertDialog dialog = Dialog ?? throw new InvalidOperationException("no dialog is showing");
            Guard(dialog.ClickPositiveButton);
        }

        // Runs steps: wait S | pace S | tap X Y | drag X1 Y1 X2 Y2 | back | pause | resume | open KEY=VALUE | screen | dialog | ok.
        public void Run(IEnumerable<string> steps)
        {
            var queue = new Queue<string>(steps);
            while (queue.Count > 0)
            {
                string step = queue.Dequeue();
                switch (step)
                {
                    case "wait":
                        Wait(Number(queue, step));
                        break;
                    case "tap":
                        Tap(Number(queue, step), Number(queue, step));
                        break;
                    case "hold":
                        Hold(Number(queue, step), Number(queue, step), Number(queue, step));
                        break;
                    case "drag":
                        Drag(Number(queue, step), Number(queue, step), Number(queue, step), Number(queue, step));
                        break;
                    case "down":
                        Down(Number(queue, step), Number(queue, step));
                        break;
                    case "move":
                        Move(Number(queue, step), Number(queue, step));
                        break;
                    case "up":
                        Up(Number(queue, step), Number(queue, step));
                        break;
                    case "back":
                        Back();
                        break;
                    case "pause":
                        Pause();
                        break;
                    case "resume":
                        Resume();
                        break;
                    case "pace":
                        Pace(Number(queue, step));
                        break;
                    case "open":
                        Open(queue.Dequeue());
                        break;
                    case "screen":
                        Output.WriteLine("--- screen");
                        foreach (string line in Screen())
                        {
                            Output.WriteLine(line);
                        }
                        break;
                    case "dialog":
                        Output.WriteLine(Dialog == null ? "no dialog" : "dialog \"" + Dialog.Title + "\" \"" + Dialog.Message + "\" [" + Dialog.PositiveButton + "]");
                        break;
                    case "ok":
                        PressDialogButton();
                        break;
                    default:
                        throw new ArgumentException("unknown step '" + step + "'");
                }
            }
        }

        public void Run(string steps)
        {
            Run(steps.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        private static float Number(Queue<string> queue, string step)
        {
            if (queue.Count == 0 || !float.TryParse(queue.Peek(), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                throw new ArgumentException("step '" + step + "' needs a number");
            }
            queue.Dequeue();
            return value;
        }

        // An exception out of the app kills it, as on the phone: AppCenter writes its crash report first.
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Crashes.ReportCrash(ex);
                throw;
            }
        }

        private void OnActivityPaused(Activity activity)
        {
            if (active == this && activity is AndroidGameActivity && activity == XnaGame.Activity && !gameInBackground)
            {
                gameInBackground = true;
                DeviceHost.EnterBackground();
            }
        }

        private void OnActivityResuming(Activity activity)
        {
            if (active == this && activity is AndroidGameActivity && activity == XnaGame.Activity && gameInBackground)
            {
                gameInBackground = false;
                DeviceHost.EnterForeground();
            }
        }
    }
}
