/*
 * Constrains a window rectangle during an interactive resize so that it keeps a fixed
 * width-to-height ratio. It also keeps the size between a minimum width and a maximum that fits a
 * bounding rectangle. The constructor fixes the start rectangle, the dragged edge or corner (a
 * WMSZ_ code) and both size limits once. Limit is then called with each proposed rectangle and
 * returns a corrected one. Edge drags grow the other dimension equally on both sides around the
 * center, while corner drags keep the opposite corner fixed.
 */
using Common;
using System;
using System.Linq;

using Rect = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Math = System.Math;
using Native = Windows.Win32.PInvoke;

namespace Dalvator
{
    public class ResizingRectangleLimiter
    {
        /// <summary>
        /// The rectangle at the start of the resize; its sides opposite the dragged edge stay where
        /// they are.
        /// </summary>
        private readonly Rect initialResizingRectangle;
        /// <summary>
        /// Width divided by height, as the height-from-width and width-from-height conversions
        /// below show.
        /// </summary>
        private readonly double aspectRatio;
        private readonly uint resizingDirection;
        private readonly Size minSize;
        private readonly Size maxSize;


        public ResizingRectangleLimiter(
            Rect initialResizingRectangle,
            double aspectRatio,
            Rect boundingRectangle,
            uint resizingDirection,
            int minWidth)
        {
            this.initialResizingRectangle = initialResizingRectangle;
            this.aspectRatio = aspectRatio;
            this.resizingDirection = resizingDirection;

            // Example: minWidth 320 with ratio 16/9 gives a minimum height of round(180.0) = 180.
            minSize = new Size(minWidth, (int)Math.Round(minWidth / aspectRatio));
            maxSize = CalculateMaxSize(
                initialResizingRectangle,
                aspectRatio,
                boundingRectangle,
                resizingDirection);
        }

        /// <summary>
        /// Each case derives a size that respects the limits and the ratio, then sets X and/or Y so
        /// that the fixed side stays put. Cases that do not set X or Y keep the proposed
        /// rectangle's coordinate there.
        /// </summary>
        public Rect Limit(Rect resizingRectangle)
        {
            Size size;

            switch (resizingDirection)
            {
                case Native.WMSZ_LEFT:
                    // Left and right edges: the user controls width. The clamped width sets the
                    // height, so a ratio of 2 with width 1000 gives height 500.
                    var adjustedWidth = resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width);
                    var adjustedHeight = (int)Math.Round(adjustedWidth / aspectRatio);
                    size = new Size(adjustedWidth, adjustedHeight);
                    resizingRectangle.X = initialResizingRectangle.Right - size.Width;
                    // Grows or shrinks equally above and below. With initial Top 100 and height
                    // 400, a new height of 500 gives Y = 100 - 50 = 50. Integer division drops
                    // half a pixel on odd differences.
                    resizingRectangle.Y = initialResizingRectangle.Top - (size.Height - initialResizingRectangle.Height) / 2;
                    break;

                case Native.WMSZ_RIGHT:
                    adjustedWidth = resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width);
                    adjustedHeight = (int)Math.Round(adjustedWidth / aspectRatio);
                    size = new Size(adjustedWidth, adjustedHeight);
                    resizingRectangle.Y = initialResizingRectangle.Top - (size.Height - initialResizingRectangle.Height) / 2;
                    break;

                case Native.WMSZ_TOP:
                    // Top and bottom edges: the user controls height, and the width follows from
                    // the ratio and is centered horizontally.
                    adjustedHeight = resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height);
                    adjustedWidth = (int)Math.Round(adjustedHeight * aspectRatio);
                    size = new Size(adjustedWidth, adjustedHeight);
                    resizingRectangle.X = initialResizingRectangle.Left - (size.Width - initialResizingRectangle.Width) / 2;
                    // Pins the initial bottom edge, because the top edge is the one being dragged.
                    resizingRectangle.Y = initialResizingRectangle.Bottom - size.Height;
                    break;

                case Native.WMSZ_BOTTOM:
                    adjustedHeight = resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height);
                    adjustedWidth = (int)Math.Round(adjustedHeight * aspectRatio);
                    size = new Size(adjustedWidth, adjustedHeight);
                    resizingRectangle.X = initialResizingRectangle.Left - (size.Width - initialResizingRectangle.Width) / 2;
                    break;

                case Native.WMSZ_TOPLEFT:
                    // Corners clamp both dimensions, then let whichever is relatively larger set
                    // the other.
                    var adjustedSize = new Size(
                        resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width),
                        resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height));
                    size = RestoreAspectRatioBasedOnMax(adjustedSize, aspectRatio);
                    // The initial right and bottom edges stay fixed, so the dragged top-left
                    // corner is what moves.
                    resizingRectangle.X = initialResizingRectangle.Right - size.Width;
                    resizingRectangle.Y = initialResizingRectangle.Bottom - size.Height;
                    break;

                case Native.WMSZ_TOPRIGHT:
                    adjustedSize = new Size(
                        resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width),
                        resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height));
                    size = RestoreAspectRatioBasedOnMax(adjustedSize, aspectRatio);
                    resizingRectangle.Y = initialResizingRectangle.Bottom - size.Height;
                    break;

                case Native.WMSZ_BOTTOMLEFT:
                    adjustedSize = new Size(
                        resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width),
                        resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height));
                    size = RestoreAspectRatioBasedOnMax(adjustedSize, aspectRatio);
                    resizingRectangle.X = initialResizingRectangle.Right - size.Width;
                    break;

                case Native.WMSZ_BOTTOMRIGHT:
                    adjustedSize = new Size(
                        resizingRectangle.Width.Clamp(minSize.Width, maxSize.Width),
                        resizingRectangle.Height.Clamp(minSize.Height, maxSize.Height));
                    size = RestoreAspectRatioBasedOnMax(adjustedSize, aspectRatio);
                    break;

                default:
                    throw new InvalidOperationException($"Unknown resizing direction: {resizingDirection}.");
            }

            // Applied after the position, because the X and Y adjustments above were computed from
            // the new size.
            resizingRectangle.Size = size;

            return resizingRectangle;
        }

        /// <summary>
        /// The dragged dimension may reach from the fixed edge to the bounding edge. For edge
        /// drags, the centered dimension may grow only by twice the smaller margin. Example:
        /// initial Top 100 and Bottom 500 inside bounds 0 to 700 give margins 100 and 200, so
        /// maxHeight = 100 * 2 + 400 = 600. The pair is then reduced to the ratio so that neither
        /// limit is exceeded.
        /// </summary>
        private static Size CalculateMaxSize(
            Rect initialResizingRectangle,
            double aspectRatio,
            Rect boundingRectangle,
            uint resizingDirection)
        {
            int maxWidth, maxHeight;
            switch (resizingDirection)
            {
                case Native.WMSZ_LEFT:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    maxHeight = Math.Min(
                        boundingRectangle.Bottom - initialResizingRectangle.Bottom,
                        initialResizingRectangle.Top - boundingRectangle.Top) * 2 + initialResizingRectangle.Height;
                    break;
                case Native.WMSZ_RIGHT:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    maxHeight = Math.Min(
                        boundingRectangle.Bottom - initialResizingRectangle.Bottom,
                        initialResizingRectangle.Top - boundingRectangle.Top) * 2 + initialResizingRectangle.Height;
                    break;
                case Native.WMSZ_TOP:
                    maxWidth = Math.Min(
                        boundingRectangle.Right - initialResizingRectangle.Right,
                        initialResizingRectangle.Left - boundingRectangle.Left) * 2 + initialResizingRectangle.Width;
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case Native.WMSZ_BOTTOM:
                    maxWidth = Math.Min(
                        boundingRectangle.Right - initialResizingRectangle.Right,
                        initialResizingRectangle.Left - boundingRectangle.Left) * 2 + initialResizingRectangle.Width;
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                case Native.WMSZ_TOPLEFT:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case Native.WMSZ_TOPRIGHT:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
                    break;
                case Native.WMSZ_BOTTOMLEFT:
                    maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                case Native.WMSZ_BOTTOMRIGHT:
                    maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
                    maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
                    break;
                default:
                    throw new InvalidOperationException($"Unknown resizing direction: {resizingDirection}.");
            }

            return RestoreAspectRatioBasedOnMin(new Size(maxWidth, maxHeight), aspectRatio);
        }

        /// <summary>
        /// Shrinks the larger dimension to fit the ratio. The local adjustedHeight is the width
        /// implied by the height. Example: ratio 2 and 1000 by 600: the implied width is 1200, and
        /// since 1000 &lt; 1200 the height becomes 500, giving 1000 by 500.
        /// </summary>
        private static Size RestoreAspectRatioBasedOnMin(Size size, double aspectRatio)
        {
            var adjustedHeight = (int)Math.Round(size.Height * aspectRatio);

            if (size.Width < adjustedHeight)
            {
                size.Height = (int)Math.Round(size.Width / aspectRatio);
            }
            else
            {
                size.Width = adjustedHeight;
            }

            return size;
        }
        /// <summary>
        /// Grows the smaller dimension to fit the ratio. The same 1000 by 600 at ratio 2: 1000 is
        /// not above 1200, so the width becomes 1200, giving 1200 by 600.
        /// </summary>
        private static Size RestoreAspectRatioBasedOnMax(Size size, double aspectRatio)
        {
            var adjustedHeight = (int)Math.Round(size.Height * aspectRatio);

            if (size.Width > adjustedHeight)
            {
                size.Height = (int)Math.Round(size.Width / aspectRatio);
            }
            else
            {
                size.Width = adjustedHeight;
            }

            return size;
        }
    }
}
