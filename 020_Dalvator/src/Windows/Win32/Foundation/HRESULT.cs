// Hand-written in the form CsWin32 generates (CsWin32 is not available): the codes Dalvator compares
// with; the struct itself is the linked 006_Common HRESULT.g.cs.
namespace Windows.Win32.Foundation;

internal readonly partial struct HRESULT
{
    internal static readonly HRESULT MF_E_HW_MFT_FAILED_START_STREAMING = (HRESULT)unchecked((int)0xC00D3704);
    internal static readonly HRESULT MF_E_VIDEO_RECORDING_DEVICE_INVALIDATED = (HRESULT)unchecked((int)0xC00D3EA2);
}
