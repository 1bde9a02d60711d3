using System.Windows;

namespace VelreTix
{
    /// <summary>
    /// Moves both endpoints of a line by the same pointer offset, so its length and angle are kept.
    /// </summary>
    public class TwoPointObjectMovingBehavior
    {
        /// <summary>
        /// Gets the initial start point.
        /// </summary>
        public Point InitialStartPoint { get; }
        
        /// <summary>
        /// Gets the initial end point.
        /// </summary>
        public Point InitialEndPoint { get; }

        /// <summary>
        /// Gets the initial mouse position.
        /// </summary>
        public Point InitialMousePosition { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoPointObjectMovingBehavior"/> class.
        /// </summary>
        /// <param name="initialStartPoint">The initial start point.</param>
        /// <param name="initialEndPoint">The initial end point.</param>
        /// <param name="initialMousePosition">The initial mouse position.</param>
        public TwoPointObjectMovingBehavior(Point initialStartPoint, Point initialEndPoint, Point initialMousePosition)
        {
            this.InitialStartPoint = initialStartPoint;
            this.InitialEndPoint = initialEndPoint;
            this.InitialMousePosition = initialMousePosition;
        }

        /// <summary>
        /// Processes mouse moves.
        /// </summary>
        public (Point startPoint, Point endPoint) ProcessMouseMove(Point newMousePosition)
        {
            // The offset is measured from where the drag began, not from the last move.
            var mouseDelta = newMousePosition - this.InitialMousePosition;
            return (this.InitialStartPoint + mouseDelta, this.InitialEndPoint + mouseDelta);
        }
    }
}
