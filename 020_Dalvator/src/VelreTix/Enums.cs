using System;
using VelreTix.Commands;

namespace VelreTix
{
    /// <summary>
    /// How to save a screenshot.
    /// </summary>
    [Flags]
    public enum ScreenshotSaveType
    {
        /// <summary>
        /// Save the screenshot in a clipboard.
        /// </summary>
        /// <remarks>
        /// Mutually exclusive with <see cref="Cloud"/>.
        /// </remarks>
        Clipboard = 1,

        /// <summary>
        /// Save the screenshot into a cloud.
        /// </summary>
        /// <remarks>
        /// Mutually exclusive with <see cref="Clipboard"/>.
        /// </remarks>
        Cloud = 2,

        /// <summary>
        /// Save the screenshot into a local file.
        /// </summary>
        File = 4,

        /// <summary>
        /// Clipboard and Cloud must not both be set. Masking a value with this and checking that
        /// more than one bit remains finds a conflict: Clipboard | Cloud | File (7) masked gives 3,
        /// which is invalid, while Clipboard | File (5) masked gives 1, which is valid.
        /// </summary>
        ExclusiveMask = Clipboard | Cloud
    }

    /// <summary>
    /// File extensions for screenshot files.
    /// </summary>
    public enum ScreenshotFileFormat
    {
        /// <summary>
        /// Portable Network Graphics format.
        /// </summary>
        Png,

        /// <summary>
        /// Joint Photographic Experts Group format.
        /// </summary>
        Jpeg
    }

    /// <summary>
    /// Destination for saving recorded video files.
    /// </summary>
    public enum VideoSaveType
    {
        /// <summary>
        /// Save in a cloud.
        /// </summary>
        Cloud,

        /// <summary>
        /// Save in a local file.
        /// </summary>
        File
    }

    /// <summary>
    /// Video resolution levels.
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Standard definition: 480p.
        /// </summary>
        SD = 0,

        /// <summary>
        /// High definition: 720p.
        /// </summary>
        HD = 1,

        /// <summary>
        /// 1080p.
        /// </summary>
        FullHD = 2,

        /// <summary>
        /// 4K Ultra HDpp.
        /// </summary>
        UHD4K = 3,

        /// <summary>
        /// 1080p at 60 FPS.
        /// </summary>
        FullHD60fps = 4
    }

    /// <summary>
    /// Enum to indecate "hook line" level for drawing tools
    /// </summary>
    public enum EditorDefaultTool
    {
        /// <summary>
        /// Without the "hook line"
        /// </summary>
        None,

        /// <summary>
        /// With the "hook line" on the <see cref="DrawingTool.Arrow"/>
        /// </summary>
        Arrow,

        /// <summary>
        /// With the "hook line" on the last used tool
        /// </summary>
        LastUsed
    }

    /// <summary>
    /// Screenshot editing action
    /// </summary>
    public enum ScreenshotEditingAction
    {
        /// <summary>
        /// Numbers are set explicitly, so changing them alters any value that was stored or passed
        /// as an integer.
        /// </summary>
        Default = 0,
        AskAi = 1,
        DoOcr = 2,
        UploadToCloud = 3,
        CopyToClipboard = 4,
        Print = 5,
        SaveToFile = 6,
        Close = 7
    }

    /// <summary>
    /// Overlay window state to select area for screenshot/video
    /// </summary>
    public enum OverlayWindowState
    {
        /// <summary>
        /// States cover the overlay's life from selecting an area, through drawing and editing, to
        /// recording and cancellation; Canceling comes before Canceled.
        /// </summary>
        Selected,
        Selecting,
        MovingFrame,
        ResizingFrame,
        DrawingToolSelected,
        DrawingObject,
        ReadyToMoveObject,
        MovingObject,
        ResizingObject,
        EditingText,
        Recording,
        Canceling,
        Canceled
    }

    /// <summary>
    /// Lists the operations type.
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// No operation is set or in progress.
        /// </summary>
        None,

        /// <summary>
        /// Takes screenshot.
        /// </summary>
        Screenshot,

        /// <summary>
        /// Records video.
        /// </summary>
        Video
    }

    /// <summary>
    /// Tracks the update check window: loading while the check runs, then either loaded or error.
    /// </summary>
    public enum AppUpdateCheckWindowState
    {
        Loading,
        Loaded,
        Error
    }

    /// <summary>
    /// None means no drawing tool is active. EditorDefaultTool.Arrow refers to the Arrow member
    /// here.
    /// </summary>
    public enum DrawingTool
    {
        None,
        Arrow,
        Line,
        Pensil,
        Marker,
        Rectangle,
        Oval,
        Text,
        Number,
        Blur
    }

    /// <summary>
    /// Represents a set of actions that can be undone and redone (kind of edit operation).
    /// </summary>
    public enum UndoActionKind
    {
        /// <summary>
        /// Used when an object is added to the editor.
        /// </summary>
        [System.ComponentModel.Description("Add")]
        Add,

        /// <summary>
        /// Used when an object is removed from the editor.
        /// </summary>
        [System.ComponentModel.Description("Delete")]
        Delete,
        /// <summary>
        /// Used when an object property is moved.
        /// </summary>
        [System.ComponentModel.Description("Move")]
        Move,
        /// <summary>
        /// Used when an object property is resized.
        /// </summary>
        [System.ComponentModel.Description("Resize")]
        Resize,
        /// <summary>
        /// Used when an line's path geometry is changed.
        /// </summary>
        [System.ComponentModel.Description("Change line thickness of")]
        ChangeLineThickness,
        /// <summary>
        /// Used when an object changes color.
        /// </summary>
        [System.ComponentModel.Description("Change color of")]
        ChangeColor,
        /// <summary>
        /// Used when the content of a TextBox changes.
        /// </summary>
        [System.ComponentModel.Description("Change text of")]
        ChangeText,
    }

    // To know which end of the line is being dragged
    public enum LineHandle
    {
        /// <summary>
        /// Tells which end of a line is being dragged while it is resized.
        /// </summary>
        Start,
        End
    }

    // To know which corner or edge of the recangle is being dragged
    public enum RectHandle
    {
        /// <summary>
        /// Members run clockwise from the top-left corner, alternating between corners and edges.
        /// </summary>
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left
    }

    // To disntiguish which rendering mode is required for the CachedIconProvider
    public enum IconRenderMode
    {
        /// <summary>
        /// Chooses whether an icon is drawn filled, outlined or both.
        /// </summary>
        Fill,
        Stroke,
        Both
    }

    public enum LicenseActivationType
    {
        Free,
        LicenseKey,
        Subscription
    }

    public enum LicenseFeatureIcon
    {
        Unknown,
        Cross,
        Check,
        Plus
    }

    public enum LicenseKeyWindowState
    {
        AwaitingInput,
        Activating,
        Activated
    }

    public enum VideoRecordingCameraWindowState
    {
        Loading,
        Streaming,
        Error
    }

    public enum VideoRecordingCameraWindowShape
    {
        Tv,
        Circle
    }
}
