/*
 * Drags a rectangle by step-by-step mouse deltas while keeping it inside a bounding rectangle.
 * Each axis goes through MoveInsideRectangleXY, which clamps the rectangle at the bounds and
 * records in state how far the mouse overshot. That overshoot must be won back by moving the other
 * way before the rectangle moves again. Unlike the other moving behaviors, movingRectangle,
 * mousePosition and state change on every call, so each result depends on all earlier calls.
 */
using System;
using System.Windows;

namespace VelreTix
{
    public class RectangleMovingBehavior
    {
        private Rect movingRectangle;
        private readonly Rect boundingRectangle;
        private Point mousePosition;
        /// <summary>
        /// Overshoot for each axis: negative after being pushed back from the left or top bound,
        /// positive after the right or bottom bound, and zero while the rectangle follows the mouse
        /// exactly.
        /// </summary>
        private Point state;

        /// <summary>
        /// Constructs a new instance of <see cref="RectangleMovingBehavior"/>.
        /// </summary>
        /// <param name="movingRectangle">The moving rectangle.</param>
        /// <param name="boundingRectangle">The bounding rectangle.</param>
        /// <param name="mousePosition">The initial mouse position.</param>
        public RectangleMovingBehavior(Rect movingRectangle, Rect boundingRectangle, Point mousePosition)
        {
            this.movingRectangle = movingRectangle;
            this.boundingRectangle = boundingRectangle;
            this.mousePosition = mousePosition;
        }

        /// <summary>
        /// Processes mouse moves.
        /// </summary>
        /// <param name="newMousePosition">The new mouse position.</param>
        /// <returns>An adjusted moving rectangle.</returns>
        public Rect ProcessMouseMove(Point newMousePosition)
        {
            // Rect is a struct, so this is a copy; the stored rectangle keeps the previous
            // position, which MoveInsideRectangleXY needs to compute this step's delta.
            var newMovingRectangle = this.movingRectangle;

            newMovingRectangle.Offset(
                newMousePosition.X - this.mousePosition.X, 
                newMousePosition.Y - this.mousePosition.Y);
            this.mousePosition = newMousePosition;

            var newStateX = this.state.X;
            var newStateY = this.state.Y;

            newMovingRectangle.X = MoveInsideRectangleXY(
                newMovingRectangle.X, 
                newMovingRectangle.Right,
                this.boundingRectangle.X,
                this.boundingRectangle.Right,
                this.movingRectangle.X,
                ref newStateX);

                newMovingRectangle.Y = MoveInsideRectangleXY(
                newMovingRectangle.Y, 
                newMovingRectangle.Bottom,
                this.boundingRectangle.Y,
                this.boundingRectangle.Bottom,
                this.movingRectangle.Y,
                ref newStateY);

            // Written back after both axes are processed, so the overshoot carries into the next
            // call.
            this.state.X = newStateX;
            this.state.Y = newStateY;

            this.movingRectangle = newMovingRectangle;

            return this.movingRectangle;
        }

        /// <summary>
        /// Returns the clamped leading coordinate for one axis. For example, with bounds 0..100,
        /// state 0 and the rectangle at 0, a move of -5 is lifted back to 0 and state becomes -5. A
        /// following move of +3 is absorbed, leaving the position at 0 and state at -2.
        /// </summary>
        private static double MoveInsideRectangleXY(
            double movingRectangleXY,
            double movingRectangleRightBottom,
            double boundingRectangleXY,
            double boundingRectangleRightBottom,
            double previousMovingRectangleXY,
            ref double state)
        {
            var movingRectangleXYDelta = movingRectangleXY - previousMovingRectangleXY;

            // Movement opposite to the stored overshoot is first spent paying it back, never more
            // than the overshoot itself.
            if ((state < 0d && movingRectangleXYDelta > 0d) || (state > 0d && movingRectangleXYDelta < 0d))
            {
                // Decrease state.
                var decreaseValue = Math.Sign(state) * Math.Min(Math.Abs(state), Math.Abs(movingRectangleXYDelta));
                movingRectangleXY += decreaseValue;
                movingRectangleRightBottom += decreaseValue;
                state -= decreaseValue;
            }

            if (movingRectangleXY < boundingRectangleXY)
            {
                // Reflect off the left handle.
                var increaseValue = boundingRectangleXY - movingRectangleXY;
                movingRectangleXY +=  increaseValue;
                movingRectangleRightBottom += increaseValue;
                state -= increaseValue;
            }

            if (movingRectangleRightBottom > boundingRectangleRightBottom)
            {
                // Reflect off the right handle.
                var decreaseValue = boundingRectangleRightBottom - movingRectangleRightBottom;
                movingRectangleXY +=  decreaseValue;
                state -= decreaseValue;
            }

            return movingRectangleXY;
        }
    }
}
