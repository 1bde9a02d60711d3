namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_DUPLEX : short
{
    /// <summary>
    /// Flat paper, print on one side only.
    /// </summary>
    DMDUP_SIMPLEX = 1,
    /// <summary>
    /// Flip paper vertically (on its long edge) to print on both sides.
    /// </summary>
    DMDUP_VERTICAL = 2,
    /// <summary>
    /// Flip paper horizontally (on its short edge) to print on both sides.
    /// </summary>
    DMDUP_HORIZONTAL = 3,
}
