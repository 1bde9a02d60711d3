/*
 * Resizes a rectangle by a dragged handle and keeps each changed side between a minimum and a
 * maximum. The maximum is how far the rectangle can grow before its moving edge reaches the
 * bounding rectangle. The constructor computes that maximum once from the initial rectangle and
 * the handle. Each mouse move then recomputes the result from the initial rectangle plus the total
 * mouse offset. The edges opposite the handle stay fixed, and the position is derived from the
 * clamped size, so the rectangle does not flip.
 */
using System;
using System.Windows;

using Common;


namespace Dalvator;

public class RectangleResizingBehavior
{
	private readonly Rect initialResizingRectangle;
	private readonly RectHandle resizeHandle;
	private readonly Point initialMousePosition;
	private readonly Size minSize;

	private readonly Size maxSize;

	public RectangleResizingBehavior(Rect initialResizingRectangle, Rect boundingRectangle, RectHandle resizeHandle,
		Point initialMousePosition, Size minSize)
	{
		this.initialResizingRectangle = initialResizingRectangle;
		this.resizeHandle = resizeHandle;
		this.initialMousePosition = initialMousePosition;
		this.minSize = minSize;
		// For edge handles, the maximum on the unused axis stays 0. That axis is copied from the
		// initial rectangle and never clamped.
		maxSize = CalculateMaxSize(initialResizingRectangle, boundingRectangle, resizeHandle);
	}

	public Rect ProcessMouseMove(Point newMousePosition, bool enforceSquare)
	{
		var offset = newMousePosition - initialMousePosition;

		double newX, newY, newWidth, newHeight;

		switch (resizeHandle)
		{
			case RectHandle.Left:
				// Dragging the left edge to the right shrinks the width, and X is derived from the
				// fixed right edge. For example, X 100, width 200 and offset.X 50 give width 150
				// and X 150. An offset.X of -500 with the bounding left edge at 0 clamps the width
				// to 300 and gives X 0.
				newWidth = MathEx.Clamp(initialResizingRectangle.Width - offset.X, minSize.Width, maxSize.Width);
				newHeight = initialResizingRectangle.Height;
				newX = initialResizingRectangle.Right - newWidth;
				newY = initialResizingRectangle.Y;
				break;
			case RectHandle.Right:
				newWidth = MathEx.Clamp(initialResizingRectangle.Width + offset.X, minSize.Width, maxSize.Width);
				newHeight = initialResizingRectangle.Height;
				newX = initialResizingRectangle.X;
				newY = initialResizingRectangle.Y;
				break;
			case RectHandle.Top:
				newWidth = initialResizingRectangle.Width;
				newHeight = MathEx.Clamp(initialResizingRectangle.Height - offset.Y, minSize.Height, maxSize.Height);
				newX = initialResizingRectangle.X;
				newY = initialResizingRectangle.Bottom - newHeight;
				break;
			case RectHandle.Bottom:
				newWidth = initialResizingRectangle.Width;
				newHeight = MathEx.Clamp(initialResizingRectangle.Height + offset.Y, minSize.Height, maxSize.Height);
				newX = initialResizingRectangle.X;
				newY = initialResizingRectangle.Y;
				break;
			case RectHandle.TopLeft:
				// Each axis is clamped first, and squaring then shrinks the larger side to the
				// smaller. Neither side grows, so the square stays within both maxima.
				newWidth = MathEx.Clamp(initialResizingRectangle.Width - offset.X, minSize.Width, maxSize.Width);
				newHeight = MathEx.Clamp(initialResizingRectangle.Height - offset.Y, minSize.Height, maxSize.Height);
				if (enforceSquare)
				{
					EnforceSquare(ref newWidth, ref newHeight);
				}
				// The position is derived after squaring, so the bottom-right corner stays where
				// it was.
				newX = initialResizingRectangle.Right - newWidth;
				newY = initialResizingRectangle.Bottom - newHeight;
				break;
			case RectHandle.TopRight:
				newWidth = MathEx.Clamp(initialResizingRectangle.Width + offset.X, minSize.Width, maxSize.Width);
				newHeight = MathEx.Clamp(initialResizingRectangle.Height - offset.Y, minSize.Height, maxSize.Height);
				if (enforceSquare)
				{
					EnforceSquare(ref newWidth, ref newHeight);
				}
				newX = initialResizingRectangle.X;
				newY = initialResizingRectangle.Bottom - newHeight;
				break;
			case RectHandle.BottomLeft:
				newWidth = MathEx.Clamp(initialResizingRectangle.Width - offset.X, minSize.Width, maxSize.Width);
				newHeight = MathEx.Clamp(initialResizingRectangle.Height + offset.Y, minSize.Height, maxSize.Height);
				if (enforceSquare)
				{
					EnforceSquare(ref newWidth, ref newHeight);
				}
				newX = initialResizingRectangle.Right - newWidth;
				newY = initialResizingRectangle.Y;
				break;
			case RectHandle.BottomRight:
				newWidth = MathEx.Clamp(initialResizingRectangle.Width + offset.X, minSize.Width, maxSize.Width);
				newHeight = MathEx.Clamp(initialResizingRectangle.Height + offset.Y, minSize.Height, maxSize.Height);
				if (enforceSquare)
				{
					EnforceSquare(ref newWidth, ref newHeight);
				}
				newX = initialResizingRectangle.X;
				newY = initialResizingRectangle.Y;
				break;
			default:
				throw new InvalidOperationException($"Unknown resize handle: {resizeHandle}.");
		}

		return new Rect(newX, newY, newWidth, newHeight);
	}

	/// <summary>
	/// Each maximum is the distance from the fixed edge to the bounding edge the handle moves
	/// toward. For example, the Right handle with an initial left of 100 and a bounding right of
	/// 500 allows a width up to 400.
	/// </summary>
	private static Size CalculateMaxSize(Rect initialResizingRectangle, Rect boundingRectangle, RectHandle resizeHandle)
	{
		double maxWidth = 0;
		double maxHeight = 0;

		switch (resizeHandle)
		{
			case RectHandle.Left:
				maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
				break;
			case RectHandle.Right:
				maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
				break;
			case RectHandle.Top:
				maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
				break;
			case RectHandle.Bottom:
				maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
				break;
			case RectHandle.TopLeft:
				maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
				maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
				break;
			case RectHandle.TopRight:
				maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
				maxHeight = initialResizingRectangle.Bottom - boundingRectangle.Top;
				break;
			case RectHandle.BottomLeft:
				maxWidth = initialResizingRectangle.Right - boundingRectangle.Left;
				maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
				break;
			case RectHandle.BottomRight:
				maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
				maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;
				break;
			default:
				throw new InvalidOperationException($"Unknown resize handle: {resizeHandle}.");
		}

		return new Size(maxWidth, maxHeight);
	}

	/// <summary>
	/// For example, 120 by 80 becomes 80 by 80, and equal sides are left unchanged.
	/// </summary>
	private static void EnforceSquare(ref double width, ref double height)
	{
		if (width < height)
		{
			height = width;
		}
		else
		{
			width = height;
		}
	}
}
