/*
 * Moves a rectangle rigidly by the mouse's displacement from the start of the drag. Each call is
 * measured from the initial rectangle and mouse position, so results do not depend on earlier
 * calls.
 */
using System.Windows;

namespace Dalvator;

public class RectBoundObjectMovingBehavior
{
	public Rect InitialRect { get; }
	public Point InitialMousePosition { get; }

	public RectBoundObjectMovingBehavior(Rect initialRect, Point initialMousePosition)
	{
		InitialRect = initialRect;
		InitialMousePosition = initialMousePosition;
	}

	public Rect ProcessMouseMove(Point newMousePosition)
	{
		var offset = newMousePosition - InitialMousePosition;
		var newRect = new Rect(InitialRect.TopLeft + offset, InitialRect.BottomRight + offset);
		return newRect;
	}
}
