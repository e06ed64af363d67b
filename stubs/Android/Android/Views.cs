// Stand-in for Xamarin.Android's Android.Views: no screen, views and windows keep the flags they are given; the display is the device's.
using System;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        // No system bars here, so visibility never changes by itself and the listener is never called.
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l)
        {
        }

        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null)
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new View(context);
        }

        public View DecorView { get; }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags)
        {
            Attributes.Flags |= flags;
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Attributes.Flags &= ~flags;
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }

        public LayoutInDisplayCutoutMode LayoutInDisplayCutoutMode { get; set; }
    }

    public enum LayoutInDisplayCutoutMode
    {
        Default = 0,
        ShortEdges = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        NotFocusable = 0x8,
        KeepScreenOn = 0x80,
        Fullscreen = 0x400,
        TranslucentStatus = 0x4000000
    }

    [Flags]
    public enum SystemUiFlags
    {
        LowProfile = 0x1,
        HideNavigation = 0x2,
        Fullscreen = 0x4,
        Immersive = 0x800,
        ImmersiveSticky = 0x1000
    }

    public enum StatusBarVisibility
    {
        Visible = 0
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class DeviceWindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    // The device's one landscape display, no system bars: metrics and real metrics agree.
    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = Math.Max(DeviceSettings.ScreenWidth, DeviceSettings.ScreenHeight);
            outMetrics.HeightPixels = Math.Min(DeviceSettings.ScreenWidth, DeviceSettings.ScreenHeight);
            outMetrics.Xdpi = DeviceSettings.Dpi;
            outMetrics.Ydpi = DeviceSettings.Dpi;
        }

        public void GetRealMetrics(DisplayMetrics outMetrics)
        {
            GetMetrics(outMetrics);
        }
    }
}
