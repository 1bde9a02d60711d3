// Hand-written in the form CsWin32 generates (CsWin32 is not available): the formats ClipboardService sets.
namespace Windows.Win32.System.Ole;

internal enum CLIPBOARD_FORMAT : ushort
{
    CF_DIB = 8,
    CF_UNICODETEXT = 13,
    CF_HDROP = 15,
}
