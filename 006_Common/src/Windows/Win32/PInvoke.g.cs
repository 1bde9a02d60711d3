using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.HiDpi;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

/// <summary>
/// Defines the set of externally available methods.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static class PInvoke
{
    internal const uint MONITORINFOF_PRIMARY = 1u;

    /// <summary>
    /// The <c><see href="https://learn.microsoft.com/windows/desktop/api/shellscalingapi/nf-shellscalingapi-getdpiformonitor">GetDpiForMonitor</see></c> function
    /// </summary>
    /// <param name="hmonitor">
    /// <para><c>Type: <c><see href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-hmonitor">HMONITOR</see></c></c></para>
    /// <para>The monitor that is being queried.</para>
    /// </param>
    /// <param name="dpiType">
    /// <para><c>Type: <c>MONITOR_DPI_TYPE</c></c></para>
    /// <para>The type of DPI being queried. Possible values are from the <c>MONITOR_DPI_TYPE</c> enumeration.</para>
    /// </param>
    /// <param name="dpiX">
    /// <para><c>Type: <c>UINT*</c></c></para>
    /// <para>The value of the DPI along the X axis. This value always refers to the horizontal edge, even when the screen is rotated.</para>
    /// </param>
    /// <param name="dpiY">
    /// <para><c>Type: <c>UINT*</c></c></para>
    /// <para>The value of the DPI along the Y axis. This value always refers to the vertical edge, even when the screen is rotated.</para>
    /// </param>
    /// <returns>
    /// <para><c>Type: <c><see href="https://learn.microsoft.com/previous-versions/windows/desktop/api/winerror/nf-winerror-hresult_failed">HRESULT</see></c></c></para>
    /// <para>This function returns the following values.</para>
    /// <para><c>S_OK</c>: Success. <c>E_INVALIDARG</c>: One of the parameter values is invalid. <c>E_FAIL</c>: Attempt to get the DPI for a monitor failed.</para>
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/shellscalingapi/nf-shellscalingapi-getdpiformonitor">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("api-ms-win-shcore-scaling-l1-1-1.dll", EntryPoint = "GetDpiForMonitor", ExactSpelling = true)]
    internal static extern unsafe HRESULT GetDpiForMonitor(HMONITOR hmonitor, MONITOR_DPI_TYPE dpiType, uint* dpiX, uint* dpiY);

    /// <summary>
    /// The <c><see href="https://learn.microsoft.com/windows/desktop/api/handleapi/nf-handleapi-closehandle">CloseHandle</see></c> function closes an
    /// open object handle.
    /// </summary>
    /// <param name="hObject">
    /// <para><c>Type: <c>HANDLE</c></c></para>
    /// <para>A valid handle to an open object.</para>
    /// </param>
    /// <returns>
    /// <para><c>Type: <c>BOOL</c></c></para>
    /// <para>If the function succeeds, the return value is nonzero.</para>
    /// <para>If the function fails, the return value is zero. To get extended error information, call <c>GetLastError</c>.</para>
    /// </returns>
    /// <remarks>
    /// <para>
    /// The <c>CloseHandle</c> function invalidates the object handle, decrements the object's handle count, and performs object retention checks.
    /// After the last handle to an object is closed, the object is removed from the system.
    /// </para>
    /// <para>If the application is running under a debugger, the function will throw an exception if it receives either a handle value that is not valid or a pseudo-handle value.</para>
    /// </remarks>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/handleapi/nf-handleapi-closehandle">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("KERNEL32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL CloseHandle(HANDLE hObject);

    /// <summary>
    /// The <c><see href="https://learn.microsoft.com/windows/desktop/api/winuser/nf-winuser-enumdisplaymonitors">EnumDisplayMonitors</see></c>
    /// function enumerates display monitors (including invisible pseudo-monitors associated with the mirroring drivers) that intersect a region of
    /// the virtual-screen.
    /// </summary>
    /// <param name="hdc">
    /// <para>
    /// <c>Type: <c><see href="https://learn.microsoft.com/windows/win32/gdi/device-contexts">HDC</see></c></c>
    /// </para>
    /// <para>
    /// A handle to a display device context that defines the visible region of interest. If this parameter is <c>NULL</c>, the <c>hdcMonitor</c>
    /// parameter passed to the callback function will be <c>NULL</c>, and the visible region of interest is the virtual screen that encompasses all the displays on the desktop.
    /// </para>
    /// </param>
    /// <param name="lprcClip">
    /// <para><c>Type: <c>LPCRECT</c></c></para>
    /// <para>
    /// A pointer to a <c><see href="https://learn.microsoft.com/windows/win32/api/windef/ns-windef-rect">RECT</see></c> structure that specifies a
    /// clipping rectangle. The region of interest is the intersection of the clipping rectangle with the visible region specified by <c>hdc</c>. If
    /// <c>hdc</c> is non-<c>NULL</c>, the coordinates of the clipping rectangle are relative to the origin of the hdc. If <c>hdc</c> is <c>NULL</c>,
    /// the coordinates are virtual-screen coordinates. This parameter can be <c>NULL</c> if you don't want to clip the region specified by the
    /// <c>hdc</c> parameter.
    /// </para>
    /// </param>
    /// <param name="lpfnEnum">
    /// <para><c>Type: <c><see href="https://learn.microsoft.com/windows/win32/api/winuser/nc-winuser-monitorenumproc">MONITORENUMPROC</see></c></c></para>
    /// <para>
    /// A pointer to a <c><see href="https://learn.microsoft.com/windows/desktop/api/winuser/nf-winuser-enumdisplaymonitors">MonitorEnumProc</see></c>
    /// application-defined callback function.
    /// </para>
    /// </param>
    /// <param name="dwData">
    /// <para><c>Type: <c>LPARAM</c></c></para>
    /// <para>Application-defined data that <c>EnumDisplayMonitors</c> passes directly to the <c>MonitorEnumProc</c> function.</para>
    /// </param>
    /// <returns>
    /// <para><c>Type: <c><see href="https://learn.microsoft.com/windows/desktop/api/windef/ns-windef-windef-bool">BOOL</see></c></c></para>
    /// <para>If the function succeeds, the return value is nonzero.</para>
    /// <para>If the function fails, the return value is zero.</para>
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-enumdisplaymonitors">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "EnumDisplayMonitors", ExactSpelling = true)]
    internal static extern unsafe BOOL EnumDisplayMonitors(HDC hdc, [Optional] RECT* lprcClip, [MarshalAs(UnmanagedType.FunctionPtr)] MONITORENUMPROC lpfnEnum, LPARAM dwData);

    /// <summary>
    /// <para><c>GetMonitorInfo</c> retrieves information about a display monitor.</para>
    /// </summary>
    /// <param name="hMonitor">
    /// <para>Type: <c><see href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-hmonitor">HMONITOR</see></c></para>
    /// <para>A handle to the display monitor of interest.</para>
    /// </param>
    /// <param name="lpmi">
    /// <para><c>Type: <c>LPMONITORINFO</c></c></para>
    /// <para>
    /// A pointer to a <c><see href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-monitorinfo">MONITORINFO</see></c> or
    /// <c>MONITORINFOEX</c> structure that receives information about the specified display monitor.
    /// </para>
    /// <para>
    /// <c>You must set the </c><c>cbSize</c><c> member of the structure to </c><c>sizeof</c><c>(</c><c>MONITORINFO</c><c>) or </c><c>sizeof</c><c>(</c><c>MONITORINFOEX</c><c>)
    /// before calling the <c>GetMonitorInfo</c> function</c>. Doing so lets the function determine the type of structure you are passing to it.
    /// </para>
    /// <para>
    /// The <c>MONITORINFOEX</c> structure is a superset of the <c>MONITORINFO</c> structure. The <c>MONITORINFOEX</c> structure adds a string member
    /// to contain a name for the display monitor.
    /// </para>
    /// </param>
    /// <returns>
    /// <para>Type: <c><see href="https://learn.microsoft.com/windows/desktop/api/windef/ns-windef-windef-bool">WINBOOL</see></c></para>
    /// <para>
    /// If the function succeeds, the return value is nonzero. If the function fails, the return value is zero. To get extended error information, call <c><see href="/windows/desktop/api/errhandlingapi/nf-errhandlingapi-getlasterror">GetLastError</see></c>.
    /// </para>
    /// </returns>
    /// <remarks>
    /// <para>
    /// If the <c><see cref="MONITORINFOF_PRIMARY"/></c> flag is set, this is the primary display
    /// monitor. The origin of the desktop coordinate space is at the upper-left corner of the primary display monitor.
    /// </para>
    /// <para>
    /// Note the application distinguishes the different monitors using the <c>szDevice</c> member of the
    /// <c><a href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-monitorinfoexa">MONITORINFOEX</a></c> structure.
    /// </para>
    /// </remarks>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getmonitorinfoa">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "GetMonitorInfoW", ExactSpelling = true)]
    internal static extern unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, MONITORINFO* lpmi);

    /// <summary>
    /// Retrieves the specified system metric or system configuration setting.
    /// </summary>
    /// <param name="nIndex">
    /// <para><c>Type: <c>int</c></c></para>
    /// <para>The system metric or configuration setting to be retrieved.</para>
    /// <para>
    /// This parameter can be one of the following values. Note that all SM_CX* values are widths and all SM_CY* values are heights. Also note that
    /// all settings designed to return Boolean data represent <see langword="TRUE"/> as any nonzero value, and <see langword="FALSE"/> as a zero value.
    /// </para>
    /// </param>
    /// <returns>
    /// <para><c>Type: <c>int</c></c></para>
    /// <para>
    /// If the function succeeds, the return value is the requested system metric or configuration flag. If the function fails, the return value is 0. <c>GetLastError</c> does not provide extended error information.
    /// </para>
    /// </returns>
    /// <remarks>
    /// <para><c>System metrics</c> are the dimensions of Windows display elements and are always measured in pixels.</para>
    /// </remarks>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getsystemmetrics">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "GetSystemMetrics", ExactSpelling = true)]
    internal static extern int GetSystemMetrics(SYSTEM_METRICS_INDEX nIndex);

    /// <summary>
    /// <para><c>MonitorFromPoint</c> retrieves a handle to the display monitor that contains a specified point.</para>
    /// </summary>
    /// <param name="pt">
    /// <para>Type: <c>POINT</c></para>
    /// <para>A <c><a href="https://learn.microsoft.com/windows/desktop/api/windef/ns-windef-point">POINT</a></c> structure that specifies the point of interest in virtual-screen coordinates.</para>
    /// </param>
    /// <param name="dwFlags">
    /// <para>Type: <c>DWORD</c></para>
    /// <para>Determines the function's return value if the point is not contained within any display monitor.</para>
    /// <para>This parameter can be one of the following values.</para>
    /// <list type="table">
    /// <listheader>
    /// <term>Value</term>
    /// <description>Meaning</description>
    /// </listheader>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTONEAREST</c></term>
    /// <description>
    /// <para>0x00000002</para>
    /// <para>Returns a handle to the display monitor that is nearest to the point.</para>
    /// </description>
    /// </item>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTONULL</c></term>
    /// <description>
    /// <para>0x00000000</para>
    /// <para>Returns <see langword="null"/>.</para>
    /// </description>
    /// </item>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTOPRIMARY</c></term>
    /// <description>
    /// <para>0x00000001</para>
    /// <para>Returns a handle to the primary display monitor.</para>
    /// </description>
    /// </item>
    /// </list>
    /// </param>
    /// <returns>
    /// <para>Type: <c><a href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-hmonitor">HMONITOR</a></c></para>
    /// <para>
    /// If the point is contained by a display monitor, the return value is an <c><a href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-hmonitor">HMONITOR</a></c> handle to that display monitor.
    /// </para>
    /// <para>
    /// If the point is not contained by a display monitor, the return value depends on the value of <i>dwFlags</i>.
    /// </para>
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-monitorfrompoint">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "MonitorFromPoint", ExactSpelling = true)]
    internal static extern HMONITOR MonitorFromPoint(global::System.Drawing.Point pt, MONITOR_FROM_FLAGS dwFlags);

    /// <summary>
    /// <para><c>MonitorFromWindow</c> retrieves a handle to the display monitor that has the largest area of intersection with the bounding rectangle of a specified window.</para>
    /// </summary>
    /// <param name="hwnd"> <para>Type: <c>HWND</c></para> <para>A handle to the window of interest.</para> </param>
    /// <param name="dwFlags">
    /// <para>Type: <c>DWORD</c></para>
    /// <para>Determines the function's return value if the window does not intersect any display monitor.</para>
    /// <para>This parameter can be one of the following values.</para>
    /// <list type="table">
    /// <listheader>
    /// <term>Value</term>
    /// <description>Meaning</description>
    /// </listheader>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTONEAREST</c></term>
    /// <description>
    /// <para>0x00000002</para>
    /// <para>Returns a handle to the display monitor that is nearest to the window.</para>
    /// </description>
    /// </item>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTONULL</c></term>
    /// <description>
    /// <para>0x00000000</para>
    /// <para>Returns <see langword="null"/>.</para>
    /// </description>
    /// </item>
    /// <item>
    /// <term><c>MONITOR_DEFAULTTOPRIMARY</c></term>
    /// <description>
    /// <para>0x00000001</para>
    /// <para>Returns a handle to the primary display monitor.</para>
    /// </description>
    /// </item>
    /// </list>
    /// </param>
    /// <returns>
    /// <para>Type: <c>HMONITOR</c></para>
    /// <para>
    /// If the window intersects one or more display monitor rectangles, the return value is an <c><a href="https://learn.microsoft.com/windows/win32/api/winuser/ns-winuser-hmonitor">HMONITOR</a></c> handle to the display monitor that has
    /// the largest area of intersection with the window.
    /// </para>
    /// <para>
    /// If the window does not intersect a display monitor, the return value depends on the value of <i>dwFlags</i>.
    /// </para>
    /// </returns>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-monitorfromwindow">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "MonitorFromWindow", ExactSpelling = true)]
    internal static extern HMONITOR MonitorFromWindow(HWND hwnd, MONITOR_FROM_FLAGS dwFlags);

    /// <summary>
    /// <para>
    /// <c>Returns a handle to the foreground window</c> (the window  with which the user is currently working).
    /// </para>
    /// </summary>
    /// <returns>
    /// <para>Type: <c>HWND</c></para>
    /// <para>
    /// <c>The return value is a handle to the foreground window. The foreground window can be </c><see langword="null"/><c> in certain circumstances, such as when a window is losing activation.</c>
    /// </para>
    /// </returns>
    /// <remarks>
    /// <para>
    /// <c>To obtain information about the foreground window, including its process identifier, call the GetWindowThreadProcessId function.</c>
    /// </para>
    /// </remarks>
    /// <seealso href="https://learn.microsoft.com/windows/win32/api/winuser/nf-winuser-getforegroundwindow">Learn more about this API from learn.microsoft.com</seealso>
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    [DllImport("USER32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = true)]
    internal static extern HWND GetForegroundWindow();

    /// <inheritdoc cref="GetDpiForMonitor(HMONITOR, MONITOR_DPI_TYPE, uint*, uint*)"/>
    [OverloadResolutionPriority(1)]
    internal static unsafe HRESULT GetDpiForMonitor(HMONITOR hmonitor, MONITOR_DPI_TYPE dpiType, out uint dpiX, out uint dpiY)
    {
        fixed (uint* pdpiY = &dpiY)
        fixed (uint* pdpiX = &dpiX)
        {
            var __result_dpiX = GetDpiForMonitor(hmonitor, dpiType, pdpiX, pdpiY);
            return __result_dpiX;
        }
    }

    /// <inheritdoc cref="GetMonitorInfo(HMONITOR, MONITORINFO*)"/>
    [OverloadResolutionPriority(1)]
    internal static unsafe BOOL GetMonitorInfo(HMONITOR hMonitor, ref MONITORINFO lpmi)
    {
        fixed (MONITORINFO* plpmi = &lpmi)
        {
            var __result_lpmi = GetMonitorInfo(hMonitor, plpmi);
            return __result_lpmi;
        }
    }
}
