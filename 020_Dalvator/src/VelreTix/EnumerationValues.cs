/*
 * Shared enumerations for control window placement, upload kinds, screenshot follow-up actions and
 * the states of the video recording control and frame windows.
 */
namespace VelreTix
{
    public enum ControlWindowPosition
    {
        Manual,
        LeftOutside,
        TopOutside,
        RightOutside,
        BottomOutside,
        BottomInside
    }

    public static class Enums
    {
        /// <summary>
        /// Nested inside the static Enums class, so it is referenced as Enums.FileUploadType.
        /// </summary>
        public enum FileUploadType
        {
            UPLOAD_TYPE_SCREENSHOT,
            UPLOAD_TYPE_FILE,
            UPLOAD_TYPE_VIDEO
        }
    }

    public enum ScreenshotOperation
    {
        Save,
        Ai,
        Ocr
    }

    public enum VideoRecordingControlWindowState
    {
        None,
        Selecting,
        Canceled,
        Recording
    }

    public enum VideoRecordingFrameWindowState
    {
        Selected,
        Selecting,
        MovingFrame,
        /// <summary>
        /// The eight resizing states name the edge or corner being dragged, listed clockwise from
        /// the top-left corner.
        /// </summary>
        ResizingFrameTopLeft,
        ResizingFrameTop,
        ResizingFrameTopRight,
        ResizingFrameRight,
        ResizingFrameBottomRight,
        ResizingFrameBottom,
        ResizingFrameBottomLeft,
        ResizingFrameLeft,
        Recording,
        Canceling,
        Canceled
    }
}
