/*
 * Grows or shrinks a rectangle by successive vectors while its top-left corner stays put. The
 * accumulated width and height are clamped between the minimum and the distance to the bounding
 * rectangle's right and bottom edges.
 */
using System.Windows;

using Common;

namespace Dalvator;
public sealed class RectangleVectorResizingBehavior
{
	private Rect resizingRectangle;
	private readonly Size minSize;
	
	private readonly Size maxSize;

	public RectangleVectorResizingBehavior(Rect initialResizingRectangle, Rect boundingRectangle, Size minSize)
	{
		this.resizingRectangle = initialResizingRectangle;
		this.minSize = minSize;
		maxSize = CalculateMaxSize(initialResizingRectangle, boundingRectangle);
	}

	public Rect Resize(Vector vector)
	{
		// Each step adds to the already clamped size, so overshoot is not remembered; at a maximum
		// width of 400, +50 and then -50 give 350.
		resizingRectangle.Width = MathEx.Clamp(resizingRectangle.Width + vector.X, minSize.Width, maxSize.Width);
		resizingRectangle.Height = MathEx.Clamp(resizingRectangle.Height + vector.Y, minSize.Height, maxSize.Height);
		return resizingRectangle;
	}

	private static Size CalculateMaxSize(Rect initialResizingRectangle, Rect boundingRectangle)
	{
		var maxWidth = boundingRectangle.Right - initialResizingRectangle.Left;
		var maxHeight = boundingRectangle.Bottom - initialResizingRectangle.Top;

		return new Size(maxWidth, maxHeight);
	}
}
