namespace Dalvator;

public static class OverlayWindowStateExtensions
{
    /// <summary>
    /// Every state listed here requires an active window view model; SetState enforces this.
    /// </summary>
    public static bool IsProcess(this OverlayWindowState state)
        => state switch
        {
            OverlayWindowState.StaticImageTakenProcess or OverlayWindowState.StaticVideoTakenProcess or OverlayWindowState.VideoTakenProcess
               or OverlayWindowState.ImageTakenProcess => true,
            OverlayWindowState.EditorDrawing or OverlayWindowState.EditorSelected or OverlayWindowState.EditorCropSelection
               or OverlayWindowState.EditorCropSelected or OverlayWindowState.EditorActionSelectionProcess
               or OverlayWindowState.AreaSelectionProcess => true,
            _ => false
        };

    /// <summary>
    /// EditorTakenInitial counts as drawing but not as a process, so it can be set without an
    /// active window.
    /// </summary>
    public static bool IsDrawing(this OverlayWindowState state) => state is OverlayWindowState.EditorDrawing or OverlayWindowState.EditorSelected
       or OverlayWindowState.EditorCropSelection or OverlayWindowState.EditorCropSelected or OverlayWindowState.EditorActionSelectionProcess
       or OverlayWindowState.EditorTakenInitial;
}
