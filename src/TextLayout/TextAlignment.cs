namespace TextLayout
{
    // Layout of the image a GestureNode shows (GestureNode.ConfigureSprite); both names are the plain default.
    internal enum TextAlignment
    {
        Left = 0,
        Normal = 0,
    }
}
