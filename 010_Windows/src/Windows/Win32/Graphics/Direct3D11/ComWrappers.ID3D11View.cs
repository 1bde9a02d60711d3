/*
 * Wraps a native Direct3D 11 view COM object, which adds GetResource to the ID3D11DeviceChild
 * methods, for calls through a pointer to this struct. Vtbl mirrors the native slot order that the
 * lpVtbl field points at, and Interface carries the same methods for runtime COM interop. The in,
 * ref and out overloads pin their managed arguments and forward to the pointer overloads, which
 * OverloadResolutionPriority ranks below them. QueryInterface<T> gives a typed pointer on success
 * and null otherwise.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using IDisposable = System.IDisposable;

namespace Windows.Win32.Graphics.Direct3D11;

/// <include file='ID3D11View.xml' path='doc/member[@name="ID3D11View"]/*' />
[Guid("839D1216-BB2E-412B-B7F4-A9DBEBE08ED1")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11View
{
    /// <summary>
    /// Sits at the start of the struct, because native callers read the function table address from
    /// the first word of an interface pointer.
    /// </summary>
    private void** lpVtbl;

    /// <include file='ID3D11View.QueryInterface.xml' path='doc/member[@name="ID3D11View.QueryInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // Pinning keeps the caller's variables in place while the native method holds their
        // addresses.
        fixed (void** ppvObject_ = &ppvObject)
        fixed (global::System.Guid* riid_ = &riid)
        {
            // The queried pointer is written into the caller's out variable, and the HRESULT is
            // returned unchanged.
            return QueryInterface(riid_, ppvObject_);
        }
    }

    /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid guid, ref uint pDataSize,
        void* pData)
    {
        // The size is passed by reference so the callee can read the caller's value and write a
        // new one back, which is why it is pinned.
        fixed (uint* pDataSize_ = &pDataSize)
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The buffer pointer goes through untouched; the caller keeps it valid.
            return GetPrivateData(guid_, pDataSize_, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid guid, uint DataSize,
        void* pData)
    {
        // Only the GUID needs pinning; the other two arguments are already values or pointers.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The forwarded HRESULT is not checked here.
            return SetPrivateData(guid_, DataSize, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid guid,
        IUnknown* pData)
    {
        // The interface pointer is forwarded as given, with no reference counting done by this
        // wrapper.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // Returns the native result directly.
            return SetPrivateDataInterface(guid_, pData);
        }
    }


    /// <inheritdoc cref="ID3D11DeviceChild.QueryInterface{T}(out T*)"/>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // The requested interface ID is read from T's Guid attribute, so a T without one will not
        // ask for a real interface.
        Guid iid = typeof(T).GUID;
        // Its value is used only when the call succeeds.
        void* ppv2;
        // Both addresses are of stack locals, so no fixed block is needed.
        HRESULT __result = QueryInterface(&iid, &ppv2);

        // The callee's pointer is handed out only on success.
        if (__result.Succeeded)
        {
            // The cast reinterprets the address only. The caller takes over the reference returned
            // by QueryInterface and must Release it.
            ppv = (T*)ppv2;
            return __result;
        }

        // Any failure leaves ppv null, so the caller never receives a stale pointer.
        ppv = null;
        return __result;
    }

    /// <summary>
    /// The same identifier as the Guid attribute above, built from integers. Both must change
    /// together.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x839D1216, 0xBB2E, 0x412B, 0xB7, 0xF4, 0xA9, 0xDB, 0xEB, 0xE0, 0x8E, 0xD1);

    /// <include file='ID3D11View.xml' path='doc/member[@name="ID3D11View"]/*' />
    [ComImport]
    [Guid("839D1216-BB2E-412B-B7F4-A9DBEBE08ED1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : ID3D11DeviceChild.Interface
    {
        /// <inheritdoc cref="ID3D11DeviceChild.GetDevice"/>
        [PreserveSig]
        new unsafe void GetDevice(ID3D11Device** ppDevice);

        /// <inheritdoc cref="ID3D11DeviceChild.GetPrivateData"/>
        [PreserveSig]
        new unsafe global::Windows.Win32.Foundation.HRESULT GetPrivateData(global::System.Guid* guid, uint* pDataSize,
            [Optional] void* pData);

        /// <inheritdoc cref="ID3D11DeviceChild.SetPrivateData"/>
        [PreserveSig]
        new unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateData(global::System.Guid* guid, uint DataSize,
            [Optional] void* pData);

        /// <inheritdoc cref="ID3D11DeviceChild.SetPrivateDataInterface"/>
        [PreserveSig]
        new unsafe global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(global::System.Guid* guid,
            [Optional] IUnknown* pData);

        /// <inheritdoc cref="ID3D11View.GetResource"/>
        [PreserveSig]
        unsafe void GetResource(ID3D11Resource** ppResource);
    }

    /// <summary>
    /// The native slot order is IUnknown in 1 to 3, ID3D11DeviceChild in 4 to 7, and GetResource in
    /// 8. Derived wrappers such as ID3D11UnorderedAccessView repeat these eight slots before their
    /// own, so this order must not change. Each stdcall pointer takes the view pointer first.
    /// </summary>
    internal struct Vtbl
    {
        /// <include file='ID3D11View.QueryInterface.xml' path='doc/member[@name="ID3D11View.QueryInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

        /// <include file='ID3D11View.AddRef.xml' path='doc/member[@name="ID3D11View.AddRef"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, uint> AddRef_2;

        /// <include file='ID3D11View.Release.xml' path='doc/member[@name="ID3D11View.Release"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, uint> Release_3;

        /// <include file='ID3D11DeviceChild.GetDevice.xml' path='doc/member[@name="ID3D11DeviceChild.GetDevice"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, ID3D11Device**, void> GetDevice_4;

        /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_6;

        /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, global::System.Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;

        /// <include file='ID3D11View.GetResource.xml' path='doc/member[@name="ID3D11View.GetResource"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11View*, ID3D11Resource**, void> GetResource_8;
    }
}
