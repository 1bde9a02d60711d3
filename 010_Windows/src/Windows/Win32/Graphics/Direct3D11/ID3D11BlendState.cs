/*
 * Exposes a native Direct3D 11 blend-state object through a struct whose first field is its vtable
 * pointer, together with a COM interface view and a Vtbl of eight slots. GetDesc(out) pins the
 * caller's D3D11_BLEND_DESC and lets the native GetDesc write the description into it. The other
 * in/ref overloads likewise pin their arguments for the length of the call and forward to the
 * pointer-taking overloads. QueryInterface<T> resolves another interface by T's Guid attribute.
 */
#pragma warning disable
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.System.Com;
namespace Windows.Win32.Graphics.Direct3D11;

[global::System.Runtime.InteropServices.Guid("75B68FAA-347D-4159-8F45-A0640F01CD9A")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11BlendState
{
    private void** lpVtbl;

    /// <summary>
    /// OverloadResolutionPriority makes the compiler prefer this managed overload when a call could
    /// bind to either one.
    /// </summary>
    [OverloadResolutionPriority(1)]
    internal void GetDesc(out D3D11_BLEND_DESC pDesc)
    {
        // The out parameter may refer to a movable heap location, so it is pinned while the native
        // method writes through the pointer into the caller's variable.
        fixed (D3D11_BLEND_DESC* ppDesc = &pDesc)
        {
            GetDesc(ppDesc);
        }
    }

    #region Interface

    [ComImport]
    [global::System.Runtime.InteropServices.Guid("75B68FAA-347D-4159-8F45-A0640F01CD9A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface Interface : ID3D11DeviceChild.Interface
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetDevice(ID3D11Device** ppDevice);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetPrivateData(Guid* guid, uint* pDataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateData(Guid* guid, uint DataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateDataInterface(Guid* guid, [Optional] IUnknown* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetDesc(D3D11_BLEND_DESC* pDesc);
    }

    #endregion

    #region Vtbl

    internal struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, void**, HRESULT> QueryInterface_1;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, uint> AddRef_2;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, uint> Release_3;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, ID3D11Device**, void> GetDevice_4;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, uint*, void*, HRESULT> GetPrivateData_5;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, uint, void*, HRESULT> SetPrivateData_6;
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;
        /// <summary>
        /// Slot 8 follows the seven slots shared with IUnknown and the device-child methods. Adding
        /// or moving a slot would send every later call to the wrong native function.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<ID3D11BlendState*, D3D11_BLEND_DESC*, void> GetDesc_8;
    }

    #endregion

    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** pppvObject = &ppvObject)
        fixed (Guid* priid = &riid)
        {
            return QueryInterface(priid, pppvObject);
        }
    }

    /// <summary>
    /// pDataSize is passed by ref, so the value the caller sets goes in and whatever the native
    /// method writes comes back in the same variable. pData is passed through unpinned because it
    /// is already a pointer.
    /// </summary>
    [OverloadResolutionPriority(1)]
    internal HRESULT GetPrivateData(in Guid guid, ref uint pDataSize, void* pData)
    {
        fixed (uint* ppDataSize = &pDataSize)
        fixed (Guid* pguid = &guid)
        {
            return GetPrivateData(pguid, ppDataSize, pData);
        }
    }

    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateData(in Guid guid, uint DataSize, void* pData)
    {
        fixed (Guid* pguid = &guid)
        {
            return SetPrivateData(pguid, DataSize, pData);
        }
    }

    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateDataInterface(in Guid guid, IUnknown* pData)
    {
        fixed (Guid* pguid = &guid)
        {
            return SetPrivateDataInterface(pguid, pData);
        }
    }

    internal HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
    {
        // typeof(T).GUID reads T's Guid attribute. For example, T = ID3D11BlendState gives the
        // same value as IID_Guid below.
        Guid iid = typeof(T).GUID;
        void* pv;
        HRESULT hr = QueryInterface(&iid, &pv);
        ppv = hr.Succeeded ? (T*)pv : null;
        return hr;
    }

    internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x75B68FAA, 0x347D, 0x4159, 0x8F, 0x45, 0xA0, 0x64, 0x0F, 0x01, 0xCD, 0x9A);
}
