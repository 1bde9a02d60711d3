/*
 * Converts between a visual's local coordinates and screen pixels using PointToScreen and
 * PointFromScreen. GetScreenPixelSize measures how large one screen pixel is in local units. At
 * 150% scaling with no other transform, a step of 1x1 pixels maps back to about 0.667 by 0.667.
 * The rect conversions map only the two corners, and ValueToScreen measures a horizontal length
 * from the origin.
 */
using System.Windows;
using System.Windows.Media;

namespace VelreTix;

public static class VisualExtensions
{
    public static Size GetScreenPixelSize(this Visual visual)
    {
        Point screenZero = new Point(0, 0);
        Point screenZeroInLocal = visual.PointToScreen(screenZero);
        Point screenPixelInLocal = screenZeroInLocal;
        screenPixelInLocal.Offset(1, 1);
        Rect screenRectInLocal = new Rect(screenZero, visual.PointFromScreen(screenPixelInLocal));
        return screenRectInLocal.Size;
    }

    public static Rect RectToScreen(this Visual visual, Rect rect)
    {
        return new Rect(visual.PointToScreen(rect.TopLeft), visual.PointToScreen(rect.BottomRight));
    }

    public static Rect RectFromScreen(this Visual visual, Rect rect)
    {
        return new Rect(visual.PointFromScreen(rect.TopLeft), visual.PointFromScreen(rect.BottomRight));
    }

    public static double ValueToScreen(this Visual visual, double value)
    {
        return visual.PointToScreen(new Point(value, 0)).X - visual.PointToScreen(new Point(0, 0)).X;
    }
}
