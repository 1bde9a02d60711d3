using System;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace VelreTix
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Moves the window without changing its size or Z order. Coordinates are rounded to whole
        /// pixels, and the window must already have a handle.
        /// </summary>
        public static void SetPosition(this Window window, Point point)
        {
            _ = PInvoke.SetWindowPos(
                new HWND((new WindowInteropHelper(window)).Handle),
                HWND.Null,
                (int)Math.Round(point.X),
                (int)Math.Round(point.Y),
                0,
                0,
                SET_WINDOW_POS_FLAGS.SWP_NOSIZE | SET_WINDOW_POS_FLAGS.SWP_NOZORDER);
        }
    }
}
