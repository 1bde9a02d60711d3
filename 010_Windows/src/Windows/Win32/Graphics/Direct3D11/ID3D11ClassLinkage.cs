using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11;

/// <summary>
/// <para>The <c>ID3D11ClassLinkage</c> interface manages the class-instance objects used for dynamic shader linkage.</para>
/// </summary>
/// <remarks>
/// <para>A shader-class linkage is created with <c>ID3D11Device::CreateClassLinkage</c>; its class instances are obtained with <c>GetClassInstance</c> or <c>CreateClassInstance</c>.</para>
/// </remarks>
[Guid("DDF57CBA-9543-46E4-A12B-F207A0FE7FED")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11ClassLinkage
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

    /// <summary>
    /// Queries whether this <see cref="ID3D11ClassLinkage"/> supports a given COM interface type, and outs the result.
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

    internal static readonly Guid IID_Guid = new Guid(0xddf57cba, 0x9543, 0x46e4, 0xa1, 0x2b, 0xf2, 0x07, 0xa0, 0xfe, 0x7f, 0xed);

    [ComImport, Guid("DDF57CBA-9543-46E4-A12B-F207A0FE7FED"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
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
        /// <para>Gets the class-instance object that represents the named HLSL class instance.</para>
        /// </summary>
        /// <param name="pClassInstanceName">
        /// <para>Name of the class instance to find.</para>
        /// </param>
        /// <param name="InstanceIndex">
        /// <para>Index of the class instance.</para>
        /// </param>
        /// <param name="ppInstance">
        /// <para>Receives the class-instance object.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT GetClassInstance(Windows.Win32.Foundation.PCSTR pClassInstanceName, uint InstanceIndex, ID3D11ClassInstance** ppInstance);

        /// <summary>
        /// <para>Creates a class-instance object for an HLSL class type.</para>
        /// </summary>
        /// <param name="pClassTypeName">
        /// <para>The name of the class type to instantiate.</para>
        /// </param>
        /// <param name="ConstantBufferOffset">
        /// <para>Constant buffer offset for the class instance.</para>
        /// </param>
        /// <param name="ConstantVectorOffset">
        /// <para>Constant vector offset for the class instance.</para>
        /// </param>
        /// <param name="TextureOffset">
        /// <para>Texture slot offset for the class instance.</para>
        /// </param>
        /// <param name="SamplerOffset">
        /// <para>Sampler slot offset for the class instance.</para>
        /// </param>
        /// <param name="ppInstance">
        /// <para>Receives the new class-instance object.</para>
        /// </param>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        HRESULT CreateClassInstance(Windows.Win32.Foundation.PCSTR pClassTypeName, uint ConstantBufferOffset, uint ConstantVectorOffset, uint TextureOffset, uint SamplerOffset, ID3D11ClassInstance** ppInstance);
    }

    internal unsafe struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, ID3D11Device**, void> GetDevice_4;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, uint, void*, HRESULT> SetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, PCSTR, uint, ID3D11ClassInstance**, HRESULT> GetClassInstance_8;

        internal delegate* unmanaged[Stdcall]<ID3D11ClassLinkage*, PCSTR, uint, uint, uint, uint, ID3D11ClassInstance**, HRESULT> CreateClassInstance_9;
    }
}
