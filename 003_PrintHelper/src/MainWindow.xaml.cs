/*
 * Defines the window shown before the print dialog. Once its handle exists, the window gets an
 * empty region, so none of it is drawn, shadow included.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace PrintHelper
{
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern IntPtr CreateRectRgn(int left, int top, int right, int bottom);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern bool SetWindowRgn(IntPtr hWnd, IntPtr hRgn, bool bRedraw);
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // https://stackoverflow.com/questions/5262257/remove-window-shadow-in-wpf-window
            var hwnd = new WindowInteropHelper(this).Handle;
            // A 0-by-0 rectangle region clips the whole window. After a successful SetWindowRgn
            // the system owns the region, so it is deleted only when the call fails.
            var hRegion = CreateRectRgn(0, 0, 0, 0);
            if (!SetWindowRgn(hwnd, hRegion, true))
                DeleteObject(hRegion);
        }
    }
}
