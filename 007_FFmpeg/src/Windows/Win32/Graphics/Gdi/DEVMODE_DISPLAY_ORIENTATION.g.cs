namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_DISPLAY_ORIENTATION : uint
{
    /// <summary>
    /// Default--landscape
    /// </summary>
    DMDO_DEFAULT = 0,
    /// <summary>
    /// 90 degrees clockwise rotation
    /// </summary>
    DMDO_90 = 1,
    /// <summary>
    /// 180 clockwise rotation
    /// </summary>
    DMDO_180 = 2,
    /// <summary>
    /// 270 degrees clockwise rotation
    /// </summary>
    DMDO_270 = 3,
}
