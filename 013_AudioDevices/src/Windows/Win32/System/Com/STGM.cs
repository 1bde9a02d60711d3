#pragma warning disable CS0169, CS0649 // lpVtbl is set by COM, not by managed code
// Hand-written in the form CsWin32 emits: what AudioDevices and the shipped IStorage reference.
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

[Flags]
internal enum STGM : uint
{
    STGM_DIRECT = 0x00000000,
}

internal partial struct STATSTG
{
    internal PWSTR pwcsName;
    internal uint type;
    internal ulong cbSize;
    internal global::System.Runtime.InteropServices.ComTypes.FILETIME mtime;
    internal global::System.Runtime.InteropServices.ComTypes.FILETIME ctime;
    internal global::System.Runtime.InteropServices.ComTypes.FILETIME atime;
    internal STGM grfMode;
    internal uint grfLocksSupported;
    internal Guid clsid;
    internal uint grfStateBits;
    internal uint reserved;
}

internal unsafe partial struct BLOB
{
    internal uint cbSize;
    internal byte* pBlobData;
}

[Guid("0000000C-0000-0000-C000-000000000046")]
internal unsafe partial struct IStream
{
    private void** lpVtbl;
}
