/*
 * Hosts one full-screen overlay window, created for video capture or for still capture, that can
 * be shown on a monitor and dims it with a fade. The constructor parks the window as a 1×1 pixel
 * far off screen, and its handle-based methods change mouse click-through and screen-capture
 * exclusion on the live window. Closing is deferred: the first close request is cancelled, a
 * fade-out storyboard plays, and the window is then force-closed. Mouse enter and leave events are
 * reported to the OverlayWindowVM held in DataContext, and DPI changes are passed to it after
 * layout.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace Dalvator;

public partial class OverlayWindow : ForceClosableWindow
{
    #region Private Fields

    /// <summary>
    /// Decides at construction both the transparency mode and whether the window is hidden from
    /// screen capture.
    /// </summary>
    private readonly bool createForVideo;

    /// <summary>
    /// Becomes true only after the fade-out delay, so the next close request goes through instead
    /// of starting another fade.
    /// </summary>
    private bool darkAreaFadeOutFinished;

    #endregion

    #region Protected Properties

    protected override bool ExcludeFromCapture => createForVideo;

    #endregion

    #region Constructors

    public OverlayWindow(bool createForVideo)
    {
        // Set in the constructor because WPF refuses a change to AllowsTransparency once the
        // window has been shown.
        this.createForVideo = createForVideo;

        // We can only have one transparency mode. We can't choose it dynamically.
        AllowsTransparency = createForVideo;

        InitializeComponent();

        // Keeps the window out of sight until OverlayWindowManager.ShowAll moves it onto its
        // monitor and maximizes it.
        Width = 1;
        Height = 1;
        Left = 1000000; // Move the window to the right (outside the screen)
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds WS_EX_TRANSPARENT to the extended style with OR, so mouse input passes through to the
    /// windows beneath; the window handle must already exist.
    /// </summary>
    public void MakeTransparentForMouseEvents()
    {
        var hWnd = new Windows.Win32.Foundation.HWND(new WindowInteropHelper(this).Handle);
        var extendedStyle = Windows.Win32.PInvoke.GetWindowLong(
            hWnd,
            Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
        Windows.Win32.PInvoke.SetWindowLong(
            hWnd,
            Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE,
            extendedStyle | (int)Windows.Win32.UI.WindowsAndMessaging.WINDOW_EX_STYLE.WS_EX_TRANSPARENT);
    }

    /// <summary>
    /// Clears only the WS_EX_TRANSPARENT bit with AND NOT and keeps the other extended style bits
    /// as they are.
    /// </summary>
    public void MakeOpaqueForMouseEvents()
    {
        var hWnd = new Windows.Win32.Foundation.HWND(new WindowInteropHelper(this).Handle);
        var extendedStyle = Windows.Win32.PInvoke.GetWindowLong(
            hWnd,
            Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
        Windows.Win32.PInvoke.SetWindowLong(
            hWnd,
            Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE,
            extendedStyle & ~(int)Windows.Win32.UI.WindowsAndMessaging.WINDOW_EX_STYLE.WS_EX_TRANSPARENT);
    }

    /// <summary>
    /// The window is excluded from capture only when exclude is true and WindowCaptureExclusion is
    /// not disabled; in every other case the affinity is reset to WDA_NONE.
    /// </summary>
    public void SetCaptureExclusion(bool exclude)
    {
        var hWnd = new Windows.Win32.Foundation.HWND(new WindowInteropHelper(this).Handle);
        Windows.Win32.PInvoke.SetWindowDisplayAffinity(
            hWnd,
            exclude && !WindowCaptureExclusion.IsDisabled
                ? Windows.Win32.UI.WindowsAndMessaging.WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE
                : Windows.Win32.UI.WindowsAndMessaging.WINDOW_DISPLAY_AFFINITY.WDA_NONE);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// The fade-in starts here because the window handle first exists at this point.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        (Resources["DarkAreaFadeIn"] as Storyboard)!
           .Begin();
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);

        // The ratio of old to new scale, so a move from 100% to 150% gives 1.0 / 1.5 ≈ 0.667, and
        // a move from 150% to 100% gives 1.5.
        var factor = oldDpi.DpiScaleX / newDpi.DpiScaleX;

        // I don't know what event should I use to catch the DPI change after resizing, this event happens before the resizing apparently.
        Dispatcher.BeginInvoke(
            () =>
        {
            if (DataContext is OverlayWindowVM overlayWindowVM)
            {
                overlayWindowVM.RescaleAfterDpiChange(factor);
            }
        }, System.Windows.Threading.DispatcherPriority.Loaded);
    }

    /// <summary>
    /// If another handler has already cancelled the close, the fade-out is not started.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        if (e.Cancel)
        {
            return;
        }

        if (!darkAreaFadeOutFinished)
        {
            e.Cancel = true;
            FadeOutAndClose();
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The 120 ms wait lets the fade-out storyboard play before the window goes away.
    /// </summary>
    private async void FadeOutAndClose()
    {
        (Resources["DarkAreaFadeOut"] as Storyboard)!
           .Begin();

        await Task.Delay(120);

        darkAreaFadeOutFinished = true;
        ForceClose();
    }

    private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicking at the Canvas does not change the focus and the window "losses" it. This would disallow us to capture mouse clicks by the mouse hook.
        DrawingCanvas.Focus();
    }

    /// <summary>
    /// Throws if DataContext is not an OverlayWindowVM; OverlayWindowContext sets it when the
    /// window is paired.
    /// </summary>
    private void Window_MouseEnter(object sender, MouseEventArgs e) =>
        (DataContext as OverlayWindowVM)!
       .IsMouseOverWindow = true;

    private void Window_MouseLeave(object sender, MouseEventArgs e) =>
        (DataContext as OverlayWindowVM)!
       .IsMouseOverWindow = false;

    #endregion
}
