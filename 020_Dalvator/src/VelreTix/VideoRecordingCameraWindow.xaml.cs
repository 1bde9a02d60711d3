/*
 * Hosts a camera overlay window that a mouse click does not activate and that the user moves by
 * dragging its body or resizes from eight border handles. OnSourceInitialized hooks WndProc into
 * the native message stream and changes window style bits. Each drag or resize first stores the
 * current screen rectangle in a limiter, then enters a blocking native move or size loop during
 * which WndProc rewrites every proposed rectangle through that limiter. When the loop ends, the
 * final rectangle goes to the view model to be saved. Closing is refused unless ForceClose is
 * used.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace VelreTix
{
    /// <summary>
    /// Interaction logic for VideoRecordingCameraWindow.xaml
    /// </summary>
    public partial class VideoRecordingCameraWindow : Window
    {
        /// <summary>
        /// Native handle, set in OnSourceInitialized; the mouse handlers read it for GetWindowRect
        /// and SendMessage.
        /// </summary>
        private HWND hwnd;

        /// <summary>
        /// Replaced at the start of every drag and resize so WndProc limits against that gesture's
        /// starting rectangle and the view model's current selection rectangle.
        /// </summary>
        private MovingRectangleLimiter movingRectangleLimiter;
        private ResizingRectangleLimiter resizingRectangleLimiter;

        /// <summary>
        /// Set only by ForceClose; Window_Closing cancels every close while it is false.
        /// </summary>
        private bool forceClose;

        public event EventHandler<EventArgs>? WindowActivated;

        public VideoRecordingCameraWindow()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // The hook has to be added here, once the native window exists, so moving, sizing and
            // mouse-activation messages reach WndProc.
            hwndSource.AddHook(WndProc);

            hwnd = new HWND(hwndSource.Handle);

            var style = PInvoke.GetWindowLong(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_STYLE);
            // Reads the style, clears one bit and writes it back, leaving every other style bit
            // unchanged.
            PInvoke.SetWindowLong(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_STYLE, style & ~0x80000);

            var extendedStyle = PInvoke.GetWindowLong(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE);
            // Same read-modify-write for the extended style, this time setting a single bit.
            PInvoke.SetWindowLong(hwnd, Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX.GWL_EXSTYLE, extendedStyle | 0x00000080);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                // https://learn.microsoft.com/en-us/windows/win32/inputdev/wm-mouseactivate
                case 0x0021: // WM_MOUSEACTIVATE
                    handled = true;
                    // Handling the message here stops a click from activating this window, so
                    // focus stays with whichever window had it.
                    return new IntPtr(3); // MA_NOACTIVATE

                // https://learn.microsoft.com/en-us/windows/win32/winmsg/wm-moving
                case 0x0216: // WM_MOVING
                    unsafe
                    {
                        System.Drawing.Rectangle rect = System.Runtime.InteropServices.Marshal.PtrToStructure<Windows.Win32.Foundation.RECT>(lParam);
                        // Overwrites the proposed position in place, so the OS moves the window to
                        // the limited rectangle instead.
                        rect = movingRectangleLimiter.Limit(rect);

                        *(RECT*)lParam = rect;
                    }
                    return new IntPtr(1); // TRUE

                // https://learn.microsoft.com/en-us/windows/win32/winmsg/wm-sizing
                case 0x0214: // WM_SIZING
                    unsafe
                    {
                        int corner = wParam.ToInt32();

                        System.Drawing.Rectangle rect = System.Runtime.InteropServices.Marshal.PtrToStructure<Windows.Win32.Foundation.RECT>(lParam);
                        // Same in-place rewrite for a resize; the limiter knows which edge is
                        // being dragged from its construction in ResizeWindow.
                        rect = resizingRectangleLimiter.Limit(rect);

                        *(RECT*)lParam = rect;
                    }
                    return new IntPtr(1); // TRUE
            }

            // Other messages return zero with handled left false, so WPF processes them normally.
            return IntPtr.Zero;
        }

        protected override void OnActivated(EventArgs e)
        {
            // Raised for any activation, including one not caused by the mouse, since WndProc
            // blocks only mouse activation.
            WindowActivated?.Invoke(this, EventArgs.Empty);
        }

        public void ForceClose()
        {
            forceClose = true;
            // The flag must be set before Close so that Window_Closing lets this close through.
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = !forceClose;
        }

        private void Window_MouseDown_Inside(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DataContext is VideoRecordingCameraWindowVM mvm)
                {
                    PInvoke.GetWindowRect(hwnd, out RECT rect);
                    // The limiter must exist before DragMove, because WM_MOVING messages arrive
                    // during the drag.
                    movingRectangleLimiter = new MovingRectangleLimiter(((System.Drawing.Rectangle)rect).Location, mvm.SelectionRectangle);

                    // DragMove blocks until the button is released, so the rectangle read next is
                    // the final position.
                    DragMove();

                    PInvoke.GetWindowRect(hwnd, out rect);
                    mvm.SaveWindowRelativeRectToSettings(rect);
                }
            }
        }

        private void Window_MouseDown_BorderTopLeft(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 4);
        }

        private void Window_MouseDown_BorderTop(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 3);
        }

        private void Window_MouseDown_BorderTopRight(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 5);
        }

        private void Window_MouseDown_BorderRight(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 2);
        }

        private void Window_MouseDown_BorderBottomRight(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 8);
        }

        private void Window_MouseDown_BorderBottom(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 6);
        }

        private void Window_MouseDown_BorderBottomLeft(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 7);
        }

        private void Window_MouseDown_BorderLeft(object sender, MouseButtonEventArgs e)
        {
            ResizeWindow(sender, e, 1);
        }

        /// <summary>
        /// Each border handler passes a fixed direction code; the code selects the dragged edge
        /// both for the limiter and for the size command sent below.
        /// </summary>
        private void ResizeWindow(object sender, MouseButtonEventArgs e, uint resizingDirection)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (DataContext is VideoRecordingCameraWindowVM mvm)
                {
                    PInvoke.GetWindowRect(hwnd, out RECT rect);
                    // The minimum width is converted with ValueToScreen and rounded, so the
                    // limiter compares it with the screen-pixel rectangle.
                    resizingRectangleLimiter = new ResizingRectangleLimiter(rect, mvm.WindowAspectRatio, mvm.SelectionRectangle, resizingDirection, (int)Math.Round(this.ValueToScreen(mvm.WindowMinWidth)));

                    Mouse.OverrideCursor = (sender as FrameworkElement)?.Cursor;
                    mvm.CanUpdateCameraCapturer = false;
                    try
                    {
                        // SendMessage returns only when the native size loop ends, so the finally
                        // block runs after the resize finishes.
                        PInvoke.SendMessage(hwnd, 0x112, 0xF000 | resizingDirection, 0);
                    }
                    finally
                    {
                        // Restored in finally so the cursor override and capturer updates are
                        // reset even if the size loop throws.
                        Mouse.OverrideCursor = null;
                        mvm.CanUpdateCameraCapturer = true;
                    }

                    PInvoke.GetWindowRect(hwnd, out rect);
                    mvm.SaveWindowRelativeRectToSettings(rect);
                }
            }
        }
    }
}
