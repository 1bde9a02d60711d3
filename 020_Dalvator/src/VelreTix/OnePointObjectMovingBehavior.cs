using System.Windows;

namespace VelreTix
{
    /// <summary>
    /// Moves a single point by the pointer's offset since the drag began. Because it uses no
    /// running state, the same result comes from any sequence of moves.
    /// </summary>
    public class OnePointObjectMovingBehavior
    {
        /// <summary>
        /// Gets the initial point of the object.
        /// </summary>
        public Point InitialPoint { get; }

        /// <summary>
        /// Gets the initial mouse position.
        /// </summary>
        public Point InitialMousePosition { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnePointObjectMovingBehavior"/>.
        /// </summary>
        /// <param name="initialPoint">The initial point of the object.</param>
        /// <param name="initialMousePosition">The initial mouse position.</param>
        public OnePointObjectMovingBehavior(Point initialPoint, Point initialMousePosition)
        {
            this.InitialPoint = initialPoint;
            this.InitialMousePosition = initialMousePosition;
        }

        /// <summary>
        /// Processes mouse moves.
        /// </summary>
        /// <param name="newMousePosition">The new mouse position.</param>
        /// <returns>An adjusted bounding rectangle.</returns>
        public Point ProcessMouseMove(Point newMousePosition)
        {
            // The offset is always measured from the initial mouse position, not the previous
            // move, so rounding or error does not build up over the drag.
            var mouseDelta = newMousePosition - this.InitialMousePosition;
            return this.InitialPoint + mouseDelta;
        }
    }
}
