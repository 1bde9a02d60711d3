using global::System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal static class PInvoke
{
    internal static unsafe BOOL EnumDisplaySettings(string? lpszDeviceName, ENUM_DISPLAY_SETTINGS_MODE iModeNum, ref global::Windows.Win32.Graphics.Gdi.DEVMODEW lpDevMode)
    {
        fixed (global::Windows.Win32.Graphics.Gdi.DEVMODEW* plpDevMode = &lpDevMode)
        fixed (char* plpszDeviceName = lpszDeviceName)
        {
            return EnumDisplaySettings(plpszDeviceName, iModeNum, plpDevMode);
        }
    }

    [DllImport("USER32.dll", EntryPoint = "EnumDisplaySettingsW", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL EnumDisplaySettings(PCWSTR lpszDeviceName, global::Windows.Win32.Graphics.Gdi.ENUM_DISPLAY_SETTINGS_MODE iModeNum, global::Windows.Win32.Graphics.Gdi.DEVMODEW* lpDevMode);
}
