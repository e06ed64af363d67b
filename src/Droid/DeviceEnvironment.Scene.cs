using System;
using System.IO;
using AppUtilities;
using Effects2;
using Events;
using Lbis1SdFoarcsgxxJj;
using StringTable = Nb4W4rDicAHvwKk6dq7.RedK47D6Q0EhlUjlpLq;

namespace App.Sync
{
    /// <summary>
    /// The session's links to the game scene (the touches GameLayer hands over for the objects),
    /// the progress view that may cover the game, the background save and this app's part of the
    /// suite handshake.
    /// </summary>
    partial class DeviceEnvironment
    {
        /// <summary>A view shown over the game while work goes on (null when none is showing).</summary>
        private static ProgressView progressView;

        /// <summary>
        /// A view covering the game while something runs (a save before another app of the suite is
        /// started): while it shows and takes touches, GameLayer passes no touch to the game.
        /// Making one shows it; Dismiss takes it away.
        /// </summary>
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

        /// <summary>The progress view now showing, or null.</summary>
        public static ProgressView GetProgressView()
        {
            return progressView;
        }

        /// <summary>A finger went down on an object: the scene picks it up (tap actions, drag start).</summary>
        public void TouchesBegan(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.HandleInteraction(touches);
            }
        }

        /// <summary>A finger that holds an object moved: the scene drags it.</summary>
        public void TouchesMoved(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.HandleTouchMoved(touches);
            }
        }

        /// <summary>A finger that holds an object went up: the scene drops it.</summary>
        public void TouchesEnded(TouchEvent touches)
        {
            GamePlacement.GameScene scene = Options;
            if (scene != null)
            {
                scene.DispatchCommand(touches);
            }
        }

        /// <summary>
        /// This app's side of the suite handshake (HandleForeground, and the setup activity another app
        /// of the suite starts): the marker files the other apps look for in this app's folder of the
        /// packages directory, ".nomedia" (installed and set up) and ".version_and_date" (when it last
        /// ran, and its build).
        /// </summary>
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

        /// <summary>
        /// The save of StartBackgroundThread (the app leaves the screen and may be ended): the play state,
        /// whenever the last save was, and the family choice.
        /// </summary>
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

        /// <summary>A value of the settings (the family choice and the like); the missing-key marker when unset.</summary>
        public ObjectItem GetSetting(string key)
        {
            if (dataStore == null)
            {
                return Attachments.ObjectMarker.Missing;
            }
            return dataStore[key];
        }

        /// <summary>Length in seconds of the last microphone recording (0 when there was none).</summary>
        public double getLastRecordingDuration()
        {
            return PlaybackRate > 0f ? FrameCount / (double)PlaybackRate : 0.0;
        }
    }
}
