// Hand-written in the form CsWin32 generates (CsWin32 is not available): the member Dalvator uses.
namespace Windows.Win32.System.Com;

[global::System.Flags]
internal enum CLSCTX : uint
{
    CLSCTX_INPROC_SERVER = 0x1U,
}
