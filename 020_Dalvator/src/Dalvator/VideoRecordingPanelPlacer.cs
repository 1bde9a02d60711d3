/*
 * Places a recording control panel, a drawing panel and up to two message windows around a
 * selected rectangle, keeping them within a bounding rectangle. CalculatePanelRects builds an
 * ordered list of candidate slots for each panel at the panels' maximum sizes minus the shadow.
 * When both panels are shown, SelectSlots pairs the candidates so the two rects don't overlap,
 * shifting the control panel sideways where it can. The chosen slots then become final rects at
 * the panels' current sizes, with the shadow added back. CalculateMessageWindowRects takes a panel
 * rect and stacks the message windows along the selection edge nearest that panel. The class holds
 * no state, only constants.
 */
namespace Dalvator;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

internal sealed class VideoRecordingPanelPlacer
{
    /// <summary>
    /// Gap kept between the selection edge and a panel or window, and between stacked windows.
    /// </summary>
    private const double PanelIndent = 8;
    /// <summary>
    /// Margin by which the bounding rect is shrunk for slot fitting; side-space checks add it to
    /// PanelIndent, so a 40-high panel needs 40 + 8 + 7 = 55 below the selection to get a bottom
    /// slot.
    /// </summary>
    private const double BoundingRectIndent = 7;
    public const double BoundingRectIndentWithShadow = 4;

    public void CalculatePanelRects(
        Size maxControlPanelSize, // with shadow
        Size? controlPanelSize, // with shadow
        Size collapsedDrawingPanelSize, // with shadow; the height is the collapsed height
        Size maxDrawingPanelSize, // with shadow
        Size? drawingPanelSize, // with shadow
        Rect selectionRect,
        Rect boundingRect,
        out Rect? controlPanelRect, // with shadow
        out double? controlPanelHorizontalAnchorFactor,
        out Rect? drawingPanelRect) // with shadow
    {
        // A panel whose current size is null gets no slot list, so its outputs stay null.
        controlPanelRect = null;
        controlPanelHorizontalAnchorFactor = null;
        drawingPanelRect = null;
        var boundingRectDeflated = boundingRect;
        // Inflate with negative values shrinks every side by 7, so slots stay 7 inside the
        // bounding edge.
        boundingRectDeflated.Inflate(-BoundingRectIndent, -BoundingRectIndent);
        // Slots are sized by the maximum panel size without shadow, so the chosen spot can hold
        // the panel fully grown; the current size only positions the panel within the slot.
        var controlPanelSlots = controlPanelSize.HasValue ? GetControlPanelSlots(RemoveShadow(maxControlPanelSize), selectionRect, boundingRect, boundingRectDeflated) : null;
        var drawingPanelSlots = drawingPanelSize.HasValue ? GetDrawingPanelSlots(RemoveShadow(collapsedDrawingPanelSize), RemoveShadow(maxDrawingPanelSize), selectionRect, boundingRect, boundingRectDeflated) : null;
        // Each slot list ends with an entry added without conditions, so First never throws; these
        // picks stand when only one panel is shown.
        var controlPanelSlot = controlPanelSlots?.First();
        var drawingPanelSlot = drawingPanelSlots?.First();
        if (controlPanelSlots is not null && drawingPanelSlots is not null)
        {
            (controlPanelSlot, drawingPanelSlot) = SelectSlots(controlPanelSlots, drawingPanelSlots, selectionRect, boundingRectDeflated);
        }
        if (controlPanelSlot is { } controlPanelSlotValue)
        {
            var controlPanelSizeValue = RemoveShadow(controlPanelSize!.Value);
            // The control rect starts centred horizontally on the selection at the slot's top and
            // is then passed through MoveInsideRect against the slot rect, which can be wider than
            // the current panel.
            var controlPanelRectAtSlot = new Rect(new Point(selectionRect.X + (selectionRect.Width - controlPanelSizeValue.Width) / 2, controlPanelSlotValue.Rect.Y), controlPanelSizeValue);
            var fittedRect = controlPanelRectAtSlot.MoveInsideRect(controlPanelSlotValue.Rect);
            var slack = controlPanelSlotValue.Rect.Width - fittedRect.Width;
            // The factor gives the panel's left offset as a fraction of the free width, e.g. slot
            // width 300 and fitted width 200 give slack 100, and a left edge 25 past the slot's
            // left gives 0.25; with no slack it is 0.5.
            controlPanelHorizontalAnchorFactor = slack > 0 ? (fittedRect.Left - controlPanelSlotValue.Rect.Left) / slack : 0.5;
            // Adds back the 3-pixel shadow per side that RemoveShadow took off.
            fittedRect.Inflate(3, 3);
            controlPanelRect = fittedRect;
        }
        if (drawingPanelSlot is { } drawingPanelSlotValue)
        {
            var drawingPanelSizeValue = RemoveShadow(drawingPanelSize!.Value);
            // This value is the rect's top: the panel grows upward from the collapsed bottom but
            // not above the slot top, e.g. CollapsedBottom 500 and height 120 give 380, but a slot
            // top of 400 gives 400.
            var drawingPanelBottom = Math.Max(drawingPanelSlotValue.Rect.Top, drawingPanelSlotValue.CollapsedBottom - drawingPanelSizeValue.Height);
            var drawingPanelRectValue = new Rect(new Point(drawingPanelSlotValue.Rect.X, drawingPanelBottom), drawingPanelSizeValue);
            drawingPanelRectValue.Inflate(3, 3);
            drawingPanelRect = drawingPanelRectValue;
        }
    }

    public void CalculateMessageWindowRects(
        Size? lowDiskSpaceWindowSize, // without shadow
        Size? mutedMicrophoneWindowSize, // without shadow
        Rect selectionRect,
        Rect boundingRect,
        Rect? panelRect,
        out Rect? lowDiskSpaceWindowRect,
        out Rect? mutedMicrophoneWindowRect) // without shadow
    {
        // True when the panel's vertical centre is above the selection's. For selection Y 100 and
        // height 400 (centre 300), a panel at top 80 with height 40 (centre 100) gives true; a
        // null panel rect gives false, so windows then go to the bottom.
        var nearTopEdge = panelRect is { Top: var top, Height: var panelHeight } && top + panelHeight / 2 < selectionRect.Y + selectionRect.Height / 2;
        if (lowDiskSpaceWindowSize is { } lowDiskSpaceSize)
        {
            lowDiskSpaceWindowRect = Calculate(lowDiskSpaceSize, null);
        }
        else
        {
            lowDiskSpaceWindowRect = null;
        }
        if (mutedMicrophoneWindowSize is { } mutedMicrophoneSize)
        {
            // Passing the low-disk-space rect stacks this window beyond it; when that window is
            // absent it takes the first position.
            mutedMicrophoneWindowRect = Calculate(mutedMicrophoneSize, lowDiskSpaceWindowRect);
        }
        else
        {
            mutedMicrophoneWindowRect = null;
        }
        Rect Calculate(Size windowSize, Rect? occupiedRect)
        {
            var x = selectionRect.X + (selectionRect.Width - windowSize.Width) / 2;
            double y;
            if (nearTopEdge)
            {
                // Near the top, windows stack downward, e.g. selection top 100 and 50-high windows
                // give y 108, then 158 + 8 = 166 for the second.
                y = occupiedRect is null ? selectionRect.Top + PanelIndent : occupiedRect.Value.Bottom + PanelIndent;
            }
            else
            {
                // Otherwise windows stack upward from the selection bottom, each ending 8 above
                // the previous one.
                y = occupiedRect is null ? selectionRect.Bottom - PanelIndent - windowSize.Height : occupiedRect.Value.Top - PanelIndent - windowSize.Height;
            }
            var rect = new Rect(new Point(x, y), windowSize).MoveInsideRect(boundingRect);
            // On a collision with the panel the window keeps its X but moves past the panel, below
            // it when near the top and above it otherwise.
            if (panelRect is { } panelValue && rect.IntersectsWith(panelValue))
            {
                var fallbackY = nearTopEdge ? panelValue.Bottom + PanelIndent : panelValue.Top - PanelIndent - windowSize.Height;
                rect = new Rect(new Point(rect.X, fallbackY), windowSize).MoveInsideRect(boundingRect);
            }
            return rect;
        }
    }

    /// <summary>
    /// Subtracts 6 from each dimension, 3 per side, matching the Inflate(3, 3) applied to the final
    /// rects.
    /// </summary>
    private static Size RemoveShadow(Size panelSize) => new(panelSize.Width - 6, panelSize.Height - 6);

    /// <summary>
    /// Candidate order is preference order: outside below, above, right, left, then inside the
    /// selection's bottom edge.
    /// </summary>
    private static List<ControlPanelSlot> GetControlPanelSlots(Size maxPanelSize, Rect selectionRect, Rect boundingRect, Rect boundingRectDeflated)
    {
        var slots = new List<ControlPanelSlot>();
        // Outer top, outer bottom and inner slots are centred on the selection; side slots align
        // their bottom with the selection's bottom.
        var centeredX = selectionRect.X + (selectionRect.Width - maxPanelSize.Width) / 2;
        var horizontalSideSpace = maxPanelSize.Width + PanelIndent + BoundingRectIndent;
        var verticalSideSpace = maxPanelSize.Height + PanelIndent + BoundingRectIndent;
        if (boundingRect.Bottom - selectionRect.Bottom >= verticalSideSpace)
        {
            Add(RectPlacement.OuterSideBottomCenter, centeredX, selectionRect.Bottom + PanelIndent);
        }
        if (selectionRect.Top - boundingRect.Top >= verticalSideSpace)
        {
            Add(RectPlacement.OuterSideTopCenter, centeredX, selectionRect.Top - PanelIndent - maxPanelSize.Height);
        }
        if (boundingRect.Right - selectionRect.Right >= horizontalSideSpace)
        {
            Add(RectPlacement.OuterSideRightBottom, selectionRect.Right + PanelIndent, selectionRect.Bottom - maxPanelSize.Height);
        }
        if (selectionRect.Left - boundingRect.Left >= horizontalSideSpace)
        {
            Add(RectPlacement.OuterSideLeftBottom, selectionRect.Left - PanelIndent - maxPanelSize.Width, selectionRect.Bottom - maxPanelSize.Height);
        }
        // The inner slot is marked fallback when the selection cannot hold the panel with an 8
        // margin on both sides.
        var innerFallback = selectionRect.Width < maxPanelSize.Width + 2 * PanelIndent || selectionRect.Height < maxPanelSize.Height + 2 * PanelIndent;
        // Added without conditions, so the list is never empty and Last in SelectSlots returns
        // this slot.
        Add(RectPlacement.InnerSideBottomCenter, centeredX, selectionRect.Bottom - PanelIndent - maxPanelSize.Height, fallback: innerFallback);
        return slots;

        void Add(RectPlacement placement, double x, double y, bool fallback = false)
        {
            // Each candidate is passed through MoveInsideRect against the deflated bounds before
            // being stored.
            var rect = new Rect(new Point(x, y), maxPanelSize).MoveInsideRect(boundingRectDeflated);
            slots.Add(new ControlPanelSlot { Placement = placement, Rect = rect, Fallback = fallback });
        }
    }

    private static List<DrawingPanelSlot> GetDrawingPanelSlots(Size collapsedPanelSize, Size maxPanelSize, Rect selectionRect, Rect boundingRect, Rect boundingRectDeflated)
    {
        var slots = new List<DrawingPanelSlot>();
        // Only the collapsed-size fallback slots use this X, indented 8 inside the selection's
        // left edge.
        var panelX = selectionRect.Left + PanelIndent;
        var sideSpace = maxPanelSize.Width + PanelIndent + BoundingRectIndent;
        if (selectionRect.Left - boundingRect.Left >= sideSpace)
        {
            Add(RectPlacement.OuterSideLeftBottom, selectionRect.Left - PanelIndent - maxPanelSize.Width, selectionRect.Bottom);
        }
        if (boundingRect.Right - selectionRect.Right >= sideSpace)
        {
            Add(RectPlacement.OuterSideRightBottom, selectionRect.Right + PanelIndent, selectionRect.Bottom);
        }
        // Corner, top and bottom candidates are tried only when neither outer side has room for
        // the full panel.
        if (slots.Count == 0)
        {
            if (selectionRect.Height >= maxPanelSize.Height + 2 * PanelIndent)
            {
                // The panel's collapsed bottom sits 8 above the selection bottom, so it grows
                // upward inside the selection.
                Add(RectPlacement.InnerCornerBottomLeft, selectionRect.Left + PanelIndent, selectionRect.Bottom - PanelIndent);
            }
            var verticalSideSpace = maxPanelSize.Height + PanelIndent + BoundingRectIndent;
            if (selectionRect.Top - boundingRect.Top >= verticalSideSpace)
            {
                Add(RectPlacement.OuterSideTopLeft, selectionRect.Left, selectionRect.Top - PanelIndent);
            }
            if (boundingRect.Bottom - selectionRect.Bottom >= verticalSideSpace)
            {
                Add(RectPlacement.OuterSideBottomLeft, selectionRect.Left, selectionRect.Bottom + PanelIndent + maxPanelSize.Height);
            }
        }
        // Exactly one fallback, sized by the collapsed height, is always added: below the
        // selection if there is room, else inside if the selection is tall enough, else above.
        var collapsedSideSpace = collapsedPanelSize.Height + PanelIndent + BoundingRectIndent;
        if (boundingRect.Bottom - selectionRect.Bottom >= collapsedSideSpace)
        {
            Add(RectPlacement.OuterSideBottomLeft, panelX, selectionRect.Bottom + PanelIndent + collapsedPanelSize.Height, fallback: true);
        }
        else if (selectionRect.Height >= collapsedPanelSize.Height + 2 * PanelIndent)
        {
            Add(RectPlacement.InnerCornerBottomLeft, panelX, selectionRect.Bottom - PanelIndent, fallback: true);
        }
        else
        {
            Add(RectPlacement.OuterSideTopLeft, panelX, selectionRect.Top - PanelIndent, fallback: true);
        }
        return slots;

        void Add(RectPlacement placement, double x, double collapsedBottom, bool fallback = false)
        {
            // Slots are anchored by collapsed bottom, clamped to the deflated bounds; the rect
            // spans the full maximum height above it, e.g. bottom 900 clamped to 873 with maximum
            // height 300 gives top 573.
            collapsedBottom = Math.Min(collapsedBottom, boundingRectDeflated.Bottom);
            var rect = new Rect(new Point(x, collapsedBottom - maxPanelSize.Height), maxPanelSize).MoveInsideRect(boundingRectDeflated);
            slots.Add(new DrawingPanelSlot { Placement = placement, Rect = rect, CollapsedBottom = collapsedBottom, Fallback = fallback });
        }
    }

    private static (ControlPanelSlot, DrawingPanelSlot) SelectSlots(List<ControlPanelSlot> controlPanelSlots, List<DrawingPanelSlot> drawingPanelSlots, Rect selectionRect, Rect boundingRectDeflated)
    {
        // Every control/drawing pair is tried. The stable OrderBy puts pairs with no fallback
        // first while keeping list order, and the first pair that TryFitControlPanelSlot accepts
        // wins, possibly with a shifted control rect.
        foreach (var (controlPanelSlot, drawingPanelSlot) in controlPanelSlots
            .SelectMany(controlPanelSlot => GetOrderedDrawingPanelSlots(controlPanelSlot).Select(drawingPanelSlot => (controlPanelSlot, drawingPanelSlot)))
            .OrderBy(x => x.controlPanelSlot.Fallback || x.drawingPanelSlot.Fallback))
        {
            if (TryFitControlPanelSlot(controlPanelSlot, drawingPanelSlot, selectionRect, boundingRectDeflated, out var fittedSlot))
            {
                return (fittedSlot, drawingPanelSlot);
            }
        }
        // When no pair fits, the inner control slot and the collapsed-size fallback drawing slot
        // are returned even if they overlap.
        return (controlPanelSlots.Last(), drawingPanelSlots.Last());

        IEnumerable<DrawingPanelSlot> GetOrderedDrawingPanelSlots(ControlPanelSlot controlPanelSlot)
        {
            // For a left-side control slot, right-side drawing slots are tried first, because
            // OrderByDescending on a bool puts true first.
            return controlPanelSlot.Placement == RectPlacement.OuterSideLeftBottom
                ? drawingPanelSlots.OrderByDescending(x => x.Placement == RectPlacement.OuterSideRightBottom)
                : drawingPanelSlots;
        }
    }

    // Resolves a rect overlap between a control panel slot and a drawing panel slot
    // by shifting the control panel horizontally, returns false if no alternative fits
    private static bool TryFitControlPanelSlot(ControlPanelSlot controlPanelSlot, DrawingPanelSlot drawingPanelSlot, Rect selectionRect, Rect boundingRectDeflated, out ControlPanelSlot fittedSlot)
    {
        // ControlPanelSlot is a struct, so changing fittedSlot.Rect below leaves the list entry
        // untouched.
        fittedSlot = controlPanelSlot;
        if (!controlPanelSlot.Rect.HasNonZeroIntersectionWith(drawingPanelSlot.Rect))
        {
            return true;
        }
        var controlPanelWidth = controlPanelSlot.Rect.Width;
        var isLeftBottomDrawingPanel = drawingPanelSlot.Placement == RectPlacement.OuterSideLeftBottom;
        var isDrawingPanelBottom = isLeftBottomDrawingPanel || drawingPanelSlot.Placement == RectPlacement.OuterSideRightBottom;
        double newX;
        switch (controlPanelSlot.Placement)
        {
            case RectPlacement.OuterSideTopCenter:
            case RectPlacement.OuterSideBottomCenter:
                // A centred control panel aligns with the selection's left edge when the drawing
                // panel is outside on the left, and its right edge aligns with the selection's
                // right when the drawing panel is on the right; otherwise it goes 8 right of the
                // drawing panel.
                newX = isDrawingPanelBottom
                    ? isLeftBottomDrawingPanel
                        ? selectionRect.Left
                        : selectionRect.Right - controlPanelWidth
                    : drawingPanelSlot.Rect.Right + PanelIndent;
                break;
            case RectPlacement.OuterSideRightBottom:
                newX = drawingPanelSlot.Rect.Right + PanelIndent;
                break;
            case RectPlacement.OuterSideLeftBottom:
                newX = drawingPanelSlot.Rect.Left - PanelIndent - controlPanelWidth;
                break;
            default:
                // An inner control slot moves only when it is a fallback and the drawing panel is
                // on a side; it then sits 8 inside the selection edge on the drawing panel's side.
                if (controlPanelSlot.Fallback && isDrawingPanelBottom)
                {
                    newX = isLeftBottomDrawingPanel
                        ? selectionRect.Left + PanelIndent
                        : selectionRect.Right - PanelIndent - controlPanelWidth;
                }
                else
                {
                    return false;
                }
                break;
        }
        // The shifted rect must stay horizontally within the deflated bounds; Y is never changed.
        if (newX < boundingRectDeflated.Left || newX + controlPanelWidth > boundingRectDeflated.Right)
        {
            return false;
        }
        fittedSlot.Rect = new Rect(new Point(newX, controlPanelSlot.Rect.Y), controlPanelSlot.Rect.Size);
        // The shift succeeds only if the moved rect no longer overlaps the drawing panel slot.
        return !fittedSlot.Rect.HasNonZeroIntersectionWith(drawingPanelSlot.Rect);
    }

    /// <summary>
    /// Candidate control panel area at maximum size without shadow; pairs with a fallback slot are
    /// tried after all others. Being a mutable struct, it is copied on every assignment.
    /// </summary>
    private struct ControlPanelSlot
    {
        public RectPlacement Placement { get; set; }
        public Rect Rect { get; set; }
        public bool Fallback { get; set; }
    }

    /// <summary>
    /// Candidate drawing panel area at maximum height; the panel's actual top is derived from
    /// CollapsedBottom and its current height.
    /// </summary>
    private struct DrawingPanelSlot
    {
        public RectPlacement Placement { get; set; }
        public Rect Rect { get; set; }
        public double CollapsedBottom { get; set; } // bottom edge of the collapsed panel, used as the resize anchor
        public bool Fallback { get; set; }
    }
}
