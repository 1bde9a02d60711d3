/*
 * A progress window that the user cannot close. It starts fully transparent, moves to the
 * bottom-right of the primary monitor's working area once its content has rendered, and only then
 * becomes opaque. It repositions itself whenever its size changes after loading, and it refuses to
 * close until ForceClose is called.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Common;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Dalvator;

/// <summary>
/// Interaction logic for ProgressWindow.xaml
/// </summary>
public partial class ProgressWindow : Window
{
    private HWND hwnd;
    private bool forceClose;

    public ProgressWindow()
    {
        InitializeComponent();
        this.Opacity = 0D;
        this.SizeChanged += (_, __) =>
        {
            if (IsLoaded)
                PlaceBottomRightOnPrimary();
        };
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        hwnd = new HWND(new WindowInteropHelper(this).Handle);

        // Clearing WS_SYSMENU from the window style removes the title bar's system menu and its
        // close button.
        int ex = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, ex & ~(int)WINDOW_STYLE.WS_SYSMENU);
    }

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        PlaceBottomRightOnPrimary();
        this.Opacity = 1D;
    }

    public void ForceClose()
    {
        forceClose = true;
        Close();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
        // Every close not started through ForceClose, including the user's, is cancelled.
        e.Cancel = !forceClose;
    }

    private void PlaceBottomRightOnPrimary()
    {
        // Placement is skipped until the window has a presentation source.
        if (PresentationSource.FromVisual(this) is null) return;

        var area = new MonitorInfo().GetWorkingArea();

        var pt = new Point(
            area.Right - ActualWidth / this.GetScreenPixelSize().Width,
            area.Bottom - ActualHeight / this.GetScreenPixelSize().Height);

        this.SetPosition(pt, true);
    }
}
