/*
 * Resizes a rectangle from its fixed top-left corner by adding each drag vector to the current
 * size. The result is clamped between minSize and the room left inside the bounding rectangle.
 */
using Common;
using System.Windows;

namespace VelreTix;

public sealed class RectangleVectorResizingBehavior
{
    private Rect resizingRectangle;
    private readonly Size minSize;
    private readonly Size maxSize;

    public RectangleVectorResizingBehavior(Rect initialResizingRectangle, Rect boundingRectangle, Size minSize)
    {
        resizingRectangle = initialResizingRectangle;
        this.minSize = minSize;

        // For example, a bounding rect of (0,0,800,600) and an initial rect at (100,50) give a
        // maximum size of 700 by 550. This maximum is fixed at construction.
        maxSize = CalculateMaxSize(initialResizingRectangle, boundingRectangle);
    }

    public Rect Resize(Vector vector)
    {
        // Each vector adds to the size reached so far, so every call should pass only the change
        // since the previous call.
        resizingRectangle.Width = MathEx.Clamp(resizingRectangle.Width + vector.X, minSize.Width, maxSize.Width);
        resizingRectangle.Height = MathEx.Clamp(resizingRectangle.Height + vector.Y, minSize.Height, maxSize.Height);

        return resizingRectangle;
    }

    private static Size CalculateMaxSize(Rect initialResizingRectangle, Rect boundingRectangle)
    {
        var width = boundingRectangle.Right - initialResizingRectangle.Left;
        var height = boundingRectangle.Bottom - initialResizingRectangle.Top;
        return new Size(width, height);
    }
}
