/*
 * Wraps a native Direct3D 11 asynchronous object in a pointer-sized struct whose first field is
 * its vtable, so a pointer to this struct can be handed straight to native code. The nested
 * Interface is the managed COM view, and Vtbl lays out the function-pointer slots in call order.
 * The in/ref overloads pin their arguments and forward to the pointer-taking overloads.
 * QueryInterface<T> finds T's interface ID from its Guid attribute, and IID_Guid holds this
 * interface's own ID.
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

[global::System.Runtime.InteropServices.Guid("4B35D0CD-1E15-4258-9C98-1B1333F6DD3B")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11Asynchronous
{
    /// <summary>
    /// Points at the object's table of function pointers. It must stay the first field so that the
    /// struct's address is the native object's address.
    /// </summary>
    private void** lpVtbl;

    #region Interface

    /// <summary>
    /// Because the interface is IUnknown-based, the runtime supplies QueryInterface, AddRef and
    /// Release as the first three slots, so GetDevice here lines up with slot 4 of Vtbl.
    /// </summary>
    [ComImport]
    [global::System.Runtime.InteropServices.Guid("4B35D0CD-1E15-4258-9C98-1B1333F6DD3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal unsafe interface Interface : ID3D11DeviceChild.Interface
    {
        /// <summary>
        /// PreserveSig keeps the native return value as is instead of turning failing HRESULTs into
        /// exceptions, so callers must check each result themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetDevice(ID3D11Device** ppDevice);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetPrivateData(Guid* guid, uint* pDataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateData(Guid* guid, uint DataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateDataInterface(Guid* guid, [Optional] IUnknown* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetDataSize();
    }

    #endregion

    #region Vtbl

    internal struct Vtbl
    {
        /// <summary>
        /// The slot order, shown by the numeric suffixes, must match the native table exactly. Each
        /// slot takes the object pointer as its first argument.
        /// </summary>
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, void**, HRESULT> QueryInterface_1;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, uint> AddRef_2;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, uint> Release_3;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, ID3D11Device**, void> GetDevice_4;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, uint*, void*, HRESULT> GetPrivateData_5;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, uint, void*, HRESULT> SetPrivateData_6;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;
        internal delegate* unmanaged[Stdcall]<ID3D11Asynchronous*, uint> GetDataSize_8;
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
        Guid iid = typeof(T).GUID;
        void* pv;
        HRESULT hr = QueryInterface(&iid, &pv);
        // On failure ppv is set to null rather than to the uninitialized pv, so a caller that
        // ignores hr gets a null pointer.
        ppv = hr.Succeeded ? (T*)pv : null;
        return hr;
    }

    internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x4B35D0CD, 0x1E15, 0x4258, 0x9C, 0x98, 0x1B, 0x13, 0x33, 0xF6, 0xDD, 0x3B);
}
