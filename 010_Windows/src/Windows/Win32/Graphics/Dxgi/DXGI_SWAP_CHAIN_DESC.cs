using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi.Common;
namespace Windows.Win32.Graphics.Dxgi;

/// <summary>
/// Describes a swap chain.
/// </summary>
/// <remarks>
/// <para>The <b>DXGI_SWAP_CHAIN_DESC</b> structure describes a swap chain.</para>
/// <para></para>
/// <para><a href="https://learn.microsoft.com/windows/win32/api/dxgi/ns-dxgi-dxgi_swap_chain_desc">Read more on docs.microsoft.com</a>.</para>
/// </remarks>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal struct DXGI_SWAP_CHAIN_DESC
{
	internal DXGI_MODE_DESC BufferDesc; // A DXGI_MODE_DESC structure that describes the backbuffer display mode.
	internal DXGI_SAMPLE_DESC SampleDesc; // A DXGI_SAMPLE_DESC structure that describes multi-sampling parameters.
	internal DXGI_USAGE BufferUsage; // A member of the DXGI_USAGE enumerated type that describes the surface usage and CPU access options for the back buffer. The back buffer can be used for shader input or render-target output.
	internal uint BufferCount; // The number of buffers in the swap chain (including all back and front buffers). This number is at least 1 for a windowed swap chain, and at least 2 for a full-screen swap chain.
	internal HWND OutputWindow; // An HWND handle to the output window. This member must not be NULL.
	internal Windows.Win32.Foundation.BOOL Windowed; // A Boolean value that specifies whether the output is in windowed mode. TRUE if the output is in windowed mode; otherwise, FALSE.
	internal DXGI_SWAP_EFFECT SwapEffect; // A member of the DXGI_SWAP_EFFECT enumerated type that describes options for handling the contents of the presentation buffer after presenting a surface.
	private uint _Flags;                  // A member of the DXGI_SWAP_CHAIN_FLAG enumerated type that describes options for swap-chain behavior.

	// A member of the DXGI_SWAP_CHAIN_FLAG enumerated type that describes options for swap-chain behavior.
	internal DXGI_SWAP_CHAIN_FLAG Flags
	{
		get => (DXGI_SWAP_CHAIN_FLAG)_Flags;
		set => _Flags = (uint)value;
	}
}
