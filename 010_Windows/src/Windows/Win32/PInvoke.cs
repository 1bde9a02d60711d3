using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Gdi;
namespace Windows.Win32;

/// <summary>
/// Various Win32 APIs
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal static unsafe class PInvoke
{
	internal const uint D3D11_SDK_VERSION = 7u;

	internal const uint INFINITE = 4294967295u;

	/// <summary>https://learn.microsoft.com/en-us/windows/win32/api/d3d11/nf-d3d11-d3d11createdevice</summary>
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("d3d11.dll", EntryPoint = "D3D11CreateDevice", ExactSpelling = true)]
	internal static extern HRESULT D3D11CreateDevice([Optional] IDXGIAdapter* pAdapter, D3D_DRIVER_TYPE DriverType, HMODULE Software, D3D11_CREATE_DEVICE_FLAG Flags, [Optional] D3D_FEATURE_LEVEL* pFeatureLevels, uint FeatureLevels, uint SDKVersion, [Optional] ID3D11Device** ppDevice, [Optional] D3D_FEATURE_LEVEL* pFeatureLevel, [Optional] ID3D11DeviceContext** ppImmediateContext);

	/// <inheritdoc cref="D3D11CreateDevice(IDXGIAdapter*, D3D_DRIVER_TYPE, HMODULE, D3D11_CREATE_DEVICE_FLAG, D3D_FEATURE_LEVEL*, uint, uint, ID3D11Device**, D3D_FEATURE_LEVEL*, ID3D11DeviceContext**)"/>
	/// <remarks>
	/// <para>This overload of <see href="https://learn.microsoft.com/en-us/windows/win32/api/d3d11/nf-d3d11-d3d11createdevice">D3D11CreateDevice</see> takes a <see cref="ReadOnlySpan{T}"/> of <see cref="D3D_FEATURE_LEVEL"/> for the <i>pFeatureLevels</i> parameter and <i>FeatureLevels</i> is no longer required as it can be obtained from the span.</para>
	/// </remarks>
	internal static HRESULT D3D11CreateDevice(IDXGIAdapter* pAdapter, D3D_DRIVER_TYPE DriverType, HMODULE Software, D3D11_CREATE_DEVICE_FLAG Flags, ReadOnlySpan<D3D_FEATURE_LEVEL> pFeatureLevels, uint SDKVersion, ID3D11Device** ppDevice, D3D_FEATURE_LEVEL* pFeatureLevel, ID3D11DeviceContext** ppImmediateContext)
	{
		fixed (D3D_FEATURE_LEVEL* _pFeatureLevels_local = &pFeatureLevels.GetPinnableReference())
		{
			HRESULT __result = D3D11CreateDevice(pAdapter, DriverType, Software, Flags, _pFeatureLevels_local, (uint)pFeatureLevels.Length, SDKVersion, ppDevice, pFeatureLevel, ppImmediateContext);
			return __result;
		}
	}

	/// <summary>https://learn.microsoft.com/en-us/windows/win32/api/dxgi/nf-dxgi-createdxgifactory1</summary>
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("dxgi.dll", EntryPoint = "CreateDXGIFactory1", ExactSpelling = true)]
	internal static extern HRESULT CreateDXGIFactory1(Guid* riid, void** ppFactory);

	/// <inheritdoc cref="CreateDXGIFactory1(Guid*, void**)"/>
	[OverloadResolutionPriority(1)]
	internal static HRESULT CreateDXGIFactory1(in Guid riid, out void* ppFactory)
	{
		fixed (void** ppFactory2 = &ppFactory)
		fixed (Guid* pRiid = &riid)
		{
			HRESULT __result = CreateDXGIFactory1(pRiid, ppFactory2);
			return __result;
		}
	}

	/// <summary>https://learn.microsoft.com/en-us/windows/win32/api/handleapi/nf-handleapi-closehandle</summary>
	/// <remarks>
	/// To set the error code use the <see cref="LibraryImportAttribute"/>, set <see cref="LibraryImportAttribute.SetLastError"/> to <see langword="true"/>, and call <see href="https://learn.microsoft.com/windows/win32/api/errhandlingapi/nf-errhandlingapi-getlasterror"><c>GetLastError</c></see>.
	/// </remarks>
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "CloseHandle", ExactSpelling = true, SetLastError = true)]
	internal static extern BOOL CloseHandle(HANDLE hObject);

	/// <summary>https://learn.microsoft.com/en-us/windows/win32/api/libloaderapi/nf-libloaderapi-freelibrary</summary>
	/// <remarks>
	/// To set the error code use the <see cref="LibraryImportAttribute"/>, set <see cref="LibraryImportAttribute.SetLastError"/> to <see langword="true"/>, and call <see href="https://learn.microsoft.com/windows/win32/api/errhandlingapi/nf-errhandlingapi-getlasterror"><c>GetLastError</c></see>.
	/// </remarks>
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("KERNEL32.dll", EntryPoint = "FreeLibrary", ExactSpelling = true, SetLastError = true)]
	internal static extern BOOL FreeLibrary(HMODULE hLibModule);

	/// <summary>https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getcursorpos</summary>
	/// <remarks>
	/// To set the error code use the <see cref="LibraryImportAttribute"/>, set <see cref="LibraryImportAttribute.SetLastError"/> to <see langword="true"/>, and call <see href="https://learn.microsoft.com/windows/win32/api/errhandlingapi/nf-errhandlingapi-getlasterror"><c>GetLastError</c></see>.
	/// </remarks>
	[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
	[DllImport("USER32.dll", EntryPoint = "GetCursorPos", ExactSpelling = true, SetLastError = true)]
	internal static extern BOOL GetCursorPos(Point* lpPoint);

	/// <inheritdoc cref="GetCursorPos(Point*)"/>
	[OverloadResolutionPriority(1)]
	internal static BOOL GetCursorPos(out Point lpPoint)
	{
		fixed (Point* lpPoint2 = &lpPoint)
		{
			BOOL __result = GetCursorPos(lpPoint2);
			return __result;
		}
	}
}
