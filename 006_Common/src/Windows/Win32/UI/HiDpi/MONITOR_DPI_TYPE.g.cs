using System.CodeDom.Compiler;

namespace Windows.Win32.UI.HiDpi;

/// <summary>Identifies the dots per inch (dpi) setting for a monitor.</summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal enum MONITOR_DPI_TYPE
{
    MDT_EFFECTIVE_DPI = 0,
    MDT_ANGULAR_DPI = 1,
    MDT_RAW_DPI = 2,
    MDT_DEFAULT = 0,
}
