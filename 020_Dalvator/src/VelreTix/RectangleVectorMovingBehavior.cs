/*
 * Tracks one rectangle that successive vectors shift within a fixed bounding rectangle, so each
 * Move starts from the position stored by the previous call.
 */
using System.Windows;

namespace VelreTix
{
    public sealed class RectangleVectorMovingBehavior
    {
        private Rect movingRectangle;

        private readonly Rect boundingRectangle;

        public RectangleVectorMovingBehavior(Rect initialMovingRectangle, Rect boundingRectangle)
        {
            movingRectangle = initialMovingRectangle;
            this.boundingRectangle = boundingRectangle;
        }

        public Rect Move(Vector vector)
        {
            var result = new Rect(movingRectangle.TopLeft + vector, movingRectangle.BottomRight + vector);
            // The rectangle kept for the next call is the MoveInsideRect result, not the raw
            // shifted one.
            movingRectangle = result.MoveInsideRect(boundingRectangle);

            return movingRectangle;
        }
    }
}
