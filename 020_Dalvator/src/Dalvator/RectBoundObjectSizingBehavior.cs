/*
 * Computes a resized rectangle from the dragged handle and the total mouse displacement, with no
 * minimum, maximum or bounds. Edge handles shift one side. Corner handles keep the opposite corner
 * as an anchor and move the dragged corner, optionally forcing a square. Because Rect built from
 * two points normalises them, dragging past the anchor flips the rectangle instead of giving a
 * negative size.
 */
using System;
using System.Windows;

namespace Dalvator;

public class RectBoundObjectSizingBehavior
{
	public Rect InitialRect { get; }
	public RectHandle ResizeHandle { get; }
	public Point InitialMousePosition { get; }

	public RectBoundObjectSizingBehavior(Rect initialRect, RectHandle resizeHandle, Point initialMousePosition)
	{
		InitialRect = initialRect;
		ResizeHandle = resizeHandle;
		InitialMousePosition = initialMousePosition;
	}

	public Rect ProcessMouseMove(Point newMousePosition, bool enforceSquare)
	{
		var offset = newMousePosition - InitialMousePosition;

		return ResizeHandle switch
		{
			RectHandle.Left => new Rect(InitialRect.TopLeft + new Vector(offset.X, 0), InitialRect.BottomRight),
			RectHandle.Right => new Rect(InitialRect.TopLeft, InitialRect.BottomRight + new Vector(offset.X, 0)),
			RectHandle.Top => new Rect(InitialRect.TopLeft + new Vector(0, offset.Y), InitialRect.BottomRight),
			RectHandle.Bottom => new Rect(InitialRect.TopLeft, InitialRect.BottomRight + new Vector(0, offset.Y)),
			RectHandle.TopLeft => CreateAnchoredRect(InitialRect.BottomRight, InitialRect.TopLeft + offset, enforceSquare),
			RectHandle.TopRight => CreateAnchoredRect(InitialRect.BottomLeft, InitialRect.TopRight + offset, enforceSquare),
			RectHandle.BottomLeft => CreateAnchoredRect(InitialRect.TopRight, InitialRect.BottomLeft + offset, enforceSquare),
			RectHandle.BottomRight => CreateAnchoredRect(InitialRect.TopLeft, InitialRect.BottomRight + offset, enforceSquare),
			_ => throw new InvalidOperationException($"Unknown resize handle: {ResizeHandle}."),
		};
	}
	
	private Rect CreateAnchoredRect(Point anchorPoint, Point dragPoint, bool enforceSquare)
	{
		if (!enforceSquare)
		{
			return new Rect(anchorPoint, dragPoint);
		}
		
		// The square side is the smaller extent, and each axis keeps its own sign. For example,
		// anchor (0,0) and drag point (-30,50) give side 30 and a far corner of (-30,30).
		var rawSize = dragPoint - anchorPoint;

		double squareSide = Math.Min(Math.Abs(rawSize.X), Math.Abs(rawSize.Y));

		double width = Math.Sign(rawSize.X) * squareSide;
		double height = Math.Sign(rawSize.Y) * squareSide;

		return new Rect(anchorPoint, anchorPoint + new Vector(width, height));
	}
}
