/*
 * Moves one endpoint of a two-point object by the mouse displacement while the other endpoint
 * stays anchored. Any handle other than Start moves the end point. The pair is always returned in
 * start, end order.
 */
using System;
using System.Windows;

namespace Dalvator;

public class TwoPointObjectSizingBehavior
{
	public Point InitialStartPoint { get; }
	public Point InitialEndPoint { get; }
	public LineHandle ResizeHandle { get; }
	public Point InitialMousePosition { get; }

	public TwoPointObjectSizingBehavior(Point initialStartPoint, Point initialEndPoint, LineHandle resizeHandle, Point initialMousePosition)
	{
		InitialStartPoint = initialStartPoint;
		InitialEndPoint = initialEndPoint;
		ResizeHandle = resizeHandle;
		InitialMousePosition = initialMousePosition;
	}

	public (Point start, Point end) ProcessMouseMove(Point newMousePosition, bool snapToAxis)
	{
		var offset = newMousePosition - InitialMousePosition;

		Point moving, anchor;
		if (ResizeHandle == LineHandle.Start)
		{
			moving = InitialStartPoint + offset;
			anchor = InitialEndPoint;
		}
		else
		{
			moving = InitialEndPoint + offset;
			anchor = InitialStartPoint;
		}
		
		// Snapping keeps the larger axis and copies the anchor's other coordinate. For example,
		// anchor (0,0) and moving point (40,10) become (40,0), and a tie snaps to vertical.
		if (snapToAxis)
		{
			var size = moving - anchor;
			var absX = Math.Abs(size.X);
			var absY = Math.Abs(size.Y);

			if (absX > absY)
			{
				moving.Y = anchor.Y;
			}
			else
			{
				moving.X = anchor.X;
			}
		}
		
		return ResizeHandle == LineHandle.Start ? (moving, anchor) : (anchor, moving);
	}
}
