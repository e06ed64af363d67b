using System;
using System.IO;
using AppUtilities;
using Effects2;
using Events;
using Conversion;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Sync
{
    // The session's links to the game scene (the touches GameLayer hands over for the objects),
    // the progress view that may cover the game, the background save and this app's part of the
    // suite handshake.
    partial class DeviceEnvironment
    {
        // A view shown over the game while work goes on (null when none is showing).
        private static ProgressView progressView;

        // A view covering the game while something runs (a save before another app of the suite is
        // started): while it shows and takes touches, GameLayer passes no touch to the game.
        // Making one shows it; Dismiss takes it away.
        internal sealed class ProgressView
        {
            private readonly ViewSprite view;

            public ProgressView(ViewSprite view)
            {
                this.view = view;
                progressView = this;
            }

            public ViewSprite getView()
            {
                return view;
            }

            public void Dismiss()
            {
                if (view != null)
                {
                    view.RemoveFromSuperview();
                }
                if (progressView == this)
                {
                    progressView = null;
                }
            }
        }

        // The progress view now showing, or null.
        public static ProgressView GetProgressView()
        {
            return progressView;
        }

        // A finger went down on an object: the scene picks it up (tap actions, drag start).
        public void TouchesBegan(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.HandleInteraction(touches);
            }
        }

        // A finger that holds an object moved: the scene drags it.
        public void TouchesMoved(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.HandleTouchMoved(touches);
            }
        }

        // A finger that holds an object went up: the scene drops it.
        public void TouchesEnded(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.DispatchCommand(touches);
            }
        }

        // This app's side of the suite handshake (HandleForeground, and the setup activity another app
        // of the suite starts): the marker files the other apps look for in this app's folder of the
        // packages directory, ".nomedia" (installed and set up) and ".version_and_date" (when it last
        // ran, and its build).
        public static void Prepare()
        {
            try
            {
                string folder = Path.Combine(AppHelper.GetFilesDirPath() + StringTable.ReadResourceString(6954), CurrentActivity.PackageName);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, ".nomedia"), "");
                File.WriteAllText(Path.Combine(folder, ".version_and_date"), DateTime.Now.ToString() + "\n" + "15980" + "\n");
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging(ex.Message);
            }
        }

        // The save of StartBackgroundThread (the app leaves the screen and may be ended): the play state,
        // whenever the last save was, and the family choice.
        private static void RunBackgroundWork()
        {
            try
            {
                GetInstance().LastCheck = DateTime.MinValue;
                ArchiveLogs();
                SaveStateToFile();
            }
            catch (Exception ex)
            {
                AppHelper.InitLogging(ex.ToString());
            }
        }

        // A value of the settings (the family choice and the like); the missing-key marker when unset.
        public ObjectItem GetSetting(string key)
        {
            if (dataStore == null)
            {
                return Attachments.ObjectMarker.Missing;
            }
            return dataStore[key];
        }

        // Length in seconds of the last microphone recording (0 when there was none).
        public double getLastRecordingDuration()
        {
            return PlaybackRate > 0f ? FrameCount / (double)PlaybackRate : 0.0;
        }
    }
}
