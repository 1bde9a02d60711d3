using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe struct DXGI_ADAPTER_DESC1
{
    internal __char_128 Description;

    internal uint VendorId;

    internal uint DeviceId;

    internal uint SubSysId;

    internal uint Revision;

    internal nuint DedicatedVideoMemory;

    internal nuint DedicatedSystemMemory;

    internal nuint SharedSystemMemory;

    internal LUID AdapterLuid;

    private uint _Flags;

    internal DXGI_ADAPTER_FLAG Flags
    {
        get => (DXGI_ADAPTER_FLAG)(int)_Flags;
        set => _Flags = (uint)value;
    }
}

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe struct DXGI_SWAP_CHAIN_DESC
{
    internal DXGI_MODE_DESC BufferDesc;

    internal DXGI_SAMPLE_DESC SampleDesc;

    internal DXGI_USAGE BufferUsage;

    internal uint BufferCount;

    internal HWND OutputWindow;

    internal BOOL Windowed;

    internal DXGI_SWAP_EFFECT SwapEffect;

    private uint _Flags;

    internal DXGI_SWAP_CHAIN_FLAG Flags
    {
        get => (DXGI_SWAP_CHAIN_FLAG)(int)_Flags;
        set => _Flags = (uint)value;
    }
}

[Guid("2411E7E1-12AC-4CCF-BD14-9798E8534DC0")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IDXGIAdapter
{
    private void** lpVtbl;

    [ComImport]
    [Guid("2411E7E1-12AC-4CCF-BD14-9798E8534DC0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIObject.Interface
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
        HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput);

        [PreserveSig]
        HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc);

        [PreserveSig]
        HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion);
    }

     [OverloadResolutionPriority(1)]
     internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
     {
         fixed (void** ppvObjectLocal = &ppvObject)
         fixed (Guid* riidLocal = &riid)
         {
             return QueryInterface(riidLocal, ppvObjectLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT SetPrivateData(in Guid Name, uint DataSize, void* pData)
     {
         fixed (Guid* NameLocal = &Name)
         {
             return SetPrivateData(NameLocal, DataSize, pData);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT SetPrivateDataInterface(in Guid Name, IUnknown* pUnknown)
     {
         fixed (Guid* NameLocal = &Name)
         {
             return SetPrivateDataInterface(NameLocal, pUnknown);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetPrivateData(in Guid Name, ref uint pDataSize, void* pData)
     {
         fixed (uint* pDataSizeLocal = &pDataSize)
         fixed (Guid* NameLocal = &Name)
         {
             return GetPrivateData(NameLocal, pDataSizeLocal, pData);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetParent(in Guid riid, out void* ppParent)
     {
         fixed (void** ppParentLocal = &ppParent)
         fixed (Guid* riidLocal = &riid)
         {
             return GetParent(riidLocal, ppParentLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetDesc(out DXGI_ADAPTER_DESC pDesc)
     {
         fixed (DXGI_ADAPTER_DESC* pDescLocal = &pDesc)
         {
             return GetDesc(pDescLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT CheckInterfaceSupport(in Guid InterfaceName, out long pUMDVersion)
     {
         fixed (long* pUMDVersionLocal = &pUMDVersion)
         fixed (Guid* InterfaceNameLocal = &InterfaceName)
         {
             return CheckInterfaceSupport(InterfaceNameLocal, pUMDVersionLocal);
         }
     }

     internal HRESULT QueryInterface<T>(out T* ppv)
         where T : unmanaged
     {
         Guid iid = typeof(T).GUID;
         void* pv;
         HRESULT __result = QueryInterface(&iid, &pv);
         if (__result.Succeeded)
         {
             ppv = (T*)pv;
         }
         else
         {
             ppv = null;
         }

         return __result;
     }
}
internal unsafe partial struct IDXGIAdapter
{
    internal static readonly Guid IID_Guid = new(0x2411E7E1, 0x12AC, 0x4CCF, 0xBD, 0x14, 0x97, 0x98, 0xE8, 0x53, 0x4D, 0xC0);
}

internal unsafe partial struct IDXGIAdapter
{
    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, uint, void*, HRESULT> SetPrivateData_4;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_5;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, uint*, void*, HRESULT> GetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, void**, HRESULT> GetParent_7;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, uint, IDXGIOutput**, HRESULT> EnumOutputs_8;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, DXGI_ADAPTER_DESC*, HRESULT> GetDesc_9;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter*, Guid*, long*, HRESULT> CheckInterfaceSupport_10;
    }
}

[Guid("29038F61-3839-4626-91FD-086879011A05")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IDXGIAdapter1
{
    private void** lpVtbl;

    [ComImport]
    [Guid("29038F61-3839-4626-91FD-086879011A05")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIAdapter.Interface
    {
        [PreserveSig]
        new HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

        [PreserveSig]
        new HRESULT SetPrivateDataInterface(Guid* Name, [Optional] IUnknown* pUnknown);

        [PreserveSig]
        new HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

        [PreserveSig]
        new HRESULT GetParent(Guid* riid, void** ppParent);

        [PreserveSig]
        new HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput);

        [PreserveSig]
        new HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc);

        [PreserveSig]
        new HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion);

        [PreserveSig]
        HRESULT GetDesc1(DXGI_ADAPTER_DESC1* pDesc);
    }

     [OverloadResolutionPriority(1)]
     internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
     {
         fixed (void** ppvObjectLocal = &ppvObject)
         fixed (Guid* riidLocal = &riid)
         {
             return QueryInterface(riidLocal, ppvObjectLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT SetPrivateData(in Guid Name, uint DataSize, void* pData)
     {
         fixed (Guid* NameLocal = &Name)
         {
             return SetPrivateData(NameLocal, DataSize, pData);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT SetPrivateDataInterface(in Guid Name, IUnknown* pUnknown)
     {
         fixed (Guid* NameLocal = &Name)
         {
             return SetPrivateDataInterface(NameLocal, pUnknown);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetPrivateData(in Guid Name, ref uint pDataSize, void* pData)
     {
         fixed (uint* pDataSizeLocal = &pDataSize)
         fixed (Guid* NameLocal = &Name)
         {
             return GetPrivateData(NameLocal, pDataSizeLocal, pData);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetParent(in Guid riid, out void* ppParent)
     {
         fixed (void** ppParentLocal = &ppParent)
         fixed (Guid* riidLocal = &riid)
         {
             return GetParent(riidLocal, ppParentLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetDesc(out DXGI_ADAPTER_DESC pDesc)
     {
         fixed (DXGI_ADAPTER_DESC* pDescLocal = &pDesc)
         {
             return GetDesc(pDescLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT CheckInterfaceSupport(in Guid InterfaceName, out long pUMDVersion)
     {
         fixed (long* pUMDVersionLocal = &pUMDVersion)
         fixed (Guid* InterfaceNameLocal = &InterfaceName)
         {
             return CheckInterfaceSupport(InterfaceNameLocal, pUMDVersionLocal);
         }
     }

     [OverloadResolutionPriority(1)]
     internal HRESULT GetDesc1(out DXGI_ADAPTER_DESC1 pDesc)
     {
         fixed (DXGI_ADAPTER_DESC1* pDescLocal = &pDesc)
         {
             return GetDesc1(pDescLocal);
         }
     }

     internal HRESULT QueryInterface<T>(out T* ppv)
         where T : unmanaged
     {
         Guid iid = typeof(T).GUID;
         void* pv;
         HRESULT __result = QueryInterface(&iid, &pv);
         if (__result.Succeeded)
         {
             ppv = (T*)pv;
         }
         else
         {
             ppv = null;
         }

         return __result;
     }
}
internal unsafe partial struct IDXGIAdapter1
{
    internal static readonly Guid IID_Guid = new(0x29038F61, 0x3839, 0x4626, 0x91, 0xFD, 0x08, 0x68, 0x79, 0x01, 0x1A, 0x05);
}

internal unsafe partial struct IDXGIAdapter1
{
    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, uint, void*, HRESULT> SetPrivateData_4;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_5;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, uint*, void*, HRESULT> GetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, void**, HRESULT> GetParent_7;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint, IDXGIOutput**, HRESULT> EnumOutputs_8;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC*, HRESULT> GetDesc_9;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, Guid*, long*, HRESULT> CheckInterfaceSupport_10;

        internal delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC1*, HRESULT> GetDesc1_11;
    }
}
