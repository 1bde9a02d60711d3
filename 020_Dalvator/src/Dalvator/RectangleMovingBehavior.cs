using System;
using System.Windows;

namespace Dalvator;

/// <summary>
/// Offsetting a rectangle by mouse. May resize if the rectangle exceeds a screen area.
/// When the mouse moves in the reverse direction it does not reduces the width until it passes
/// the zero dimension, simulating a projectile sheet movement.
/// </summary>
public class RectangleMovingBehavior
{
    private Rect movingRectangle;

    private readonly Rect boundingRectangle;

    // Last processed mouse position
    private Point mousePosition;

    // Transient state, resize offset
    private Point state;

    public RectangleMovingBehavior(Rect movingRectangle, Rect boundingRectangle, Point mousePosition)
    {
        this.movingRectangle = movingRectangle;
        this.boundingRectangle = boundingRectangle;
        this.mousePosition = mousePosition;
    }

    public Rect ProcessMouseMove(Point newMousePosition)
    {
        var rect = movingRectangle;
        rect.Offset(newMousePosition.X - mousePosition.X, newMousePosition.Y - mousePosition.Y);
        mousePosition = newMousePosition;
        double stateX = state.X;
        double stateY = state.Y;
        // X and Y are corrected on their own axes, each carrying its own stored offset between
        // calls.
        rect.X = MoveInsideRectangleXY(rect.X, rect.Right, boundingRectangle.X, boundingRectangle.Right,
            movingRectangle.X, ref stateX);
        rect.Y = MoveInsideRectangleXY(rect.Y, rect.Bottom, boundingRectangle.Y, boundingRectangle.Bottom,
            movingRectangle.Y, ref stateY);
        state.X = stateX;
        state.Y = stateY;
        movingRectangle = rect;
        return movingRectangle;
    }

    private static double MoveInsideRectangleXY(double movingRectangleXY, double movingRectangleRightBottom,
                       double boundingRectangleXY, double boundingRectangleRightBottom,
                       double previousMovingRectangleXY, ref double state)
    {
        double delta = movingRectangleXY - previousMovingRectangleXY;
        // While a correction is stored, movement in the opposite direction pays it back first
        // before the position changes.
        if (state < 0 && delta > 0 || state > 0 && delta < 0)
        {
            // Distribute positive or negative mouse movement to state
            var distributed = Math.Sign(state) * Math.Min(Math.Abs(state), Math.Abs(delta));
            movingRectangleXY += distributed;
            movingRectangleRightBottom += distributed;
            state -= distributed;
        }

        // At the near edge the rectangle is stopped. The overshoot is stored so the return
        // movement is absorbed.
        if (movingRectangleXY < boundingRectangleXY)
        {
            var correction = boundingRectangleXY - movingRectangleXY;
            movingRectangleXY += correction;
            movingRectangleRightBottom += correction;
            state -= correction;
        }

        // At the far edge only the position is pulled back, and the adjusted right or bottom value
        // is not used further.
        if (movingRectangleRightBottom > boundingRectangleRightBottom)
        {
            var correction = boundingRectangleRightBottom - movingRectangleRightBottom;
            movingRectangleXY += correction;
            state -= correction;
        }

        return movingRectangleXY;
    }
}
