using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Dalvator;

public class VideoRecordingCameraWindow : PanelWindow, IComponentConnector
{
    private HWND hwnd;

    private MovingRectangleLimiter movingRectangleLimiter;

    private ResizingRectangleLimiter resizingRectangleLimiter;

    internal Grid LoaderParent;

    private bool _contentLoaded;

    public VideoRecordingCameraWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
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
        resizingRectangleLimiter = new ResizingRectangleLimiter(lpRect, videoRecordingCameraWindowVM.WindowAspectRatio, videoRecordingCameraWindowVM.GetVisibleSelectionRectangle(), resizingDirection, (int)System.Math.Round(videoRecordingCameraWindowVM.WindowMinWidth / this.GetScreenPixelSize().Width));
        Mouse.OverrideCursor = (sender as FrameworkElement)?.Cursor;
        videoRecordingCameraWindowVM.CanUpdateCameraCapturer = false;
        try
        {
            PInvoke.SendMessage(hwnd, 274u, (WPARAM)(nuint)(61440u | resizingDirection), (LPARAM)(nint)0);
        }
        finally
        {
            Mouse.OverrideCursor = null;
            videoRecordingCameraWindowVM.CanUpdateCameraCapturer = true;
        }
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
        DragMove();
        PInvoke.GetWindowRect(hwnd, out lpRect);
        videoRecordingCameraWindowVM.SaveWindowRelativeRectToSettings(lpRect);
    }

    private void Window_MouseDown_BorderTopLeft(object sender, MouseButtonEventArgs e)
    {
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

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    public void InitializeComponent()
    {
        if (!_contentLoaded)
        {
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Solvivio;component/wpf/videorecording/videorecordingcamerawindow.xaml", UriKind.Relative));
        }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    internal Delegate _CreateDelegate(Type delegateType, string handler)
    {
        return Delegate.CreateDelegate(delegateType, this, handler);
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "9.0.22.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        switch (connectionId)
        {
            case 1:
                LoaderParent = (Grid)target;
                LoaderParent.MouseDown += Window_MouseDown_Inside;
                break;
            case 2:
                ((System.Windows.Controls.Image)target).MouseDown += Window_MouseDown_Inside;
                break;
            case 3:
                ((Grid)target).MouseDown += Window_MouseDown_Inside;
                break;
            case 4:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderTopLeft;
                break;
            case 5:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderTop;
                break;
            case 6:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderTopRight;
                break;
            case 7:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderRight;
                break;
            case 8:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderBottomRight;
                break;
            case 9:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderBottom;
                break;
            case 10:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderBottomLeft;
                break;
            case 11:
                ((System.Windows.Shapes.Path)target).MouseDown += Window_MouseDown_BorderLeft;
                break;
            default:
                _contentLoaded = true;
                break;
        }
    }
}
