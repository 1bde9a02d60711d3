/*
 * Decides where an action panel and a preview panel go around a selection rectangle inside a
 * bounding rectangle, and computes their final rectangles. CalculatePanelPlacements must run
 * first: it picks a RectPlacement for each panel from the free space on each side of the selection
 * and saves both rectangles in fields. CalculatePanelRects then reads those saved placements and
 * rectangles. It sizes the preview panel to its aspect ratio within the room its placement leaves,
 * and passes both panels through MoveInsideRect against the bounding rectangle shrunk by a 7-unit
 * margin. CalculateMessagePanelRect uses none of the saved state.
 */
using System;
using System.Windows;

namespace Dalvator
{
    internal sealed class ScrollingCapturePanelPlacer
    {
        /// <summary>
        /// Widest the preview panel may be; CalculatePreviewPanelSize starts from this width and
        /// can only lower it.
        /// </summary>
        private const double PreviewPanelMaxWidth = 192;
        /// <summary>
        /// Floor for the vertical space assumed for the preview during placement, so even a small
        /// selection needs at least this much room above or below before the preview goes there.
        /// </summary>
        private const double MinAvailableHeightForTopBottomPreviewPanelPlacement = 192;

        /// <summary>
        /// PanelIndent is the gap between a panel and the selection, and BoundingRectIndent is the
        /// margin kept from the bounding edges, so each side test below needs the panel size plus 8
        /// plus 7.
        /// </summary>
        private const double PanelIndent = 8;
        private const double BoundingRectIndent = 7;

        /// <summary>
        /// Divided by 100 where used, so it is a percentage of the selection height less 16.
        /// </summary>
        private readonly double previewPanelMaxHeightPercent;

        /// <summary>
        /// Saved by CalculatePanelPlacements for CalculatePanelRects and CalculatePreviewPanelSize.
        /// </summary>
        private Rect selectionRect, boundingRect;
        /// <summary>
        /// CalculatePanelRects refuses to run while the action placement still equals None.
        /// </summary>
        private RectPlacement actionPanelPlacement, previewPanelPlacement;

        public ScrollingCapturePanelPlacer(double previewPanelMaxHeightPercent)
        {
            this.previewPanelMaxHeightPercent = previewPanelMaxHeightPercent;
        }

        /// <summary>
        /// Tries the right side for the preview, then the left, then above or below the selection,
        /// and finally a corner inside it. Within the side cases the action panel goes below if it
        /// fits, else above, else it shares the preview's spot.
        /// </summary>
        public void CalculatePanelPlacements(Size actionPanelSize, Rect selectionRect, Rect boundingRect)
        {
            // Placement works with the size shrunk by 3 on every side; CalculatePanelRects
            // inflates its results by 3 again.
            actionPanelSize.Width -= 6;
            actionPanelSize.Height -= 6;

            // Example: selection height 416 at 50 percent gives round(400 * 0.5) = 200, kept as
            // is; height 216 gives 100, which is raised to the 192 floor.
            double previewPanelMaxVerticalSpace = Math.Round((selectionRect.Height - 16) * this.previewPanelMaxHeightPercent / 100);
            previewPanelMaxVerticalSpace = Math.Max(previewPanelMaxVerticalSpace, MinAvailableHeightForTopBottomPreviewPanelPlacement);
            Size previewPanelMaxSize = new Size(
                PreviewPanelMaxWidth,
                previewPanelMaxVerticalSpace
            );

            // The right side needs 192 + 8 + 7 = 207 units between the selection's right edge and
            // the bounding edge.
            if (boundingRect.Right - selectionRect.Right >= previewPanelMaxSize.Width + PanelIndent + BoundingRectIndent)
            {
                if (boundingRect.Bottom - selectionRect.Bottom >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideBottomCenter;
                    this.previewPanelPlacement = RectPlacement.OuterSideRightBottom;
                }
                else if (selectionRect.Top - boundingRect.Top >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideTopCenter;
                    this.previewPanelPlacement = RectPlacement.OuterSideRightTop;
                }
                else
                {
                    // No room above or below for the action panel, so both panels share the
                    // right-bottom spot and CalculatePanelRects lifts the preview above the action
                    // panel.
                    this.actionPanelPlacement = RectPlacement.OuterSideRightBottom;
                    this.previewPanelPlacement = RectPlacement.OuterSideRightBottom;
                }
            }
            else if (selectionRect.Left - boundingRect.Left >= previewPanelMaxSize.Width + PanelIndent + BoundingRectIndent)
            {
                if (boundingRect.Bottom - selectionRect.Bottom >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideBottomCenter;
                    this.previewPanelPlacement = RectPlacement.OuterSideLeftBottom;
                }
                else if (selectionRect.Top - boundingRect.Top >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideTopCenter;
                    this.previewPanelPlacement = RectPlacement.OuterSideLeftTop;
                }
                else
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideLeftBottom;
                    this.previewPanelPlacement = RectPlacement.OuterSideLeftBottom;
                }
            }
            else if (boundingRect.Bottom - selectionRect.Bottom >= previewPanelMaxSize.Height + PanelIndent + BoundingRectIndent
                     || selectionRect.Top - boundingRect.Top >= previewPanelMaxSize.Height + PanelIndent + BoundingRectIndent)
            {
                if (boundingRect.Bottom - selectionRect.Bottom >= selectionRect.Top - boundingRect.Top)
                {
                    this.previewPanelPlacement = RectPlacement.OuterSideBottomRight;
                    this.actionPanelPlacement = RectPlacement.OuterSideBottomCenter;
                }
                else
                {
                    this.previewPanelPlacement = RectPlacement.OuterSideTopRight;
                    this.actionPanelPlacement = RectPlacement.OuterSideTopCenter;
                }
            }
            else
            {
                // No outer room for the preview, so it goes inside the selection's top-right
                // corner while the action panel still tries outside first.
                this.previewPanelPlacement = RectPlacement.InnerCornerTopRight;

                if (boundingRect.Bottom - selectionRect.Bottom >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideBottomCenter;
                }
                else if (selectionRect.Top - boundingRect.Top >= actionPanelSize.Height + PanelIndent + BoundingRectIndent)
                {
                    this.actionPanelPlacement = RectPlacement.OuterSideTopCenter;
                }
                else
                {
                    this.actionPanelPlacement = RectPlacement.InnerSideTopCenter;
                }
            }

            // Saved last, so CalculatePanelRects works with the same rectangles the placements
            // were chosen for.
            this.selectionRect = selectionRect;
            this.boundingRect = boundingRect;
        }

        /// <summary>
        /// Takes actionPanelSize again because it is not saved, and shrinks it by 6 here just as
        /// CalculatePanelPlacements did.
        /// </summary>
        public void CalculatePanelRects(Size actionPanelSize, double previewPanelAspectRatio, out Rect actionPanelRect, out Rect previewPanelRect)
        {
            if (this.actionPanelPlacement == RectPlacement.None)
            {
                throw new InvalidOperationException("Call CalculatePanelPlacements method before calling this method.");
            }

            // Both panels are moved into the bounding rectangle less BoundingRectIndent on each
            // side.
            Rect allowedRect = this.boundingRect;
            allowedRect.Inflate(-BoundingRectIndent, -BoundingRectIndent);

            actionPanelSize.Width -= 6;
            actionPanelSize.Height -= 6;

            actionPanelRect = new Rect(this.actionPanelPlacement.PlaceRect(actionPanelSize, this.selectionRect, PanelIndent), actionPanelSize);
            // The action panel is settled first because the preview size, and for shared
            // placements the preview offset, depend on its final Top.
            actionPanelRect = actionPanelRect.MoveInsideRect(allowedRect);

            Size previewPanelSize = CalculatePreviewPanelSize(actionPanelRect, previewPanelAspectRatio);
            previewPanelRect = new Rect(this.previewPanelPlacement.PlaceRect(previewPanelSize, this.selectionRect, PanelIndent), previewPanelSize);

            // Shared right-bottom or left-bottom placement: lift the preview by the distance from
            // the action panel's top to the selection's bottom, plus 8. Example: selection bottom
            // 500 and action top 460 give an offset of -48.
            if ((this.actionPanelPlacement == RectPlacement.OuterSideRightBottom && this.previewPanelPlacement == RectPlacement.OuterSideRightBottom)
                || (this.actionPanelPlacement == RectPlacement.OuterSideLeftBottom && this.previewPanelPlacement == RectPlacement.OuterSideLeftBottom))
            {
                previewPanelRect.Offset(0, -(this.selectionRect.Bottom - actionPanelRect.Top) - PanelIndent);
            }

            previewPanelRect = previewPanelRect.MoveInsideRect(allowedRect);

            // Gives back the 3 units per side taken off the sizes, so returned rectangles are 6
            // larger in each dimension than the ones placed.
            actionPanelRect.Inflate(3, 3);
            previewPanelRect.Inflate(3, 3);
        }

        /// <summary>
        /// Centres the panel on the selection, then applies MoveInsideRect with the unreduced
        /// bounding rectangle. Example: a selection at (100,100) sized 400x300 with a 200x50 panel
        /// gives (200,225).
        /// </summary>
        public void CalculateMessagePanelRect(Size messagePanelSize, Rect selectionRect, Rect boundingRect, out Rect messagePanelRect)
        {
            double x = selectionRect.X + (selectionRect.Width - messagePanelSize.Width) / 2;
            double y = selectionRect.Y + (selectionRect.Height - messagePanelSize.Height) / 2;
            messagePanelRect = new Rect(new Point(x, y), messagePanelSize).MoveInsideRect(boundingRect);
        }

        private Size CalculatePreviewPanelSize(Rect actionPanelRect, double previewPanelAspectRatio)
        {
            // The preview panel is scaled while keeping its aspect ratio.
            // The preview panel height is determined by how much space
            // is available outside of the selection rect, while the panel
            // width is determined by the PreviewPanelMaxWidth which it
            // possibly cannot reach due to limited outer space.
            double maxWidth = PreviewPanelMaxWidth;
            // Default for placements not listed below, such as InnerCornerTopRight: the percentage
            // share of the selection height, without the 192 floor used during placement.
            double maxHeight = Math.Round((this.selectionRect.Height - 16) * this.previewPanelMaxHeightPercent / 100);

            switch (this.previewPanelPlacement)
            {
                // Right-bottom or left-bottom with the action panel elsewhere, and the other left
                // and right placements listed here, may use the full bounding height less both
                // margins.
                case RectPlacement.OuterSideRightBottom or RectPlacement.OuterSideLeftBottom when this.actionPanelPlacement != previewPanelPlacement:
                case RectPlacement.OuterSideRightTop:
                case RectPlacement.OuterSideRightCenter:
                case RectPlacement.OuterSideLeftCenter:
                case RectPlacement.OuterSideLeftTop:
                    maxHeight = boundingRect.Height - 2 * BoundingRectIndent;
                    break;
                // Reached only when the action panel shares this placement, so the preview must
                // fit between the bounding top and the action panel's top, less both gaps.
                case RectPlacement.OuterSideRightBottom or RectPlacement.OuterSideLeftBottom:
                    maxHeight = actionPanelRect.Top - boundingRect.Top - PanelIndent - BoundingRectIndent;
                    break;
                case RectPlacement.OuterSideTopLeft or RectPlacement.OuterSideTopCenter or RectPlacement.OuterSideTopRight:
                    maxHeight = selectionRect.Top - boundingRect.Top - PanelIndent - BoundingRectIndent;
                    break;
                case RectPlacement.OuterSideBottomRight or RectPlacement.OuterSideBottomCenter or RectPlacement.OuterSideBottomLeft:
                    maxHeight = boundingRect.Bottom - selectionRect.Bottom - PanelIndent - BoundingRectIndent;
                    break;
            }

            // Fits the aspect ratio, width over height, inside maxWidth by maxHeight. Example:
            // with maxHeight 300, ratio 2 gives 600 > 192, so height becomes 96; ratio 0.5 gives
            // 150 < 192, so width becomes 150.
            if (maxWidth > maxHeight * previewPanelAspectRatio)
            {
                maxWidth = maxHeight * previewPanelAspectRatio;
            }
            else if (maxWidth < maxHeight * previewPanelAspectRatio)
            {
                maxHeight = maxWidth / previewPanelAspectRatio;
            }

            return new Size(maxWidth, maxHeight);
        }
    }
}
