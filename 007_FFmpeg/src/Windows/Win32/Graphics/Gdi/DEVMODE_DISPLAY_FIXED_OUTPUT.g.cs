namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal enum DEVMODE_DISPLAY_FIXED_OUTPUT : uint
{
    /// <summary>
    /// <para>Treat the geometric display surface as an actual rectangular surface.</para>
    /// </summary>
    DMDFO_DEFAULT = 0,
    DMDFO_STRETCH = 1,
    DMDFO_CENTER = 2,
}
