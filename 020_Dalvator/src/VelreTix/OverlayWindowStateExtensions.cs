/*
 * Classifies overlay states. IsProcess returns true for the listed screenshot and video preparing,
 * process, editing, text-editing and window-selection states, and false for any other value.
 * OverlayWindowStateManager uses it to require an active view model for these states.
 */
namespace VelreTix;

public static class OverlayWindowStateExtensions
{
    public static bool IsProcess(this OverlayWindowState state)
    {
        return state is
            OverlayWindowState.ScreenshotProcess or
            OverlayWindowState.ScreenshotEditing or
            OverlayWindowState.ScreenshotEditingTextEditing or
            OverlayWindowState.ScreenshotSelectingWindow or
            OverlayWindowState.ScreenshotPreparingForWindowSelection or
            OverlayWindowState.VideoPreparing or
            OverlayWindowState.VideoProcess or
            OverlayWindowState.VideoEditing or
            OverlayWindowState.VideoEditingTextEditing or
            OverlayWindowState.VideoSelectingWindow or
            OverlayWindowState.VideoPreparingForWindowSelection;
    }
}
