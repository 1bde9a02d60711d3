/*
 * Moves one end of a line segment by the total mouse delta since construction while the other end
 * stays fixed. Snapping can optionally force the segment horizontal or vertical. The returned
 * tuple keeps start and end in their original roles, whichever handle is dragged.
 */
using System;
using System.Windows;

namespace VelreTix
{
    public class TwoPointObjectSizingBehavior
    {
        /// <summary>
        /// Gets the initial start point.
        /// </summary>
        public Point InitialStartPoint { get; }

        /// <summary>
        /// Gets the initial end point.
        /// </summary>
        public Point InitialEndPoint { get; }

        public LineHandle ResizeHandle { get; }

        public Point InitialMousePosition { get; }

        public TwoPointObjectSizingBehavior(
            Point initialStartPoint, 
            Point initialEndPoint,
            LineHandle resizeHandle,
            Point initialMousePosition)
        {
            this.InitialStartPoint = initialStartPoint;
            this.InitialEndPoint = initialEndPoint;
            this.ResizeHandle = resizeHandle;
            this.InitialMousePosition = initialMousePosition;
        }

        public (Point startPoint, Point endPoint) ProcessMouseMove(Point newMousePosition, bool snapToAxis)
        {
            var mouseDelta = newMousePosition - this.InitialMousePosition;

            Point draggedPoint, fixedPoint;
            // Any handle other than LineHandle.Start drags the end point.
            if (this.ResizeHandle == LineHandle.Start)
            {
                draggedPoint = this.InitialStartPoint + mouseDelta;
                fixedPoint = this.InitialEndPoint;
            }
            else
            {
                draggedPoint = this.InitialEndPoint + mouseDelta;
                fixedPoint = this.InitialStartPoint;
            }

            // Snapping looks at the segment from the fixed point, not at the raw mouse delta. The
            // larger component wins and the other is aligned with the fixed point. For example,
            // fixed (0,0) and dragged (10,4) give (10,0), while a tie such as (5,5) snaps
            // vertical.
            if (snapToAxis)
            {
                var newMouseDelta = draggedPoint - fixedPoint;
                if (Math.Abs(newMouseDelta.X) > Math.Abs(newMouseDelta.Y))
                {
                    draggedPoint.Y = fixedPoint.Y;
                }
                else
                {
                    draggedPoint.X = fixedPoint.X;
                }
            }

            return this.ResizeHandle == LineHandle.Start ? (draggedPoint, fixedPoint) : (fixedPoint, draggedPoint);
        }
    }
}
