using System;
using CocosSharp;
using BriroVia;

namespace Effects2
{
    internal partial class ViewSprite
    {
        // The rectangle rect, given in this view's space, in the space of target (UIView convertRect:toView:):
        // the bounds of its four corners carried over by ComputeConvertedPoint. ConvertRect is the reverse direction.
        public CGRect ComputeConvertedRect(CGRect rect, ViewSprite target)
        {
            CCPoint a = ComputeConvertedPoint(new CCPoint(CGRect.GetMinX(rect), CGRect.GetMinY(rect)), target);
            CCPoint b = ComputeConvertedPoint(new CCPoint(CGRect.GetMaxX(rect), CGRect.GetMinY(rect)), target);
            CCPoint c = ComputeConvertedPoint(new CCPoint(CGRect.GetMinX(rect), CGRect.GetMaxY(rect)), target);
            CCPoint d = ComputeConvertedPoint(new CCPoint(CGRect.GetMaxX(rect), CGRect.GetMaxY(rect)), target);

            float minX = Math.Min(Math.Min(a.X, b.X), Math.Min(c.X, d.X));
            float maxX = Math.Max(Math.Max(a.X, b.X), Math.Max(c.X, d.X));
            float minY = Math.Min(Math.Min(a.Y, b.Y), Math.Min(c.Y, d.Y));
            float maxY = Math.Max(Math.Max(a.Y, b.Y), Math.Max(c.Y, d.Y));
            return CGRect.Make(minX, minY, maxX - minX, maxY - minY);
        }
    }
}
