/*
 * Tracks the single overlay state shared by all windows, along with the window that is running an
 * action, and raises StateChanged on each real transition. Capture is a one-way switch that can be
 * started once and then raises CaptureStarted.
 */
using System;

namespace Dalvator;

public class OverlayWindowStateManager
{
    public OverlayWindowState State { get; private set; }

    public OverlayWindowVM? ActiveWindowVM { get; private set; }

    public bool IsCapturing { get; private set; }

    public event EventHandler<OverlayWindowStateChangedEventArgs>? StateChanged;

    public event EventHandler? CaptureStarted;

    public void SetState(OverlayWindowState state, OverlayWindowVM? activeWindowVM = null)
    {
        // States for which IsProcess is true need an active window; DrawingToolSelected and other
        // states do not.
        if (activeWindowVM is null && state.IsProcess())
        {
            throw new ArgumentNullException(nameof(activeWindowVM));
        }

        // Repeating the current state returns early, so ActiveWindowVM keeps its value even when a
        // different window is passed in.
        if (state == State)
        {
            return;
        }

        var old = State;
        State = state;
        ActiveWindowVM = activeWindowVM;
        StateChanged?.Invoke(this, new OverlayWindowStateChangedEventArgs(old, state));
    }

    public void StartCapture()
    {
        // IsCapturing is never reset in this class, so a second call always throws.
        if (IsCapturing)
        {
            throw new InvalidOperationException("Capture has already been started.");
        }

        IsCapturing = true;
        CaptureStarted?.Invoke(this, EventArgs.Empty);
    }
}

public sealed class OverlayWindowStateChangedEventArgs : EventArgs
{
    public OverlayWindowState Old { get; }

    public OverlayWindowState New { get; }

    public OverlayWindowStateChangedEventArgs(OverlayWindowState oldState, OverlayWindowState newState)
    {
        Old = oldState;
        New = newState;
    }
}
