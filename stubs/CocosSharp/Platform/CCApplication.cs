// Stand-in for CocosSharp 1.6 (Android, modified): the application, its delegate and window; the device (DeviceHost) drives the frames.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CocosSharp
{
    public class CCApplicationDelegate
    {
        public virtual void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
        }

        public virtual void ApplicationDidEnterBackground(CCApplication application)
        {
        }

        public virtual void ApplicationWillEnterForeground(CCApplication application)
        {
        }
    }

    public class CCApplication
    {
        private static GraphicsDeviceManager xnaDeviceManager;

        private readonly CCSize? requestedWindowSize;
        private Android.Views.View contentView;

        public CCApplication(bool isFullScreen = true, CCSize? mainWindowSizeInPixels = null)
        {
            requestedWindowSize = mainWindowSizeInPixels;
            Scheduler = CCScheduler.ClaimForApplication();
        }

        // Fork-only: the graphics device manager, reachable without an instance.
        public static GraphicsDeviceManager XnaDeviceManager
        {
            get
            {
                if (xnaDeviceManager == null)
                {
                    xnaDeviceManager = new GraphicsDeviceManager();
                }

                return xnaDeviceManager;
            }
        }

        public Android.Views.View AndroidContentView
        {
            get
            {
                if (contentView == null)
                {
                    contentView = new Android.Views.View(null);
                }

                return contentView;
            }
        }

        public CCApplicationDelegate ApplicationDelegate { get; set; }

        public string ContentRootDirectory
        {
            get { return CCContentManager.SharedContentManager.RootDirectory; }
            set { CCContentManager.SharedContentManager.RootDirectory = value ?? string.Empty; }
        }

        public List<string> ContentSearchPaths
        {
            get { return CCContentManager.SharedContentManager.SearchPaths; }
            set { CCContentManager.SharedContentManager.SearchPaths = value ?? new List<string>(); }
        }

        public bool Paused { get; set; }

        public bool PreferMultiSampling { get; set; }

        public CCScheduler Scheduler { get; private set; }

        internal CCWindow MainWindow { get; private set; }

        // Opens the main window at the device's size and hands it to the delegate.
        public void StartGame()
        {
            if (MainWindow != null)
            {
                return;
            }

            CCScheduler.Shared = Scheduler;
            CCSize size = requestedWindowSize ?? new CCSize(DeviceHost.ScreenWidth, DeviceHost.ScreenHeight);
            MainWindow = new CCWindow(this, size);
            DeviceHost.Application = this;
            if (ApplicationDelegate != null)
            {
                ApplicationDelegate.ApplicationDidFinishLaunching(this, MainWindow);
            }
        }
    }

    public class CCWindow
    {
        private CCScene nextScene;

        internal CCWindow(CCApplication application, CCSize windowSizeInPixels)
        {
            Application = application;
            WindowSizeInPixels = windowSizeInPixels;
        }

        public CCApplication Application { get; private set; }

        public CCSize WindowSizeInPixels { get; private set; }

        internal CCScene RunningScene { get; private set; }

        // The scene becomes the running one at the start of the next frame's draw (as the director does).
        public void RunWithScene(CCScene scene)
        {
            if (scene == null)
            {
                throw new ArgumentNullException("scene");
            }

            nextScene = scene;
        }

        internal void SetNextScene()
        {
            if (nextScene == null)
            {
                return;
            }

            CCScene previous = RunningScene;
            CCScene scene = nextScene;
            nextScene = null;
            if (previous != null && previous != scene)
            {
                previous.OnExit();
                previous.Cleanup();
            }

            RunningScene = scene;
            if (!scene.IsRunning)
            {
                scene.OnEnter();
            }
        }

        // Window pixels (origin top-left) to world coordinates of the design resolution (origin bottom-left).
        internal CCPoint ScreenToWorld(CCPoint screen)
        {
            CCSize design = CCScene.DesignResolutionFor(this);
            float width = WindowSizeInPixels.Width > 0f ? WindowSizeInPixels.Width : 1f;
            float height = WindowSizeInPixels.Height > 0f ? WindowSizeInPixels.Height : 1f;
            return new CCPoint(screen.X * design.Width / width, (height - screen.Y) * design.Height / height);
        }
    }
}
