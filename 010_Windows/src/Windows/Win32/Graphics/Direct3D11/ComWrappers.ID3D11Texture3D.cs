/*
 * Gives managed code a typed view of a native Direct3D 11 3D-texture COM object, reached through a
 * pointer to this struct. The vtable pointer is the struct's data, and Vtbl gives the order of the
 * function slots it points at. Interface declares the same methods for runtime COM interop. The
 * overloads taking in, ref and out arguments pin those arguments with fixed and forward to the
 * pointer-taking overloads of the same name, and OverloadResolutionPriority makes the compiler
 * prefer them when a call could bind to either. QueryInterface<T> wraps the raw QueryInterface so
 * the caller gets a typed pointer, or null on failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using IDisposable = System.IDisposable;

namespace Windows.Win32.Graphics.Direct3D11;

/// <include file='ID3D11Texture3D.xml' path='doc/member[@name="ID3D11Texture3D"]/*' />
[Guid("037E866E-F56D-4357-A8AF-9DABBE6E250E")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11Texture3D
{
    /// <summary>
    /// Address of the native function table, laid out as in Vtbl; a COM interface pointer begins
    /// with this address, so the struct's layout has to start with it.
    /// </summary>
    private void** lpVtbl;

    /// <include file='ID3D11Resource.QueryInterface.xml' path='doc/member[@name="ID3D11Resource.QueryInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // Pins the caller's out and in variables for the call. They may live inside a heap object
        // that the garbage collector could move, and the native method works with their raw
        // addresses while it runs.
        fixed (void** ppvObject_ = &ppvObject)
        fixed (global::System.Guid* riid_ = &riid)
        {
            // The callee writes the interface pointer straight into the caller's variable through
            // ppvObject_, and its HRESULT is passed back unchanged.
            return QueryInterface(riid_, ppvObject_);
        }
    }

    /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid guid, ref uint pDataSize,
        void* pData)
    {
        // Both the size and the GUID are pinned because the callee reads the caller's size and may
        // write a new one back through the same address.
        fixed (uint* pDataSize_ = &pDataSize)
        fixed (global::System.Guid* guid_ = &guid)
        {
            // pData is already a raw pointer, so it is passed through as is; keeping that buffer
            // alive and large enough is the caller's job.
            return GetPrivateData(guid_, pDataSize_, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid guid, uint DataSize,
        void* pData)
    {
        // Only the GUID needs pinning here, because DataSize is passed by value and pData is
        // already a pointer.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The HRESULT of the forwarded call is returned without being checked, so callers must
            // test it themselves.
            return SetPrivateData(guid_, DataSize, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid guid,
        IUnknown* pData)
    {
        // As with SetPrivateData, only the GUID is pinned; this wrapper calls neither AddRef nor
        // Release on the IUnknown pointer and hands it on untouched.
        fixed (global::System.Guid* guid_ = &guid)
        {
            return SetPrivateDataInterface(guid_, pData);
        }
    }

    /// <include file='ID3D11Resource.GetType.xml' path='doc/member[@name="ID3D11Resource.GetType"]/*' />
    [OverloadResolutionPriority(1)]
    internal void GetType(out D3D11_RESOURCE_DIMENSION pResourceDimension)
    {
        // This overload takes a parameter, so it does not hide object.GetType(); a call with no
        // arguments still returns the runtime Type.
        fixed (D3D11_RESOURCE_DIMENSION* pResourceDimension_ = &pResourceDimension)
        {
            // The native method returns void, so its only result is the dimension written into the
            // pinned variable.
            GetType(pResourceDimension_);
        }
    }

    /// <include file='ID3D11Texture3D.GetDesc.xml' path='doc/member[@name="ID3D11Texture3D.GetDesc"]/*' />
    [OverloadResolutionPriority(1)]
    internal void GetDesc(out D3D11_TEXTURE3D_DESC pDesc)
    {
        // The callee fills the description in place through the pinned address, so no temporary
        // copy is needed.
        fixed (D3D11_TEXTURE3D_DESC* pDesc_ = &pDesc)
        {
            GetDesc(pDesc_);
        }
    }


    /// <inheritdoc cref="ID3D11Resource.QueryInterface{T}(out T*)"/>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // Takes the interface ID from T's Guid attribute, so T should be a wrapper struct that
        // carries one; a type without the attribute yields a generated ID rather than an interface
        // ID.
        Guid iid = typeof(T).GUID;
        // Left unassigned here; it is read only after a successful call.
        void* ppv2;
        // iid and ppv2 are stack locals, so their addresses can be taken without fixed.
        HRESULT __result = QueryInterface(&iid, &ppv2);

        // On any failure code, whatever ppv2 holds is ignored, so the caller never receives a
        // pointer from a failed call.
        if (__result.Succeeded)
        {
            // The cast only reinterprets the address. Under COM rules the reference obtained by a
            // successful QueryInterface belongs to the caller, who must Release it.
            ppv = (T*)ppv2;
            return __result;
        }

        // Clearing ppv lets callers check the pointer as well as the HRESULT.
        ppv = null;
        return __result;
    }

    /// <summary>
    /// Holds the same identifier as this struct's Guid attribute, built from its integer parts so
    /// no string is parsed. The two must be kept equal.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x037E866E, 0xF56D, 0x4357, 0xA8, 0xAF, 0x9D, 0xAB, 0xBE, 0x6E, 0x25, 0x0E);

    /// <include file='ID3D11Texture3D.xml' path='doc/member[@name="ID3D11Texture3D"]/*' />
    [ComImport]
    [Guid("037E866E-F56D-4357-A8AF-9DABBE6E250E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : ID3D11Resource.Interface, ID3D11DeviceChild.Interface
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

        /// <inheritdoc cref="ID3D11Resource.GetType"/>
        [PreserveSig]
        new unsafe void GetType(D3D11_RESOURCE_DIMENSION* pResourceDimension);

        /// <inheritdoc cref="ID3D11Resource.SetEvictionPriority"/>
        [PreserveSig]
        new void SetEvictionPriority(uint EvictionPriority);

        /// <inheritdoc cref="ID3D11Resource.GetEvictionPriority"/>
        [PreserveSig]
        new uint GetEvictionPriority();

        /// <inheritdoc cref="ID3D11Texture3D.GetDesc"/>
        [PreserveSig]
        unsafe void GetDesc(D3D11_TEXTURE3D_DESC* pDesc);
    }

    /// <summary>
    /// The slot order here is the native vtable order and must not change: the three IUnknown
    /// entries come first, then the ID3D11DeviceChild methods in slots 4 to 7, the ID3D11Resource
    /// methods in slots 8 to 10, and GetDesc last. Each pointer uses the stdcall convention and
    /// takes the object pointer as its first argument.
    /// </summary>
    internal struct Vtbl
    {
        /// <include file='ID3D11Resource.QueryInterface.xml' path='doc/member[@name="ID3D11Resource.QueryInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

        /// <include file='ID3D11Resource.AddRef.xml' path='doc/member[@name="ID3D11Resource.AddRef"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, uint> AddRef_2;

        /// <include file='ID3D11Resource.Release.xml' path='doc/member[@name="ID3D11Resource.Release"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, uint> Release_3;

        /// <include file='ID3D11DeviceChild.GetDevice.xml' path='doc/member[@name="ID3D11DeviceChild.GetDevice"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, ID3D11Device**, void> GetDevice_4;

        /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_6;

        /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, global::System.Guid*, IUnknown*, HRESULT>
            SetPrivateDataInterface_7;

        /// <include file='ID3D11Resource.GetType.xml' path='doc/member[@name="ID3D11Resource.GetType"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, D3D11_RESOURCE_DIMENSION*, void> GetType_8;

        /// <include file='ID3D11Resource.SetEvictionPriority.xml' path='doc/member[@name="ID3D11Resource.SetEvictionPriority"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, uint, void> SetEvictionPriority_9;

        /// <include file='ID3D11Resource.GetEvictionPriority.xml' path='doc/member[@name="ID3D11Resource.GetEvictionPriority"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, uint> GetEvictionPriority_10;

        /// <include file='ID3D11Texture3D.GetDesc.xml' path='doc/member[@name="ID3D11Texture3D.GetDesc"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11Texture3D*, D3D11_TEXTURE3D_DESC*, void> GetDesc_11;
    }
}
