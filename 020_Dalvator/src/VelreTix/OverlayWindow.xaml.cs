/*
 * Sets up an overlay window at the Win32 level and controls how it closes. Once the native handle
 * exists, OnSourceInitialized strips the system menu, hides the window from Alt-Tab, excludes
 * video overlays from screen capture and starts the fade-in storyboard. Ordinary Close calls are
 * cancelled, and only ForceClose lets the window go. Even then, the first attempt is cancelled so
 * the fade-out can play, and the handler then calls ForceClose again. Mouse enter and leave are
 * copied into the OverlayWindowVM held in DataContext, which must be set before the pointer
 * reaches the window.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace VelreTix;

public partial class OverlayWindow : Window
{
    private readonly bool createForVideo;
    private HWND hwnd;
    private bool forceClose;
    private bool darkAreaFadeOutFinished = false;

    public OverlayWindow(bool createForVideo)
    {
        this.createForVideo = createForVideo;
        // Transparency is turned on only for video overlays, and WPF requires it to be set before
        // the window is shown.
        AllowsTransparency = createForVideo;
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The handle exists only from this point on, so the style changes below cannot be made in
        // the constructor.
        hwnd = new(new WindowInteropHelper(this).Handle);

        // No system menu
        int style = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE, style & ~(int)WINDOW_STYLE.WS_SYSMENU);

        // No icon in alt-tab
        int exStyle = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, exStyle | (int)WINDOW_EX_STYLE.WS_EX_TOOLWINDOW);

        // Exclude from capture
        if (createForVideo)
        {
            PInvoke.SetWindowDisplayAffinity(hwnd, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }

        (Resources["DarkAreaFadeIn"] as System.Windows.Media.Animation.Storyboard)!.Begin();
    }

    public void MakeTransparentForMouseEvents()
    {
        // Clickthrough for mouse events (necessary for window+window resize to work)
        int exStyle = PInvoke.GetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
        PInvoke.SetWindowLong(hwnd, WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, exStyle | (int)WINDOW_EX_STYLE.WS_EX_TRANSPARENT);
    }

    public void ForceClose()
    {
        forceClose = true;
        Close();
    }

    private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!forceClose)
        {
            e.Cancel = true;
            return;
        }

        if (!darkAreaFadeOutFinished)
        {
            e.Cancel = true;

            (Resources["DarkAreaFadeOut"] as System.Windows.Media.Animation.Storyboard)!.Begin();

            // The delay lets the fade-out storyboard play before the second ForceClose call, which
            // finds darkAreaFadeOutFinished set and lets Closing go ahead.
            await Task.Delay(120); // Animation duration + good feeling margin

            darkAreaFadeOutFinished = true;
            ForceClose();
        }
    }

    private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
    {
        DrawingCanvas.Focus(); // Get focus on click also to IME to work
    }

    private void Window_MouseEnter(object sender, MouseEventArgs e)
    {
        (DataContext as OverlayWindowVM)!.IsMouseOverWindow = true;
    }

    private void Window_MouseLeave(object sender, MouseEventArgs e)
    {
        (DataContext as OverlayWindowVM)!.IsMouseOverWindow = false;
    }
}
