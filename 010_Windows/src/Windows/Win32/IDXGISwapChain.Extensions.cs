using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Com;
namespace Windows.Win32;

/// <inheritdoc cref="IDXGISwapChain" />
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static class Graphics_Dxgi_IDXGISwapChain_Extensions
{
	/// <inheritdoc cref="IDXGISwapChain.Interface.SetPrivateData(Guid*, uint, void*)" />
	internal static unsafe HRESULT SetPrivateData(this IDXGISwapChain.Interface @this, in Guid Name, uint DataSize, void* pData)
	{
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = @this.SetPrivateData(pName, DataSize, pData);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.SetPrivateDataInterface(Guid*, IUnknown*)" />
	internal static unsafe HRESULT SetPrivateDataInterface(this IDXGISwapChain.Interface @this, in Guid Name, IUnknown* pUnknown)
	{
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = @this.SetPrivateDataInterface(pName, pUnknown);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetPrivateData(Guid*, uint*, void*)" />
	internal static unsafe HRESULT GetPrivateData(this IDXGISwapChain.Interface @this, in Guid Name, ref uint pDataSize, void* pData)
	{
		fixed (uint* pDataSize2 = &pDataSize)
		fixed (Guid* pName = &Name)
		{
			HRESULT __result = @this.GetPrivateData(pName, pDataSize2, pData);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetParent(Guid*, void**)" />
	internal static unsafe HRESULT GetParent(this IDXGISwapChain.Interface @this, in Guid riid, out void* ppParent)
	{
		fixed (void** ppParent2 = &ppParent)
		fixed (Guid* pRiid = &riid)
		{
			HRESULT __result = @this.GetParent(pRiid, ppParent2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetDevice(Guid*, void**)" />
	internal static unsafe HRESULT GetDevice(this IDXGISwapChain.Interface @this, in Guid riid, out void* ppDevice)
	{
		fixed (void** ppDevice2 = &ppDevice)
		fixed (Guid* pRiid = &riid)
		{
			HRESULT __result = @this.GetDevice(pRiid, ppDevice2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetBuffer(uint, Guid*, void**)" />
	internal static unsafe HRESULT GetBuffer(this IDXGISwapChain.Interface @this, uint Buffer, in Guid riid, out void* ppSurface)
	{
		fixed (void** ppSurface2 = &ppSurface)
		fixed (Guid* pRiid = &riid)
		{
			HRESULT __result = @this.GetBuffer(Buffer, pRiid, ppSurface2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetDesc(DXGI_SWAP_CHAIN_DESC*)" />
	internal static unsafe HRESULT GetDesc(this IDXGISwapChain.Interface @this, out DXGI_SWAP_CHAIN_DESC pDesc)
	{
		fixed (DXGI_SWAP_CHAIN_DESC* pDesc2 = &pDesc)
		{
			HRESULT __result = @this.GetDesc(pDesc2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.ResizeTarget(DXGI_MODE_DESC*)" />
	internal static unsafe HRESULT ResizeTarget(this IDXGISwapChain.Interface @this, in DXGI_MODE_DESC pNewTargetParameters)
	{
		fixed (DXGI_MODE_DESC* pNewTargetParameters2 = &pNewTargetParameters)
		{
			HRESULT __result = @this.ResizeTarget(pNewTargetParameters2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetFrameStatistics(DXGI_FRAME_STATISTICS*)" />
	internal static unsafe HRESULT GetFrameStatistics(this IDXGISwapChain.Interface @this, out DXGI_FRAME_STATISTICS pStats)
	{
		fixed (DXGI_FRAME_STATISTICS* pStats2 = &pStats)
		{
			HRESULT __result = @this.GetFrameStatistics(pStats2);
			return __result;
		}
	}

	/// <inheritdoc cref="IDXGISwapChain.Interface.GetLastPresentCount(uint*)" />
	internal static unsafe HRESULT GetLastPresentCount(this IDXGISwapChain.Interface @this, out uint pLastPresentCount)
	{
		fixed (uint* pLastPresentCount2 = &pLastPresentCount)
		{
			HRESULT __result = @this.GetLastPresentCount(pLastPresentCount2);
			return __result;
		}
	}
}
