using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

/// <summary>The MONITORINFOEX structure contains information about a display monitor, with its device name.</summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal partial struct MONITORINFOEXW
{
    internal MONITORINFO monitorInfo;

    /// <summary>A string that specifies the device name of the monitor being used.</summary>
    internal __char_32 szDevice;
}
