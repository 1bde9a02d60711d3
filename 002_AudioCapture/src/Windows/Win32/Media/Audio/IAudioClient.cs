#pragma warning disable CS0649 // lpVtbl is set by COM, not by managed code
// Hand-written in the form CsWin32 emits: only the vtable slots AudioCapturer calls.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Media.Audio;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal partial struct WAVEFORMATEX
{
    internal ushort wFormatTag;
    internal ushort nChannels;
    internal uint nSamplesPerSec;
    internal uint nAvgBytesPerSec;
    internal ushort nBlockAlign;
    internal ushort wBitsPerSample;
    internal ushort cbSize;
}

internal enum AUDCLNT_SHAREMODE
{
    AUDCLNT_SHAREMODE_SHARED = 0,
    AUDCLNT_SHAREMODE_EXCLUSIVE = 1,
}

[Guid("D666063F-1587-4E43-81F1-B948E807363F")]
internal unsafe partial struct IMMDevice
{
    private void** lpVtbl;

    /// <param name="pActivationParams">A PROPVARIANT*; always null here.</param>
    internal HRESULT Activate(in Guid iid, CLSCTX dwClsCtx, [Optional] void* pActivationParams, out void* ppInterface)
    {
        fixed (void** pppInterface = &ppInterface)
        fixed (Guid* piid = &iid)
        {
            return ((delegate* unmanaged[Stdcall]<IMMDevice*, Guid*, CLSCTX, void*, void**, HRESULT>)lpVtbl[3])((IMMDevice*)Unsafe.AsPointer(ref this), piid, dwClsCtx, pActivationParams, pppInterface);
        }
    }
}

[Guid("1CB9AD4C-DBFA-4C32-B178-C2F568A703B2")]
internal unsafe partial struct IAudioClient
{
    private void** lpVtbl;

    internal HRESULT Initialize(AUDCLNT_SHAREMODE ShareMode, uint StreamFlags, long hnsBufferDuration, long hnsPeriodicity, WAVEFORMATEX* pFormat, [Optional] Guid* AudioSessionGuid)
    {
        return ((delegate* unmanaged[Stdcall]<IAudioClient*, AUDCLNT_SHAREMODE, uint, long, long, WAVEFORMATEX*, Guid*, HRESULT>)lpVtbl[3])((IAudioClient*)Unsafe.AsPointer(ref this), ShareMode, StreamFlags, hnsBufferDuration, hnsPeriodicity, pFormat, AudioSessionGuid);
    }

    internal HRESULT GetMixFormat(out WAVEFORMATEX* ppDeviceFormat)
    {
        fixed (WAVEFORMATEX** pppDeviceFormat = &ppDeviceFormat)
        {
            return ((delegate* unmanaged[Stdcall]<IAudioClient*, WAVEFORMATEX**, HRESULT>)lpVtbl[8])((IAudioClient*)Unsafe.AsPointer(ref this), pppDeviceFormat);
        }
    }

    internal HRESULT Start()
    {
        return ((delegate* unmanaged[Stdcall]<IAudioClient*, HRESULT>)lpVtbl[10])((IAudioClient*)Unsafe.AsPointer(ref this));
    }

    internal HRESULT Stop()
    {
        return ((delegate* unmanaged[Stdcall]<IAudioClient*, HRESULT>)lpVtbl[11])((IAudioClient*)Unsafe.AsPointer(ref this));
    }

    internal HRESULT GetService(in Guid riid, out void* ppv)
    {
        fixed (void** pppv = &ppv)
        fixed (Guid* priid = &riid)
        {
            return ((delegate* unmanaged[Stdcall]<IAudioClient*, Guid*, void**, HRESULT>)lpVtbl[14])((IAudioClient*)Unsafe.AsPointer(ref this), priid, pppv);
        }
    }
}

[Guid("C8ADBD64-E71E-48A0-A4DE-185C395CD317")]
internal unsafe partial struct IAudioCaptureClient
{
    private void** lpVtbl;

    internal HRESULT GetBuffer(out byte* ppData, out uint pNumFramesToRead, out uint pdwFlags, [Optional] ulong* pu64DevicePosition, [Optional] ulong* pu64QPCPosition)
    {
        fixed (uint* ppdwFlags = &pdwFlags)
        fixed (uint* ppNumFramesToRead = &pNumFramesToRead)
        fixed (byte** pppData = &ppData)
        {
            return ((delegate* unmanaged[Stdcall]<IAudioCaptureClient*, byte**, uint*, uint*, ulong*, ulong*, HRESULT>)lpVtbl[3])((IAudioCaptureClient*)Unsafe.AsPointer(ref this), pppData, ppNumFramesToRead, ppdwFlags, pu64DevicePosition, pu64QPCPosition);
        }
    }

    internal HRESULT ReleaseBuffer(uint NumFramesRead)
    {
        return ((delegate* unmanaged[Stdcall]<IAudioCaptureClient*, uint, HRESULT>)lpVtbl[4])((IAudioCaptureClient*)Unsafe.AsPointer(ref this), NumFramesRead);
    }
}
