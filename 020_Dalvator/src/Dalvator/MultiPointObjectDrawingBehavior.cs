/*
 * Turns mouse moves into the next point of a multi-point drawing, optionally locking each move to
 * the horizontal or vertical line through a start point.
 */
using System;
using System.Windows;

namespace Dalvator;

/// <summary>
/// Point to point drawing. While using snap to angle, allows drawing only horizontal or vertical segments.
/// </summary>
public class MultiPointObjectDrawingBehavior
{
    private enum MouseDirection { Any, Horizontal, Vertical };

    private MouseDirection direction;
    private Point axisSnapStartPoint;

    private const double AxisSnapThreshold = 2; // pixels

    public MultiPointObjectDrawingBehavior(Point initialMousePosition)
    {
        axisSnapStartPoint = initialMousePosition;
    }

    /// <summary>
    /// With snapping off, the start point follows the mouse, so snapping anchors at the spot where
    /// it is turned on.
    /// </summary>
    public Point ProcessMouseMove(Point newMousePosition, bool snapToAxis)
    {
        if (!snapToAxis)
        {
            direction = MouseDirection.Any;
            axisSnapStartPoint = newMousePosition;
            return newMousePosition;
        }

        if (direction == MouseDirection.Any)
        {
            // The axis is chosen once and kept while snapping stays on; X is checked first, so a
            // diagonal move of 3,3 picks horizontal, and under 2 pixels on both axes the start
            // point itself is returned.
            double xDiff = Math.Abs(newMousePosition.X - axisSnapStartPoint.X);
            double yDiff = Math.Abs(newMousePosition.Y - axisSnapStartPoint.Y);

            if (xDiff >= AxisSnapThreshold)
                direction = MouseDirection.Horizontal;
            else if (yDiff >= AxisSnapThreshold)
                direction = MouseDirection.Vertical;
            else
                return axisSnapStartPoint;
        }

        return direction == MouseDirection.Horizontal ?
            new Point(newMousePosition.X, axisSnapStartPoint.Y) :
            new Point(axisSnapStartPoint.X, newMousePosition.Y);
    }
}
