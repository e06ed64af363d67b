using System;

namespace Input
{
    // Control events a GestureNode action is registered for (UIControlEvents).
    [Flags]
    internal enum TouchFlags
    {
        TouchDown = 1 << 0,
        TouchUpInside = 1 << 6,
        TouchUpOutside = 1 << 7,

        // A tap is a touch that ends inside the node.
        Tap = TouchUpInside,
    }
}
