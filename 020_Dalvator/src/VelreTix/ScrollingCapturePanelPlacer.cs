/*
 * Computes screen rectangles for three panels around a capture selection: the action panel, the
 * fragments preview panel and a message panel. CalculatePanelPlacements runs first. It compares
 * the free space between the selection and the bounding rectangle on each side, chooses a
 * RectPlacement for the action and preview panels, and stores those choices along with both
 * rectangles in fields. CalculatePanelRects then reads that stored state. It positions the action
 * panel with PlacePanel, sizes the preview panel from the chosen placement and the action panel's
 * final rectangle, and positions the preview panel as well. Both results are passed through
 * MoveInsideRect with the shrunken bounding rectangle. CalculateMessagePanelRect uses only its
 * arguments.
 */
using System;
using System.Windows;

namespace VelreTix;

/// <summary>
/// Computes where the scrolling-capture box's auxiliary panels (the action panel and the fragments preview
/// panel) sit and their size, given the selection rectangle and the bounding rectangle of the screen(s).
/// <see cref="CalculatePanelPlacements"/> decides — from the bounding-vs-selection
/// geometry — which side/corner each panel goes on, and <see cref="CalculatePanelRects"/>/
/// <see cref="CalculateMessagePanelRect"/> turn that decision plus panel sizes into final screen rectangles.
/// </summary>
internal sealed class ScrollingCapturePanelPlacer
{
    // Max width of the fragments preview panel.
    private const double PreviewPanelMaxWidth = 192;
    /// <summary>
    /// Lower limit applied to the preview panel's computed maximum height in
    /// CalculatePanelPlacements, so the space tests there never assume a preview shorter than 192.
    /// </summary>
    private const double MinAvailableHeightForTopBottomPreviewPanelPlacement = 192;
    // Note: for some reason the panel offset should be 8 pixels.
    private const double PanelIndent = 8;
    // Note: there is a padding (7 pixels) inside the #BoundingBox element.
    private const double BoundingRectIndent = 7;
    // Note: there is a 3 pixel shadow at the right and bottom side of the panel.
    private const double PanelShadowWidth = 3;

    /// <summary>
    /// Percentage of the selection height, minus an indent on each side, that the preview panel may
    /// take by default.
    /// </summary>
    private readonly double previewPanelMaxHeightPercent;

    /// <summary>
    /// Set by CalculatePanelPlacements and read by CalculatePanelRects and
    /// CalculatePreviewPanelSize, so the rectangles come from the same geometry the placements were
    /// chosen for.
    /// </summary>
    private Rect selectionRect;
    private Rect boundingRect;

    /// <summary>
    /// Chosen together by CalculatePanelPlacements; CalculatePanelRects refuses to run while the
    /// action placement is RectPlacement.None.
    /// </summary>
    private RectPlacement actionPanelPlacement;
    private RectPlacement previewPanelPlacement;

    public ScrollingCapturePanelPlacer(double previewPanelMaxHeightPercent)
    {
        this.previewPanelMaxHeightPercent = previewPanelMaxHeightPercent;
    }

    /// <summary>
    /// Calculates the placement of the panels relative to the selection rectangle. The panels are placed on the
    /// outer sides of the selection rectangle; if there is no room outside it, they are placed inside it.
    /// </summary>
    public void CalculatePanelPlacements(Size actionPanelSize, Rect selectionRect, Rect boundingRect)
    {
        // The placement tests work on the panel's inner size; CalculatePanelRects removes the same
        // 6 pixels and adds them back at the end.
        actionPanelSize.Width -= 6; // 3 pixels at left and 3 pixels at right side (see the Panel.Margin in SelectionAction.xaml).
        actionPanelSize.Height -= 6; // 3 pixels at top and 3 pixels at bottom side (see the Panel.Margin in SelectionAction.xaml).

        // Example: a selection 416 high at 25 percent gives round((416 - 16) * 25 / 100) = 100,
        // which the next line raises to 192.
        double previewPanelMaxHeight = Math.Round((selectionRect.Height - 2 * PanelIndent) * previewPanelMaxHeightPercent / 100);
        previewPanelMaxHeight = Math.Max(previewPanelMaxHeight, MinAvailableHeightForTopBottomPreviewPanelPlacement);
        var previewPanelMaxSize = new Size(PreviewPanelMaxWidth, previewPanelMaxHeight);

        // Each side test needs room for the panel plus PanelIndent plus BoundingRectIndent; on the
        // right this means at least 192 + 8 + 7 = 207 free pixels. The right side is tried before
        // the left, then the vertical sides, and finally the inside of the selection.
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
                // With no room above or below, both panels share the right side, and
                // CalculatePanelRects stacks the preview above the action panel.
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
                // Same stacked arrangement as on the right, mirrored to the left side.
                this.actionPanelPlacement = RectPlacement.OuterSideLeftBottom;
                this.previewPanelPlacement = RectPlacement.OuterSideLeftBottom;
            }
        }
        else if (boundingRect.Bottom - selectionRect.Bottom >= previewPanelMaxSize.Height + PanelIndent + BoundingRectIndent ||
                 selectionRect.Top - boundingRect.Top >= previewPanelMaxSize.Height + PanelIndent + BoundingRectIndent)
        {
            // Both panels go on whichever vertical side has more free space, and a tie chooses the
            // bottom.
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
            // No side has room, so both panels are drawn inside the selection's top edge.
            this.previewPanelPlacement = RectPlacement.InnerCornerTopRight;
            this.actionPanelPlacement = RectPlacement.InnerSideTopCenter;
        }

        this.selectionRect = selectionRect;
        this.boundingRect = boundingRect;
    }

    /// <summary>
    /// Calculates the rectangles of the panels. Note: the CalculatePanelPlacements method should be called
    /// before a call of this method.
    /// </summary>
    public void CalculatePanelRects(
        Size actionPanelSize,
        double previewPanelAspectRatio,
        out Rect actionPanelRect,
        out Rect previewPanelRect)
    {
        // Placements must exist first, because PlacePanel throws for an unknown placement.
        if (actionPanelPlacement == RectPlacement.None)
        {
            throw new InvalidOperationException($"Call CalculatePanelPlacements method before calling this method.");
        }

        // Shrink the bounding rectangle to get the rectangle inside which the panels are moved.
        var movingRect = boundingRect;
        // WPF Rect.Inflate with negative values shrinks each side: a bounding rectangle (0, 0,
        // 1920, 1080) becomes (7, 7, 1906, 1066).
        movingRect.Inflate(-BoundingRectIndent, -BoundingRectIndent);

        // The inner size is used here to match CalculatePanelPlacements; the Inflate(3, 3) at the
        // end restores it.
        actionPanelSize.Width -= 6; // 3 pixels at left and 3 pixels at right side (see the Panel.Margin in SelectionAction.xaml).
        actionPanelSize.Height -= 6; // 3 pixels at top and 3 pixels at bottom side (see the Panel.Margin in SelectionAction.xaml).

        // The action panel is positioned first, because the preview panel's size and, in the
        // stacked case, its offset depend on the action panel's final rectangle.
        var actionPanelPosition = PlacePanel(actionPanelSize, actionPanelPlacement, selectionRect);
        actionPanelRect = new Rect(actionPanelPosition, actionPanelSize);
        actionPanelRect = actionPanelRect.MoveInsideRect(movingRect);

        var previewPanelSize = CalculatePreviewPanelSize(actionPanelRect, previewPanelAspectRatio);
        var previewPanelPosition = PlacePanel(previewPanelSize, previewPanelPlacement, selectionRect);
        previewPanelRect = new Rect(previewPanelPosition, previewPanelSize);

        // Stacked case: both panels were placed at the same bottom-aligned side position, so the
        // preview must be lifted clear of the action panel.
        if (actionPanelPlacement == RectPlacement.OuterSideRightBottom &&
            previewPanelPlacement == RectPlacement.OuterSideRightBottom ||
            actionPanelPlacement == RectPlacement.OuterSideLeftBottom &&
            previewPanelPlacement == RectPlacement.OuterSideLeftBottom)
        {
            // The preview was bottom-aligned with the selection; moving it up by (selection bottom
            // - action top) + 8 puts its bottom 8 pixels above the action panel. Example:
            // selection bottom 600 and action top 560 move it up 48.
            previewPanelRect.Offset(0, -(selectionRect.Bottom - actionPanelRect.Top) - PanelIndent);
        }

        previewPanelRect = previewPanelRect.MoveInsideRect(movingRect);

        // Inflate(3, 3) adds 3 pixels on every side, so each rectangle grows by 6 in width and
        // height, giving back the margins subtracted earlier.
        actionPanelRect.Inflate(3, 3);
        previewPanelRect.Inflate(3, 3);
    }

    public void CalculateMessagePanelRect(
        Size messagePanelSize,
        Rect selectionRect,
        Rect boundingRect,
        out Rect messagePanelRect)
    {
        // The panel is centered in the selection: a 200 by 100 panel over a selection at (100,
        // 100) sized 400 by 300 lands at (200, 200).
        double x = selectionRect.X + ((selectionRect.Width - messagePanelSize.Width) / 2);
        double y = selectionRect.Y + ((selectionRect.Height - messagePanelSize.Height) / 2);
        messagePanelRect = new Rect(new Point(x, y), messagePanelSize);
        messagePanelRect = messagePanelRect.MoveInsideRect(boundingRect);
    }

    /// <summary>
    /// The limit starts as the percentage of the selection height, without the 192 floor used in
    /// CalculatePanelPlacements. Each placement then replaces it with the real free height on its
    /// side, and the result is fitted to the aspect ratio within a 192-pixel width.
    /// </summary>
    private Size CalculatePreviewPanelSize(Rect actionPanelRect, double previewPanelAspectRatio)
    {
        double previewPanelMaxWidth = PreviewPanelMaxWidth;
        double previewPanelMaxHeight = Math.Round((selectionRect.Height - 2 * PanelIndent) * previewPanelMaxHeightPercent / 100);

        switch (previewPanelPlacement)
        {
            case RectPlacement.OuterSideRightBottom:

                if (actionPanelPlacement == RectPlacement.OuterSideRightBottom)
                {
                    // Stacked above the action panel, the preview may use only the space between
                    // the bounding top and the action panel, less both indents.
                    previewPanelMaxHeight = actionPanelRect.Top - boundingRect.Top - PanelIndent - BoundingRectIndent;
                }
                else
                {
                    // Beside the selection and not stacked, the preview may use the full height of
                    // the bounding rectangle less its padding; the later MoveInsideRect call
                    // handles the final position.
                    previewPanelMaxHeight = boundingRect.Height - 2 * BoundingRectIndent;
                }
                break;

            case RectPlacement.OuterSideRightTop:
            case RectPlacement.OuterSideRightCenter:
                previewPanelMaxHeight = boundingRect.Height - 2 * BoundingRectIndent;
                break;

            case RectPlacement.OuterSideLeftBottom:

                if (actionPanelPlacement == RectPlacement.OuterSideLeftBottom)
                {
                    previewPanelMaxHeight = actionPanelRect.Top - boundingRect.Top - PanelIndent - BoundingRectIndent;
                }
                else
                {
                    previewPanelMaxHeight = boundingRect.Height - 2 * BoundingRectIndent;
                }
                break;

            case RectPlacement.OuterSideLeftCenter:
            case RectPlacement.OuterSideLeftTop:
                previewPanelMaxHeight = boundingRect.Height - 2 * BoundingRectIndent;
                break;

            case RectPlacement.OuterSideTopLeft:
            case RectPlacement.OuterSideTopCenter:
            case RectPlacement.OuterSideTopRight:
                // Above or below the selection, the limit is the free space on that side, less
                // both indents.
                previewPanelMaxHeight = selectionRect.Top - boundingRect.Top - PanelIndent - BoundingRectIndent;
                break;

            case RectPlacement.OuterSideBottomRight:
            case RectPlacement.OuterSideBottomCenter:
            case RectPlacement.OuterSideBottomLeft:
                previewPanelMaxHeight = boundingRect.Bottom - selectionRect.Bottom - PanelIndent - BoundingRectIndent;
                break;

            // Other placements, such as the inner top-right corner, keep the percentage-based
            // limit.
            default:
                break;
        }

        // The box is shrunk to width = height * ratio. Example with a 300 limit: ratio 0.5 gives
        // 150 < 192, so the size becomes 150 by 300; ratio 1 gives 300 > 192, so the height
        // becomes 192 / 1 = 192 and the size is 192 by 192.
        if (previewPanelMaxWidth > previewPanelMaxHeight * previewPanelAspectRatio)
        {
            previewPanelMaxWidth = previewPanelMaxHeight * previewPanelAspectRatio;
        }
        else if (previewPanelMaxWidth < previewPanelMaxHeight * previewPanelAspectRatio)
        {
            previewPanelMaxHeight = previewPanelMaxWidth /  previewPanelAspectRatio;
        }

        return new Size(previewPanelMaxWidth, previewPanelMaxHeight);
    }

    /// <summary>
    /// Returns the panel's top-left corner for a placement. Outer placements sit PanelIndent away
    /// from the selection edge, side placements align the panel with the named selection edge or
    /// center it along that edge, and inner placements sit PanelIndent inside the selection.
    /// </summary>
    static Point PlacePanel(Size panelSize, RectPlacement panelPlacement, Rect selectionRect)
    {
        switch (panelPlacement)
        {
            // Outer corners are offset by PanelIndent on both axes, diagonal to the selection
            // corner.
            case RectPlacement.OuterCornerTopLeft:
                return new Point(
                        selectionRect.Left - panelSize.Width - PanelIndent,
                        selectionRect.Top - panelSize.Height - PanelIndent);
            case RectPlacement.OuterSideTopLeft:
                return new Point(
                        selectionRect.Left,
                        selectionRect.Top - panelSize.Height - PanelIndent);
            case RectPlacement.OuterSideTopCenter:
                return new Point(
                        selectionRect.Left + ((selectionRect.Width - panelSize.Width) / 2),
                        selectionRect.Top - panelSize.Height - PanelIndent);
            case RectPlacement.OuterSideTopRight:
                return new Point(
                        selectionRect.Right - panelSize.Width,
                        selectionRect.Top - panelSize.Height - PanelIndent);
            case RectPlacement.OuterCornerTopRight:
                return new Point(
                        selectionRect.Right + PanelIndent,
                        selectionRect.Top - panelSize.Height - PanelIndent);
            case RectPlacement.OuterSideRightTop:
                return new Point(
                        selectionRect.Right + PanelIndent,
                        selectionRect.Top);
            case RectPlacement.OuterSideRightCenter:
                return new Point(
                        selectionRect.Right + PanelIndent,
                        selectionRect.Top + ((selectionRect.Height - panelSize.Height) / 2));
            case RectPlacement.OuterSideRightBottom:
                return new Point(
                        selectionRect.Right + PanelIndent,
                        selectionRect.Bottom - panelSize.Height);
            case RectPlacement.OuterCornerBottomRight:
                return new Point(
                        selectionRect.Right + PanelIndent,
                        selectionRect.Bottom + PanelIndent);
            case RectPlacement.OuterSideBottomRight:
                return new Point(
                        selectionRect.Right - panelSize.Width,
                        selectionRect.Bottom + PanelIndent);
            case RectPlacement.OuterSideBottomCenter:
                return new Point(
                        selectionRect.Left + ((selectionRect.Width - panelSize.Width) / 2),
                        selectionRect.Bottom + PanelIndent);
            case RectPlacement.OuterSideBottomLeft:
                return new Point(
                        selectionRect.Left,
                        selectionRect.Bottom + PanelIndent);
            case RectPlacement.OuterCornerBottomLeft:
                return new Point(
                        selectionRect.Left - panelSize.Width - PanelIndent,
                        selectionRect.Bottom + PanelIndent);
            case RectPlacement.OuterSideLeftBottom:
                return new Point(
                        selectionRect.Left - panelSize.Width - PanelIndent,
                        selectionRect.Bottom - panelSize.Height);
            case RectPlacement.OuterSideLeftCenter:
                return new Point(
                        selectionRect.Left - panelSize.Width - PanelIndent,
                        selectionRect.Top + ((selectionRect.Height - panelSize.Height) / 2));
            case RectPlacement.OuterSideLeftTop:
                return new Point(
                        selectionRect.Left - panelSize.Width - PanelIndent,
                        selectionRect.Top);

            // Inner placements put the panel inside the selection, PanelIndent away from the named
            // edges.
            case RectPlacement.InnerCornerTopLeft:
                return new Point(
                        selectionRect.Left + PanelIndent,
                        selectionRect.Top + PanelIndent);
            case RectPlacement.InnerSideTopCenter:
                return new Point(
                        selectionRect.Left + ((selectionRect.Width - panelSize.Width) / 2),
                        selectionRect.Top + PanelIndent);
            case RectPlacement.InnerCornerTopRight:
                return new Point(
                        selectionRect.Right - panelSize.Width - PanelIndent,
                        selectionRect.Top + PanelIndent);
            case RectPlacement.InnerSideRightCenter:
                return new Point(
                        selectionRect.Right - panelSize.Width - PanelIndent,
                        selectionRect.Top + ((selectionRect.Height - panelSize.Height) / 2));
            case RectPlacement.InnerCornerBottomRight:
                return new Point(
                        selectionRect.Right - panelSize.Width - PanelIndent,
                        selectionRect.Bottom - panelSize.Height - PanelIndent);
            case RectPlacement.InnerSideBottomCenter:
                return new Point(
                        selectionRect.Left + ((selectionRect.Width - panelSize.Width) / 2),
                        selectionRect.Bottom - panelSize.Height - PanelIndent);
            case RectPlacement.InnerCornerBottomLeft:
                return new Point(
                        selectionRect.Left + PanelIndent,
                        selectionRect.Bottom - panelSize.Height - PanelIndent);
            case RectPlacement.InnerSideLeftCenter:
                return new Point(
                        selectionRect.Left + PanelIndent,
                        selectionRect.Top + ((selectionRect.Height - panelSize.Height) / 2));

            // RectPlacement.None and any placement not listed above end up here.
            default:
                throw new InvalidOperationException($"Unknown panel placement {typeof(RectPlacement)}.{panelPlacement}.");
        }
    }
}
