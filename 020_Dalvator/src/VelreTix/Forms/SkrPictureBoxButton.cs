/*
 * PictureBox that shows the system hand cursor whenever Windows asks it which cursor to show.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VelreTix.Forms
{
    class SkrPictureBoxButton : PictureBox
    {
        private const int WM_SETCURSOR = 0x20;
        private const int IDC_HAND = 32649;

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SetCursor(IntPtr hCursor);

        protected override void WndProc(ref Message m)
        {
            // Sets the hand cursor directly and skips base processing, so the default arrow does
            // not replace it; all other messages are processed normally.
            if (m.Msg == WM_SETCURSOR)
            {
                SetCursor(LoadCursor(IntPtr.Zero, IDC_HAND));
                m.Result = IntPtr.Zero;
            }
            else
            {
                base.WndProc(ref m);
            }
        }
    }
}
