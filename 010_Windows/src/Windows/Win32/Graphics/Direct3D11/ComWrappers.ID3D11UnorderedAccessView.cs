/*
 * Wraps a native Direct3D 11 unordered-access-view COM object so that managed code can call it
 * through a pointer to this struct. The vtable pointer is the struct's data, and Vtbl lists the
 * function slots in native order; Interface extends the ID3D11View and ID3D11DeviceChild interop
 * interfaces with GetDesc. Each in, ref or out overload pins its managed arguments and forwards to
 * the pointer overload of the same name. OverloadResolutionPriority makes the compiler prefer
 * these overloads, and QueryInterface<T> turns the raw call into a typed pointer that is null on
 * failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using IDisposable = System.IDisposable;

namespace Windows.Win32.Graphics.Direct3D11;

/// <include file='ID3D11UnorderedAccessView.xml' path='doc/member[@name="ID3D11UnorderedAccessView"]/*' />
[Guid("28ACF509-7F5C-48F6-8611-F316010A6380")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11UnorderedAccessView
{
    /// <summary>
    /// Must stay at the start of the struct: native code treats the address of this struct as a COM
    /// interface pointer and reads the function table address from its first word.
    /// </summary>
    private void** lpVtbl;

    /// <include file='ID3D11View.QueryInterface.xml' path='doc/member[@name="ID3D11View.QueryInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // fixed keeps both variables at a stable address during the native call, since a ref or
        // out target may sit in a movable heap object.
        fixed (void** ppvObject_ = &ppvObject)
        fixed (global::System.Guid* riid_ = &riid)
        {
            // The returned pointer lands directly in the caller's out variable, and the HRESULT is
            // passed through unchecked.
            return QueryInterface(riid_, ppvObject_);
        }
    }

    /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid guid, ref uint pDataSize,
        void* pData)
    {
        // The size is pinned because the callee both reads the caller's value and may write a
        // different one back to it.
        fixed (uint* pDataSize_ = &pDataSize)
        fixed (global::System.Guid* guid_ = &guid)
        {
            // pData is forwarded unchanged as a raw pointer, so the buffer it points at must stay
            // valid for the length of the call.
            return GetPrivateData(guid_, pDataSize_, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid guid, uint DataSize,
        void* pData)
    {
        // DataSize is a plain value and pData is already a pointer, so only the GUID has to be
        // pinned.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The HRESULT is returned as is, so a failure reaches the caller only through this
            // value.
            return SetPrivateData(guid_, DataSize, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid guid,
        IUnknown* pData)
    {
        // Only the GUID is pinned; the IUnknown pointer is forwarded, and this wrapper adds no
        // reference counting of its own.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The native result is returned unchanged.
            return SetPrivateDataInterface(guid_, pData);
        }
    }

    /// <include file='ID3D11UnorderedAccessView.GetDesc.xml' path='doc/member[@name="ID3D11UnorderedAccessView.GetDesc"]/*' />
    [OverloadResolutionPriority(1)]
    internal void GetDesc(out D3D11_UNORDERED_ACCESS_VIEW_DESC pDesc)
    {
        // GetDesc returns nothing, so the view description written through this pinned address is
        // the whole result.
        fixed (D3D11_UNORDERED_ACCESS_VIEW_DESC* pDesc_ = &pDesc)
        {
            // Forwards to the pointer overload, which fills the caller's struct in place.
            GetDesc(pDesc_);
        }
    }


    /// <inheritdoc cref="ID3D11View.QueryInterface{T}(out T*)"/>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // The interface ID comes from T's Guid attribute, so only types that carry one ask for a
        // real interface.
        Guid iid = typeof(T).GUID;
        // Read only on the success path below; otherwise its value is never used.
        void* ppv2;
        // Both arguments are stack locals, so taking their addresses needs no pinning.
        HRESULT __result = QueryInterface(&iid, &ppv2);

        // A success code is the only path that hands out the pointer the callee produced.
        if (__result.Succeeded)
        {
            // Reinterprets the address as T*. The caller now owns the reference returned by
            // QueryInterface and must Release it when done.
            ppv = (T*)ppv2;
            return __result;
        }

        // On failure ppv is set to null, so a caller that checks only the pointer still sees that
        // nothing was obtained.
        ppv = null;
        return __result;
    }

    /// <summary>
    /// Must equal the Guid attribute on this struct. Building it from integer parts avoids parsing
    /// a string.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x28ACF509, 0x7F5C, 0x48F6, 0x86, 0x11, 0xF3, 0x16, 0x01, 0x0A, 0x63, 0x80);

    /// <include file='ID3D11UnorderedAccessView.xml' path='doc/member[@name="ID3D11UnorderedAccessView"]/*' />
    [ComImport]
    [Guid("28ACF509-7F5C-48F6-8611-F316010A6380")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : ID3D11View.Interface, ID3D11DeviceChild.Interface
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
        new unsafe void GetResource(ID3D11Resource** ppResource);

        /// <inheritdoc cref="ID3D11UnorderedAccessView.GetDesc"/>
        [PreserveSig]
        unsafe void GetDesc(D3D11_UNORDERED_ACCESS_VIEW_DESC* pDesc);
    }

    /// <summary>
    /// The fields must follow the native slot order: IUnknown in slots 1 to 3, ID3D11DeviceChild in
    /// 4 to 7, GetResource from ID3D11View in 8, and GetDesc in 9. Each stdcall pointer takes the
    /// view pointer as its first argument, so reordering or inserting a field would call the wrong
    /// native method.
    /// </summary>
    internal struct Vtbl
    {
        /// <include file='ID3D11View.QueryInterface.xml' path='doc/member[@name="ID3D11View.QueryInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, void**, HRESULT>
            QueryInterface_1;

        /// <include file='ID3D11View.AddRef.xml' path='doc/member[@name="ID3D11View.AddRef"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, uint> AddRef_2;

        /// <include file='ID3D11View.Release.xml' path='doc/member[@name="ID3D11View.Release"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, uint> Release_3;

        /// <include file='ID3D11DeviceChild.GetDevice.xml' path='doc/member[@name="ID3D11DeviceChild.GetDevice"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, ID3D11Device**, void> GetDevice_4;

        /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, uint*, void*, HRESULT>
            GetPrivateData_5;

        /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, uint, void*, HRESULT>
            SetPrivateData_6;

        /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, global::System.Guid*, IUnknown*, HRESULT>
            SetPrivateDataInterface_7;

        /// <include file='ID3D11View.GetResource.xml' path='doc/member[@name="ID3D11View.GetResource"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, ID3D11Resource**, void> GetResource_8;

        /// <include file='ID3D11UnorderedAccessView.GetDesc.xml' path='doc/member[@name="ID3D11UnorderedAccessView.GetDesc"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11UnorderedAccessView*, D3D11_UNORDERED_ACCESS_VIEW_DESC*, void> GetDesc_9;
    }
}
