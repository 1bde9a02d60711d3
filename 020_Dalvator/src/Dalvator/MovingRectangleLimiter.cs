/*
 * Keeps a moving rectangle inside a bounding rectangle and remembers, per axis, how far it was
 * pushed back. That stored correction is paid back when the movement reverses. Limit runs the same
 * one-axis routine for X and then Y, stores the updated corrections in state, and records the
 * corrected location as the reference for the next call's delta.
 */
using System;
using System.Drawing;

namespace Dalvator;

public class MovingRectangleLimiter
{
	private Point previousMovingRectangleLocation;
	private readonly Rectangle boundingRectangle;
	/// <summary>
	/// X is location correction on the horizontal axis, Y is location correction on the vertical axis
	/// </summary>
	private Point state;

	public MovingRectangleLimiter(Point initialMovingRectangleLocation, Rectangle boundingRectangle)
	{
		this.previousMovingRectangleLocation = initialMovingRectangleLocation;
		this.boundingRectangle = boundingRectangle;
	}
	
	public Rectangle Limit(Rectangle movingRectangle)
	{
		var newCorrectionX = state.X;
		var newCorrectionY = state.Y;

		movingRectangle.X = MoveInsideRectangleXY(movingRectangle.X,
			movingRectangle.Right,
			boundingRectangle.X,
			boundingRectangle.Right,
			previousMovingRectangleLocation.X,
			ref newCorrectionX);
		
		movingRectangle.Y = MoveInsideRectangleXY(movingRectangle.Y,
			movingRectangle.Bottom,
			boundingRectangle.Y,
			boundingRectangle.Bottom,
			previousMovingRectangleLocation.Y,
			ref newCorrectionY);

		state.X = newCorrectionX;
		state.Y = newCorrectionY;
		
		previousMovingRectangleLocation = movingRectangle.Location;
		
		return movingRectangle;
	}

	private static int MoveInsideRectangleXY(
		int movingRectangleXY,
		int movingRectangleRightBottom,
		int boundingRectangleXY,
		int boundingRectangleRightBottom,
		int previousMovingRectangleXY,
		ref int state)
	{
		var deltaXY = movingRectangleXY - previousMovingRectangleXY;

		// On a reversal, up to the whole correction is applied against the delta. For example,
		// state 30 and deltaXY -10 give temp 10, so 10 is added to the position and state falls to
		// 20.
		if ((state < 0 && deltaXY > 0) || (state > 0 && deltaXY < 0))
		{
			var temp = Math.Sign(state) * Math.Min(Math.Abs(state), Math.Abs(deltaXY));
			movingRectangleXY += temp;
			movingRectangleRightBottom += temp;
			state -= temp;
		}
		// A shortfall at the near edge is added to the position and subtracted from state; for
		// example, X -5 against an edge at 0 gives temp 5, X 0 and state -5.
		if (movingRectangleXY < boundingRectangleXY)
		{
			var temp = boundingRectangleXY - movingRectangleXY;
			movingRectangleXY += temp;
			movingRectangleRightBottom += temp;
			state -= temp;
		}

		// An overflow at the far edge gives a negative temp. For example, X 110 and right 120
		// against an edge at 100 give temp -20, X 90 and state +20.
		if (movingRectangleRightBottom > boundingRectangleRightBottom)
		{
			var temp = boundingRectangleRightBottom - movingRectangleRightBottom;
			// no need in movingRectangleRightBottom beyond this point
			movingRectangleXY += temp;
			state -= temp;
		}

		return movingRectangleXY;
	}
}
