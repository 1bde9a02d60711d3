namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_TRUETYPE_OPTION : short
{
    /// <summary>
    /// Print TrueType fonts as graphics.
    /// </summary>
    DMTT_BITMAP = 1,
    /// <summary>
    /// Download TrueType fonts as soft fonts.
    /// </summary>
    DMTT_DOWNLOAD = 2,
    /// <summary>
    /// Substitute device fonts for TrueType fonts.
    /// </summary>
    DMTT_SUBDEV = 3,
    /// <summary>
    /// Download TrueType fonts as outline fonts.
    /// </summary>
    DMTT_DOWNLOAD_OUTLINE = 4,
}
