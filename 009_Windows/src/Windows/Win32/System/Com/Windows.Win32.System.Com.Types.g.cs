// Hand-written in the form CsWin32 emits: the COM, OLE Automation and property-variant types that
// this assembly's generated files refer to. Structs the native side allocates and hands back only
// by pointer declare no fields, since nothing here reads them.
#pragma warning disable CS0169, CS0649

namespace Windows.Win32.System.Com
{
	internal enum CLSCTX : uint
	{
		CLSCTX_INPROC_SERVER = 0x00000001,
	}

	[global::System.Runtime.InteropServices.Guid("00020400-0000-0000-C000-000000000046")]
	internal unsafe partial struct IDispatch
	{
		private void** lpVtbl;
	}

	[global::System.Runtime.InteropServices.Guid("0000000C-0000-0000-C000-000000000046")]
	internal unsafe partial struct IStream
	{
		private void** lpVtbl;
	}

	[global::System.Runtime.InteropServices.Guid("0000000B-0000-0000-C000-000000000046")]
	internal unsafe partial struct IStorage
	{
		private void** lpVtbl;
	}

	internal partial struct CY
	{
		internal long int64;
	}

	internal partial struct SAFEARRAYBOUND
	{
		internal uint cElements;
		internal int lLbound;
	}

	internal enum ADVANCED_FEATURE_FLAGS : ushort { }

	internal enum LOCKTYPE { }

	internal enum TYPEKIND { }

	internal enum DESCKIND { }

	internal enum INVOKEKIND { }

	internal enum IMPLTYPEFLAGS { }

	internal enum DISPATCH_FLAGS : ushort { }

	internal partial struct TYPEATTR { }

	internal partial struct FUNCDESC { }

	internal partial struct VARDESC { }

	internal partial struct TLIBATTR { }

	[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Explicit)]
	internal unsafe partial struct BINDPTR
	{
		[global::System.Runtime.InteropServices.FieldOffset(0)]
		internal FUNCDESC* lpfuncdesc;
		[global::System.Runtime.InteropServices.FieldOffset(0)]
		internal VARDESC* lpvardesc;
		[global::System.Runtime.InteropServices.FieldOffset(0)]
		internal ITypeComp* lptcomp;
	}

	internal unsafe partial struct DISPPARAMS
	{
		internal global::Windows.Win32.System.Variant.VARIANT* rgvarg;
		internal int* rgdispidNamedArgs;
		internal uint cArgs;
		internal uint cNamedArgs;
	}

	internal unsafe partial struct EXCEPINFO
	{
		internal ushort wCode;
		internal ushort wReserved;
		internal global::Windows.Win32.Foundation.BSTR bstrSource;
		internal global::Windows.Win32.Foundation.BSTR bstrDescription;
		internal global::Windows.Win32.Foundation.BSTR bstrHelpFile;
		internal uint dwHelpContext;
		internal void* pvReserved;
		internal delegate* unmanaged[Stdcall]<EXCEPINFO*, global::Windows.Win32.Foundation.HRESULT> pfnDeferredFillIn;
		internal int scode;
	}
}

namespace Windows.Win32.System.Variant
{
	internal enum VARENUM : ushort { }
}

namespace Windows.Win32.System.Ole
{
	[global::System.Runtime.InteropServices.Guid("0000002F-0000-0000-C000-000000000046")]
	internal unsafe partial struct IRecordInfo
	{
		private void** lpVtbl;
	}
}

namespace Windows.Win32.System.Com.StructuredStorage
{
	using global::Windows.Win32.Foundation;

	internal enum STGM : uint { }

	internal unsafe partial struct BLOB { internal uint cbSize; internal byte* pBlobData; }
	internal unsafe partial struct BSTRBLOB { internal uint cbSize; internal byte* pData; }
	internal unsafe partial struct CLIPDATA { internal uint cbSize; internal int ulClipFmt; internal byte* pClipData; }
	internal unsafe partial struct VERSIONEDSTREAM { internal global::System.Guid guidVersion; internal IStream* pStream; }
	internal unsafe partial struct CAC { internal uint cElems; internal PSTR pElems; }
	internal unsafe partial struct CAUB { internal uint cElems; internal byte* pElems; }
	internal unsafe partial struct CAI { internal uint cElems; internal short* pElems; }
	internal unsafe partial struct CAUI { internal uint cElems; internal ushort* pElems; }
	internal unsafe partial struct CAL { internal uint cElems; internal int* pElems; }
	internal unsafe partial struct CAUL { internal uint cElems; internal uint* pElems; }
	internal unsafe partial struct CAH { internal uint cElems; internal long* pElems; }
	internal unsafe partial struct CAUH { internal uint cElems; internal ulong* pElems; }
	internal unsafe partial struct CAFLT { internal uint cElems; internal float* pElems; }
	internal unsafe partial struct CADBL { internal uint cElems; internal double* pElems; }
	internal unsafe partial struct CABOOL { internal uint cElems; internal VARIANT_BOOL* pElems; }
	internal unsafe partial struct CASCODE { internal uint cElems; internal int* pElems; }
	internal unsafe partial struct CACY { internal uint cElems; internal CY* pElems; }
	internal unsafe partial struct CADATE { internal uint cElems; internal double* pElems; }
	internal unsafe partial struct CAFILETIME { internal uint cElems; internal global::System.Runtime.InteropServices.ComTypes.FILETIME* pElems; }
	internal unsafe partial struct CACLSID { internal uint cElems; internal global::System.Guid* pElems; }
	internal unsafe partial struct CACLIPDATA { internal uint cElems; internal CLIPDATA* pElems; }
	internal unsafe partial struct CABSTR { internal uint cElems; internal BSTR* pElems; }
	internal unsafe partial struct CABSTRBLOB { internal uint cElems; internal BSTRBLOB* pElems; }
	internal unsafe partial struct CALPSTR { internal uint cElems; internal PSTR* pElems; }
	internal unsafe partial struct CALPWSTR { internal uint cElems; internal PWSTR* pElems; }
	internal unsafe partial struct CAPROPVARIANT { internal uint cElems; internal PROPVARIANT* pElems; }
}
