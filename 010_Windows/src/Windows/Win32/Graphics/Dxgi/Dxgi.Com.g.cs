// Hand-written in the form CsWin32 emits: the vtable methods the code calls, at their slot index.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

[Guid("AEC22FB8-76F3-4639-9BE0-28EB43A67A2E")]
internal unsafe partial struct IDXGIObject
{
    private void** lpVtbl;

    [ComImport]
    [Guid("AEC22FB8-76F3-4639-9BE0-28EB43A67A2E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface
    {
        [PreserveSig]
        HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown);

        [PreserveSig]
        HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        HRESULT GetParent(Guid* riid, void** ppParent);
    }
}

[Guid("3D3E0379-F9DE-4D58-BB6C-18D62992F1A6")]
internal unsafe partial struct IDXGIDeviceSubObject
{
    private void** lpVtbl;

    [ComImport]
    [Guid("3D3E0379-F9DE-4D58-BB6C-18D62992F1A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIObject.Interface
    {
        [PreserveSig]
        new HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        new HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown);

        [PreserveSig]
        new HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        new HRESULT GetParent(Guid* riid, void** ppParent);

        [PreserveSig]
        HRESULT GetDevice(Guid* riid, void** ppDevice);
    }
}

[Guid("310D36A0-D2E7-4C0A-AA04-6A9D23B8886A")]
internal unsafe partial struct IDXGISwapChain
{
    private void** lpVtbl;

    [ComImport]
    [Guid("310D36A0-D2E7-4C0A-AA04-6A9D23B8886A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIDeviceSubObject.Interface, IDXGIObject.Interface
    {
        [PreserveSig]
        new HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        new HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown);

        [PreserveSig]
        new HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        new HRESULT GetParent(Guid* riid, void** ppParent);

        [PreserveSig]
        new HRESULT GetDevice(Guid* riid, void** ppDevice);

        [PreserveSig]
        HRESULT Present(uint SyncInterval, uint Flags);

        [PreserveSig]
        HRESULT GetBuffer(uint Buffer, Guid* riid, void** ppSurface);

        [PreserveSig]
        HRESULT SetFullscreenState(BOOL Fullscreen, IDXGIOutput* pTarget);

        [PreserveSig]
        HRESULT GetFullscreenState(BOOL* pFullscreen, IDXGIOutput** ppTarget);

        [PreserveSig]
        HRESULT GetDesc(DXGI_SWAP_CHAIN_DESC* pDesc);

        [PreserveSig]
        HRESULT ResizeBuffers(uint BufferCount, uint Width, uint Height, DXGI_FORMAT NewFormat, uint SwapChainFlags);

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

[Guid("035F3AB4-482E-4E50-B41F-8A7F8BD8960B")]
internal unsafe partial struct IDXGIResource
{
    private void** lpVtbl;

    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIResource*, Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIResource*)Unsafe.AsPointer(ref this), riid, ppvObject);

    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObjectLocal = &ppvObject)
        fixed (Guid* riidLocal = &riid)
            return QueryInterface(riidLocal, ppvObjectLocal);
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
    internal HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, DXGI_ADAPTER_DESC*, HRESULT>)lpVtbl[8])((IDXGIAdapter*)Unsafe.AsPointer(ref this), pDesc);
    internal HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, long*, HRESULT>)lpVtbl[9])((IDXGIAdapter*)Unsafe.AsPointer(ref this), InterfaceName, pUMDVersion);
}

internal unsafe partial struct IDXGIAdapter1
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* Name, IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, IUnknown*, HRESULT>)lpVtbl[4])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, pUnknown);
    internal HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);
    internal HRESULT GetParent(global::System.Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, void**, HRESULT>)lpVtbl[6])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), riid, ppParent);
    internal HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint, IDXGIOutput**, HRESULT>)lpVtbl[7])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), Output, ppOutput);
    internal HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC*, HRESULT>)lpVtbl[8])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), pDesc);
    internal HRESULT CheckInterfaceSupport(global::System.Guid* InterfaceName, long* pUMDVersion) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, long*, HRESULT>)lpVtbl[9])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), InterfaceName, pUMDVersion);
    internal HRESULT GetDesc1(DXGI_ADAPTER_DESC1* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC1*, HRESULT>)lpVtbl[10])((IDXGIAdapter1*)Unsafe.AsPointer(ref this), pDesc);
}

internal unsafe partial struct IDXGIOutput
{
    internal global::Windows.Win32.Foundation.HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[0])((IDXGIOutput*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, uint, void*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[3])((IDXGIOutput*)Unsafe.AsPointer(ref this), Name, DataSize, pData);
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(global::System.Guid* Name, global::Windows.Win32.System.Com.IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[4])((IDXGIOutput*)Unsafe.AsPointer(ref this), Name, pUnknown);
    internal global::Windows.Win32.Foundation.HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, uint*, void*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[5])((IDXGIOutput*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);
    internal global::Windows.Win32.Foundation.HRESULT GetParent(global::System.Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[6])((IDXGIOutput*)Unsafe.AsPointer(ref this), riid, ppParent);
    internal global::Windows.Win32.Foundation.HRESULT GetDesc(global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.DXGI_OUTPUT_DESC*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[7])((IDXGIOutput*)Unsafe.AsPointer(ref this), pDesc);
    internal global::Windows.Win32.Foundation.HRESULT GetDisplayModeList(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT EnumFormat, global::Windows.Win32.Graphics.Dxgi.DXGI_ENUM_MODES Flags, uint* pNumModes, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT, global::Windows.Win32.Graphics.Dxgi.DXGI_ENUM_MODES, uint*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[8])((IDXGIOutput*)Unsafe.AsPointer(ref this), EnumFormat, Flags, pNumModes, pDesc);
    internal global::Windows.Win32.Foundation.HRESULT FindClosestMatchingMode(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatch, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatch, global::Windows.Win32.System.Com.IUnknown* pConcernedDevice) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC*, global::Windows.Win32.System.Com.IUnknown*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[9])((IDXGIOutput*)Unsafe.AsPointer(ref this), pModeToMatch, pClosestMatch, pConcernedDevice);
    internal global::Windows.Win32.Foundation.HRESULT GetGammaControlCapabilities(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[13])((IDXGIOutput*)Unsafe.AsPointer(ref this), pGammaCaps);
    internal global::Windows.Win32.Foundation.HRESULT SetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[14])((IDXGIOutput*)Unsafe.AsPointer(ref this), pArray);
    internal global::Windows.Win32.Foundation.HRESULT GetGammaControl(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArray) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[15])((IDXGIOutput*)Unsafe.AsPointer(ref this), pArray);
    internal global::Windows.Win32.Foundation.HRESULT GetFrameStatistics(global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS* pStats) => ((delegate* unmanaged[Stdcall]<IDXGIOutput*, global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS*, global::Windows.Win32.Foundation.HRESULT>)lpVtbl[18])((IDXGIOutput*)Unsafe.AsPointer(ref this), pStats);
}

internal unsafe partial struct IDXGIOutput1
{
    internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIOutput1*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGIOutput1*)Unsafe.AsPointer(ref this), Name, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(Guid* Name, IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, IUnknown*, HRESULT>)lpVtbl[4])((IDXGIOutput1*)Unsafe.AsPointer(ref this), Name, pUnknown);
    internal HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGIOutput1*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);
    internal HRESULT GetParent(Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, Guid*, void**, HRESULT>)lpVtbl[6])((IDXGIOutput1*)Unsafe.AsPointer(ref this), riid, ppParent);
    internal HRESULT GetDesc(DXGI_OUTPUT_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_OUTPUT_DESC*, HRESULT>)lpVtbl[7])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pDesc);
    internal HRESULT GetDisplayModeList(DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, uint* pNumModes, DXGI_MODE_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FORMAT, DXGI_ENUM_MODES, uint*, DXGI_MODE_DESC*, HRESULT>)lpVtbl[8])((IDXGIOutput1*)Unsafe.AsPointer(ref this), EnumFormat, Flags, pNumModes, pDesc);
    internal HRESULT FindClosestMatchingMode(DXGI_MODE_DESC* pModeToMatch, DXGI_MODE_DESC* pClosestMatch, IUnknown* pConcernedDevice) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_MODE_DESC*, DXGI_MODE_DESC*, IUnknown*, HRESULT>)lpVtbl[9])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pModeToMatch, pClosestMatch, pConcernedDevice);
    internal HRESULT GetGammaControlCapabilities(DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCaps) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL_CAPABILITIES*, HRESULT>)lpVtbl[13])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pGammaCaps);
    internal HRESULT SetGammaControl(DXGI_GAMMA_CONTROL* pArray) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL*, HRESULT>)lpVtbl[14])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pArray);
    internal HRESULT GetGammaControl(DXGI_GAMMA_CONTROL* pArray) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_GAMMA_CONTROL*, HRESULT>)lpVtbl[15])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pArray);
    internal HRESULT GetFrameStatistics(DXGI_FRAME_STATISTICS* pStats) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FRAME_STATISTICS*, HRESULT>)lpVtbl[18])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pStats);
    internal HRESULT GetDisplayModeList1(DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, uint* pNumModes, DXGI_MODE_DESC1* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_FORMAT, DXGI_ENUM_MODES, uint*, DXGI_MODE_DESC1*, HRESULT>)lpVtbl[19])((IDXGIOutput1*)Unsafe.AsPointer(ref this), EnumFormat, Flags, pNumModes, pDesc);
    internal HRESULT FindClosestMatchingMode1(DXGI_MODE_DESC1* pModeToMatch, DXGI_MODE_DESC1* pClosestMatch, IUnknown* pConcernedDevice) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, DXGI_MODE_DESC1*, DXGI_MODE_DESC1*, IUnknown*, HRESULT>)lpVtbl[20])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pModeToMatch, pClosestMatch, pConcernedDevice);
    internal HRESULT DuplicateOutput(IUnknown* pDevice, IDXGIOutputDuplication** ppOutputDuplication) => ((delegate* unmanaged[Stdcall]<IDXGIOutput1*, IUnknown*, IDXGIOutputDuplication**, HRESULT>)lpVtbl[22])((IDXGIOutput1*)Unsafe.AsPointer(ref this), pDevice, ppOutputDuplication);
}

internal unsafe partial struct IDXGIOutputDuplication
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), Name, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* Name, Win32.System.Com.IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, Win32.System.Com.IUnknown*, HRESULT>)lpVtbl[4])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), Name, pUnknown);
    internal HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);
    internal HRESULT GetParent(global::System.Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, global::System.Guid*, void**, HRESULT>)lpVtbl[6])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), riid, ppParent);
    internal void GetDesc(DXGI_OUTDUPL_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_OUTDUPL_DESC*, void>)lpVtbl[7])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), pDesc);
    internal HRESULT AcquireNextFrame(uint TimeoutInMilliseconds, DXGI_OUTDUPL_FRAME_INFO* pFrameInfo, IDXGIResource** ppDesktopResource) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_FRAME_INFO*, IDXGIResource**, HRESULT>)lpVtbl[8])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), TimeoutInMilliseconds, pFrameInfo, ppDesktopResource);
    internal HRESULT GetFrameDirtyRects(uint DirtyRectsBufferSize, RECT* pDirtyRectsBuffer, uint* pDirtyRectsBufferSizeRequired) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, RECT*, uint*, HRESULT>)lpVtbl[9])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), DirtyRectsBufferSize, pDirtyRectsBuffer, pDirtyRectsBufferSizeRequired);
    internal HRESULT GetFrameMoveRects(uint MoveRectsBufferSize, DXGI_OUTDUPL_MOVE_RECT* pMoveRectBuffer, uint* pMoveRectsBufferSizeRequired) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, DXGI_OUTDUPL_MOVE_RECT*, uint*, HRESULT>)lpVtbl[10])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), MoveRectsBufferSize, pMoveRectBuffer, pMoveRectsBufferSizeRequired);
    internal HRESULT GetFramePointerShape(uint PointerShapeBufferSize, void* pPointerShapeBuffer, uint* pPointerShapeBufferSizeRequired, DXGI_OUTDUPL_POINTER_SHAPE_INFO* pPointerShapeInfo) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, uint, void*, uint*, DXGI_OUTDUPL_POINTER_SHAPE_INFO*, HRESULT>)lpVtbl[11])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), PointerShapeBufferSize, pPointerShapeBuffer, pPointerShapeBufferSizeRequired, pPointerShapeInfo);
    internal HRESULT MapDesktopSurface(DXGI_MAPPED_RECT* pLockedRect) => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, DXGI_MAPPED_RECT*, HRESULT>)lpVtbl[12])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this), pLockedRect);
    internal HRESULT ReleaseFrame() => ((delegate* unmanaged[Stdcall]<IDXGIOutputDuplication*, HRESULT>)lpVtbl[14])((IDXGIOutputDuplication*)Unsafe.AsPointer(ref this));
}

internal unsafe partial struct IDXGISurface
{
    internal HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT>)lpVtbl[0])((IDXGISurface*)Unsafe.AsPointer(ref this), riid, ppvObject);
    internal HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, uint, void*, HRESULT>)lpVtbl[3])((IDXGISurface*)Unsafe.AsPointer(ref this), Name, DataSize, pData);
    internal HRESULT SetPrivateDataInterface(global::System.Guid* Name, Win32.System.Com.IUnknown* pUnknown) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, Win32.System.Com.IUnknown*, HRESULT>)lpVtbl[4])((IDXGISurface*)Unsafe.AsPointer(ref this), Name, pUnknown);
    internal HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, uint*, void*, HRESULT>)lpVtbl[5])((IDXGISurface*)Unsafe.AsPointer(ref this), Name, pDataSize, pData);
    internal HRESULT GetParent(global::System.Guid* riid, void** ppParent) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT>)lpVtbl[6])((IDXGISurface*)Unsafe.AsPointer(ref this), riid, ppParent);
    internal HRESULT GetDevice(global::System.Guid* riid, void** ppDevice) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, global::System.Guid*, void**, HRESULT>)lpVtbl[7])((IDXGISurface*)Unsafe.AsPointer(ref this), riid, ppDevice);
    internal HRESULT GetDesc(DXGI_SURFACE_DESC* pDesc) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, DXGI_SURFACE_DESC*, HRESULT>)lpVtbl[8])((IDXGISurface*)Unsafe.AsPointer(ref this), pDesc);
    internal HRESULT Map(DXGI_MAPPED_RECT* pLockedRect, DXGI_MAP_FLAGS MapFlags) => ((delegate* unmanaged[Stdcall]<IDXGISurface*, DXGI_MAPPED_RECT*, DXGI_MAP_FLAGS, HRESULT>)lpVtbl[9])((IDXGISurface*)Unsafe.AsPointer(ref this), pLockedRect, MapFlags);
}
