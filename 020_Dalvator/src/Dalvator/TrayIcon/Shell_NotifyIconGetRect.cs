// Hand-written in the form CsWin32 generates (CsWin32 is not available): Shell_NotifyIconGetRect for
// NotifyIcon.GetIconRect.
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;

namespace Windows.Win32
{
    internal static unsafe partial class PInvoke
    {
        [global::System.Runtime.InteropServices.DllImport("SHELL32.dll", ExactSpelling = true)]
        internal static extern HRESULT Shell_NotifyIconGetRect(NOTIFYICONIDENTIFIER* identifier, RECT* iconLocation);

        internal static HRESULT Shell_NotifyIconGetRect(in NOTIFYICONIDENTIFIER identifier, out RECT iconLocation)
        {
            fixed (RECT* iconLocationLocal = &iconLocation)
            fixed (NOTIFYICONIDENTIFIER* identifierLocal = &identifier)
            {
                return Shell_NotifyIconGetRect(identifierLocal, iconLocationLocal);
            }
        }
    }
}

namespace Windows.Win32.UI.Shell
{
    internal partial struct NOTIFYICONIDENTIFIER
    {
        internal uint cbSize;
        internal HWND hWnd;
        internal uint uID;
        internal global::System.Guid guidItem;
    }
}
