/*
 * Point helpers for WPF geometry: clamping into a rectangle, uniform scaling, rounding to integer
 * System.Drawing points, and approximate equality with a tolerance of 0.05 per axis.
 */
using System;
using System.Windows;

namespace Dalvator;

public static class PointExtensions
{
    /// <summary>
    /// Clamps each axis on its own; e.g. (-5, 50) inside Rect(0, 0, 100, 40) becomes (0, 40).
    /// </summary>
    public static Point MoveInsideRect(this Point movingPoint, Rect boundingRect)
    {
        if (movingPoint.X < boundingRect.Left)
        {
            movingPoint.X = boundingRect.Left;
        }

        if (movingPoint.X > boundingRect.Right)
        {
            movingPoint.X = boundingRect.Right;
        }

        if (movingPoint.Y < boundingRect.Top)
        {
            movingPoint.Y = boundingRect.Top;
        }

        if (movingPoint.Y > boundingRect.Bottom)
        {
            movingPoint.Y = boundingRect.Bottom;
        }

        return movingPoint;
    }
    
    public static Point Scale(this Point point, double factor)
    {
        return new Point(point.X * factor, point.Y * factor);
    }
    
    public static System.Drawing.Point ToIntPoint(this Point point)
    {
        // Math.Round uses banker's rounding here, so 2.5 becomes 2 and 3.5 becomes 4.
        return new System.Drawing.Point((int)Math.Round(point.X), (int)Math.Round(point.Y));
    }

    public static bool AlmostEquals(this Point a, Point b)
    {
        return Math.Abs(a.X - b.X) < 0.05 && Math.Abs(a.Y - b.Y) < 0.05;
    }
}
