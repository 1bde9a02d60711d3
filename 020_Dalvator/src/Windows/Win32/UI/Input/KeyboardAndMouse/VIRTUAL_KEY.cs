#pragma warning disable CS0649 // set by native code
// Hand-written in the form CsWin32 generates (CsWin32 is not available): the keys Dalvator reads and
// the wheel input the scrolling capture injects.
using System.Runtime.InteropServices;

namespace Windows.Win32.UI.Input.KeyboardAndMouse;

internal enum VIRTUAL_KEY : ushort
{
    VK_LBUTTON = 1,
    VK_MBUTTON = 4,
    VK_SHIFT = 16,
    VK_CONTROL = 17,
}

internal partial struct INPUT
{
    internal INPUT_TYPE type;
    internal _Anonymous_e__Union Anonymous;

    /// <summary>Only the mouse member is declared; it is the largest, so the union keeps its native size.</summary>
    [StructLayout(LayoutKind.Explicit)]
    internal partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        internal MOUSEINPUT mi;
    }
}

internal partial struct MOUSEINPUT
{
    internal int dx;
    internal int dy;
    internal int mouseData;
    internal MOUSE_EVENT_FLAGS dwFlags;
    internal uint time;
    internal nuint dwExtraInfo;
}

internal enum INPUT_TYPE : uint
{
    INPUT_MOUSE = 0U,
}

[global::System.Flags]
internal enum MOUSE_EVENT_FLAGS : uint
{
    MOUSEEVENTF_WHEEL = 0x0800U,
}
