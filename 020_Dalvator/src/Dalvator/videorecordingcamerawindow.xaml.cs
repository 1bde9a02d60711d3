/*
 * Camera overlay window whose dragging and resizing are bounded by a window hook. Each mouse-down
 * handler builds a limiter from the current window rectangle and the view model's visible
 * selection rectangle, then starts the drag. During the drag, WndProc passes the rectangle carried
 * by messages 534 and 532 through that limiter. Once the drag returns, the final window rectangle
 * is saved through the view model.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Dalvator;

public partial class VideoRecordingCameraWindow : PanelWindow
{
    private HWND hwnd;

    private MovingRectangleLimiter movingRectangleLimiter;

    private ResizingRectangleLimiter resizingRectangleLimiter;

    public VideoRecordingCameraWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The native handle exists only once the source is initialized, so the hook and hwnd are
        // set up here.
        HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
        hwndSource.AddHook(WndProc);
        hwnd = (HWND)hwndSource.Handle;
    }

    private unsafe nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        switch ((uint)msg)
        {
            case 534u:
                {
                    // lParam points to a RECT. It is read, passed through the moving limiter,
                    // written back in place, and 1 is returned.
                    System.Drawing.Rectangle rectangle = *(RECT*)(void*)lParam;
                    rectangle = movingRectangleLimiter.Limit(rectangle);
                    *(RECT*)(void*)lParam = rectangle;
                    return new System.IntPtr(1);
                }
            case 532u:
                {
                    System.Drawing.Rectangle rectangle2 = *(RECT*)(void*)lParam;
                    rectangle2 = resizingRectangleLimiter.Limit(rectangle2);
                    *(RECT*)(void*)lParam = rectangle2;
                    return new System.IntPtr(1);
                }
            default:
                // Other messages return zero without setting handled.
                return System.IntPtr.Zero;
        }
    }

    private void ResizeWindow(object sender, MouseButtonEventArgs e, uint resizingDirection)
    {
        if (e.ChangedButton != MouseButton.Left || !(DataContext is VideoRecordingCameraWindowVM videoRecordingCameraWindowVM))
        {
            return;
        }
        PInvoke.GetWindowRect(hwnd, out var lpRect);
        // Minimum width is WindowMinWidth divided by the GetScreenPixelSize width, then rounded;
        // e.g. 160 / 0.8 gives 200.
        resizingRectangleLimiter = new ResizingRectangleLimiter(lpRect, videoRecordingCameraWindowVM.WindowAspectRatio, videoRecordingCameraWindowVM.GetVisibleSelectionRectangle(), resizingDirection, (int)System.Math.Round(videoRecordingCameraWindowVM.WindowMinWidth / this.GetScreenPixelSize().Width));
        Mouse.OverrideCursor = (sender as FrameworkElement)?.Cursor;
        videoRecordingCameraWindowVM.CanUpdateCameraCapturer = false;
        try
        {
            // The cursor override and CanUpdateCameraCapturer = false last only for this
            // synchronous SendMessage call; finally restores them even if it throws.
            PInvoke.SendMessage(hwnd, 274u, (WPARAM)(61440u | resizingDirection), (LPARAM)0);
        }
        finally
        {
            Mouse.OverrideCursor = null;
            videoRecordingCameraWindowVM.CanUpdateCameraCapturer = true;
        }
        // Re-reading the rectangle after the call saves the resized bounds, not the starting ones.
        PInvoke.GetWindowRect(hwnd, out lpRect);
        videoRecordingCameraWindowVM.SaveWindowRelativeRectToSettings(lpRect);
    }

    private void Window_MouseDown_Inside(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton != MouseButton.Left || !(DataContext is VideoRecordingCameraWindowVM videoRecordingCameraWindowVM))
        {
            return;
        }
        PInvoke.GetWindowRect(hwnd, out var lpRect);
        movingRectangleLimiter = new MovingRectangleLimiter(((System.Drawing.Rectangle)lpRect).Location, videoRecordingCameraWindowVM.GetVisibleSelectionRectangle());
        // DragMove returns when the left button is released, so the rectangle read next is the
        // final position.
        DragMove();
        PInvoke.GetWindowRect(hwnd, out lpRect);
        videoRecordingCameraWindowVM.SaveWindowRelativeRectToSettings(lpRect);
    }

    private void Window_MouseDown_BorderTopLeft(object sender, MouseButtonEventArgs e)
    {
        // Each border handler passes its own direction code, which ResizeWindow combines with
        // 61440.
        ResizeWindow(sender, e, 4u);
    }

    private void Window_MouseDown_BorderTop(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 3u);
    }

    private void Window_MouseDown_BorderTopRight(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 5u);
    }

    private void Window_MouseDown_BorderRight(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 2u);
    }

    private void Window_MouseDown_BorderBottomRight(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 8u);
    }

    private void Window_MouseDown_BorderBottom(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 6u);
    }

    private void Window_MouseDown_BorderBottomLeft(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 7u);
    }

    private void Window_MouseDown_BorderLeft(object sender, MouseButtonEventArgs e)
    {
        ResizeWindow(sender, e, 1u);
    }
}
