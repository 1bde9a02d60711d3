/*
 * Moves a rectangle by successive vectors. Each step's result is passed through MoveInsideRect
 * with the bounding rectangle, and that result is kept, so the next vector is applied to it.
 */
using System.Windows;

namespace Dalvator;

public sealed class RectangleVectorMovingBehavior
{
	private Rect movingRectangle;
	private readonly Rect boundingRectangle;
	
	public RectangleVectorMovingBehavior(Rect initialMovingRectangle, Rect boundingRectangle)
	{
		this.movingRectangle = initialMovingRectangle;
		this.boundingRectangle = boundingRectangle;
	}

	public Rect Move(Vector vector)
	{
		var nextMovingRectangle = new Rect(movingRectangle.TopLeft + vector, movingRectangle.BottomRight + vector);
		movingRectangle = nextMovingRectangle.MoveInsideRect(boundingRectangle);
		return movingRectangle;
	}
}
