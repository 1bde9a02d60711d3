/*
 * Moves a rectangle by the total mouse offset since the drag began, adding it to both corners of
 * the initial rectangle so the size never changes. For example, a start at (10,10) with the mouse
 * now at (15,8) shifts the rectangle by (5,-2).
 */
using System.Windows;

namespace VelreTix
{
    public class RectBoundObjectMovingBehavior
    {
        public Rect InitialRect { get; }
        public Point InitialMousePosition { get; }

        public RectBoundObjectMovingBehavior(Rect initialRect, Point initialMousePosition)
        {
            this.InitialRect = initialRect;
            this.InitialMousePosition = initialMousePosition;
        }

        public Rect ProcessMouseMove(Point newMousePosition)
        {
            var mouseDelta = newMousePosition - this.InitialMousePosition;
            return new Rect(this.InitialRect.TopLeft + mouseDelta, this.InitialRect.BottomRight + mouseDelta);
        }
    }
}
