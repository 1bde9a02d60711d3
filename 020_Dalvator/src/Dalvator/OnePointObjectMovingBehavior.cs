/*
 * Moves a point by the mouse displacement since the drag began.
 */
using System.Windows;

namespace Dalvator;

/// <summary>
/// Offsetting a point after mouse displacement.
/// </summary>
public class OnePointObjectMovingBehavior
{
    public Point InitialPoint { get; }
    public Point InitialMousePosition { get; }

    public OnePointObjectMovingBehavior(Point initialPoint, Point initialMousePosition)
    {
        InitialPoint = initialPoint;
        InitialMousePosition = initialMousePosition;
    }

    public Point ProcessMouseMove(Point newMousePosition)
    {
        // Always measured from the initial positions, so a drag from (10,10) to (15,8) moves a
        // point at (0,0) to (5,-2).
        var delta = newMousePosition - InitialMousePosition;
        return InitialPoint + delta;
    }
}
