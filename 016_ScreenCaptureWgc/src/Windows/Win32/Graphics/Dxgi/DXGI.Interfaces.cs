using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

[Guid("AEC22FB8-76F3-4639-9BE0-28EB43A67A2E")]
internal unsafe partial struct IDXGIObject
{
    [ComImport]
    [Guid("AEC22FB8-76F3-4639-9BE0-28EB43A67A2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
    }
}

[Guid("770AAE78-F26F-4DBA-A829-253C83D1B387")]
internal unsafe partial struct IDXGIFactory1
{
    private void** lpVtbl;

    internal HRESULT EnumAdapters1(uint Adapter, IDXGIAdapter1** ppAdapter) => ((delegate* unmanaged[Stdcall]<IDXGIFactory1*, uint, IDXGIAdapter1**, HRESULT>)lpVtbl[12])((IDXGIFactory1*)Unsafe.AsPointer(ref this), Adapter, ppAdapter);
}

internal unsafe partial struct IDXGIAdapter
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIAdapter*)Unsafe.AsPointer(ref this), riid, ppvObject);

    internal HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGIAdapter*)Unsafe.AsPointer(ref this), Name, DataSize, pData);

    internal HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, IUnknown*, HRESULT>)lpVtbl[4])((IDXGIAdapter*)Unsafe.AsPointer(ref this), Name, pUnknown);

    internal HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGIAdapter*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);

    internal HRESULT GetParent(Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, void**, HRESULT>)lpVtbl[6])((IDXGIAdapter*)Unsafe.AsPointer(ref this), riid, ppParent);

    internal HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, uint, IDXGIOutput**, HRESULT>)lpVtbl[7])((IDXGIAdapter*)Unsafe.AsPointer(ref this), Output, ppOutput);

    internal HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, DXGI_ADAPTER_DESC*, HRESULT>)lpVtbl[8])((IDXGIAdapter*)Unsafe.AsPointer(ref this), pDesc);

    internal HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, long*, HRESULT>)lpVtbl[9])((IDXGIAdapter*)Unsafe.AsPointer(ref this), InterfaceName, pUMDVersion);
}

internal unsafe partial struct IDXGIAdapter1
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), riid, ppvObject);

    internal HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, DataSize, pData);

    internal HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, IUnknown*, HRESULT>)lpVtbl[4])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, pUnknown);

    internal HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);

    internal HRESULT GetParent(Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, void**, HRESULT>)lpVtbl[6])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), riid, ppParent);

    internal HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint, IDXGIOutput**, HRESULT>)lpVtbl[7])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Output, ppOutput);

    internal HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC*, HRESULT>)lpVtbl[8])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), pDesc);

    internal HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, long*, HRESULT>)lpVtbl[9])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), InterfaceName, pUMDVersion);

    internal HRESULT GetDesc1(DXGI_ADAPTER_DESC1* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC1*, HRESULT>)lpVtbl[10])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), pDesc);
}

[Guid("AE02EEDB-C735-4690-8D52-5A8DC20213AA")]
internal unsafe partial struct IDXGIOutput
{
    private void** lpVtbl;

    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged => ((IUnknown*)Unsafe.AsPointer(ref this))->QueryInterface(out ppv);

    internal HRESULT GetDesc(out DXGI_OUTPUT_DESC pDesc)
    {
        fixed (DXGI_OUTPUT_DESC* pDescLocal = &pDesc)
        {
            return ((delegate* unmanaged[Stdcall]<IDXGIOutput*, DXGI_OUTPUT_DESC*, HRESULT>)lpVtbl[7])((IDXGIOutput*)Unsafe.AsPointer(ref this), pDescLocal);
        }
    }
}

[Guid("00CDDEA8-939B-4B83-A340-A685226666CC")]
internal unsafe partial struct IDXGIOutput1
{
    private void** lpVtbl;

    internal HRESULT GetDesc(out DXGI_OUTPUT_DESC pDesc)
    {
        fixed (DXGI_OUTPUT_DESC* pDescLocal = &pDesc)
        {
            return ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_OUTPUT_DESC*, HRESULT>)lpVtbl[7])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pDescLocal);
        }
    }
}

[Guid("54EC77FA-1377-44E6-8C32-88FD5F44C84C")]
internal partial struct IDXGIDevice
{
}

[Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
internal unsafe partial struct IDXGISurface
{
    [ComImport]
    [Guid("CAFCB56C-6AC3-4889-BF47-9E23BBD260EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        HRESULT SetPrivateDataInterface(Guid* Name, [Optional] IUnknown* pUnknown);

        [PreserveSig]
        HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        HRESULT GetParent(Guid* riid, void** ppParent);

        [PreserveSig]
        HRESULT GetDevice(Guid* riid, void** ppDevice);

        [PreserveSig]
        HRESULT GetDesc(DXGI_SURFACE_DESC* pDesc);

        [PreserveSig]
        HRESULT Map(DXGI_MAPPED_RECT* pLockedRect, DXGI_MAP_FLAGS MapFlags);
    }
}

[Guid("310D36A0-D2E7-4C0A-AA04-6A9D23B8886A")]
internal unsafe partial struct IDXGISwapChain
{
    [ComImport]
    [Guid("310D36A0-D2E7-4C0A-AA04-6A9D23B8886A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        HRESULT SetPrivateDataInterface(Guid* Name, [Optional] IUnknown* pUnknown);

        [PreserveSig]
        HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        HRESULT GetParent(Guid* riid, void** ppParent);

        [PreserveSig]
        HRESULT GetDevice(Guid* riid, void** ppDevice);

        [PreserveSig]
        HRESULT Present(uint SyncInterval, uint Flags);

        [PreserveSig]
        HRESULT GetBuffer(uint Buffer, Guid* riid, void** ppSurface);

        [PreserveSig]
        HRESULT SetFullscreenState(BOOL Fullscreen, [Optional] IDXGIOutput* pTarget);

        [PreserveSig]
        HRESULT GetFullscreenState([Optional] BOOL* pFullscreen, [Optional] IDXGIOutput** ppTarget);

        [PreserveSig]
        HRESULT GetDesc(DXGI_SWAP_CHAIN_DESC* pDesc);

        [PreserveSig]
        HRESULT ResizeBuffers(uint BufferCount, uint Width, uint Height, DXGI_FORMAT NewFormat, DXGI_SWAP_CHAIN_FLAG SwapChainFlags);

        [PreserveSig]
        HRESULT ResizeTarget(DXGI_MODE_DESC* pNewTargetParameters);

        [PreserveSig]
        HRESULT GetContainingOutput(IDXGIOutput** ppOutput);

        [PreserveSig]
        HRESULT GetFrameStatistics(DXGI_FRAME_STATISTICS* pStats);

        [PreserveSig]
        HRESULT GetLastPresentCount(uint* pLastPresentCount);
    }
}
