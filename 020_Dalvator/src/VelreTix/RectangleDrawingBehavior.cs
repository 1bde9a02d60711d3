/*
 * Drags out a rectangle inside a bounding area, working with an extra screen-pixel size. Every
 * mouse point is passed through MoveInsideRect against the bounds resized by minus one screen
 * pixel. Each returned rectangle is resized by plus that pixel size. ProcessMouseMove records the
 * last point once the mouse has left the start. Complete then enforces minSize by extending the
 * end point in the drag direction and fits the result inside the full bounds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Common;

namespace VelreTix
{
    /// <summary>
    /// Implements the behavior for dragging out a rectangle.
    /// </summary>
    public class RectangleDrawingBehavior
    {
        private readonly Rect boundingRectangle;
        private readonly Point initialMousePosition;
        private readonly Size minSize;
        private readonly Size screenPixelSize;
        /// <summary>
        /// Null until a move lands somewhere other than the start point; once set, a later move
        /// back onto the start still counts as a drag.
        /// </summary>
        private Point? finalMousePosition;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleDrawingBehavior"/> class.
        /// </summary>
        /// <param name="boundingRectangle">The bounding rectangle (eg. the screen's rectangle).</param>
        /// <param name="initialMousePosition">The initial mouse position.</param>
        /// <param name="minSize">The minimum size.</param>
        /// <param name="screenPixelSize">The screen pixel size.</param>
        public RectangleDrawingBehavior(
            Rect boundingRectangle, 
            Point initialMousePosition, 
            Size minSize,
            Size screenPixelSize)
        {
            this.boundingRectangle = boundingRectangle;
            this.initialMousePosition = initialMousePosition.MoveInsideRect(boundingRectangle.Resize(-screenPixelSize.Width, -screenPixelSize.Height));
            this.minSize = minSize;
            this.screenPixelSize = screenPixelSize;
        }

        /// <summary>
        /// Processes mouse moves.
        /// </summary>
        /// <param name="newMousePosition">The new mouse position.</param>
        /// <returns>An adjusted bounding rectangle.</returns>
        public Rect ProcessMouseMove(Point newMousePosition)
        {
            newMousePosition = newMousePosition.MoveInsideRect(boundingRectangle.Resize(-screenPixelSize.Width, -screenPixelSize.Height));
            // Until the mouse first leaves the start, the result is a zero-size rectangle and
            // finalMousePosition stays null, so Complete treats the gesture as a click.
            if (newMousePosition == this.initialMousePosition && !this.finalMousePosition.HasValue)
            {
                return new Rect(this.initialMousePosition, this.initialMousePosition);
            }

            this.finalMousePosition = newMousePosition;
            return new Rect(this.initialMousePosition, newMousePosition)
                .Resize(this.screenPixelSize.Width, this.screenPixelSize.Height);
        }

        /// <summary>
        /// Completes the behavior.
        /// </summary>
        public Rect Complete()
        {
            // No drag away from the start, so a zero-size rectangle at the start is returned
            // without applying minSize.
            if (!this.finalMousePosition.HasValue)
            {
                return new Rect(this.initialMousePosition, this.initialMousePosition);
            }

            // The span still needed between start and end is minSize minus the screen pixel that
            // the final Resize call is given. For example, minSize width 10 with pixel width 1
            // requires a span of at least 9.
            var extraWidth = this.minSize.Width - this.screenPixelSize.Width;
            var extraHeight = this.minSize.Height - this.screenPixelSize.Height;
            var start = this.initialMousePosition;
            var end = this.finalMousePosition.Value;

            // A too-short span is stretched to exactly extraWidth in the drag direction; a zero
            // span counts as rightward. For example, start 100, end 95 and extraWidth 9 give end
            // 100 - 9 = 91.
            if (Math.Abs(end.X - start.X) < extraWidth)
            {
                if (end.X >= start.X)
                {
                    end.X += extraWidth + start.X - end.X;
                }
                else
                {
                    end.X += -extraWidth + start.X - end.X;
                }
            }

            if (Math.Abs(end.Y - start.Y) < extraHeight)
            {
                if (end.Y >= start.Y)
                {
                    end.Y += extraHeight + start.Y - end.Y;
                }
                else
                {
                    end.Y += -extraHeight + start.Y - end.Y;
                }
            }

            // Fitting into the full bounds comes last because the minimum-size extension may have
            // pushed the end point past an edge.
            return new Rect(start, end)
                .Resize(this.screenPixelSize.Width, this.screenPixelSize.Height)
                .MoveInsideRect(this.boundingRectangle);
        }
    }
}
