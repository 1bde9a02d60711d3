#pragma warning disable CS0649 // set by native code
// Hand-written in the form CsWin32 generates (CsWin32 is not available): the WinEvent hook that
// ForegroundWindowTracker sets, and the WinEvent constants it names.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.Accessibility;

internal readonly unsafe partial struct HWINEVENTHOOK
{
    internal readonly void* Value;

    internal bool IsNull => Value == null;
}

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void WINEVENTPROC(HWINEVENTHOOK hWinEventHook, uint @event, HWND hwnd, int idObject, int idChild, uint idEventThread, uint dwmsEventTime);

internal static class WindowEventHookConstants
{
    internal const uint EVENT_SYSTEM_FOREGROUND = 0x0003U;
    internal const uint EVENT_OBJECT_NAMECHANGE = 0x800CU;
    internal const int OBJID_WINDOW = 0;
    internal const int CHILDID_SELF = 0;
}
