/*
 * Holds the current overlay state and the view model driving it, and raises StateChanged only when
 * either value changes. A state for which IsProcess is true must come with a non-null view model.
 */
using System;

namespace VelreTix;

public class OverlayWindowStateManager
{
    public event EventHandler? StateChanged;

    public OverlayWindowState State { get; private set; }
    public OverlayWindowVM? ActiveWindowVM { get; private set; }

    public void SetState(OverlayWindowState state, OverlayWindowVM? activeWindowVM = null)
    {
        if (activeWindowVM == null && state.IsProcess()) throw new ArgumentNullException(nameof(activeWindowVM));

        if (state != State || activeWindowVM != ActiveWindowVM)
        {
            State = state;
            ActiveWindowVM = activeWindowVM;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
