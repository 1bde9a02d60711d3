/*
 * Pairs one monitor with its overlay window and view model, and makes the view model the window's
 * DataContext. Disposing it closes the window and detaches the view model.
 */
using System;
using System.Windows;
using Common;

namespace Dalvator;

public class OverlayWindowContext : BaseDisposable
{
    public MonitorInfo Monitor { get; }

    public OverlayWindow OverlayWindow { get; }

    public OverlayWindowVM OverlayWindowVM { get; }

    public OverlayWindowContext(MonitorInfo monitor, OverlayWindow overlayWindow, OverlayWindowVM overlayWindowVM)
    {
        Monitor = monitor ?? throw new ArgumentNullException(nameof(monitor));
        OverlayWindow = overlayWindow ?? throw new ArgumentNullException(nameof(overlayWindow));
        OverlayWindowVM = overlayWindowVM ?? throw new ArgumentNullException(nameof(overlayWindowVM));

        // A window already bound to this same view model is accepted; a window bound to a
        // different one is rejected.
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
            // The window is closed first, and only then is the view model detached.
            OverlayWindow.ForceClose();

            OverlayWindowVM.Detach();
        }
    }
}
