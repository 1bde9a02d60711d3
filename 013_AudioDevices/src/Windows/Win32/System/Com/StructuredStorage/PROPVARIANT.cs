#pragma warning disable CS0169, CS0649 // lpVtbl is set by COM, not by managed code
// Hand-written in the form CsWin32 emits: the union members AudioDevices reads, plus BLOB, which
// gives the union its native size (16 bytes on x86, 24 on x64), as GetValue and PropVariantClear
// write the whole variant.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com.StructuredStorage;

internal partial struct PROPVARIANT
{
    internal _Anonymous_e__Union Anonymous;

    [StructLayout(LayoutKind.Explicit)]
    internal partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        internal _Anonymous_e__Struct Anonymous;

        internal partial struct _Anonymous_e__Struct
        {
            internal VARENUM vt;
            internal ushort wReserved1;
            internal ushort wReserved2;
            internal ushort wReserved3;
            internal _Anonymous_e__Union Anonymous;

            [StructLayout(LayoutKind.Explicit)]
            internal unsafe partial struct _Anonymous_e__Union
            {
                [FieldOffset(0)]
                internal PWSTR pwszVal;

                [FieldOffset(0)]
                internal IStorage* pStorage;

                [FieldOffset(0)]
                internal BLOB blob;
            }
        }
    }
}

[global::System.Runtime.InteropServices.Guid("0000000D-0000-0000-C000-000000000046")]
internal unsafe partial struct IEnumSTATSTG
{
    private void** lpVtbl;
}
