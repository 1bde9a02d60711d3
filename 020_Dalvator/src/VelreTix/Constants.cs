namespace VelreTix;

/// <summary>
/// Where the captured region is placed relative to the selection frame.
/// </summary>
public enum RectPlacement
{
    /// <summary>
    /// None is 0, so an unset or default value means no placement; the other members are numbered
    /// implicitly, so inserting one shifts every later value.
    /// </summary>
    None = 0,
    /// <summary>
    /// Outer positions run clockwise from the top-left corner, numbered 1 to 15.
    /// </summary>
    OuterCornerTopLeft, OuterSideTopLeft, OuterSideTopCenter, OuterSideTopRight, OuterCornerTopRight,
    OuterSideRightTop, OuterSideRightCenter, OuterSideRightBottom, OuterCornerBottomRight,
    OuterSideBottomRight, OuterSideBottomCenter, OuterSideBottomLeft, OuterCornerBottomLeft,
    OuterSideLeftBottom, OuterSideLeftCenter, OuterSideLeftTop,
    /// <summary>
    /// Inner positions, numbered 16 to 23, also run clockwise from the top-left.
    /// </summary>
    InnerCornerTopLeft, InnerSideTopCenter, InnerCornerTopRight, InnerSideRightCenter,
    InnerCornerBottomRight, InnerSideBottomCenter, InnerCornerBottomLeft, InnerSideLeftCenter
}

/// <summary>
/// What a tray click does.
/// </summary>
public enum TrayClickAction
{
    /// <summary>
    /// Being 0, ShowPanel is the default action.
    /// </summary>
    ShowPanel,
    MakeRegionScreenshot,
    RecordVideo,
    MakeScrollingCapture
}
