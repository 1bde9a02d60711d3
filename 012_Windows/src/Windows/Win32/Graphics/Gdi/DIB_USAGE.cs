namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal enum DIB_USAGE : uint
{
    DIB_RGB_COLORS = 0U,
    DIB_PAL_COLORS = 1U,
}
