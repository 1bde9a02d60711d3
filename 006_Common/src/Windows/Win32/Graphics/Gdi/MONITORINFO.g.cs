using System.CodeDom.Compiler;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi;

/// <summary>The MONITORINFO structure contains information about a display monitor.</summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct MONITORINFO
{
    /// <summary>The size of the structure, in bytes. Set it before calling GetMonitorInfo.</summary>
    internal uint cbSize;

    /// <summary>The display monitor rectangle, in virtual-screen coordinates.</summary>
    internal RECT rcMonitor;

    /// <summary>The work area rectangle of the display monitor, in virtual-screen coordinates.</summary>
    internal RECT rcWork;

    /// <summary>Attributes of the display monitor; MONITORINFOF_PRIMARY marks the primary one.</summary>
    internal uint dwFlags;
}
