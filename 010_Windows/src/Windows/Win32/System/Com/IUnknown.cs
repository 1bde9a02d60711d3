using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
namespace Windows.Win32.System.Com;

/// <summary>
/// Enables a COM object to enumerate the interfaces that it supports and to manage the lifetime of the object.
/// </summary>
/// <remarks>
/// <para>The <b>IUnknown</b> interface is the base interface for all component object model (COM) interfaces.</para>
/// <para></para>
/// <para><a href="https://learn.microsoft.com/windows/desktop/api/Unknwn/nn-unknwn-iunknown">Read more on docs.microsoft.com</a>.</para>
/// </remarks>
[Guid("00000000-0000-0000-C000-000000000046")]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal unsafe partial struct IUnknown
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

	/// <inheritdoc cref="QueryInterface(Guid*, void**)"/>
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
	internal static readonly Guid IID_Guid = new Guid(0u, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70);

	/// <summary>
	/// The managed function pointers for this interface (<c>IUnknownVtbl</c>).
	/// </summary>
	internal unsafe struct Vtbl
	{
		/// <summary>
		/// The <c><see href="https://learn.microsoft.com/windows/desktop/api/Unknwn/nf-unknwn-iunknown-queryinterface(refiid_void)">QueryInterface()</see></c> function.
		/// </summary>
		internal delegate* unmanaged[Stdcall] <IUnknown*, Guid*, void**, HRESULT> QueryInterface_1;
		internal delegate* unmanaged[Stdcall] <IUnknown*, uint> AddRef_2;
		internal delegate* unmanaged[Stdcall] <IUnknown*, uint> Release_3;
	}
}
