#pragma warning disable CS0169, CS0649 // lpVtbl is set by COM, not by managed code
// Hand-written in the form CsWin32 emits: only the vtable slots AudioDevices calls.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Media.Audio;

[Guid("A95664D2-9614-4F35-A746-DE8DB63617E6")]
internal unsafe partial struct IMMDeviceEnumerator
{
    private void** lpVtbl;

    internal HRESULT EnumAudioEndpoints(EDataFlow dataFlow, DEVICE_STATE dwStateMask, IMMDeviceCollection** ppDevices)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDeviceEnumerator*, EDataFlow, DEVICE_STATE, IMMDeviceCollection**, HRESULT>)lpVtbl[3])((IMMDeviceEnumerator*)Unsafe.AsPointer(ref this), dataFlow, dwStateMask, ppDevices);
    }

    internal HRESULT GetDefaultAudioEndpoint(EDataFlow dataFlow, ERole role, IMMDevice** ppEndpoint)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDeviceEnumerator*, EDataFlow, ERole, IMMDevice**, HRESULT>)lpVtbl[4])((IMMDeviceEnumerator*)Unsafe.AsPointer(ref this), dataFlow, role, ppEndpoint);
    }

    internal HRESULT GetDevice(string pwstrId, IMMDevice** ppDevice)
    {
        fixed (char* ppwstrId = pwstrId)
        {
            return ((delegate* unmanaged[Stdcall]<IMMDeviceEnumerator*, PCWSTR, IMMDevice**, HRESULT>)lpVtbl[5])((IMMDeviceEnumerator*)Unsafe.AsPointer(ref this), ppwstrId, ppDevice);
        }
    }

    internal HRESULT RegisterEndpointNotificationCallback(IMMNotificationClient* pClient)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDeviceEnumerator*, IMMNotificationClient*, HRESULT>)lpVtbl[6])((IMMDeviceEnumerator*)Unsafe.AsPointer(ref this), pClient);
    }

    internal HRESULT UnregisterEndpointNotificationCallback(IMMNotificationClient* pClient)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDeviceEnumerator*, IMMNotificationClient*, HRESULT>)lpVtbl[7])((IMMDeviceEnumerator*)Unsafe.AsPointer(ref this), pClient);
    }
}

[Guid("0BD7A1BE-7A1A-44DB-8397-CC5392387B5E")]
internal unsafe partial struct IMMDeviceCollection
{
    private void** lpVtbl;

    internal HRESULT GetCount(out uint pcDevices)
    {
        fixed (uint* ppcDevices = &pcDevices)
        {
            return ((delegate* unmanaged[Stdcall]<IMMDeviceCollection*, uint*, HRESULT>)lpVtbl[3])((IMMDeviceCollection*)Unsafe.AsPointer(ref this), ppcDevices);
        }
    }

    internal HRESULT Item(uint nDevice, IMMDevice** ppDevice)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDeviceCollection*, uint, IMMDevice**, HRESULT>)lpVtbl[4])((IMMDeviceCollection*)Unsafe.AsPointer(ref this), nDevice, ppDevice);
    }
}

[Guid("D666063F-1587-4E43-81F1-B948E807363F")]
internal unsafe partial struct IMMDevice
{
    private void** lpVtbl;

    internal HRESULT QueryInterface(Guid* riid, void** ppvObject)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDevice*, Guid*, void**, HRESULT>)lpVtbl[0])((IMMDevice*)Unsafe.AsPointer(ref this), riid, ppvObject);
    }

    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        Guid iid = typeof(T).GUID;
        void* comPointer;
        var result = QueryInterface(&iid, &comPointer);
        ppv = result.Succeeded ? (T*)comPointer : null;
        return result;
    }

    internal HRESULT OpenPropertyStore(global::Windows.Win32.System.Com.STGM stgmAccess, global::Windows.Win32.UI.Shell.PropertiesSystem.IPropertyStore** ppProperties)
    {
        return ((delegate* unmanaged[Stdcall]<IMMDevice*, global::Windows.Win32.System.Com.STGM, global::Windows.Win32.UI.Shell.PropertiesSystem.IPropertyStore**, HRESULT>)lpVtbl[4])((IMMDevice*)Unsafe.AsPointer(ref this), stgmAccess, ppProperties);
    }

    internal HRESULT GetId(out PWSTR ppstrId)
    {
        fixed (PWSTR* pppstrId = &ppstrId)
        {
            return ((delegate* unmanaged[Stdcall]<IMMDevice*, PWSTR*, HRESULT>)lpVtbl[5])((IMMDevice*)Unsafe.AsPointer(ref this), pppstrId);
        }
    }

    internal HRESULT GetState(out DEVICE_STATE pdwState)
    {
        fixed (DEVICE_STATE* ppdwState = &pdwState)
        {
            return ((delegate* unmanaged[Stdcall]<IMMDevice*, DEVICE_STATE*, HRESULT>)lpVtbl[6])((IMMDevice*)Unsafe.AsPointer(ref this), ppdwState);
        }
    }
}

[Guid("1BE09788-6894-4089-8586-9A2A6C265AC5")]
internal unsafe partial struct IMMEndpoint
{
    private void** lpVtbl;

    internal HRESULT GetDataFlow(out EDataFlow pDataFlow)
    {
        fixed (EDataFlow* ppDataFlow = &pDataFlow)
        {
            return ((delegate* unmanaged[Stdcall]<IMMEndpoint*, EDataFlow*, HRESULT>)lpVtbl[3])((IMMEndpoint*)Unsafe.AsPointer(ref this), ppDataFlow);
        }
    }
}

/// <summary>
/// Only passed by pointer: the callbacks are implemented by the managed AudioDevices.IMMNotificationClient.
/// </summary>
[Guid("7991EEC9-7E89-4D85-8390-6C703CEC60C0")]
internal unsafe partial struct IMMNotificationClient
{
    private void** lpVtbl;
}
