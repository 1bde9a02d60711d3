using System;
using System.Windows;

namespace VelreTix
{
    /// <summary>
    /// Locks a drag to one axis once the pointer has moved AxisSnapThreshold units from the start
    /// point, and holds that axis while snapping stays on.
    /// </summary>
    public class MultiPointObjectDrawingBehavior
    {
        private MouseDirection direction;
        private Point axisSnapStartPoint;
        /// <summary>
        /// Movement below 2 units on both axes leaves the direction undecided, so jitter does not
        /// choose the axis.
        /// </summary>
        private const double AxisSnapThreshold = 2d;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MultiPointObjectDrawingBehavior" /> class.
        ///     Constructs a new instance of <see cref="VelreTix.MultiPointObjectDrawingBehavior" /> with the specified
        ///     <paramref name="initialMousePosition" />.
        /// </summary>
        /// <param name="initialMousePosition">The initial position of the mouse.</param>
        public MultiPointObjectDrawingBehavior(Point initialMousePosition)
        {
            this.axisSnapStartPoint = initialMousePosition;
        }

        /// <summary>
        /// Processes mouse moves.
        /// </summary>
        /// <param name="newMousePosition">The new mouse position.</param>
        /// <param name="snapToAxis">If <c>true</c>, forces an
        /// axis-aligned endpoint.</param>
        /// <returns>An adjusted mouse position.</returns>
        public Point ProcessMouseMove(Point newMousePosition, bool snapToAxis)
        {
            // Without snapping the anchor follows the pointer. Turning snapping on later measures
            // from where it was switched on.
            if (!snapToAxis)
            {
                this.direction = MouseDirection.Any;
                this.axisSnapStartPoint = newMousePosition;
                return newMousePosition;
            }

            if (this.direction == MouseDirection.Any)
            {
                // Determine direction.
                if (Math.Abs(newMousePosition.X - this.axisSnapStartPoint.X) >= AxisSnapThreshold)
                {
                    this.direction = MouseDirection.Horizontal;
                }
                else if (Math.Abs(newMousePosition.Y - this.axisSnapStartPoint.Y) >= AxisSnapThreshold)
                {
                    this.direction = MouseDirection.Vertical;
                }
                else
                {
                    // Direction not yet determined.
                    return this.axisSnapStartPoint;
                }
            }

            if (this.direction == MouseDirection.Horizontal)
            {
                return new Point(newMousePosition.X, this.axisSnapStartPoint.Y);
            }
            else
            {
                return new Point(this.axisSnapStartPoint.X, newMousePosition.Y);
            }
        }

        private enum MouseDirection
        {
            Any,
            Horizontal,
            Vertical
        }
    }
}
