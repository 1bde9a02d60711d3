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

namespace Windows.Win32.Media.MediaFoundation
{
	internal unsafe partial struct IMF2DBuffer
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMF2DBuffer*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT Lock2D(byte** ppbScanline0, int* plPitch) => ((Vtbl*)lpVtbl)->Lock2D_4((IMF2DBuffer*)Unsafe.AsPointer(ref this), ppbScanline0, plPitch);
		internal HRESULT GetScanline0AndPitch(byte** pbScanline0, int* plPitch) => ((Vtbl*)lpVtbl)->GetScanline0AndPitch_6((IMF2DBuffer*)Unsafe.AsPointer(ref this), pbScanline0, plPitch);
		internal HRESULT IsContiguousFormat(BOOL* pfIsContiguous) => ((Vtbl*)lpVtbl)->IsContiguousFormat_7((IMF2DBuffer*)Unsafe.AsPointer(ref this), pfIsContiguous);
		internal HRESULT GetContiguousLength(uint* pcbLength) => ((Vtbl*)lpVtbl)->GetContiguousLength_8((IMF2DBuffer*)Unsafe.AsPointer(ref this), pcbLength);
		internal HRESULT ContiguousCopyTo(byte* pbDestBuffer, uint cbDestBuffer) => ((Vtbl*)lpVtbl)->ContiguousCopyTo_9((IMF2DBuffer*)Unsafe.AsPointer(ref this), pbDestBuffer, cbDestBuffer);
		internal HRESULT ContiguousCopyFrom(byte* pbSrcBuffer, uint cbSrcBuffer) => ((Vtbl*)lpVtbl)->ContiguousCopyFrom_10((IMF2DBuffer*)Unsafe.AsPointer(ref this), pbSrcBuffer, cbSrcBuffer);
	}

	internal unsafe partial struct IMF2DBuffer2
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMF2DBuffer2*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT Lock2D(byte** ppbScanline0, int* plPitch) => ((Vtbl*)lpVtbl)->Lock2D_4((IMF2DBuffer2*)Unsafe.AsPointer(ref this), ppbScanline0, plPitch);
		internal HRESULT Unlock2D() => ((Vtbl*)lpVtbl)->Unlock2D_5((IMF2DBuffer2*)Unsafe.AsPointer(ref this));
		internal HRESULT GetScanline0AndPitch(byte** pbScanline0, int* plPitch) => ((Vtbl*)lpVtbl)->GetScanline0AndPitch_6((IMF2DBuffer2*)Unsafe.AsPointer(ref this), pbScanline0, plPitch);
		internal HRESULT IsContiguousFormat(BOOL* pfIsContiguous) => ((Vtbl*)lpVtbl)->IsContiguousFormat_7((IMF2DBuffer2*)Unsafe.AsPointer(ref this), pfIsContiguous);
		internal HRESULT GetContiguousLength(uint* pcbLength) => ((Vtbl*)lpVtbl)->GetContiguousLength_8((IMF2DBuffer2*)Unsafe.AsPointer(ref this), pcbLength);
		internal HRESULT ContiguousCopyTo(byte* pbDestBuffer, uint cbDestBuffer) => ((Vtbl*)lpVtbl)->ContiguousCopyTo_9((IMF2DBuffer2*)Unsafe.AsPointer(ref this), pbDestBuffer, cbDestBuffer);
		internal HRESULT ContiguousCopyFrom(byte* pbSrcBuffer, uint cbSrcBuffer) => ((Vtbl*)lpVtbl)->ContiguousCopyFrom_10((IMF2DBuffer2*)Unsafe.AsPointer(ref this), pbSrcBuffer, cbSrcBuffer);
		internal HRESULT Lock2DSize(MF2DBuffer_LockFlags lockFlags, byte** ppbScanline0, int* plPitch, byte** ppbBufferStart, uint* pcbBufferLength) => ((Vtbl*)lpVtbl)->Lock2DSize_11((IMF2DBuffer2*)Unsafe.AsPointer(ref this), lockFlags, ppbScanline0, plPitch, ppbBufferStart, pcbBufferLength);
	}

	internal unsafe partial struct IMFActivate
	{
		internal Windows.Win32.Foundation.HRESULT QueryInterface(global::System.Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFActivate*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal uint AddRef() => ((Vtbl*)lpVtbl)->AddRef_2((IMFActivate*)Unsafe.AsPointer(ref this));
		internal Windows.Win32.Foundation.HRESULT GetItem(global::System.Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal Windows.Win32.Foundation.HRESULT GetItemType(global::System.Guid* guidKey, Windows.Win32.Media.MediaFoundation.MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal Windows.Win32.Foundation.HRESULT CompareItem(global::System.Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value, Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal Windows.Win32.Foundation.HRESULT Compare(Windows.Win32.Media.MediaFoundation.IMFAttributes* pTheirs, Windows.Win32.Media.MediaFoundation.MF_ATTRIBUTES_MATCH_TYPE MatchType, Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFActivate*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal Windows.Win32.Foundation.HRESULT GetUINT32(global::System.Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal Windows.Win32.Foundation.HRESULT GetUINT64(global::System.Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal Windows.Win32.Foundation.HRESULT GetDouble(global::System.Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal Windows.Win32.Foundation.HRESULT GetGUID(global::System.Guid* guidKey, global::System.Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal Windows.Win32.Foundation.HRESULT GetStringLength(global::System.Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal Windows.Win32.Foundation.HRESULT GetString(global::System.Guid* guidKey, Windows.Win32.Foundation.PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal Windows.Win32.Foundation.HRESULT GetAllocatedString(global::System.Guid* guidKey, Windows.Win32.Foundation.PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal Windows.Win32.Foundation.HRESULT GetBlobSize(global::System.Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal Windows.Win32.Foundation.HRESULT GetBlob(global::System.Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal Windows.Win32.Foundation.HRESULT GetAllocatedBlob(global::System.Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal Windows.Win32.Foundation.HRESULT GetUnknown(global::System.Guid* guidKey, global::System.Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal Windows.Win32.Foundation.HRESULT SetItem(global::System.Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal Windows.Win32.Foundation.HRESULT DeleteItem(global::System.Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFActivate*)Unsafe.AsPointer(ref this), guidKey);
		internal Windows.Win32.Foundation.HRESULT SetUINT32(global::System.Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal Windows.Win32.Foundation.HRESULT SetUINT64(global::System.Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal Windows.Win32.Foundation.HRESULT SetDouble(global::System.Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal Windows.Win32.Foundation.HRESULT SetGUID(global::System.Guid* guidKey, global::System.Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal Windows.Win32.Foundation.HRESULT SetString(global::System.Guid* guidKey, Windows.Win32.Foundation.PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal Windows.Win32.Foundation.HRESULT SetBlob(global::System.Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal Windows.Win32.Foundation.HRESULT SetUnknown(global::System.Guid* guidKey, Windows.Win32.System.Com.IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFActivate*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal Windows.Win32.Foundation.HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFActivate*)Unsafe.AsPointer(ref this), pcItems);
		internal Windows.Win32.Foundation.HRESULT GetItemByIndex(uint unIndex, global::System.Guid* pguidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFActivate*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal Windows.Win32.Foundation.HRESULT ActivateObject(global::System.Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->ActivateObject_34((IMFActivate*)Unsafe.AsPointer(ref this), riid, ppv);
	}

	internal unsafe partial struct IMFMediaEvent
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFMediaEvent*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal HRESULT CompareItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value, Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFMediaEvent*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal HRESULT GetUINT32(Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetUINT64(Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetDouble(Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal HRESULT GetGUID(Guid* guidKey, Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal HRESULT GetStringLength(Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal HRESULT SetItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal HRESULT DeleteItem(Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey);
		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetUINT64(Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetDouble(Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal HRESULT SetString(Guid* guidKey, PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal HRESULT SetUnknown(Guid* guidKey, Windows.Win32.System.Com.IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFMediaEvent*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFMediaEvent*)Unsafe.AsPointer(ref this), pcItems);
		internal HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFMediaEvent*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal HRESULT GetType(uint* pmet) => ((Vtbl*)lpVtbl)->GetType_34((IMFMediaEvent*)Unsafe.AsPointer(ref this), pmet);
		internal HRESULT GetExtendedType(Guid* pguidExtendedType) => ((Vtbl*)lpVtbl)->GetExtendedType_35((IMFMediaEvent*)Unsafe.AsPointer(ref this), pguidExtendedType);
		internal HRESULT GetStatus(HRESULT* phrStatus) => ((Vtbl*)lpVtbl)->GetStatus_36((IMFMediaEvent*)Unsafe.AsPointer(ref this), phrStatus);
		internal HRESULT GetValue(Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pvValue) => ((Vtbl*)lpVtbl)->GetValue_37((IMFMediaEvent*)Unsafe.AsPointer(ref this), pvValue);
	}

	internal unsafe partial struct IMFMediaType
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFMediaType*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetItem(Guid* guidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFMediaType*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal HRESULT GetUINT32(Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetUINT64(Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetDouble(Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal HRESULT GetGUID(Guid* guidKey, Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal HRESULT GetStringLength(Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal HRESULT DeleteItem(Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey);
		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetUINT64(Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetDouble(Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal HRESULT SetString(Guid* guidKey, PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFMediaType*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFMediaType*)Unsafe.AsPointer(ref this), pcItems);
		internal HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFMediaType*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal HRESULT GetMajorType(Guid* pguidMajorType) => ((Vtbl*)lpVtbl)->GetMajorType_34((IMFMediaType*)Unsafe.AsPointer(ref this), pguidMajorType);
		internal HRESULT IsCompressedFormat(BOOL* pfCompressed) => ((Vtbl*)lpVtbl)->IsCompressedFormat_35((IMFMediaType*)Unsafe.AsPointer(ref this), pfCompressed);
		internal HRESULT IsEqual(IMFMediaType* pIMediaType, uint* pdwFlags) => ((Vtbl*)lpVtbl)->IsEqual_36((IMFMediaType*)Unsafe.AsPointer(ref this), pIMediaType, pdwFlags);
		internal HRESULT GetRepresentation(Guid guidRepresentation, void** ppvRepresentation) => ((Vtbl*)lpVtbl)->GetRepresentation_37((IMFMediaType*)Unsafe.AsPointer(ref this), guidRepresentation, ppvRepresentation);
	}

	internal unsafe partial struct IMFPresentationDescriptor
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetItem(Guid* guidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal HRESULT GetUINT32(Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetUINT64(Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetDouble(Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal HRESULT GetGUID(Guid* guidKey, Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal HRESULT GetStringLength(Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal HRESULT DeleteItem(Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey);
		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetUINT64(Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetDouble(Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal HRESULT SetString(Guid* guidKey, PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), pcItems);
		internal HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal HRESULT GetStreamDescriptorCount(uint* pdwDescriptorCount) => ((Vtbl*)lpVtbl)->GetStreamDescriptorCount_34((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), pdwDescriptorCount);
		internal HRESULT GetStreamDescriptorByIndex(uint dwIndex, BOOL* pfSelected, IMFStreamDescriptor** ppDescriptor) => ((Vtbl*)lpVtbl)->GetStreamDescriptorByIndex_35((IMFPresentationDescriptor*)Unsafe.AsPointer(ref this), dwIndex, pfSelected, ppDescriptor);
	}

	internal unsafe partial struct IMFSample
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFSample*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal uint AddRef() => ((Vtbl*)lpVtbl)->AddRef_2((IMFSample*)Unsafe.AsPointer(ref this));
		internal HRESULT GetItem(Guid* guidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFSample*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFSample*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal HRESULT GetUINT32(Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFSample*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetUINT64(Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFSample*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetDouble(Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal HRESULT GetGUID(Guid* guidKey, Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal HRESULT GetStringLength(Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFSample*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFSample*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFSample*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFSample*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal HRESULT DeleteItem(Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFSample*)Unsafe.AsPointer(ref this), guidKey);
		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFSample*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetUINT64(Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFSample*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetDouble(Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFSample*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFSample*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal HRESULT SetString(Guid* guidKey, PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFSample*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFSample*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFSample*)Unsafe.AsPointer(ref this), pcItems);
		internal HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFSample*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal HRESULT GetSampleFlags(uint* pdwSampleFlags) => ((Vtbl*)lpVtbl)->GetSampleFlags_34((IMFSample*)Unsafe.AsPointer(ref this), pdwSampleFlags);
		internal HRESULT GetSampleTime(long* phnsSampleTime) => ((Vtbl*)lpVtbl)->GetSampleTime_36((IMFSample*)Unsafe.AsPointer(ref this), phnsSampleTime);
		internal HRESULT GetSampleDuration(long* phnsSampleDuration) => ((Vtbl*)lpVtbl)->GetSampleDuration_38((IMFSample*)Unsafe.AsPointer(ref this), phnsSampleDuration);
		internal HRESULT GetBufferCount(uint* pdwBufferCount) => ((Vtbl*)lpVtbl)->GetBufferCount_40((IMFSample*)Unsafe.AsPointer(ref this), pdwBufferCount);
		internal HRESULT GetBufferByIndex(uint dwIndex, IMFMediaBuffer** ppBuffer) => ((Vtbl*)lpVtbl)->GetBufferByIndex_41((IMFSample*)Unsafe.AsPointer(ref this), dwIndex, ppBuffer);
		internal HRESULT AddBuffer(IMFMediaBuffer* pBuffer) => ((Vtbl*)lpVtbl)->AddBuffer_43((IMFSample*)Unsafe.AsPointer(ref this), pBuffer);
		internal HRESULT GetTotalLength(uint* pcbTotalLength) => ((Vtbl*)lpVtbl)->GetTotalLength_46((IMFSample*)Unsafe.AsPointer(ref this), pcbTotalLength);
	}

	internal unsafe partial struct IMFSourceReader
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFSourceReader*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetStreamSelection(uint dwStreamIndex, BOOL* pfSelected) => ((Vtbl*)lpVtbl)->GetStreamSelection_4((IMFSourceReader*)Unsafe.AsPointer(ref this), dwStreamIndex, pfSelected);
		internal HRESULT SetCurrentMediaType(uint dwStreamIndex, uint* pdwReserved, IMFMediaType* pMediaType) => ((Vtbl*)lpVtbl)->SetCurrentMediaType_8((IMFSourceReader*)Unsafe.AsPointer(ref this), dwStreamIndex, pdwReserved, pMediaType);
		internal HRESULT SetCurrentPosition(Guid* guidTimeFormat, PROPVARIANT* varPosition) => ((Vtbl*)lpVtbl)->SetCurrentPosition_9((IMFSourceReader*)Unsafe.AsPointer(ref this), guidTimeFormat, varPosition);
		internal HRESULT GetServiceForStream(uint dwStreamIndex, Guid* guidService, Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->GetServiceForStream_12((IMFSourceReader*)Unsafe.AsPointer(ref this), dwStreamIndex, guidService, riid, ppvObject);
		internal HRESULT GetPresentationAttribute(uint dwStreamIndex, Guid* guidAttribute, PROPVARIANT* pvarAttribute) => ((Vtbl*)lpVtbl)->GetPresentationAttribute_13((IMFSourceReader*)Unsafe.AsPointer(ref this), dwStreamIndex, guidAttribute, pvarAttribute);
	}

	internal unsafe partial struct IMFSourceReaderEx
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetStreamSelection(uint dwStreamIndex, BOOL* pfSelected) => ((Vtbl*)lpVtbl)->GetStreamSelection_4((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, pfSelected);
		internal HRESULT GetNativeMediaType(uint dwStreamIndex, uint dwMediaTypeIndex, IMFMediaType** ppMediaType) => ((Vtbl*)lpVtbl)->GetNativeMediaType_6((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, dwMediaTypeIndex, ppMediaType);
		internal HRESULT GetCurrentMediaType(uint dwStreamIndex, IMFMediaType** ppMediaType) => ((Vtbl*)lpVtbl)->GetCurrentMediaType_7((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, ppMediaType);
		internal HRESULT SetCurrentMediaType(uint dwStreamIndex, uint* pdwReserved, IMFMediaType* pMediaType) => ((Vtbl*)lpVtbl)->SetCurrentMediaType_8((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, pdwReserved, pMediaType);
		internal HRESULT SetCurrentPosition(Guid* guidTimeFormat, PROPVARIANT* varPosition) => ((Vtbl*)lpVtbl)->SetCurrentPosition_9((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), guidTimeFormat, varPosition);
		internal HRESULT ReadSample(uint dwStreamIndex, uint dwControlFlags, uint* pdwActualStreamIndex, uint* pdwStreamFlags, long* pllTimestamp, IMFSample** ppSample) => ((Vtbl*)lpVtbl)->ReadSample_10((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, dwControlFlags, pdwActualStreamIndex, pdwStreamFlags, pllTimestamp, ppSample);
		internal HRESULT GetServiceForStream(uint dwStreamIndex, Guid* guidService, Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->GetServiceForStream_12((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, guidService, riid, ppvObject);
		internal HRESULT GetPresentationAttribute(uint dwStreamIndex, Guid* guidAttribute, PROPVARIANT* pvarAttribute) => ((Vtbl*)lpVtbl)->GetPresentationAttribute_13((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, guidAttribute, pvarAttribute);
		internal HRESULT SetNativeMediaType(uint dwStreamIndex, IMFMediaType* pMediaType, uint* pdwStreamFlags) => ((Vtbl*)lpVtbl)->SetNativeMediaType_14((IMFSourceReaderEx*)Unsafe.AsPointer(ref this), dwStreamIndex, pMediaType, pdwStreamFlags);
	}

	internal unsafe partial struct IMFStreamDescriptor
	{
		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) => ((Vtbl*)lpVtbl)->QueryInterface_1((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), riid, ppvObject);
		internal HRESULT GetItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItem_4((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pValue);
		internal HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType) => ((Vtbl*)lpVtbl)->GetItemType_5((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pType);
		internal HRESULT CompareItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value, global::Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->CompareItem_6((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, Value, pbResult);
		internal HRESULT Compare(IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, global::Windows.Win32.Foundation.BOOL* pbResult) => ((Vtbl*)lpVtbl)->Compare_7((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), pTheirs, MatchType, pbResult);
		internal HRESULT GetUINT32(Guid* guidKey, uint* punValue) => ((Vtbl*)lpVtbl)->GetUINT32_8((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetUINT64(Guid* guidKey, ulong* punValue) => ((Vtbl*)lpVtbl)->GetUINT64_9((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, punValue);
		internal HRESULT GetDouble(Guid* guidKey, double* pfValue) => ((Vtbl*)lpVtbl)->GetDouble_10((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pfValue);
		internal HRESULT GetGUID(Guid* guidKey, Guid* pguidValue) => ((Vtbl*)lpVtbl)->GetGUID_11((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pguidValue);
		internal HRESULT GetStringLength(Guid* guidKey, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetStringLength_12((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pcchLength);
		internal HRESULT GetString(Guid* guidKey, global::Windows.Win32.Foundation.PWSTR pwszValue, uint cchBufSize, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetString_13((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pwszValue, cchBufSize, pcchLength);
		internal HRESULT GetAllocatedString(Guid* guidKey, global::Windows.Win32.Foundation.PWSTR* ppwszValue, uint* pcchLength) => ((Vtbl*)lpVtbl)->GetAllocatedString_14((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, ppwszValue, pcchLength);
		internal HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlobSize_15((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pcbBlobSize);
		internal HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, uint* pcbBlobSize) => ((Vtbl*)lpVtbl)->GetBlob_16((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize, pcbBlobSize);
		internal HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize) => ((Vtbl*)lpVtbl)->GetAllocatedBlob_17((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, ppBuf, pcbSize);
		internal HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv) => ((Vtbl*)lpVtbl)->GetUnknown_18((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, riid, ppv);
		internal HRESULT SetItem(Guid* guidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* Value) => ((Vtbl*)lpVtbl)->SetItem_19((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, Value);
		internal HRESULT DeleteItem(Guid* guidKey) => ((Vtbl*)lpVtbl)->DeleteItem_20((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey);
		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) => ((Vtbl*)lpVtbl)->SetUINT32_22((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetUINT64(Guid* guidKey, ulong unValue) => ((Vtbl*)lpVtbl)->SetUINT64_23((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, unValue);
		internal HRESULT SetDouble(Guid* guidKey, double fValue) => ((Vtbl*)lpVtbl)->SetDouble_24((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, fValue);
		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) => ((Vtbl*)lpVtbl)->SetGUID_25((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, guidValue);
		internal HRESULT SetString(Guid* guidKey, global::Windows.Win32.Foundation.PCWSTR wszValue) => ((Vtbl*)lpVtbl)->SetString_26((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, wszValue);
		internal HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize) => ((Vtbl*)lpVtbl)->SetBlob_27((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pBuf, cbBufSize);
		internal HRESULT SetUnknown(Guid* guidKey, Windows.Win32.System.Com.IUnknown* pUnknown) => ((Vtbl*)lpVtbl)->SetUnknown_28((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), guidKey, pUnknown);
		internal HRESULT GetCount(uint* pcItems) => ((Vtbl*)lpVtbl)->GetCount_31((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), pcItems);
		internal HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, Windows.Win32.System.Com.StructuredStorage.PROPVARIANT* pValue) => ((Vtbl*)lpVtbl)->GetItemByIndex_32((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), unIndex, pguidKey, pValue);
		internal HRESULT GetStreamIdentifier(uint* pdwStreamIdentifier) => ((Vtbl*)lpVtbl)->GetStreamIdentifier_34((IMFStreamDescriptor*)Unsafe.AsPointer(ref this), pdwStreamIdentifier);
	}
}
