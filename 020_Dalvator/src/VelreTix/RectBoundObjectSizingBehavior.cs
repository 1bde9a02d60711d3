/*
 * Resizes a rectangle from one of eight handles, always working from the rectangle and mouse
 * position captured at construction. Edge handles move only the matching side along one axis.
 * Corner handles keep the opposite corner fixed and pass both corners to CreateAnchoredRect, which
 * can force a square. Building a Rect from two points normalizes them, so dragging past the
 * opposite side flips the rectangle instead of giving a negative size.
 */
using System;
using System.Windows;

namespace VelreTix
{
    public class RectBoundObjectSizingBehavior
    {
        public Rect InitialRect { get; }
        public RectHandle ResizeHandle { get; }
        public Point InitialMousePosition { get; }

        public RectBoundObjectSizingBehavior(Rect initialRect, RectHandle resizeHandle, Point initialMousePosition)
        {
            this.InitialRect = initialRect;
            this.ResizeHandle = resizeHandle;
            this.InitialMousePosition = initialMousePosition;
        }

        public Rect ProcessMouseMove(Point newMousePosition, bool enforceSquare)
        {
            var mouseDelta = newMousePosition - this.InitialMousePosition;

            switch (this.ResizeHandle)
            {
                // Edge handles ignore enforceSquare and the perpendicular part of the delta; for
                // example, Left with delta (-5,3) moves only the left edge, 5 units left.
                case RectHandle.Left:
                    return new Rect(
                        this.InitialRect.TopLeft + new Vector(mouseDelta.X, 0),
                        this.InitialRect.BottomRight);
                case RectHandle.Right:
                    return new Rect(
                        this.InitialRect.TopLeft,
                        this.InitialRect.BottomRight + new Vector(mouseDelta.X, 0));
                case RectHandle.Top:
                    return new Rect(
                        this.InitialRect.TopLeft + new Vector(0, mouseDelta.Y),
                        this.InitialRect.BottomRight);
                case RectHandle.Bottom:
                    return new Rect(
                        this.InitialRect.TopLeft,
                        this.InitialRect.BottomRight + new Vector(0, mouseDelta.Y));
                // Each corner handle anchors the diagonally opposite corner and moves its own
                // corner by the full delta.
                case RectHandle.TopLeft:
                    return CreateAnchoredRect(
                        this.InitialRect.BottomRight,
                        this.InitialRect.TopLeft + mouseDelta,
                        enforceSquare);
                case RectHandle.TopRight:
                    return CreateAnchoredRect(
                        this.InitialRect.BottomLeft,
                        this.InitialRect.TopRight + mouseDelta,
                        enforceSquare);
                case RectHandle.BottomLeft:
                    return CreateAnchoredRect(
                        this.InitialRect.TopRight,
                        this.InitialRect.BottomLeft + mouseDelta,
                        enforceSquare);
                case RectHandle.BottomRight:
                    return CreateAnchoredRect(
                        this.InitialRect.TopLeft,
                        this.InitialRect.BottomRight + mouseDelta,
                        enforceSquare);
                // Reached only for a RectHandle value that none of the eight cases covers.
                default:
                    throw new InvalidOperationException($"Unknown resize handle: {this.ResizeHandle}.");
            }
        }

        /// <summary>
        /// Builds the rectangle between the fixed anchor and the dragged point. With enforceSquare
        /// it keeps the drag direction on each axis but uses the shorter absolute side for both.
        /// For example, anchor (0,0) and drag (10,-4) give side 4 and the square spanning (0,0) to
        /// (4,-4). A zero component on either axis collapses the result to a zero-size rectangle at
        /// the anchor.
        /// </summary>
        private Rect CreateAnchoredRect(Point anchorPoint, Point dragPoint, bool enforceSquare)
        {
            if (!enforceSquare)
            {
                return new Rect(anchorPoint, dragPoint);
            }

            var delta = dragPoint - anchorPoint;
            var absDiameter = Math.Min(Math.Abs(delta.X), Math.Abs(delta.Y));
            var signedDiameter = new Vector(
                Math.Sign(delta.X) * absDiameter,
                Math.Sign(delta.Y) * absDiameter);

            return new Rect(anchorPoint, anchorPoint + signedDiameter);
        }
    }
}
