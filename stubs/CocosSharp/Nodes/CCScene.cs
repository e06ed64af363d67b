// Stand-in for CocosSharp 1.6: CCScene (root of a window's node tree, design resolution), CCLayer (sized to the scene) and CCCamera.
namespace CocosSharp
{
    public class CCScene : CCNode
    {
        private static CCSize? defaultDesignResolution;

        private readonly CCWindow sceneWindow;

        public CCScene(CCWindow window)
        {
            sceneWindow = window;
            Scene = this;
            InitAnchorPoint(new CCPoint(0.5f, 0.5f), true);
            CCSize design = DesignResolutionFor(window);
            base.ContentSize = design;
            base.Camera = new CCCamera(design);
        }

        public override CCWindow Window
        {
            get { return sceneWindow ?? base.Window; }
            set { base.Window = value; }
        }

        internal CCRect VisibleBoundsWorldspace
        {
            get { return new CCRect(0f, 0f, ContentSize.Width, ContentSize.Height); }
        }

        public static void SetDefaultDesignResolution(float width, float height, CCSceneResolutionPolicy resPolicy)
        {
            defaultDesignResolution = new CCSize(width, height);
        }

        // World (design) units per window pixel, per axis (ExactFit stretches both axes).
        internal static CCSize DesignResolutionFor(CCWindow window)
        {
            if (defaultDesignResolution.HasValue && defaultDesignResolution.Value.Width > 0f && defaultDesignResolution.Value.Height > 0f)
            {
                return defaultDesignResolution.Value;
            }

            return window != null ? window.WindowSizeInPixels : new CCSize(DeviceHost.ScreenWidth, DeviceHost.ScreenHeight);
        }
    }

    public class CCLayer : CCNode
    {
        public CCLayer()
        {
            InitAnchorPoint(new CCPoint(0.5f, 0.5f), true);
        }

        internal override void AddedToScene()
        {
            base.AddedToScene();
            if (ContentSize.Width == 0f && ContentSize.Height == 0f && Scene != null)
            {
                ContentSize = Scene.VisibleBoundsWorldspace.Size;
            }
        }
    }

    public class CCCamera
    {
        internal CCCamera(CCSize targetVisibleDimensions)
        {
            float centerX = targetVisibleDimensions.Width / 2f;
            float centerY = targetVisibleDimensions.Height / 2f;
            float distance = targetVisibleDimensions.Height / 1.1566f;
            CenterInWorldspace = new CCPoint3(centerX, centerY, distance);
            TargetInWorldspace = new CCPoint3(centerX, centerY, 0f);
        }

        public CCPoint3 CenterInWorldspace { get; set; }

        public CCPoint3 TargetInWorldspace { get; set; }
    }
}
