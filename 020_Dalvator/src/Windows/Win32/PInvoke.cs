// Hand-written in the form CsWin32 generates (CsWin32 is not available): the functions Dalvator calls.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dwm;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.Security.Credentials;
using Windows.Win32.Storage.FileSystem;
using Windows.Win32.System.Com;
using Windows.Win32.System.Memory;
using Windows.Win32.System.SystemInformation;
using Windows.Win32.UI.Accessibility;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.WindowsAndMessaging;
using Point = System.Drawing.Point;

namespace Windows.Win32;

internal static unsafe partial class PInvoke
{
    internal const uint BI_RGB = 0U;
    internal const byte AC_SRC_OVER = 0;
    internal const byte AC_SRC_ALPHA = 1;
    internal const uint WMSZ_LEFT = 1U;
    internal const uint WMSZ_RIGHT = 2U;
    internal const uint WMSZ_TOP = 3U;
    internal const uint WMSZ_TOPLEFT = 4U;
    internal const uint WMSZ_TOPRIGHT = 5U;
    internal const uint WMSZ_BOTTOM = 6U;
    internal const uint WMSZ_BOTTOMLEFT = 7U;
    internal const uint WMSZ_BOTTOMRIGHT = 8U;

    internal static HRESULT HRESULT_FROM_WIN32(WIN32_ERROR error) => (HRESULT)(error == 0 ? 0U : ((uint)error & 0xFFFF) | 0x80070000);

    // Windows and messages
    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetWindowLongW", SetLastError = true)]
    internal static extern int GetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "SetWindowLongW", SetLastError = true)]
    internal static extern int SetWindowLong(HWND hWnd, WINDOW_LONG_PTR_INDEX nIndex, int dwNewLong);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HWND GetWindow(HWND hWnd, GET_WINDOW_CMD uCmd);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern BOOL IsWindowVisible(HWND hWnd);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL SetWindowDisplayAffinity(HWND hWnd, WINDOW_DISPLAY_AFFINITY dwAffinity);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, SET_WINDOW_POS_FLAGS uFlags);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL GetWindowRect(HWND hWnd, out RECT lpRect);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "SendMessageW", SetLastError = true)]
    internal static extern LRESULT SendMessage(HWND hWnd, uint Msg, WPARAM wParam, LPARAM lParam);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HWND GetForegroundWindow();

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HWND GetShellWindow();

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HWND WindowFromPoint(Point Point);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern uint GetWindowThreadProcessId(HWND hWnd, [Optional] uint* lpdwProcessId);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetWindowTextW", SetLastError = true)]
    internal static extern int GetWindowText(HWND hWnd, char* lpString, int nMaxCount);

    internal static int GetWindowText(HWND hWnd, Span<char> lpString)
    {
        fixed (char* p = lpString) return GetWindowText(hWnd, p, lpString.Length);
    }

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "GetClassNameW", SetLastError = true)]
    internal static extern int GetClassName(HWND hWnd, char* lpClassName, int nMaxCount);

    internal static int GetClassName(HWND hWnd, Span<char> lpClassName)
    {
        fixed (char* p = lpClassName) return GetClassName(hWnd, p, lpClassName.Length);
    }

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL UpdateLayeredWindow(HWND hWnd, HDC hdcDst, [Optional] Point* pptDst, [Optional] SIZE* psize, HDC hdcSrc, [Optional] Point* pptSrc, COLORREF crKey, [Optional] BLENDFUNCTION* pblend, UPDATE_LAYERED_WINDOW_FLAGS dwFlags);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HWINEVENTHOOK SetWinEventHook(uint eventMin, uint eventMax, HMODULE hmodWinEventProc, WINEVENTPROC pfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern BOOL UnhookWinEvent(HWINEVENTHOOK hWinEventHook);

    // Input and monitors
    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL GetCursorPos(out Point lpPoint);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern short GetAsyncKeyState(int vKey);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern uint SendInput(uint cInputs, INPUT* pInputs, int cbSize);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HMONITOR MonitorFromPoint(Point pt, MONITOR_FROM_FLAGS dwFlags);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HMONITOR MonitorFromRect(in RECT lprc, MONITOR_FROM_FLAGS dwFlags);

    [DllImport("USER32.dll", ExactSpelling = true)]
    internal static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);

    // Clipboard and global memory
    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL OpenClipboard(HWND hWndNewOwner);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL EmptyClipboard();

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL CloseClipboard();

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HANDLE SetClipboardData(uint uFormat, HANDLE hMem);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HWND GetOpenClipboardWindow();

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HGLOBAL GlobalAlloc(GLOBAL_ALLOC_FLAGS uFlags, nuint dwBytes);

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HGLOBAL GlobalFree(HGLOBAL hMem);

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern void* GlobalLock(HGLOBAL hMem);

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL GlobalUnlock(HGLOBAL hMem);

    // GDI and DWM
    [DllImport("GDI32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HBITMAP CreateDIBSection(HDC hdc, in BITMAPINFO pbmi, DIB_USAGE usage, out void* ppvBits, HANDLE hSection, uint offset);

    [DllImport("GDI32.dll", ExactSpelling = true)]
    internal static extern HDC CreateCompatibleDC(HDC hdc);

    [DllImport("GDI32.dll", ExactSpelling = true)]
    internal static extern HGDIOBJ SelectObject(HDC hdc, HGDIOBJ h);

    [DllImport("GDI32.dll", ExactSpelling = true)]
    internal static extern BOOL DeleteDC(HDC hdc);

    [DllImport("GDI32.dll", ExactSpelling = true)]
    internal static extern BOOL DeleteObject(HGDIOBJ ho);

    [DllImport("dwmapi.dll", ExactSpelling = true)]
    internal static extern HRESULT DwmGetWindowAttribute(HWND hwnd, DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);

    [DllImport("dwmapi.dll", ExactSpelling = true)]
    internal static extern HRESULT DwmSetWindowAttribute(HWND hwnd, DWMWINDOWATTRIBUTE dwAttribute, void* pvAttribute, uint cbAttribute);

    // Credential Manager
    [DllImport("ADVAPI32.dll", ExactSpelling = true, EntryPoint = "CredReadW", SetLastError = true)]
    internal static extern BOOL CredRead(char* TargetName, CRED_TYPE Type, uint Flags, CREDENTIALW** Credential);

    [DllImport("ADVAPI32.dll", ExactSpelling = true, EntryPoint = "CredWriteW", SetLastError = true)]
    internal static extern BOOL CredWrite(CREDENTIALW* Credential, uint Flags);

    [DllImport("ADVAPI32.dll", ExactSpelling = true)]
    internal static extern void CredFree(void* Buffer);

    // COM and Shell
    [DllImport("OLE32.dll", ExactSpelling = true)]
    internal static extern HRESULT CoCreateInstance(in Guid rclsid, [MarshalAs(UnmanagedType.IUnknown)] object? pUnkOuter, CLSCTX dwClsContext, in Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);

    [DllImport("OLE32.dll", ExactSpelling = true)]
    internal static extern void CoTaskMemFree([Optional] void* pv);

    [DllImport("SHELL32.dll", ExactSpelling = true)]
    internal static extern HRESULT SHCreateItemFromParsingName([MarshalAs(UnmanagedType.LPWStr)] string pszPath, [MarshalAs(UnmanagedType.IUnknown)] object? pbc, in Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);

    // System
    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL GetPhysicallyInstalledSystemMemory(out ulong TotalMemoryInKilobytes);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetDiskFreeSpaceExW", SetLastError = true)]
    internal static extern BOOL GetDiskFreeSpaceEx([MarshalAs(UnmanagedType.LPWStr)] string lpDirectoryName, [Optional] ulong* lpFreeBytesAvailableToCaller, [Optional] ulong* lpTotalNumberOfBytes, [Optional] ulong* lpTotalNumberOfFreeBytes);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "MoveFileExW", SetLastError = true)]
    internal static extern BOOL MoveFileEx([MarshalAs(UnmanagedType.LPWStr)] string lpExistingFileName, [MarshalAs(UnmanagedType.LPWStr)] string lpNewFileName, MOVE_FILE_FLAGS dwFlags);

    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetModuleHandleW", SetLastError = true)]
    internal static extern HMODULE GetModuleHandle(char* lpModuleName);

    internal static FreeLibrarySafeHandle GetModuleHandle(string lpModuleName)
    {
        // The module is not loaded by this call, so the safe handle must not free it.
        fixed (char* p = lpModuleName) return new FreeLibrarySafeHandle((nint)GetModuleHandle(p).Value, ownsHandle: false);
    }

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL FreeLibrary(HMODULE hLibModule);

    [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true, BestFitMapping = false)]
    internal static extern FARPROC GetProcAddress(SafeHandle hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

    [DllImport("KERNEL32.dll", ExactSpelling = true)]
    internal static extern int GetUserDefaultGeoName(char* geoName, int geoNameCount);

    internal static int GetUserDefaultGeoName(Span<char> geoName)
    {
        fixed (char* p = geoName) return GetUserDefaultGeoName(p, geoName.Length);
    }
}

internal partial class FreeLibrarySafeHandle : SafeHandle
{
    internal FreeLibrarySafeHandle() : base(0, true) { }

    internal FreeLibrarySafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(0, ownsHandle) => SetHandle(preexistingHandle);

    public override bool IsInvalid => handle == 0;

    protected override bool ReleaseHandle() => PInvoke.FreeLibrary(new HMODULE(handle));
}
