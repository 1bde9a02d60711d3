/*
 * Resizes a rectangle from one of eight handles, limiting the size between minSize and a maximum
 * computed once at construction. That maximum is how far the dragged sides can travel before
 * reaching the bounding rectangle. ProcessMouseMove always starts from the initial rectangle and
 * the total mouse delta since construction, clamping each affected dimension with MathEx.Clamp. It
 * then places the rectangle so the side or corner opposite the handle stays where it was.
 */
using System;
using System.Windows;
using Common;

namespace VelreTix
{
    public class RectangleResizingBehavior
    {
        private readonly Rect initialResizingRectangle;
        private readonly RectHandle rectHandle;
        private readonly Point initialMousePosition;
        private readonly Size minSize;
        /// <summary>
        /// Limit per axis from CalculateMaxSize; an axis the handle does not move stays 0 and is
        /// never read for that handle.
        /// </summary>
        private readonly Size maxSize;

        public RectangleResizingBehavior(
            Rect initialResizingRectangle,
            Rect boundingRectangle,
            RectHandle rectHandle,
            Point initialMousePosition,
            Size minSize)
        {
            this.initialResizingRectangle = initialResizingRectangle;
            this.rectHandle = rectHandle;
            this.initialMousePosition = initialMousePosition;
            this.minSize = minSize;
            // Derived from the bounds here because the bounding rectangle itself is not stored.
            this.maxSize = CalculateMaxSize(
                initialResizingRectangle,
                boundingRectangle,
                rectHandle);
        }

        public Rect ProcessMouseMove(Point newMousePosition)
        {
            // Delta from the drag start, not from the previous move, so each call is independent
            // of earlier ones.
            var mouseDeltaX = newMousePosition.X - this.initialMousePosition.X;
            var mouseDeltaY = newMousePosition.Y - this.initialMousePosition.Y;

            double x, y, width, height;

            switch (this.rectHandle)
            {
                // Left-side handles subtract the X delta because moving left widens the rectangle,
                // and x is derived from the unchanged right edge. For example, X 50 with width 100
                // (right 150) and delta -30 gives width 130 and x = 150 - 130 = 20, if within
                // limits.
                case RectHandle.Left:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width - mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = this.initialResizingRectangle.Height;
                    x = this.initialResizingRectangle.Right - width;
                    y = this.initialResizingRectangle.Y;
                    break;
                // Right keeps X and Y fixed, so only the width follows the delta.
                case RectHandle.Right:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width + mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = this.initialResizingRectangle.Height;
                    x = this.initialResizingRectangle.X;
                    y = this.initialResizingRectangle.Y;
                    break;
                // Top mirrors Left vertically: the bottom edge stays fixed and y is Bottom minus
                // the clamped height.
                case RectHandle.Top:
                    width = this.initialResizingRectangle.Width;
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height - mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.X;
                    y = this.initialResizingRectangle.Bottom - height;
                    break;
                case RectHandle.Bottom:
                    width = this.initialResizingRectangle.Width;
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height + mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.X;
                    y = this.initialResizingRectangle.Y;
                    break;
                // Each corner handle combines its two edge rules, clamping both dimensions and
                // keeping the opposite corner fixed.
                case RectHandle.TopLeft:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width - mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height - mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.Right - width;
                    y = this.initialResizingRectangle.Bottom - height;
                    break;
                case RectHandle.TopRight:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width + mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height - mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.X;
                    y = this.initialResizingRectangle.Bottom - height;
                    break;
                case RectHandle.BottomLeft:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width - mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height + mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.Right - width;
                    y = this.initialResizingRectangle.Y;
                    break;
                case RectHandle.BottomRight:
                    width = MathEx.Clamp(
                        this.initialResizingRectangle.Width + mouseDeltaX,
                        this.minSize.Width,
                        this.maxSize.Width);
                    height = MathEx.Clamp(
                        this.initialResizingRectangle.Height + mouseDeltaY,
                        this.minSize.Height,
                        this.maxSize.Height);
                    x = this.initialResizingRectangle.X;
                    y = this.initialResizingRectangle.Y;
                    break;
                default:
                    throw new InvalidOperationException(
                        $"Unknown resize handle: {this.rectHandle}.");
            }

            return new Rect(
                x,
                y,
                width,
                height);
        }

        /// <summary>
        /// The maximum for each moved dimension is the distance from the fixed side to the matching
        /// bound. For example, with bounds 0..800 and a rectangle spanning 100..300, the Left
        /// handle allows width 300 and the Right handle allows 700.
        /// </summary>
        private static Size CalculateMaxSize(
            Rect initialResizingRectangle,
            Rect boundingRectangle,
            RectHandle rectHandle)
        {
            // The zero start value remains for any axis the handle does not move.
            double maxWidth = 0d;
            double maxHeight = 0d;
            switch (rectHandle)
            {
                case RectHandle.Left:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    break;
                case RectHandle.Right:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    break;
                case RectHandle.Top:
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case RectHandle.Bottom:
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                case RectHandle.TopLeft:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case RectHandle.TopRight:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case RectHandle.BottomLeft:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                case RectHandle.BottomRight:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                default:
                    throw new InvalidOperationException(
                        $"Unknown resize handle: {rectHandle}.");
            }

            return new Size(maxWidth, maxHeight);
        }
    }
}
