// Hand-written in the form CsWin32 generates (CsWin32 is not available): the attributes Dalvator uses.
namespace Windows.Win32.Graphics.Dwm;

internal enum DWMWINDOWATTRIBUTE
{
    DWMWA_EXTENDED_FRAME_BOUNDS = 9,
    DWMWA_CLOAK = 13,
}
