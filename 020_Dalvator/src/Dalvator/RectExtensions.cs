/*
 * Rect helpers: changing a rect's size by deltas, shifting a rect into bounds without resizing it,
 * converting to an integer System.Drawing.Rectangle, and testing for an overlap with positive
 * area.
 */
using System;
using System.Windows;

namespace Dalvator
{
    public static class RectExtensions
    {
        public static Rect Resize(this Rect rect, double deltaWidth, double deltaHeight)
        {
            return new Rect(rect.Location, new Size(rect.Size.Width + deltaWidth, rect.Size.Height + deltaHeight));
        }

        /// <summary>
        /// Shifts, never resizes. When movingRect is larger than the bounds, the right or bottom
        /// correction runs last, so the rect ends aligned to the right or bottom edge and overhangs
        /// the left or top; e.g. X 0, width 200 in bounds 0..100 ends at X -100.
        /// </summary>
        public static Rect MoveInsideRect(this Rect movingRect, Rect boundingRect)
        {
            if (movingRect.Left < boundingRect.Left)
            {
                movingRect.X += boundingRect.Left - movingRect.Left;
            }

            if (movingRect.Right > boundingRect.Right)
            {
                movingRect.X += boundingRect.Right - movingRect.Right;
            }

            if (movingRect.Top < boundingRect.Top)
            {
                movingRect.Y += boundingRect.Top - movingRect.Top;
            }

            if (movingRect.Bottom > boundingRect.Bottom)
            {
                movingRect.Y += boundingRect.Bottom - movingRect.Bottom;
            }

            return movingRect;
        }

        public static System.Drawing.Rectangle ToRectangle(this Rect rect)
        {
            // Rounds the edges, not the size, so the width is the difference of rounded edges;
            // e.g. X 0.4 and width 1.2 give edges 0 and 2 (1.6 rounds up), so the width is 2.
            System.Drawing.Point startPoint = new((int)Math.Round(rect.X),     (int)Math.Round(rect.Y));
            System.Drawing.Point endPoint = new((int)Math.Round(rect.Right), (int)Math.Round(rect.Bottom));
            return new System.Drawing.Rectangle(
                startPoint.X,
                startPoint.Y,
                endPoint.X - startPoint.X,
                endPoint.Y - startPoint.Y
            );
        }
        
        public static bool HasNonZeroIntersectionWith(this Rect rect1, Rect rect2)
        {
            // Intersect changes only this local copy. Disjoint rects become Rect.Empty, whose
            // width is negative infinity, and rects that only touch give zero width; both cases
            // return false.
            rect1.Intersect(rect2);
            return rect1.Width > 0 && rect1.Height > 0;
        }
    }
}
