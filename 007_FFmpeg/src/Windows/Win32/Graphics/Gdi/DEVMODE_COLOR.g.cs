namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_COLOR : short
{
    /// <summary>
    /// Print in monochrome.
    /// </summary>
    DMCOLOR_MONOCHROME = 1,
    /// <summary>
    /// Print in color.
    /// </summary>
    DMCOLOR_COLOR = 2,
}
