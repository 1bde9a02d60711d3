using System.Runtime.InteropServices;

namespace Windows.Win32;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct __char_128
{
    private const int SpanLength = 128;
    internal unsafe fixed char Value[SpanLength];

    public override readonly unsafe string ToString()
    {
        fixed (char* pThis = Value)
        {
            return new ReadOnlySpan<char>(pThis, SpanLength).SliceAtNull().ToString();
        }
    }
}
