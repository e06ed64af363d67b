// Stand-in for CocosSharp 1.6: the enums the program names (values as in the engine).
namespace CocosSharp
{
    public enum CCDepthFormat
    {
        None = 0
    }

    public enum CCLineCap
    {
        Butt = 0,
        Round = 1
    }

    public enum CCSceneResolutionPolicy
    {
        ExactFit = 1
    }

    public enum CCSurfaceFormat
    {
        Color = 0
    }

    public enum CCTextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public enum CCRenderTargetUsage
    {
        DiscardContents = 0
    }
}
