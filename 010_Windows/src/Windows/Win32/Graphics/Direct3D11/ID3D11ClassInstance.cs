using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11;

/// <summary>
/// <para>The <c>ID3D11ClassInstance</c> interface represents a shader-class instance.</para>
/// </summary>
/// <remarks>
/// <para>A shader-class instance is obtained from an <c>ID3D11ClassLinkage</c> object, either with <c>ID3D11ClassLinkage::GetClassInstance</c> or with <c>ID3D11ClassLinkage::CreateClassInstance</c>.</para>
/// </remarks>
[Guid("A6CD7FAA-B0B7-4A2F-9436-8662A65797CB")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11ClassInstance
{
    private void** lpVtbl;

    /// <inheritdoc cref="IUnknown.QueryInterface(Guid*, void**)"/>
    [OverloadResolutionPriority(1)]
    internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObjectLocal = &ppvObject)
        fixed (Guid* riidLocal = &riid)
        {
            return QueryInterface(riidLocal, ppvObjectLocal);
        }
    }

    /// <inheritdoc cref="ID3D11DeviceChild.GetPrivateData(Guid*, uint*, void*)"/>
    [OverloadResolutionPriority(1)]
    internal HRESULT GetPrivateData(in Guid guid, ref uint pDataSize, void* pData)
    {
        fixed (uint* pDataSizeLocal = &pDataSize)
        fixed (Guid* guidLocal = &guid)
        {
            return GetPrivateData(guidLocal, pDataSizeLocal, pData);
        }
    }

    /// <inheritdoc cref="ID3D11DeviceChild.SetPrivateData(Guid*, uint, void*)"/>
    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateData(in Guid guid, uint DataSize, void* pData)
    {
        fixed (Guid* guidLocal = &guid)
        {
            return SetPrivateData(guidLocal, DataSize, pData);
        }
    }

    /// <inheritdoc cref="ID3D11DeviceChild.SetPrivateDataInterface(Guid*, IUnknown*)"/>
    [OverloadResolutionPriority(1)]
    internal HRESULT SetPrivateDataInterface(in Guid guid, Windows.Win32.System.Com.IUnknown* pData)
    {
        fixed (Guid* guidLocal = &guid)
        {
            return SetPrivateDataInterface(guidLocal, pData);
        }
    }

    /// <inheritdoc cref="ID3D11ClassInstance.GetDesc(D3D11_CLASS_INSTANCE_DESC*)"/>
    [OverloadResolutionPriority(1)]
    internal void GetDesc(out D3D11_CLASS_INSTANCE_DESC pDesc)
    {
        fixed (D3D11_CLASS_INSTANCE_DESC* pDescLocal = &pDesc)
        {
            GetDesc(pDescLocal);
        }
    }

    /// <inheritdoc cref="ID3D11ClassInstance.GetInstanceName(PSTR, nuint*)"/>
    [OverloadResolutionPriority(1)]
    internal void GetInstanceName(Windows.Win32.Foundation.PSTR pInstanceName, ref nuint pBufferLength)
    {
        fixed (nuint* pBufferLengthLocal = &pBufferLength)
        {
            GetInstanceName(pInstanceName, pBufferLengthLocal);
        }
    }

    /// <inheritdoc cref="ID3D11ClassInstance.GetTypeName(PSTR, nuint*)"/>
    [OverloadResolutionPriority(1)]
    internal void GetTypeName(Windows.Win32.Foundation.PSTR pTypeName, ref nuint pBufferLength)
    {
        fixed (nuint* pBufferLengthLocal = &pBufferLength)
        {
            GetTypeName(pTypeName, pBufferLengthLocal);
        }
    }

    /// <summary>
    /// Queries whether this <see cref="ID3D11ClassInstance"/> supports a given COM interface type, and outs the result.
    /// </summary>
    /// <typeparam name="T">The type of COM interface to query.</typeparam>
    /// <param name="ppv">The queried COM interface.</param>
    /// <returns>
    /// An <see cref="HRESULT"/> value indicating whether the operation succeeded.
    /// </returns>
    /// <remarks>
    /// This method automatically fills the IID for <typeparamref name="T"/> when calling <c>QueryInterface</c>.
    /// </remarks>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        Guid riidLocal = typeof(T).GUID;
        void* ppvLocal;

        HRESULT result = QueryInterface(&riidLocal, &ppvLocal);

        if (result.Succeeded)
        {
            ppv = (T*)ppvLocal;
        }
        else
        {
            ppv = null;
        }

        return result;
    }

    internal static readonly Guid IID_Guid = new Guid(0xa6cd7faa, 0xb0b7, 0x4a2f, 0x94, 0x36, 0x86, 0x62, 0xa6, 0x57, 0x97, 0xcb);

    [ComImport, Guid("A6CD7FAA-B0B7-4A2F-9436-8662A65797CB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface Interface : ID3D11DeviceChild.Interface
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetDevice(ID3D11Device** ppDevice);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetPrivateData(Guid* guid, uint* pDataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateData(Guid* guid, uint DataSize, [Optional] void* pData);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT SetPrivateDataInterface(Guid* guid, [Optional] Windows.Win32.System.Com.IUnknown* pData);

        /// <summary>
        /// <para>Gets the shader-class linkage that this <c>ID3D11ClassInstance</c> object belongs to.</para>
        /// </summary>
        /// <param name="ppLinkage">
        /// <para>Receives the <c>ID3D11ClassLinkage</c> interface of the shader-class linkage that this shader-class instance belongs to.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetClassLinkage(ID3D11ClassLinkage** ppLinkage);

        /// <summary>
        /// <para>Gets the identification data for this class instance.</para>
        /// </summary>
        /// <param name="pDesc">
        /// <para>Receives a <c>D3D11_CLASS_INSTANCE_DESC</c> structure that describes this class instance.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetDesc(D3D11_CLASS_INSTANCE_DESC* pDesc);

        /// <summary>
        /// <para>Gets the name of this class instance.</para>
        /// </summary>
        /// <param name="pInstanceName">
        /// <para>Pointer to a buffer that receives the class-instance name.</para>
        /// </param>
        /// <param name="pBufferLength">
        /// <para>Pointer to the size, in characters, of the buffer that <i>pInstanceName</i> points to.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetInstanceName(Windows.Win32.Foundation.PSTR pInstanceName, nuint* pBufferLength);

        /// <summary>
        /// <para>Gets the type name for this class instance.</para>
        /// </summary>
        /// <param name="pTypeName">
        /// <para>Pointer to a buffer that receives the class type name.</para>
        /// </param>
        /// <param name="pBufferLength">
        /// <para>Pointer to the size, in characters, of the buffer that <i>pTypeName</i> points to.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void GetTypeName(Windows.Win32.Foundation.PSTR pTypeName, nuint* pBufferLength);
    }

    internal unsafe struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, ID3D11Device**, void> GetDevice_4;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, uint, void*, HRESULT> SetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, ID3D11ClassLinkage**, void> GetClassLinkage_8;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, D3D11_CLASS_INSTANCE_DESC*, void> GetDesc_9;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, PSTR, nuint*, void> GetInstanceName_10;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassInstance*, PSTR, nuint*, void> GetTypeName_11;
    }
}
