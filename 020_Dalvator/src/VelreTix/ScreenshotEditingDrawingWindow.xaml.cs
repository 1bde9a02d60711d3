/*
 * WPF window code-behind that changes its native style bits once its handle exists and cancels
 * every close request except one made through ForceClose.
 */
using System;
using System.Windows;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
using System.Windows.Interop;

namespace VelreTix;

public partial class ScreenshotEditingDrawingWindow : Window
{
    private HWND hwnd;
    private bool forceClose = false;

    public ScreenshotEditingDrawingWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        // The native handle exists only after the source is initialized, so the style changes
        // happen here and not in the constructor.
        hwnd = new HWND(new WindowInteropHelper(this).Handle);

        // Read, mask and write back, so all other style bits stay as they were.
        int exStyle = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, exStyle & ~0x00080000);

        int exStyleEx = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, exStyleEx | 0x00000080);
    }

    public void ForceClose()
    {
        forceClose = true;
        Close();
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Any close not started by ForceClose is cancelled and leaves the window open.
        e.Cancel = !forceClose;
    }
}
