namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_COLLATE : short
{
    /// <summary>
    /// No collation of multiple copies.
    /// </summary>
    DMCOLLATE_FALSE = 0,
    /// <summary>
    /// Collate multiple copies.
    /// </summary>
    DMCOLLATE_TRUE = 1,
}
