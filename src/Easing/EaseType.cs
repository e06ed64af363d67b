using System;

namespace Easing
{
    // Animation options for ViewSprite.RunAnimationCore (UIViewAnimationOptions): option bits plus a
    // two-bit curve field read by ViewSprite.ApplyOptions as options & CurveLinear. The easing names
    // used by the animations choose the nearest of the four curves; EaseInOut (0) is the default curve.
    [Flags]
    internal enum EaseType
    {
        AllowUserInteraction = 1 << 1,
        Repeat = 1 << 3,
        Autoreverse = 1 << 4,

        CurveEaseInOut = 0 << 16,
        CurveEaseIn = 1 << 16,
        CurveEaseOut = 2 << 16,
        CurveLinear = 3 << 16,

        Linear = CurveLinear,
        EaseIn = CurveEaseIn,
        EaseOut = CurveEaseOut,
        EaseInOut = CurveEaseInOut,
        SineIn = CurveEaseIn,
        SineOut = CurveEaseOut,
        SineInOut = CurveEaseInOut,
        QuadIn = CurveEaseIn,
        QuadOut = CurveEaseOut,
        QuadInOut = CurveEaseInOut,
        QuadraticOut = CurveEaseOut,
        CubicOut = CurveEaseOut,
        CubicInOut = CurveEaseInOut,
        BackOut = CurveEaseOut,
        Out = CurveEaseOut,
        End = CurveEaseOut,

        // Quadratic easing is combined with a direction (EaseIn | Quad); alone it is the default curve.
        Quad = CurveEaseInOut,
        Quadratic = CurveEaseInOut,

        Reverse = Autoreverse,
        PingPongSine = Autoreverse,
        SineLoop = Repeat | Autoreverse,
        RepeatLinear = Repeat | CurveLinear,
    }
}
