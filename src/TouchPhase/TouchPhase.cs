namespace TouchPhase
{
    // Phase of a touch (UITouchPhase), kept by Input.TouchHandler. The lower-case and short
    // spellings some drags use are the same values.
    internal enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Cancelled = 4,

        began = Began,
        Start = Began,
        moved = Moved,
        Move = Moved,
        ended = Ended,
        End = Ended,
        cancelled = Cancelled,
        Canceled = Cancelled,
        Cancel = Cancelled,
    }
}
