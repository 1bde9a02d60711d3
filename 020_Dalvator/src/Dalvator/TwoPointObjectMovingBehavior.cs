/*
 * Moves both endpoints of a two-point object by the mouse's total displacement since the drag
 * began, so length and angle are kept. Every call is computed from the initial points.
 */
using System.Windows;

namespace Dalvator;

public class TwoPointObjectMovingBehavior
{
	public Point InitialStartPoint { get; }
	public Point InitialEndPoint { get; }
	public Point InitialMousePosition { get; }

	public TwoPointObjectMovingBehavior(Point initialStartPoint, Point initialEndPoint, Point initialMousePosition)
	{
		InitialStartPoint = initialStartPoint;
		InitialEndPoint = initialEndPoint;
		InitialMousePosition = initialMousePosition;
	}

	public (Point start, Point end) ProcessMouseMove(Point newMousePosition)
	{
		var offset = newMousePosition - InitialMousePosition;
		return ((InitialStartPoint + offset, InitialEndPoint + offset));
	}
}
