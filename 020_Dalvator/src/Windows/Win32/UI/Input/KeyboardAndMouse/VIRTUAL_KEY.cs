// Hand-written in the form CsWin32 generates (CsWin32 is not available): the keys Dalvator reads.
namespace Windows.Win32.UI.Input.KeyboardAndMouse;

internal enum VIRTUAL_KEY : ushort
{
    VK_LBUTTON = 1,
    VK_MBUTTON = 4,
    VK_SHIFT = 16,
    VK_CONTROL = 17,
}
