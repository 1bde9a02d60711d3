/*
 * Declares enums shared across the app for license, window, capture, saving, quality, drawing,
 * placement and undo choices. A few members carry explicit values or attributes that set their
 * underlying numbers and text.
 */
using System;
using System.ComponentModel;

namespace Dalvator;

public enum LicenseKeyWindowState
{
    AwaitingInput,
    Activating,
    Activated
}

/// <summary>
/// UserSubscriptionChecker checks the subscription only when the value is Subscription.
/// </summary>
public enum LicenseActivationType
{
    Free,
    LicenseKey,
    Subscription
}

public enum LicensePlanFeatureIcon
{
    Unknown,
    Cross,
    Check,
    Plus
}

public enum OverlayWindowState
{
    Selected,
    Selecting,
    MovingFrame,
    ResizingFrame,
    AdjustingFrame,
    DrawingToolSelected,
    DrawingObject,
    ReadyToMoveObject,
    MovingObject,
    ResizingObject,
    EditingText,
    Canceling,
    Canceled
}

public enum VideoRecordingControlWindowState
{
    Selecting,
    Canceled,
    Recording
}

public enum VideoRecordingCameraWindowShape
{
    Tv,
    Circle
}

public enum VideoRecordingCameraWindowState
{
    Loading,
    Streaming,
    Error
}

/// <summary>
/// Flags combine bitwise, for example Clipboard plus File gives 5. ExclusiveMask is 3, covering
/// Clipboard and Cloud.
/// </summary>
[Flags]
public enum ScreenshotSaveType
{
    Clipboard = 1 << 0,
    Cloud = 1 << 1,
    File = 1 << 2,

    ExclusiveMask = Clipboard | Cloud
}

/// <summary>
/// ProSettingsEnforcer's Pro rule applies only to Jpeg.
/// </summary>
public enum ScreenshotFileFormat
{
    Png,
    Jpeg
}

public enum ScreenshotEditingAction
{
    Default,
    DoOcr,
    UploadToCloud,
    CopyToClipboard,
    Print,
    SaveToFile,
    Close
}

public enum VideoSaveType
{
    Cloud,
    File
}

/// <summary>
/// Underlying values are SD 0, HD 1, FullHD 2, UHD4K 3 and FullHD60fps 4, so sorting by value
/// differs from declaration order. The free plan falls back to HD.
/// </summary>
public enum VideoQualityLevel
{
    SD,
    HD,
    FullHD,
    FullHD60fps = 4,
    UHD4K = 3
}

public enum TrayClickAction
{
    ShowPanel,
    MakeRegionScreenshot,
    RecordVideo,
    MakeScrollingCapture
}

public enum OperationType
{
    None,
    Screenshot,
    Video
}

public enum DrawingTool
{
    None,
    Arrow,
    Line,
    Pencil,
    Marker,
    Rectangle,
    Oval,
    Text,
    Number,
    Blur
}

/// <summary>
/// Eight handles in clockwise order starting at the top-left corner.
/// </summary>
public enum RectHandle
{
    TopLeft,
    Top,
    TopRight,
    Right,
    BottomRight,
    Bottom,
    BottomLeft,
    Left
}

public enum LineHandle
{
    Start,
    End
}

public enum IconRenderMode
{
    Fill,
    Stroke,
    Both
}

/// <summary>
/// None, then 16 outer positions running clockwise from the top-left corner, then 8 inner
/// positions.
/// </summary>
public enum RectPlacement
{
    None,
    OuterCornerTopLeft,
    OuterSideTopLeft,
    OuterSideTopCenter,
    OuterSideTopRight,
    OuterCornerTopRight,
    OuterSideRightTop,
    OuterSideRightCenter,
    OuterSideRightBottom,
    OuterCornerBottomRight,
    OuterSideBottomRight,
    OuterSideBottomCenter,
    OuterSideBottomLeft,
    OuterCornerBottomLeft,
    OuterSideLeftBottom,
    OuterSideLeftCenter,
    OuterSideLeftTop,
    InnerCornerTopLeft,
    InnerSideTopCenter,
    InnerCornerTopRight,
    InnerSideRightCenter,
    InnerCornerBottomRight,
    InnerSideBottomCenter,
    InnerCornerBottomLeft,
    InnerSideLeftCenter
}

/// <summary>
/// Each member carries a System.ComponentModel Description string, which can be read through
/// reflection.
/// </summary>
public enum UndoActionKind
{
    [Description("Add")] Add,
    [Description("Delete")] Delete,
    [Description("Move")] Move,
    [Description("Resize")] Resize,
    [Description("Change line thickness of")] ChangeLineThickness,
    [Description("Change color of")] ChangeColor,
    [Description("Change text of")]
    ChangeText
}

public enum EditorDefaultTool
{
    None,
    Arrow,
    LastUsed
}

public enum NumberingMode
{
    FirstFree,
    AfterLast
}
