namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum ENUM_DISPLAY_SETTINGS_MODE : uint
{
    /// <summary>
    /// Retrieves the current settings.
    /// </summary>
    ENUM_CURRENT_SETTINGS = 0xFFFFFFFF,
    /// <summary>
    /// Retrieves the default settings for the display device.
    /// </summary>
    ENUM_REGISTRY_SETTINGS = 0xFFFFFFFE,
}
