/*
 * Returns the top-left point at which a rectangle of a given size should sit relative to an anchor
 * rectangle, chosen by a RectPlacement value. Outer placements put the rectangle outside the
 * anchor, separated from it by indent. Inner placements put it inside the anchor, inset by indent.
 * Unknown values throw.
 */
using System;
using System.Windows;

namespace Dalvator
{
    public static class RectPlacementExtensions
    {
        /// <summary>
        /// The indent applies only across the gap between the two rectangles. Side placements align
        /// or center along the anchor edge with no indent on that axis, while corner placements use
        /// it on both axes.
        /// </summary>
        public static Point PlaceRect(this RectPlacement placement, Size rectSize, Rect anchorRect, double indent)
        {
            switch (placement)
            {
                case RectPlacement.OuterCornerTopLeft:
                    // Example: anchor Left 100, Top 100; rect 50 by 30; indent 5. The point is
                    // (45, 65), diagonally beyond the anchor's top-left corner.
                    return new Point(anchorRect.Left - rectSize.Width - indent, anchorRect.Top - rectSize.Height - indent);

                case RectPlacement.OuterSideTopLeft:
                    return new Point(anchorRect.Left, anchorRect.Top - rectSize.Height - indent);

                case RectPlacement.OuterSideTopCenter:
                    // Same numbers with anchor width 200: X = 100 + (200 - 50) / 2 = 175, which
                    // centers the rect over the top edge, and Y = 65.
                    return new Point(anchorRect.Left + (anchorRect.Width - rectSize.Width) / 2, anchorRect.Top - rectSize.Height - indent);

                case RectPlacement.OuterSideTopRight:
                    return new Point(anchorRect.Right - rectSize.Width, anchorRect.Top - rectSize.Height - indent);

                case RectPlacement.OuterCornerTopRight:
                    return new Point(anchorRect.Right + indent, anchorRect.Top - rectSize.Height - indent);

                case RectPlacement.OuterSideRightTop:
                    return new Point(anchorRect.Right + indent, anchorRect.Top);

                case RectPlacement.OuterSideRightCenter:
                    return new Point(anchorRect.Right + indent, anchorRect.Top + (anchorRect.Height - rectSize.Height) / 2);

                case RectPlacement.OuterSideRightBottom:
                    // The rect's bottom lines up with the anchor's bottom, just right of the
                    // anchor.
                    return new Point(anchorRect.Right + indent, anchorRect.Bottom - rectSize.Height);

                case RectPlacement.OuterCornerBottomRight:
                    return new Point(anchorRect.Right + indent, anchorRect.Bottom + indent);

                case RectPlacement.OuterSideBottomRight:
                    return new Point(anchorRect.Right - rectSize.Width, anchorRect.Bottom + indent);

                case RectPlacement.OuterSideBottomCenter:
                    return new Point(anchorRect.Left + (anchorRect.Width - rectSize.Width) / 2, anchorRect.Bottom + indent);

                case RectPlacement.OuterSideBottomLeft:
                    return new Point(anchorRect.Left, anchorRect.Bottom + indent);

                case RectPlacement.OuterCornerBottomLeft:
                    return new Point(anchorRect.Left - rectSize.Width - indent, anchorRect.Bottom + indent);

                case RectPlacement.OuterSideLeftBottom:
                    return new Point(anchorRect.Left - rectSize.Width - indent, anchorRect.Bottom - rectSize.Height);

                case RectPlacement.OuterSideLeftCenter:
                    return new Point(anchorRect.Left - rectSize.Width - indent, anchorRect.Top + (anchorRect.Height - rectSize.Height) / 2);

                case RectPlacement.OuterSideLeftTop:
                    return new Point(anchorRect.Left - rectSize.Width - indent, anchorRect.Top);

                case RectPlacement.InnerCornerTopLeft:
                    // Inner corners are inset by indent from both anchor edges.
                    return new Point(anchorRect.Left + indent, anchorRect.Top + indent);

                case RectPlacement.InnerSideTopCenter:
                    // Inner side-centered placements use indent only from the named edge and
                    // center along the other axis.
                    return new Point(anchorRect.Left + (anchorRect.Width - rectSize.Width) / 2, anchorRect.Top + indent);

                case RectPlacement.InnerCornerTopRight:
                    return new Point(anchorRect.Right - rectSize.Width - indent, anchorRect.Top + indent);

                case RectPlacement.InnerSideRightCenter:
                    return new Point(anchorRect.Right - rectSize.Width - indent, anchorRect.Top + (anchorRect.Height - rectSize.Height) / 2);

                case RectPlacement.InnerCornerBottomRight:
                    return new Point(anchorRect.Right - rectSize.Width - indent, anchorRect.Bottom - rectSize.Height - indent);

                case RectPlacement.InnerSideBottomCenter:
                    return new Point(anchorRect.Left + (anchorRect.Width - rectSize.Width) / 2, anchorRect.Bottom - rectSize.Height - indent);

                case RectPlacement.InnerCornerBottomLeft:
                    return new Point(anchorRect.Left + indent, anchorRect.Bottom - rectSize.Height - indent);

                case RectPlacement.InnerSideLeftCenter:
                    return new Point(anchorRect.Left + indent, anchorRect.Top + (anchorRect.Height - rectSize.Height) / 2);

                default:
                    // Any enum value with no case here, including future additions, throws instead
                    // of returning a default point.
                    throw new InvalidOperationException($"Unknown rect placement {typeof(RectPlacement)}.{placement}.");
            }
        }
    }
}
