namespace Dalvator;

public static class OverlayWindowStateExtensions
{
    /// <summary>
    /// Every state listed here requires an active window view model; SetState enforces this.
    /// </summary>
    public static bool IsProcess(this OverlayWindowState state)
        => state switch
        {
            OverlayWindowState.MovingFrame or OverlayWindowState.ResizingFrame or OverlayWindowState.AdjustingFrame
               or OverlayWindowState.Canceling => true,
            OverlayWindowState.DrawingObject or OverlayWindowState.ReadyToMoveObject or OverlayWindowState.MovingObject
               or OverlayWindowState.ResizingObject or OverlayWindowState.EditingText
               or OverlayWindowState.Selecting => true,
            _ => false
        };

    /// <summary>
    /// DrawingToolSelected counts as drawing but not as a process, so it can be set without an
    /// active window.
    /// </summary>
    public static bool IsDrawing(this OverlayWindowState state) => state is OverlayWindowState.DrawingObject or OverlayWindowState.ReadyToMoveObject
       or OverlayWindowState.MovingObject or OverlayWindowState.ResizingObject or OverlayWindowState.EditingText
       or OverlayWindowState.DrawingToolSelected;
}
