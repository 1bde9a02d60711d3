/*
 * Binds one monitor, its overlay window and that window's view model, and makes the view model the
 * window's DataContext. Disposing the context closes the window through ForceClose.
 */
using Common;
using System;

namespace VelreTix;

public class OverlayWindowContext : BaseDisposable
{
    public MonitorInfo Monitor { get; }
    public OverlayWindow OverlayWindow { get; }
    public OverlayWindowVM OverlayWindowVM { get; }

    public OverlayWindowContext(MonitorInfo monitor,
                                OverlayWindow overlayWindow,
                                OverlayWindowVM overlayWindowVM)
    {
        Monitor = monitor ?? throw new ArgumentNullException(nameof(monitor));
        OverlayWindow = overlayWindow ?? throw new ArgumentNullException(nameof(overlayWindow));
        OverlayWindowVM = overlayWindowVM ?? throw new ArgumentNullException(nameof(overlayWindowVM));

        // A window already bound to a different view model is rejected. A window bound to the same
        // view model, or to none, passes.
        if (overlayWindow.DataContext != null && overlayWindow.DataContext != overlayWindowVM)
        {
            throw new InvalidOperationException("OverlayWindow already has another DataContext.");
        }

        overlayWindow.DataContext = overlayWindowVM;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The window is closed only on an explicit Dispose, not during finalization.
            OverlayWindow.ForceClose();
        }
    }
}
