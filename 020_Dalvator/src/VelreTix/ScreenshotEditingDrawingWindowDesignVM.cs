/*
 * Parameterless subclass that passes the base view model new state and undo managers, the undo
 * manager built with null.
 */
using Common;

namespace VelreTix;

public class ScreenshotEditingDrawingWindowDesignVM : ScreenshotEditingDrawingWindowVM
{
    public ScreenshotEditingDrawingWindowDesignVM() : base(new OverlayWindowStateManager(), new UndoManager(null))
    {
    }
}
