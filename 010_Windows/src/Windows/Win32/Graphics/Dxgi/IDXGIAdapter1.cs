/*
 * Exposes a DXGI adapter (the IDXGIAdapter1 COM interface) to C# in two forms: an unmanaged struct
 * that is used through pointers to native objects, and a runtime-marshalled COM interface. The
 * struct's `in`/`out` overloads pin their by-reference arguments and forward to pointer-taking
 * overloads of the same name. Vtbl records the native function-pointer table that the lpVtbl field
 * points to, in slot order.
 */
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
[global::System.Runtime.InteropServices.Guid("29038F61-3839-4626-91FD-086879011A05")]
internal unsafe partial struct IDXGIAdapter1
{
    /// <summary>
    /// The struct holds only this vtable pointer, so an IDXGIAdapter1* has the layout of a native
    /// COM object pointer and can be cast from one returned by native code.
    /// </summary>
    private void** lpVtbl;

    /// <summary>
    /// Priority 1 makes the compiler prefer this `in`/`out` overload over the pointer overload
    /// whenever a call could bind to either.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // Both references may point into movable managed memory, so they stay pinned for the
        // length of the native call and are released when it returns.
        fixed (void** ppvObject_local = &ppvObject)
        fixed (global::System.Guid* riid_local = &riid)
            return QueryInterface(riid_local, ppvObject_local);
    }

    /// <summary>
    /// Only the GUID is pinned; pData is already a raw pointer and DataSize bytes from it are
    /// passed through unchanged.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
    {
        fixed (global::System.Guid* Name_local = &Name)
            return SetPrivateData(Name_local, DataSize, pData);
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT SetPrivateDataInterface(in global::System.Guid Name, IUnknown* pUnknown)
    {
        fixed (global::System.Guid* Name_local = &Name)
            return SetPrivateDataInterface(Name_local, pUnknown);
    }

    /// <summary>
    /// pDataSize is by ref rather than out because the callee receives the caller's value through
    /// the pointer and may also write a new one back.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
    {
        fixed (uint* pDataSize_local = &pDataSize)
        fixed (global::System.Guid* Name_local = &Name)
            return GetPrivateData(Name_local, pDataSize_local, pData);
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
    {
        fixed (void** ppParent_local = &ppParent)
        fixed (global::System.Guid* riid_local = &riid)
            return GetParent(riid_local, ppParent_local);
    }

    /// <summary>
    /// The descriptor is written straight into the caller's variable through the pinned pointer,
    /// with no intermediate copy here.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetDesc(out DXGI_ADAPTER_DESC pDesc)
    {
        fixed (DXGI_ADAPTER_DESC* pDesc_local = &pDesc)
            return GetDesc(pDesc_local);
    }

    /// <summary>
    /// pUMDVersion receives whatever the native call writes through the pointer; check the HRESULT
    /// before relying on it.
    /// </summary>
    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT CheckInterfaceSupport(in global::System.Guid InterfaceName, out long pUMDVersion)
    {
        fixed (long* pUMDVersion_local = &pUMDVersion)
        fixed (global::System.Guid* InterfaceName_local = &InterfaceName)
            return CheckInterfaceSupport(InterfaceName_local, pUMDVersion_local);
    }

    [global::System.Runtime.CompilerServices.OverloadResolutionPriorityAttribute(1)]
    internal HRESULT GetDesc1(out DXGI_ADAPTER_DESC1 pDesc)
    {
        fixed (DXGI_ADAPTER_DESC1* pDesc_local = &pDesc)
            return GetDesc1(pDesc_local);
    }

    /// <summary>
    /// Looks up T's interface ID from typeof(T).GUID, so T should be a struct type that carries a
    /// Guid attribute, as this struct does.
    /// </summary>
    internal HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
    {
        global::System.Guid guid = typeof(T).GUID;
        void* ppv2;
        HRESULT result = QueryInterface(&guid, &ppv2);
        // On failure ppv is set to null rather than left holding an unchecked pointer; the HRESULT
        // is returned either way so the caller can tell which happened.
        if (result.Succeeded)
        {
            ppv = (T*)ppv2;
        }
        else
        {
            ppv = null;
        }

        return result;
    }

    /// <summary>
    /// Built from its numeric parts, these values match the Guid attribute string: 688099169 is
    /// 0x29038F61, 14393 is 0x3839, 17958 is 0x4626, and the bytes 145, 253, 8, 104, 121, 1, 26, 5
    /// are 91 FD 08 68 79 01 1A 05.
    /// </summary>
    internal static readonly global::System.Guid IID_Guid = new global::System.Guid(688099169u, (ushort)14393, (ushort)17958, 145, 253, 8, 104, 121, 1, 26, 5);

    /// <summary>
    /// The COM interop form derives from IDXGIAdapter.Interface and redeclares the inherited
    /// members with `new`, keeping them in the same order as the Vtbl slots.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("29038F61-3839-4626-91FD-086879011A05")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : IDXGIAdapter.Interface
    {
        /// <summary>
        /// PreserveSig returns each HRESULT as is instead of turning failures into exceptions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetPrivateData(global::System.Guid* Name, uint DataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT SetPrivateDataInterface(global::System.Guid* Name, [global::System.Runtime.InteropServices.Optional] IUnknown* pUnknown);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetPrivateData(global::System.Guid* Name, uint* pDataSize, void* pData);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetParent(global::System.Guid* riid, void** ppParent);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT CheckInterfaceSupport(global::System.Guid* InterfaceName, long* pUMDVersion);

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        new unsafe HRESULT GetDesc1(DXGI_ADAPTER_DESC1* pDesc);
    }

    /// <summary>
    /// Field order matches the native slot order shown by each suffix: three IUnknown slots, then
    /// private data and parent, then the adapter methods, with GetDesc1 last. Reordering or
    /// inserting fields would call the wrong native function.
    /// </summary>
    internal struct Vtbl
    {
        /// <summary>
        /// Every entry takes the object pointer as its first argument and uses the stdcall
        /// convention.
        /// </summary>
        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint> AddRef_2;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint> Release_3;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_4;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_5;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_6;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, void**, HRESULT> GetParent_7;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, uint, IDXGIOutput**, HRESULT> EnumOutputs_8;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC*, HRESULT> GetDesc_9;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, global::System.Guid*, long*, HRESULT> CheckInterfaceSupport_10;

        internal unsafe delegate* unmanaged[Stdcall]<IDXGIAdapter1*, DXGI_ADAPTER_DESC1*, HRESULT> GetDesc1_11;
    }
}
