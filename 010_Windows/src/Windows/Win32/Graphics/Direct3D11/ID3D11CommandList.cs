using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Direct3D11;

/// <summary>
/// <para>The <c>ID3D11CommandList</c> interface encapsulates a list of recorded graphics commands that can be played back.</para>
/// </summary>
[Guid("A24BC4D1-769E-43F7-8013-98FF566C18E2")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct ID3D11CommandList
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
    /// Queries whether this <see cref="ID3D11CommandList"/> supports a given COM interface type, and outs the result.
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

    internal static readonly Guid IID_Guid = new Guid(0xa24bc4d1, 0x769e, 0x43f7, 0x80, 0x13, 0x98, 0xff, 0x56, 0x6c, 0x18, 0xe2);

    [ComImport, Guid("A24BC4D1-769E-43F7-8013-98FF566C18E2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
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
        /// <para>Gets the initialization flags of the context that recorded the command list.</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        uint GetContextFlags();
    }

    internal unsafe struct Vtbl
    {
        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, void**, HRESULT> QueryInterface_1;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, uint> AddRef_2;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, uint> Release_3;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, ID3D11Device**, void> GetDevice_4;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, uint*, void*, HRESULT> GetPrivateData_5;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, uint, void*, HRESULT> SetPrivateData_6;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_7;

        internal delegate* unmanaged[Stdcall]<ID3D11CommandList*, uint> GetContextFlags_8;
    }
}
