// Hand-written in the form CsWin32 generates (CsWin32 is not available): the member Dalvator uses.
namespace Windows.Win32.System.Memory;

[global::System.Flags]
internal enum GLOBAL_ALLOC_FLAGS : uint
{
    GMEM_MOVEABLE = 0x2U,
}
