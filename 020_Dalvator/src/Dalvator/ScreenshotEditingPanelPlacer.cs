/*
 * Places a drawing panel and a combined column for the action panel and the ai panel around a
 * selection rectangle, keeping both inside a bounding rectangle. CalculatePanelRects builds four
 * starting corner layouts and passes each one to FindAllPlacementResults. That method clamps the
 * panels into the bounds and crosses nine horizontal drawing positions with nine vertical action
 * positions. It keeps only pairs that do not overlap and scores each one. The best candidate is
 * then split into ai panel on top and action panel below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dalvator.Common;
using MoreLinq.Extensions;

namespace Dalvator
{
	internal class ScreenshotEditingPanelPlacer
	{
		/// <summary>
		/// One candidate layout, with its three ranking scores computed once in the constructor
		/// from the final rects and the seed rects.
		/// </summary>
		private class PlacementResult
        {
			public Rect DrawingPanelRect { get;  }
			public Rect ActionPanelRect { get;  }
			public double SelectionRectIntersectionArea { get; }
			public double SelectionRectContactPerimeter { get; }
			public double MovingDistance { get; }

			public PlacementResult(Rect drawingPanelRect, Rect actionPanelRect, Rect originalDrawingPanelRect, Rect originalActionPanelRect, Rect selectionRect)
            {
				DrawingPanelRect = drawingPanelRect;
				ActionPanelRect = actionPanelRect;

				SelectionRectIntersectionArea = CalculateIntersectionArea(drawingPanelRect, selectionRect) + CalculateIntersectionArea(actionPanelRect, selectionRect);
				SelectionRectContactPerimeter = CalculateContactPerimeter(drawingPanelRect, selectionRect) + CalculateContactPerimeter(actionPanelRect, selectionRect);
				MovingDistance = CalculateMovingDistance(drawingPanelRect, originalDrawingPanelRect) + CalculateMovingDistance(actionPanelRect, originalActionPanelRect);
            }

			private static double CalculateIntersectionArea(Rect panelRect, Rect selectionRect)
            {
				// Rect is a struct, so Intersect only changes this local copy; with no overlap it
				// becomes Rect.Empty and the area is 0. Example: a 10x10 panel at (0,0) and a
				// selection at (5,5) give a 5x5 overlap, area 25.
				panelRect.Intersect(selectionRect);
				if (!panelRect.IsEmpty)
					return panelRect.Width * panelRect.Height;
				return 0;
			}

			/// <summary>
			/// Measures how far the panel's span runs alongside the selection on each axis. Moving
			/// the panel to the selection's X leaves only the vertical overlap, whose height is
			/// added; the same is done for Y and width. Example: panel Y 0..50 and selection Y
			/// 20..100 add 30.
			/// </summary>
			private static double CalculateContactPerimeter(Rect panelRect, Rect selectionRect)
            {
				var contactPerimeter = 0d;

				Rect contactRect = panelRect;
				contactRect.X = selectionRect.X;
				contactRect.Intersect(selectionRect);
				if (!contactRect.IsEmpty)
					contactPerimeter += contactRect.Height;

				contactRect = panelRect;
				contactRect.Y = selectionRect.Y;
				contactRect.Intersect(selectionRect);
				if (!contactRect.IsEmpty)
					contactPerimeter += contactRect.Width;

				return contactPerimeter;
			}

			private static double CalculateMovingDistance(Rect panelRect, Rect originalPanelRect)
            {
				// Manhattan distance between top-left corners.
				return Math.Abs(panelRect.X - originalPanelRect.X) + Math.Abs(panelRect.Y - originalPanelRect.Y);
            }
		}

		/// <summary>
		/// Gap kept between the selection and the panels, and between the ai panel and the action
		/// panel.
		/// </summary>
		private const double PanelIndent = 5;
		private static readonly DoubleComparer Comparer = new DoubleComparer(0.001); 

		public void CalculatePanelRects(Size drawingPanelSize, Size actionPanelSize, Size aiPanelSize, Rect selectionRect, Rect boundingRect, out Rect drawingPanelRect,
			out Rect actionPanelRect, out Rect aiPanelRect)
		{
			// Grows the selection by the gap so panels placed against its edges sit 5 away from
			// the real selection, then clips it to the bounds.
			selectionRect.Inflate(PanelIndent, PanelIndent);
			selectionRect.Intersect(boundingRect);

			drawingPanelRect = new Rect(boundingRect.Location, drawingPanelSize);
			// Height covers action panel, gap and ai panel, so the whole column is placed as one
			// rect and split at the end.
			actionPanelRect = new Rect(boundingRect.Location, new Size(actionPanelSize.Width, actionPanelSize.Height + PanelIndent + aiPanelSize.Height));

			var placementResults = new List<PlacementResult>();

			// Seed 1: drawing panel below the selection, right-aligned; column to the right,
			// bottom-aligned.
			drawingPanelRect.X = selectionRect.Right - drawingPanelRect.Width;
			drawingPanelRect.Y = selectionRect.Bottom;
			actionPanelRect.X = selectionRect.Right;
			actionPanelRect.Y = selectionRect.Bottom - actionPanelRect.Height;
			placementResults.AddRange(FindAllPlacementResults(drawingPanelRect, actionPanelRect, selectionRect, boundingRect));

			// Seed 2: mirror of seed 1 to the left.
			drawingPanelRect.X = selectionRect.Left;
			drawingPanelRect.Y = selectionRect.Bottom;
			actionPanelRect.X = selectionRect.Left - actionPanelRect.Width;
			actionPanelRect.Y = selectionRect.Bottom - actionPanelRect.Height;
			placementResults.AddRange(FindAllPlacementResults(drawingPanelRect, actionPanelRect, selectionRect, boundingRect));

			// Seed 3: drawing panel above, column to the right, top-aligned.
			drawingPanelRect.X = selectionRect.Right - drawingPanelRect.Width;
			drawingPanelRect.Y = selectionRect.Top - drawingPanelRect.Height;
			actionPanelRect.X = selectionRect.Right;
			actionPanelRect.Y = selectionRect.Top;
			placementResults.AddRange(FindAllPlacementResults(drawingPanelRect, actionPanelRect, selectionRect, boundingRect));

			// Seed 4: mirror of seed 3 to the left.
			drawingPanelRect.X = selectionRect.Left;
			drawingPanelRect.Y = selectionRect.Top - drawingPanelRect.Height;
			actionPanelRect.X = selectionRect.Left - actionPanelRect.Width;
			actionPanelRect.Y = selectionRect.Top;
			placementResults.AddRange(FindAllPlacementResults(drawingPanelRect, actionPanelRect, selectionRect, boundingRect));

			// Ranks by least overlap with the selection, then most contact, then least movement,
			// comparing with the shared comparer. Minima and Maxima keep every tie, and First
			// picks among the remaining ties. It throws if no candidate survived.
			var bestPlacementResults = placementResults
				.Minima(x => x.SelectionRectIntersectionArea, Comparer)
				.Maxima(x => x.SelectionRectContactPerimeter, Comparer)
				.Minima(x => x.MovingDistance, Comparer).First();
			drawingPanelRect = bestPlacementResults.DrawingPanelRect;
			// The column's top holds the ai panel; the action panel starts below it, after the ai
			// height plus the gap.
			actionPanelRect = new Rect(bestPlacementResults.ActionPanelRect.X, bestPlacementResults.ActionPanelRect.Y + aiPanelSize.Height + PanelIndent, bestPlacementResults.ActionPanelRect.Width, actionPanelSize.Height);
			aiPanelRect = new Rect(bestPlacementResults.ActionPanelRect.X, bestPlacementResults.ActionPanelRect.Y, bestPlacementResults.ActionPanelRect.Width, aiPanelSize.Height);
		}

		private IEnumerable<PlacementResult> FindAllPlacementResults(Rect drawingPanelRect, Rect actionPanelRect, Rect selectionRect, Rect boundingRect)
        {
			// Seeds are kept before clamping, so MovingDistance also counts the shift caused by
			// clamping.
			var originalDrawingPanelRect = drawingPanelRect;
			var originalActionPanelRect = actionPanelRect;
			drawingPanelRect = drawingPanelRect.MoveInsideRect(boundingRect);
			actionPanelRect = actionPanelRect.MoveInsideRect(boundingRect);

			foreach (var foundDrawingPanelRect in FindAllDrawingPanelPositions(drawingPanelRect, actionPanelRect, selectionRect))
				foreach (var foundActionPanelRect in FindAllActionPanelPositions(foundDrawingPanelRect, actionPanelRect, selectionRect))
                {
					// The new X or Y can leave the bounds, so each candidate is clamped again
					// before the overlap test.
					var drawingMovedRect = foundDrawingPanelRect.MoveInsideRect(boundingRect);
					var actionMovedRect = foundActionPanelRect.MoveInsideRect(boundingRect);
					// Pairs where the two panels overlap are dropped.
					if (!drawingMovedRect.HasNonZeroIntersectionWith(actionMovedRect))
						yield return new PlacementResult(drawingMovedRect, actionMovedRect, originalDrawingPanelRect, originalActionPanelRect, selectionRect);
                }
		}

		/// <summary>
		/// Yields the clamped input, then eight X positions with Y unchanged. These align an edge
		/// of the drawing panel with, or place it just beyond, a side of the selection or of the
		/// action column.
		/// </summary>
		private IEnumerable<Rect> FindAllDrawingPanelPositions(Rect drawingPanelRect, Rect actionPanelRect, Rect selectionRect)
        {
			yield return drawingPanelRect;

			drawingPanelRect.X = selectionRect.Left - drawingPanelRect.Width;
			yield return drawingPanelRect;

			drawingPanelRect.X = selectionRect.Left;
			yield return drawingPanelRect;

			drawingPanelRect.X = selectionRect.Right - drawingPanelRect.Width;
			yield return drawingPanelRect;

			drawingPanelRect.X = selectionRect.Right;
			yield return drawingPanelRect;

			drawingPanelRect.X = actionPanelRect.Left - drawingPanelRect.Width;
			yield return drawingPanelRect;

			drawingPanelRect.X = actionPanelRect.Left;
			yield return drawingPanelRect;

			drawingPanelRect.X = actionPanelRect.Right - drawingPanelRect.Width;
			yield return drawingPanelRect;

			drawingPanelRect.X = actionPanelRect.Right;
			yield return drawingPanelRect;
		}

		/// <summary>
		/// Yields the input, then eight Y positions with X unchanged. These align the column with
		/// the selection's and the current drawing panel's top and bottom edges, or place it just
		/// beyond them.
		/// </summary>
		private IEnumerable<Rect> FindAllActionPanelPositions(Rect drawingPanelRect, Rect actionPanelRect, Rect selectionRect)
        {
			yield return actionPanelRect;

			actionPanelRect.Y = selectionRect.Top - actionPanelRect.Height;
			yield return actionPanelRect;

			actionPanelRect.Y = selectionRect.Top;
			yield return actionPanelRect;

			actionPanelRect.Y = selectionRect.Bottom - actionPanelRect.Height;
			yield return actionPanelRect;

			actionPanelRect.Y = selectionRect.Bottom;
			yield return actionPanelRect;

			// Uses the drawing rect found by the outer loop, so these four positions change with
			// each drawing candidate.
			actionPanelRect.Y = drawingPanelRect.Top - actionPanelRect.Height;
			yield return actionPanelRect;

			actionPanelRect.Y = drawingPanelRect.Top;
			yield return actionPanelRect;

			actionPanelRect.Y = drawingPanelRect.Bottom - actionPanelRect.Height;
			yield return actionPanelRect;

			actionPanelRect.Y = drawingPanelRect.Bottom;
			yield return actionPanelRect;
		}
	}
}
