/*
 * Converts between a Visual's device-independent coordinates and screen pixels with PointToScreen
 * and PointFromScreen, including the cursor position read from GetCursorPos.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Windows.Win32;

namespace Dalvator;

public static class VisualExtensions
{
    /// <summary>
    /// Maps the visual's origin to the screen, steps one pixel right and down, and maps the result
    /// back; the size is one screen pixel in the visual's units, e.g. 0.8 x 0.8 at 125% scaling.
    /// </summary>
    public static Size GetScreenPixelSize(this Visual visual)
    {
        Point pixel1 = new(0, 0);
        Point pixel2 = visual.PointToScreen(pixel1);
        pixel2.Offset(1, 1);
        pixel2 = visual.PointFromScreen(pixel2);
        return new Rect(pixel1, pixel2).Size;
    }

    public static Rect RectToScreen(this Visual visual, Rect rect)
    {
        return new Rect(visual.PointToScreen(rect.TopLeft), visual.PointToScreen(rect.BottomRight));
    }

    public static Rect RectFromScreen(this Visual visual, Rect rect)
    {
        return new Rect(visual.PointFromScreen(rect.TopLeft), visual.PointFromScreen(rect.BottomRight));
    }

    public static Point GetCursorPosition(this Visual visual)
    {
        if (!PInvoke.GetCursorPos(out System.Drawing.Point cursorPosition))
        {
            // The parameterless Win32Exception carries the last Win32 error left by GetCursorPos.
            throw new Win32Exception();
        }

        return visual.PointFromScreen(new Point(cursorPosition.X, cursorPosition.Y));
    }
}
