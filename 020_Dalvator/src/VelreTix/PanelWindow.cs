/*
 * Window that refuses normal closing and clears one style bit once its handle exists. When a
 * subclass opts in, it also excludes itself from screen capture.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.UI.WindowsAndMessaging;

namespace VelreTix;

public class PanelWindow : Window
{
    private bool forceClose = false;
    protected virtual bool ExcludeFromCapture => false;

    /// <summary>
    /// The flag is set before Close so that OnClosing lets this close through.
    /// </summary>
    public void ForceClose()
    {
        forceClose = true;
        Close();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        // https://social.technet.microsoft.com/wiki/contents/articles/30568.wpf-disable-windows-close-button-x-programmatically.aspx

        base.OnSourceInitialized(e);

        var hwnd = new Windows.Win32.Foundation.HWND(new WindowInteropHelper(this).Handle);
        int windowLong = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
        // Reads the style and writes it back without the 0x80000 bit, leaving every other style
        // bit unchanged.
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, windowLong & ~0x80000);

        if (ExcludeFromCapture)
        {
            PInvoke.SetWindowDisplayAffinity(hwnd, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }
    }

    /// <summary>
    /// Every close request, including Alt+F4 and plain Close calls, is canceled unless it comes
    /// through ForceClose.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        // https://stackoverflow.com/questions/3386150/how-to-close-wpf-window-using-alt-f4-in-my-case
        e.Cancel = !forceClose;
    }
}
