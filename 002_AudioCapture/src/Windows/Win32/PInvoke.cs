using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Media.Audio;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.Media.Multimedia;

namespace Windows.Win32;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static partial class PInvoke
{
    // Format tags and loopback flag used by AudioCapturer.
    internal const uint WAVE_FORMAT_EXTENSIBLE = 0xFFFE;
    internal const uint WAVE_FORMAT_PCM = 1;
    internal const uint WAVE_FORMAT_IEEE_FLOAT = 3;
    internal const uint AUDCLNT_STREAMFLAGS_LOOPBACK = 0x00020000;

    [DllImport("KERNEL32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL CloseHandle(HANDLE hObject);
}
