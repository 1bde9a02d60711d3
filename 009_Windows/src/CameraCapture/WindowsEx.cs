/*
 * Hand-written declarations for registering a window class: a WNDCLASSW struct whose lpfnWndProc
 * is a managed delegate, the matching WNDPROC delegate type, and a RegisterClassW import. The
 * import sets SetLastError so that a following Win32Exception reports the failure code.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace CameraCapture
{
    internal struct WNDCLASSW
    {
        public WNDCLASS_STYLES style;
        public WNDPROC lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public HINSTANCE hInstance;
        public HICON hIcon;
        public HCURSOR hCursor;
        public Windows.Win32.Graphics.Gdi.HBRUSH hbrBackground;
        public PCWSTR lpszMenuName;
        public PCWSTR lpszClassName;
    }

    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    internal delegate LRESULT WNDPROC(HWND hWnd, uint uMsg, WPARAM wParam, LPARAM lParam);

    internal static class PInvokeCorrections
    {
        [DllImport("USER32.dll", EntryPoint = "RegisterClassW", SetLastError = true, ExactSpelling = true)]
        internal static extern ushort RegisterClass(WNDCLASSW lpWndClass);
    }
}
