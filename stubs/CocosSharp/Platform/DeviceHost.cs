// Stand-in for CocosSharp 1.6's platform loop (not an engine API): the hooks through which stubs/Device drives frames, touches and app lifecycle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CocosSharp
{
    public static class DeviceHost
    {
        public static float ScreenWidth = 1024f;
        public static float ScreenHeight = 768f;
        public static string AssetRoot = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets");

        private static readonly CCDrawTarget screen = new CCDrawTarget(true);
        private static CCTouch currentTouch;

        // The last CCApplication that called StartGame (null before).
        public static CCApplication Application { get; internal set; }

        // One frame: the scheduler (which steps the actions first) unless the app is paused, the pending scene change, then the draw pass.
        public static void Frame(float dt)
        {
            CCApplication application = Application;
            if (application == null)
            {
                return;
            }

            CCScheduler.Shared = application.Scheduler;
            if (!application.Paused)
            {
                application.Scheduler.Update(dt);
            }

            CCWindow window = application.MainWindow;
            if (window == null)
            {
                return;
            }

            window.SetNextScene();
            screen.Begin(true);
            try
            {
                CCScene scene = window.RunningScene;
                if (scene != null)
                {
                    scene.Visit();
                }
            }
            finally
            {
                screen.End();
            }
        }

        public static void TouchBegan(float x, float y)
        {
            CCWindow window = CurrentWindow();
            if (window == null)
            {
                return;
            }

            if (currentTouch != null)
            {
                SendTouch(window, CCTouchPhase.Cancelled, currentTouch);
            }

            CCPoint onScreen = new CCPoint(x, y);
            currentTouch = new CCTouch(0, onScreen, window.ScreenToWorld(onScreen));
            SendTouch(window, CCTouchPhase.Began, currentTouch);
        }

        public static void TouchMoved(float x, float y)
        {
            CCWindow window = CurrentWindow();
            if (window == null || currentTouch == null)
            {
                return;
            }

            CCPoint onScreen = new CCPoint(x, y);
            currentTouch.MoveTo(onScreen, window.ScreenToWorld(onScreen));
            SendTouch(window, CCTouchPhase.Moved, currentTouch);
        }

        public static void TouchEnded(float x, float y)
        {
            CCWindow window = CurrentWindow();
            if (window == null || currentTouch == null)
            {
                return;
            }

            CCTouch touch = currentTouch;
            currentTouch = null;
            CCPoint onScreen = new CCPoint(x, y);
            if (onScreen != touch.LocationOnScreen)
            {
                touch.MoveTo(onScreen, window.ScreenToWorld(onScreen));
            }

            SendTouch(window, CCTouchPhase.Ended, touch);
        }

        public static void EnterBackground()
        {
            CCApplication application = Application;
            if (application != null && application.ApplicationDelegate != null)
            {
                application.ApplicationDelegate.ApplicationDidEnterBackground(application);
            }
        }

        public static void EnterForeground()
        {
            CCApplication application = Application;
            if (application != null && application.ApplicationDelegate != null)
            {
                application.ApplicationDelegate.ApplicationWillEnterForeground(application);
            }
        }

        // One line per sprite drawn on screen by the last frame (transparent and textureless ones left out), in draw order:
        // "<class> <texture name, #pixel hash (made from pixels) or -> <x> <y> <w> <h>", the world bounding box in window pixels, origin top-left.
        public static IReadOnlyList<string> VisibleSprites()
        {
            List<string> lines = new List<string>();
            CCApplication application = Application;
            CCWindow window = application == null ? null : application.MainWindow;
            if (window == null)
            {
                return lines;
            }

            CCSize design = CCScene.DesignResolutionFor(window);
            float toPixelsX = design.Width > 0f ? window.WindowSizeInPixels.Width / design.Width : 1f;
            float toPixelsY = design.Height > 0f ? window.WindowSizeInPixels.Height / design.Height : 1f;
            foreach (CCDrawRecord record in screen.Draws)
            {
                if (record.Opacity == 0 || record.Sprite.Texture == null)
                {
                    continue;
                }

                CCSprite sprite = record.Sprite;
                CCSize size = sprite.ContentSize;
                CCRect box = record.WorldTransform.Transform(new CCRect(0f, 0f, size.Width, size.Height));
                int left = (int)Math.Round(box.Origin.X * toPixelsX);
                int top = (int)Math.Round(window.WindowSizeInPixels.Height - (box.Origin.Y + box.Size.Height) * toPixelsY);
                int width = (int)Math.Round(box.Size.Width * toPixelsX);
                int height = (int)Math.Round(box.Size.Height * toPixelsY);
                string name = sprite.Texture != null && !string.IsNullOrEmpty(sprite.Texture.Name) ? sprite.Texture.Name.Replace(' ', '_') : (sprite.Texture != null && sprite.Texture.MadeFromPixels ? PixelHash(sprite.Texture) : "-");
                StringBuilder line = new StringBuilder();
                line.Append(sprite.GetType().Name).Append(' ').Append(name).Append(' ');
                line.Append(left.ToString(CultureInfo.InvariantCulture)).Append(' ');
                line.Append(top.ToString(CultureInfo.InvariantCulture)).Append(' ');
                line.Append(width.ToString(CultureInfo.InvariantCulture)).Append(' ');
                line.Append(height.ToString(CultureInfo.InvariantCulture));
                lines.Add(line.ToString());
            }

            return lines;
        }

        // A texture made from pixels: "#" and the FNV-1a hash of its pixels in 8 hex digits, "#0" when all transparent.
        private static string PixelHash(CCTexture2D texture)
        {
            if (texture == null || texture.XNATexture == null)
            {
                return "#0";
            }

            byte[] pixels = new byte[texture.PixelsWide * texture.PixelsHigh * 4];
            texture.XNATexture.GetData(pixels);
            uint hash = 2166136261;
            bool seen = false;
            for (int i = 0; i < pixels.Length; i++)
            {
                hash = (hash ^ pixels[i]) * 16777619;
                seen |= i % 4 == 3 && pixels[i] != 0;
            }

            return seen ? "#" + hash.ToString("x8", CultureInfo.InvariantCulture) : "#0";
        }

        private static CCWindow CurrentWindow()
        {
            CCApplication application = Application;
            return application == null ? null : application.MainWindow;
        }

        private static void SendTouch(CCWindow window, CCTouchPhase phase, CCTouch touch)
        {
            CCScheduler.Shared = window.Application.Scheduler;
            List<CCTouch> touches = new List<CCTouch>();
            touches.Add(touch);
            CCTouchDispatcher.Dispatch(window.RunningScene, phase, touches);
        }
    }
}
