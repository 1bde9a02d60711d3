// Hand-written in the form CsWin32 emits: the vtable calls of the generated COM structs in this
// namespace that this assembly and the structs' own overloads call. Each goes through the struct's
// Vtbl, whose fields are numbered from 1, so GetItem_4 is slot 3.
using global::System;
using global::System.Runtime.CompilerServices;
using global::Windows.Win32.Foundation;
using global::Windows.Win32.Media.MediaFoundation;
using global::Windows.Win32.System.Com;
using global::Windows.Win32.System.Com.StructuredStorage;
using global::Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com
{
	internal unsafe partial struct ITypeComp
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((ITypeComp*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT Bind(PWSTR szName, uint lHashVal, ushort wFlags, ITypeInfo** ppTInfo, DESCKIND* pDescKind, BINDPTR* pBindPtr) => ((Vtbl*)lpVtbl)->Bind_4((ITypeComp*)Unsafe.AsPointer(ref this), szName, lHashVal, wFlags, ppTInfo, pDescKind, pBindPtr);
	}

	internal unsafe partial struct ITypeInfo
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((ITypeInfo*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetTypeAttr(TYPEATTR** ppTypeAttr) => ((Vtbl*)lpVtbl)->GetTypeAttr_4((ITypeInfo*)Unsafe.AsPointer(ref this), ppTypeAttr);
		internal HRESULT GetFuncDesc(uint index, FUNCDESC** ppFuncDesc) => ((Vtbl*)lpVtbl)->GetFuncDesc_6((ITypeInfo*)Unsafe.AsPointer(ref this), index, ppFuncDesc);
		internal HRESULT GetVarDesc(uint index, VARDESC** ppVarDesc) => ((Vtbl*)lpVtbl)->GetVarDesc_7((ITypeInfo*)Unsafe.AsPointer(ref this), index, ppVarDesc);
		internal HRESULT GetNames(int memid, BSTR* rgBstrNames, uint cMaxNames, uint* pcNames) => ((Vtbl*)lpVtbl)->GetNames_8((ITypeInfo*)Unsafe.AsPointer(ref this), memid, rgBstrNames, cMaxNames, pcNames);
		internal HRESULT GetRefTypeOfImplType(uint index, uint* pRefType) => ((Vtbl*)lpVtbl)->GetRefTypeOfImplType_9((ITypeInfo*)Unsafe.AsPointer(ref this), index, pRefType);
		internal HRESULT GetImplTypeFlags(uint index, IMPLTYPEFLAGS* pImplTypeFlags) => ((Vtbl*)lpVtbl)->GetImplTypeFlags_10((ITypeInfo*)Unsafe.AsPointer(ref this), index, pImplTypeFlags);
		internal HRESULT GetIDsOfNames(PWSTR* rgszNames, uint cNames, int* pMemId) => ((Vtbl*)lpVtbl)->GetIDsOfNames_11((ITypeInfo*)Unsafe.AsPointer(ref this), rgszNames, cNames, pMemId);
		internal HRESULT Invoke(void* pvInstance, int memid, DISPATCH_FLAGS wFlags, DISPPARAMS* pDispParams, VARIANT* pVarResult, EXCEPINFO* pExcepInfo, uint* puArgErr) => ((Vtbl*)lpVtbl)->Invoke_12((ITypeInfo*)Unsafe.AsPointer(ref this), pvInstance, memid, wFlags, pDispParams, pVarResult, pExcepInfo, puArgErr);
		internal HRESULT GetDocumentation(int memid, BSTR* pBstrName, BSTR* pBstrDocString, uint* pdwHelpContext, BSTR* pBstrHelpFile) => ((Vtbl*)lpVtbl)->GetDocumentation_13((ITypeInfo*)Unsafe.AsPointer(ref this), memid, pBstrName, pBstrDocString, pdwHelpContext, pBstrHelpFile);
		internal HRESULT GetDllEntry(int memid, INVOKEKIND invKind, BSTR* pBstrDllName, BSTR* pBstrName, ushort* pwOrdinal) => ((Vtbl*)lpVtbl)->GetDllEntry_14((ITypeInfo*)Unsafe.AsPointer(ref this), memid, invKind, pBstrDllName, pBstrName, pwOrdinal);
		internal HRESULT AddressOfMember(int memid, INVOKEKIND invKind, void** ppv) => ((Vtbl*)lpVtbl)->AddressOfMember_16((ITypeInfo*)Unsafe.AsPointer(ref this), memid, invKind, ppv);
		internal HRESULT CreateInstance(IUnknown* pUnkOuter, Guid* riid, void** ppvObj) => ((Vtbl*)lpVtbl)->CreateInstance_17((ITypeInfo*)Unsafe.AsPointer(ref this), pUnkOuter, riid, ppvObj);
		internal HRESULT GetMops(int memid, BSTR* pBstrMops) => ((Vtbl*)lpVtbl)->GetMops_18((ITypeInfo*)Unsafe.AsPointer(ref this), memid, pBstrMops);
		internal HRESULT GetContainingTypeLib(ITypeLib** ppTLib, uint* pIndex) => ((Vtbl*)lpVtbl)->GetContainingTypeLib_19((ITypeInfo*)Unsafe.AsPointer(ref this), ppTLib, pIndex);
		internal void ReleaseTypeAttr(TYPEATTR* pTypeAttr) => ((Vtbl*)lpVtbl)->ReleaseTypeAttr_20((ITypeInfo*)Unsafe.AsPointer(ref this), pTypeAttr);
		internal void ReleaseFuncDesc(FUNCDESC* pFuncDesc) => ((Vtbl*)lpVtbl)->ReleaseFuncDesc_21((ITypeInfo*)Unsafe.AsPointer(ref this), pFuncDesc);
		internal void ReleaseVarDesc(VARDESC* pVarDesc) => ((Vtbl*)lpVtbl)->ReleaseVarDesc_22((ITypeInfo*)Unsafe.AsPointer(ref this), pVarDesc);
	}

	internal unsafe partial struct ITypeLib
	{
		internal global::Windows.Win32.Foundation.HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((ITypeLib*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal global::Windows.Win32.Foundation.HRESULT GetTypeInfoType(uint index, TYPEKIND* pTKind) => ((Vtbl*)lpVtbl)->GetTypeInfoType_6((ITypeLib*)Unsafe.AsPointer(ref this), index, pTKind);
		internal global::Windows.Win32.Foundation.HRESULT GetTypeInfoOfGuid(global::System.Guid* guid, ITypeInfo** ppTinfo) => ((Vtbl*)lpVtbl)->GetTypeInfoOfGuid_7((ITypeLib*)Unsafe.AsPointer(ref this), guid, ppTinfo);
		internal global::Windows.Win32.Foundation.HRESULT GetLibAttr(TLIBATTR** ppTLibAttr) => ((Vtbl*)lpVtbl)->GetLibAttr_8((ITypeLib*)Unsafe.AsPointer(ref this), ppTLibAttr);
		internal global::Windows.Win32.Foundation.HRESULT GetDocumentation(int index, global::Windows.Win32.Foundation.BSTR* pBstrName, global::Windows.Win32.Foundation.BSTR* pBstrDocString, uint* pdwHelpContext, global::Windows.Win32.Foundation.BSTR* pBstrHelpFile) => ((Vtbl*)lpVtbl)->GetDocumentation_10((ITypeLib*)Unsafe.AsPointer(ref this), index, pBstrName, pBstrDocString, pdwHelpContext, pBstrHelpFile);
		internal global::Windows.Win32.Foundation.HRESULT IsName(global::Windows.Win32.Foundation.PWSTR szNameBuf, uint lHashVal, global::Windows.Win32.Foundation.BOOL* pfName) => ((Vtbl*)lpVtbl)->IsName_11((ITypeLib*)Unsafe.AsPointer(ref this), szNameBuf, lHashVal, pfName);
		internal global::Windows.Win32.Foundation.HRESULT FindName(global::Windows.Win32.Foundation.PWSTR szNameBuf, uint lHashVal, ITypeInfo** ppTInfo, int* rgMemId, ushort* pcFound) => ((Vtbl*)lpVtbl)->FindName_12((ITypeLib*)Unsafe.AsPointer(ref this), szNameBuf, lHashVal, ppTInfo, rgMemId, pcFound);
		internal void ReleaseTLibAttr(TLIBATTR* pTLibAttr) => ((Vtbl*)lpVtbl)->ReleaseTLibAttr_13((ITypeLib*)Unsafe.AsPointer(ref this), pTLibAttr);
	}

	internal unsafe partial struct IUnknown
	{
		internal global::Windows.Win32.Foundation.HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IUnknown*)Unsafe.AsPointer(ref this), riid, ppvObject);
	}
}

namespace Windows.Win32.System.Com.StructuredStorage
{
	internal unsafe partial struct IEnumSTATSTG
	{
		internal global::Windows.Win32.Foundation.HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IEnumSTATSTG*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal global::Windows.Win32.Foundation.HRESULT Next(uint celt, global::Windows.Win32.System.Com.STATSTG* rgelt, uint* pceltFetched) => ((Vtbl*)lpVtbl)->Next_4((IEnumSTATSTG*)Unsafe.AsPointer(ref this), celt, rgelt, pceltFetched);
	}
}
