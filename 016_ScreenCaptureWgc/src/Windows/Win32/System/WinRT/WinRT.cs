using System.Runtime.CompilerServices;

using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32.System.Com
{
    internal unsafe partial struct IUnknown
    {
        internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IUnknown*, Guid*, void**, HRESULT>)lpVtbl[0])((IUnknown*)Unsafe.AsPointer(ref this), riid, ppvObject);
    }
}

namespace Windows.Win32.System.WinRT
{
    internal enum RO_INIT_TYPE
    {
        RO_INIT_SINGLETHREADED = 0,
        RO_INIT_MULTITHREADED = 1,
    }

    internal enum TrustLevel
    {
    }

    internal unsafe partial struct IInspectable
    {
        internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IInspectable*, Guid*, void**, HRESULT>)lpVtbl[0])((IInspectable*)Unsafe.AsPointer(ref this), riid, ppvObject);

        internal HRESULT GetIids(uint* iidCount, Guid** iids) => ((delegate* unmanaged[Stdcall]<IInspectable*, uint*, Guid**, HRESULT>)lpVtbl[3])((IInspectable*)Unsafe.AsPointer(ref this), iidCount, iids);

        internal HRESULT GetRuntimeClassName(HSTRING* className) => ((delegate* unmanaged[Stdcall]<IInspectable*, HSTRING*, HRESULT>)lpVtbl[4])((IInspectable*)Unsafe.AsPointer(ref this), className);

        internal HRESULT GetTrustLevel(TrustLevel* trustLevel) => ((delegate* unmanaged[Stdcall]<IInspectable*, TrustLevel*, HRESULT>)lpVtbl[5])((IInspectable*)Unsafe.AsPointer(ref this), trustLevel);
    }
}

namespace Windows.Win32.System.WinRT.Graphics.Capture
{
    internal unsafe partial struct IGraphicsCaptureItemInterop
    {
        internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, Guid*, void**, HRESULT>)lpVtbl[0])((IGraphicsCaptureItemInterop*)Unsafe.AsPointer(ref this), riid, ppvObject);

        internal HRESULT CreateForWindow(HWND window, Guid* riid, void** result) => ((delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, HWND, Guid*, void**, HRESULT>)lpVtbl[3])((IGraphicsCaptureItemInterop*)Unsafe.AsPointer(ref this), window, riid, result);

        internal HRESULT CreateForMonitor(HMONITOR monitor, Guid* riid, void** result) => ((delegate* unmanaged[Stdcall]<IGraphicsCaptureItemInterop*, HMONITOR, Guid*, void**, HRESULT>)lpVtbl[4])((IGraphicsCaptureItemInterop*)Unsafe.AsPointer(ref this), monitor, riid, result);
    }
}

namespace Windows.Win32.System.WinRT.Direct3D11
{
    internal unsafe partial struct IDirect3DDxgiInterfaceAccess
    {
        internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, Guid*, void**, HRESULT>)lpVtbl[0])((IDirect3DDxgiInterfaceAccess*)Unsafe.AsPointer(ref this), riid, ppvObject);

        internal HRESULT GetInterface(Guid* iid, void** p) => ((delegate* unmanaged[Stdcall]<IDirect3DDxgiInterfaceAccess*, Guid*, void**, HRESULT>)lpVtbl[3])((IDirect3DDxgiInterfaceAccess*)Unsafe.AsPointer(ref this), iid, p);
    }
}
