/*
 * Lets managed code call a native Direct3D 11 vertex-shader COM object through a pointer to this
 * struct. The object adds no methods of its own beyond ID3D11DeviceChild, so the members here
 * cover IUnknown and the device-child methods. The in, ref and out overloads pin their arguments
 * and forward to the pointer overloads of the same name, and OverloadResolutionPriority makes the
 * compiler prefer them. QueryInterface<T> returns a typed pointer, or null when the query fails.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using IDisposable = System.IDisposable;

namespace Windows.Win32.Graphics.Direct3D11;

/// <include file='ID3D11VertexShader.xml' path='doc/member[@name="ID3D11VertexShader"]/*' />
[Guid("3B301D64-D678-4289-8897-22F8928B72F3")]
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11VertexShader
{
    /// <summary>
    /// The function table address; it comes first because the struct's address is used as a native
    /// interface pointer.
    /// </summary>
    private void** lpVtbl;

    /// <include file='ID3D11DeviceChild.QueryInterface.xml' path='doc/member[@name="ID3D11DeviceChild.QueryInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        // Pins the out and in targets so their addresses cannot move while the native code writes
        // the result.
        fixed (void** ppvObject_ = &ppvObject)
        fixed (global::System.Guid* riid_ = &riid)
        {
            // Forwards to the pointer overload; the HRESULT comes back unchanged.
            return QueryInterface(riid_, ppvObject_);
        }
    }

    /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT GetPrivateData(in global::System.Guid guid, ref uint pDataSize,
        void* pData)
    {
        // The size is pinned together with the GUID because it is read by the callee and may be
        // overwritten by it.
        fixed (uint* pDataSize_ = &pDataSize)
        fixed (global::System.Guid* guid_ = &guid)
        {
            // The data pointer is forwarded as given, so its lifetime is up to the caller.
            return GetPrivateData(guid_, pDataSize_, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateData(in global::System.Guid guid, uint DataSize,
        void* pData)
    {
        // Only the GUID is taken by reference here, so it is the only argument that needs pinning.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // Returns the native HRESULT without inspecting it.
            return SetPrivateData(guid_, DataSize, pData);
        }
    }

    /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
    [OverloadResolutionPriority(1)]
    internal global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(in global::System.Guid guid,
        IUnknown* pData)
    {
        // The IUnknown pointer is forwarded as is, with no AddRef or Release done here.
        fixed (global::System.Guid* guid_ = &guid)
        {
            // Result is passed straight through.
            return SetPrivateDataInterface(guid_, pData);
        }
    }


    /// <inheritdoc cref="ID3D11DeviceChild.QueryInterface{T}(out T*)"/>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // Uses T's Guid attribute as the requested interface ID, so T must carry the correct
        // attribute.
        Guid iid = typeof(T).GUID;
        // Only used after a successful call.
        void* ppv2;
        // Locals on the stack can have their addresses taken without fixed.
        HRESULT __result = QueryInterface(&iid, &ppv2);

        // Only a success code lets the callee's pointer reach the caller.
        if (__result.Succeeded)
        {
            // The reference returned on success belongs to the caller and must be released by
            // them.
            ppv = (T*)ppv2;
            return __result;
        }

        // A failed query always yields a null ppv, regardless of what ppv2 holds.
        ppv = null;
        return __result;
    }

    /// <summary>
    /// Kept equal to the struct's Guid attribute and built from integer parts, so no text parsing
    /// is needed.
    /// </summary>
    internal static readonly Guid IID_Guid = new Guid(0x3B301D64, 0xD678, 0x4289, 0x88, 0x97, 0x22, 0xF8, 0x92, 0x8B, 0x72, 0xF3);

    /// <include file='ID3D11VertexShader.xml' path='doc/member[@name="ID3D11VertexShader"]/*' />
    [ComImport]
    [Guid("3B301D64-D678-4289-8897-22F8928B72F3")]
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
    }

    /// <summary>
    /// There are seven slots in native order: IUnknown in 1 to 3, then the ID3D11DeviceChild
    /// methods in 4 to 7. Each is a stdcall pointer whose first argument is the shader object
    /// itself.
    /// </summary>
    internal struct Vtbl
    {
        /// <include file='ID3D11DeviceChild.QueryInterface.xml' path='doc/member[@name="ID3D11DeviceChild.QueryInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, void**, HRESULT> QueryInterface_1;

        /// <include file='ID3D11DeviceChild.AddRef.xml' path='doc/member[@name="ID3D11DeviceChild.AddRef"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, uint> AddRef_2;

        /// <include file='ID3D11DeviceChild.Release.xml' path='doc/member[@name="ID3D11DeviceChild.Release"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, uint> Release_3;

        /// <include file='ID3D11DeviceChild.GetDevice.xml' path='doc/member[@name="ID3D11DeviceChild.GetDevice"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, ID3D11Device**, void> GetDevice_4;

        /// <include file='ID3D11DeviceChild.GetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.GetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        /// <include file='ID3D11DeviceChild.SetPrivateData.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateData"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, uint, void*, HRESULT> SetPrivateData_6;

        /// <include file='ID3D11DeviceChild.SetPrivateDataInterface.xml' path='doc/member[@name="ID3D11DeviceChild.SetPrivateDataInterface"]/*' />
        internal delegate* unmanaged[Stdcall]<ID3D11VertexShader*, global::System.Guid*, IUnknown*, HRESULT>
            SetPrivateDataInterface_7;
    }
}
