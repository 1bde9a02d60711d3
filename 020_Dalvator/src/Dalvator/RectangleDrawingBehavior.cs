/*
 * Builds a rectangle from a fixed start point and the current mouse, keeping both inside the
 * bounding rectangle reduced by Resize with the negated pixel size, optionally squared. Complete
 * then enforces a minimum size, grows the result back by one pixel size and keeps it within the
 * bounding rectangle.
 */
using System;
using System.Windows;

namespace Dalvator;

/// <summary>
/// Drawing of a rectangle in preview and then adjusting it on mouse release.
/// </summary>
public class RectangleDrawingBehavior
{
    private readonly Rect boundingRectangle;
    private readonly Point initialMousePosition;
    private readonly Size minSize;
    private readonly Size screenPixelSize;
    private Point? finalMousePosition;

    /// <summary>
    /// Arguments are the same as RectangleMovingBehavior constructor arguments.
    /// </summary>
    public RectangleDrawingBehavior(Rect boundingRectangle, Point initialMousePosition, Size minSize, Size screenPixelSize)
    {
        this.boundingRectangle = boundingRectangle;
        // The start point is clamped into the same matted rectangle that ProcessMouseMove uses for
        // the mouse.
        this.initialMousePosition = initialMousePosition.MoveInsideRect(boundingRectangle.Resize(
            -screenPixelSize.Width, -screenPixelSize.Height));
        this.minSize = minSize;
        this.screenPixelSize = screenPixelSize;
    }

    public Rect ProcessMouseMove(Point newMousePosition, bool enforceSquare)
    {
        // Leave space for hidden outline borders
        var mattedBoundingRectangle = boundingRectangle.Resize(-screenPixelSize.Width, -screenPixelSize.Height);
        newMousePosition = newMousePosition.MoveInsideRect(mattedBoundingRectangle);
        if (enforceSquare)
        {
            // The shorter axis sets the side: a difference of (10,-4) becomes (4,-4); a zero
            // difference on one axis collapses both to zero.
            var mouseDiff = newMousePosition - initialMousePosition;
            if (Math.Abs(mouseDiff.X) < Math.Abs(mouseDiff.Y))
                mouseDiff.Y = Math.Sign(mouseDiff.Y) * Math.Abs(mouseDiff.X);
            else
                mouseDiff.X = Math.Sign(mouseDiff.X) * Math.Abs(mouseDiff.Y);
            newMousePosition = initialMousePosition + mouseDiff;
        }

        // Until the mouse first leaves the start point, an empty rect is returned; after that,
        // even a return to the start yields the resized rect.
        if (newMousePosition == initialMousePosition && !finalMousePosition.HasValue)
        {
            return new Rect(initialMousePosition, initialMousePosition);
        }

        finalMousePosition = newMousePosition;

        return new Rect(initialMousePosition, newMousePosition).Resize(
            screenPixelSize.Width, screenPixelSize.Height);
    }

    public Rect Complete()
    {
        // A press without any movement completes as an empty rect at the start point.
        if (!finalMousePosition.HasValue)
        {
            return new Rect(initialMousePosition, initialMousePosition);
        }

        // One pixel is taken off the minimum because Resize adds it back below.
        double minWidth = minSize.Width - screenPixelSize.Width;
        double minHeight = minSize.Height - screenPixelSize.Height;

        var initialPoint = initialMousePosition;
        var finalPoint = finalMousePosition.Value;

        // Forces at least the minimum extent on the drag side: with minWidth 9 and start X 50, an
        // end X of 53 becomes 59 and 48 becomes 41.
        if (Math.Abs(finalPoint.X - initialPoint.X) < minWidth)
        {
            if (finalPoint.X >= initialPoint.X)
                finalPoint.X += minWidth + initialPoint.X - finalPoint.X;
            else
                finalPoint.X += -minWidth + initialPoint.X - finalPoint.X;
        }

        if (Math.Abs(finalPoint.Y - initialPoint.Y) < minHeight)
        {
            if (finalPoint.Y >= initialPoint.Y)
                finalPoint.Y += minHeight + initialPoint.Y - finalPoint.Y;
            else
                finalPoint.Y += -minHeight + initialPoint.Y - finalPoint.Y;
        }

        var nativeRect = new Rect(initialPoint, finalPoint);

        var resizedRect = nativeRect.Resize(screenPixelSize.Width, screenPixelSize.Height);
        // Growing by a pixel can cross the bounding edge, so the final rect is moved back inside
        // it.
        return resizedRect.MoveInsideRect(boundingRectangle);
    }
}
