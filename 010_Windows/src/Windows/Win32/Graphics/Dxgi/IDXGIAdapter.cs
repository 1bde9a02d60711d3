using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
namespace Windows.Win32.Graphics.Dxgi;

/// <summary>
/// Represents a display sub-system (including one or more GPU's, DACs and video memory).
/// </summary>
/// <remarks>
/// <para>The <b>IDXGIAdapter</b> interface represents a display subsystem (including one or more GPUs, DACs and video memory).</para>
/// <para></para>
/// <para><a href="https://learn.microsoft.com/windows/win32/api/dxgi/nn-dxgi-idxgiadapter">Read more on docs.microsoft.com</a>.</para>
/// </remarks>
[Guid("2411E7E1-12AC-4CCF-BD14-9798E8534DC0")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IDXGIAdapter
{
	private void** lpVtbl;

	/// <inheritdoc cref="QueryInterface(Guid*, void**)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
	{
		fixed (Guid* pRiid = &riid)
		fixed (void** ppvObject2 = &ppvObject)
		{
			HRESULT __result = QueryInterface(pRiid, ppvObject2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGIObject.SetPrivateData(Guid*, uint, void*)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT SetPrivateData(in Guid Name, uint DataSize, void* pData)
	{
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = SetPrivateData(pName, DataSize, pData);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGIObject.SetPrivateDataInterface(Guid*, IUnknown*)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT SetPrivateDataInterface(in Guid Name, IUnknown* pUnknown)
	{
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = SetPrivateDataInterface(pName, pUnknown);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGIObject.GetPrivateData(Guid*, uint*, void*)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT GetPrivateData(in Guid Name, ref uint pDataSize, void* pData)
	{
		fixed (uint* pDataSize2 = &pDataSize)
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = GetPrivateData(pName, pDataSize2, pData);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGIObject.GetParent(Guid*, void**)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT GetParent(in Guid riid, out void* ppParent)
	{
		fixed (void** ppParent2 = &ppParent)
		fixed (Guid* pRiid = &riid)
		{
			HRESULT __result = GetParent(pRiid, ppParent2);
			return __result;
		}
	}

	/// <inheritdoc cref="GetDesc(DXGI_ADAPTER_DESC*)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT GetDesc(out DXGI_ADAPTER_DESC pDesc)
	{
		fixed (DXGI_ADAPTER_DESC* pDesc2 = &pDesc)
		{
			HRESULT __result = GetDesc(pDesc2);
			return __result;
		}
	}

	/// <inheritdoc cref="CheckInterfaceSupport(Guid*, long*)"/>
	[OverloadResolutionPriority(1)]
	internal HRESULT CheckInterfaceSupport(in Guid InterfaceName, out long pUMDVersion)
	{
		fixed (long* pUMDVersion2 = &pUMDVersion)
		fixed (Guid* pInterfaceName = &InterfaceName)
		{
			HRESULT __result = CheckInterfaceSupport(pInterfaceName, pUMDVersion2);
			return __result;
		}
	}

	/// <inheritdoc cref="IUnknown.QueryInterface{T}(out T*)"/>
	internal HRESULT QueryInterface<T>(out T* ppv) where T : unmanaged
	{
		Guid _iid = typeof(T).GUID;
		void* _ppv;
		HRESULT hr = QueryInterface(&_iid, &_ppv);
		ppv = hr.Succeeded ? (T*)_ppv : null;
		return hr;
	}

	/// <summary>
	/// The GUID of the interface (<c>IID_Guid</c>).
	/// </summary>
	internal static readonly Guid IID_Guid = new Guid(0x2411E7E1, 0x12AC, 0x4CCF, 0xBD, 0x14, 0x97, 0x98, 0xE8, 0x53, 0x4D, 0xC0);

	/// <summary>
	/// Represents a COM component.
	/// </summary>
	[ComImport()]
	[Guid("2411E7E1-12AC-4CCF-BD14-9798E8534DC0")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface Interface : IDXGIObject.Interface
	{
		/// <inheritdoc cref="IDXGIObject.Interface.SetPrivateData(Guid*, uint, void*)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT SetPrivateData(Guid* Name, uint DataSize, void* pData);

		/// <inheritdoc cref="IDXGIObject.Interface.SetPrivateDataInterface(Guid*, IUnknown*)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT SetPrivateDataInterface(Guid* Name, [Optional] IUnknown* pUnknown);

		/// <inheritdoc cref="IDXGIObject.Interface.GetPrivateData(Guid*, uint*, void*)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT GetPrivateData(Guid* Name, uint* pDataSize, void* pData);

		/// <inheritdoc cref="IDXGIObject.Interface.GetParent(Guid*, void**)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT GetParent(Guid* riid, void** ppParent);

		/// <inheritdoc cref="EnumOutputs(uint, IDXGIOutput**)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT EnumOutputs(uint Output, IDXGIOutput** ppOutput);

		/// <inheritdoc cref="GetDesc(DXGI_ADAPTER_DESC*)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT GetDesc(DXGI_ADAPTER_DESC* pDesc);

		/// <inheritdoc cref="CheckInterfaceSupport(Guid*, long*)"/>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		HRESULT CheckInterfaceSupport(Guid* InterfaceName, long* pUMDVersion);
	}

	/// <summary>
	/// The managed function pointers for this interface (<c>IDXGIAdapterVtbl</c>).
	/// </summary>
	internal unsafe struct Vtbl
	{
		/// <summary>
		/// The <c><see href="https://learn.microsoft.com/windows/desktop/api/Unknwn/nf-unknwn-iunknown-queryinterface(refiid_void)">QueryInterface()</see></c> function.
		/// </summary>
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, void**, HRESULT> QueryInterface_1;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, uint> AddRef_2;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, uint> Release_3;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, uint, void*, HRESULT> SetPrivateData_4;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, IUnknown*, HRESULT> SetPrivateDataInterface_5;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, uint*, void*, HRESULT> GetPrivateData_6;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, void**, HRESULT> GetParent_7;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, uint, IDXGIOutput**, HRESULT> EnumOutputs_8;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, DXGI_ADAPTER_DESC*, HRESULT> GetDesc_9;
		internal delegate* unmanaged[Stdcall] <IDXGIAdapter*, Guid*, long*, HRESULT> CheckInterfaceSupport_10;
	}
}
