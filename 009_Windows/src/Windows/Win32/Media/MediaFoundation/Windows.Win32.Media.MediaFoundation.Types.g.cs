// Hand-written in the form CsWin32 emits: the Media Foundation interfaces and types that this
// assembly and its generated files use, with only the vtable methods that are called.
#pragma warning disable CS0169, CS0649

using global::System;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::Windows.Win32.Foundation;
using global::Windows.Win32.System.Com;
using global::Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation
{
	[Guid("2CD2D921-C447-44A7-A13C-4ADABFC247E3")]
	internal unsafe partial struct IMFAttributes
	{
		private void** lpVtbl;

		[OverloadResolutionPriority(1)]
		internal HRESULT SetUINT32(in Guid guidKey, uint unValue)
		{
			fixed (Guid* guidKeyLocal = &guidKey)
				return this.SetUINT32(guidKeyLocal, unValue);
		}

		internal HRESULT SetUINT32(Guid* guidKey, uint unValue) =>
			((delegate* unmanaged[Stdcall]<IMFAttributes*, Guid*, uint, HRESULT>)lpVtbl[21])((IMFAttributes*)Unsafe.AsPointer(ref this), guidKey, unValue);

		[OverloadResolutionPriority(1)]
		internal HRESULT SetGUID(in Guid guidKey, in Guid guidValue)
		{
			fixed (Guid* guidValueLocal = &guidValue)
			fixed (Guid* guidKeyLocal = &guidKey)
				return this.SetGUID(guidKeyLocal, guidValueLocal);
		}

		internal HRESULT SetGUID(Guid* guidKey, Guid* guidValue) =>
			((delegate* unmanaged[Stdcall]<IMFAttributes*, Guid*, Guid*, HRESULT>)lpVtbl[24])((IMFAttributes*)Unsafe.AsPointer(ref this), guidKey, guidValue);

		[ComImport]
		[Guid("2CD2D921-C447-44A7-A13C-4ADABFC247E3")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		internal unsafe interface Interface
		{
			[PreserveSig]
			HRESULT GetItem(Guid* guidKey, [Optional] PROPVARIANT* pValue);
			[PreserveSig]
			HRESULT GetItemType(Guid* guidKey, MF_ATTRIBUTE_TYPE* pType);
			[PreserveSig]
			HRESULT CompareItem(Guid* guidKey, PROPVARIANT* Value, BOOL* pbResult);
			[PreserveSig]
			HRESULT Compare([Optional] IMFAttributes* pTheirs, MF_ATTRIBUTES_MATCH_TYPE MatchType, BOOL* pbResult);
			[PreserveSig]
			HRESULT GetUINT32(Guid* guidKey, uint* punValue);
			[PreserveSig]
			HRESULT GetUINT64(Guid* guidKey, ulong* punValue);
			[PreserveSig]
			HRESULT GetDouble(Guid* guidKey, double* pfValue);
			[PreserveSig]
			HRESULT GetGUID(Guid* guidKey, Guid* pguidValue);
			[PreserveSig]
			HRESULT GetStringLength(Guid* guidKey, uint* pcchLength);
			[PreserveSig]
			HRESULT GetString(Guid* guidKey, PWSTR pwszValue, uint cchBufSize, [Optional] uint* pcchLength);
			[PreserveSig]
			HRESULT GetAllocatedString(Guid* guidKey, PWSTR* ppwszValue, uint* pcchLength);
			[PreserveSig]
			HRESULT GetBlobSize(Guid* guidKey, uint* pcbBlobSize);
			[PreserveSig]
			HRESULT GetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize, [Optional] uint* pcbBlobSize);
			[PreserveSig]
			HRESULT GetAllocatedBlob(Guid* guidKey, byte** ppBuf, uint* pcbSize);
			[PreserveSig]
			HRESULT GetUnknown(Guid* guidKey, Guid* riid, void** ppv);
			[PreserveSig]
			HRESULT SetItem(Guid* guidKey, PROPVARIANT* Value);
			[PreserveSig]
			HRESULT DeleteItem(Guid* guidKey);
			[PreserveSig]
			HRESULT DeleteAllItems();
			[PreserveSig]
			HRESULT SetUINT32(Guid* guidKey, uint unValue);
			[PreserveSig]
			HRESULT SetUINT64(Guid* guidKey, ulong unValue);
			[PreserveSig]
			HRESULT SetDouble(Guid* guidKey, double fValue);
			[PreserveSig]
			HRESULT SetGUID(Guid* guidKey, Guid* guidValue);
			[PreserveSig]
			HRESULT SetString(Guid* guidKey, PCWSTR wszValue);
			[PreserveSig]
			HRESULT SetBlob(Guid* guidKey, byte* pBuf, uint cbBufSize);
			[PreserveSig]
			HRESULT SetUnknown(Guid* guidKey, IUnknown* pUnknown);
			[PreserveSig]
			HRESULT LockStore();
			[PreserveSig]
			HRESULT UnlockStore();
			[PreserveSig]
			HRESULT GetCount(uint* pcItems);
			[PreserveSig]
			HRESULT GetItemByIndex(uint unIndex, Guid* pguidKey, [Optional] PROPVARIANT* pValue);
			[PreserveSig]
			HRESULT CopyAllItems(IMFAttributes* pDest);
		}
	}

	[Guid("045FA593-8799-42B8-BC8D-8968C6453507")]
	internal unsafe partial struct IMFMediaBuffer
	{
		private void** lpVtbl;

		[OverloadResolutionPriority(1)]
		internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
		{
			fixed (void** ppvObjectLocal = &ppvObject)
			fixed (Guid* riidLocal = &riid)
				return this.QueryInterface(riidLocal, ppvObjectLocal);
		}

		internal HRESULT QueryInterface(Guid* riid, void** ppvObject) =>
			((delegate* unmanaged[Stdcall]<IMFMediaBuffer*, Guid*, void**, HRESULT>)lpVtbl[0])((IMFMediaBuffer*)Unsafe.AsPointer(ref this), riid, ppvObject);
	}

	[Guid("279A808D-AEC7-40C8-9C6B-A6B492C78A66")]
	internal unsafe partial struct IMFMediaSource
	{
		private void** lpVtbl;
	}

	[Guid("E93DCF6C-4B07-4E1E-8123-AA16ED6EADF5")]
	internal unsafe partial struct IMFMediaTypeHandler
	{
		private void** lpVtbl;
	}

	[Guid("5BC8A76B-869A-46A3-9B03-FA218A66AEBE")]
	internal unsafe partial struct IMFCollection
	{
		private void** lpVtbl;

		internal uint Release() =>
			((delegate* unmanaged[Stdcall]<IMFCollection*, uint>)lpVtbl[2])((IMFCollection*)Unsafe.AsPointer(ref this));
	}

	[Guid("BF94C121-5B05-4E6F-8000-BA598961414D")]
	internal unsafe partial struct IMFTransform
	{
		private void** lpVtbl;

		internal HRESULT SetInputType(uint dwInputStreamID, IMFMediaType* pType, uint dwFlags) =>
			((delegate* unmanaged[Stdcall]<IMFTransform*, uint, IMFMediaType*, uint, HRESULT>)lpVtbl[15])((IMFTransform*)Unsafe.AsPointer(ref this), dwInputStreamID, pType, dwFlags);

		internal HRESULT SetOutputType(uint dwOutputStreamID, IMFMediaType* pType, uint dwFlags) =>
			((delegate* unmanaged[Stdcall]<IMFTransform*, uint, IMFMediaType*, uint, HRESULT>)lpVtbl[16])((IMFTransform*)Unsafe.AsPointer(ref this), dwOutputStreamID, pType, dwFlags);

		internal HRESULT ProcessInput(uint dwInputStreamID, IMFSample* pSample, uint dwFlags) =>
			((delegate* unmanaged[Stdcall]<IMFTransform*, uint, IMFSample*, uint, HRESULT>)lpVtbl[24])((IMFTransform*)Unsafe.AsPointer(ref this), dwInputStreamID, pSample, dwFlags);

		internal HRESULT ProcessOutput(uint dwFlags, uint cOutputBufferCount, MFT_OUTPUT_DATA_BUFFER* pOutputSamples, uint* pdwStatus) =>
			((delegate* unmanaged[Stdcall]<IMFTransform*, uint, uint, MFT_OUTPUT_DATA_BUFFER*, uint*, HRESULT>)lpVtbl[25])((IMFTransform*)Unsafe.AsPointer(ref this), dwFlags, cOutputBufferCount, pOutputSamples, pdwStatus);
	}

	internal unsafe partial struct MFT_OUTPUT_DATA_BUFFER
	{
		internal uint dwStreamID;
		internal IMFSample* pSample;
		internal uint dwStatus;
		internal IMFCollection* pEvents;
	}

	internal enum MF_ATTRIBUTE_TYPE { }

	internal enum MF_ATTRIBUTES_MATCH_TYPE { }

	internal enum MF2DBuffer_LockFlags
	{
		MF2DBuffer_LockFlags_ReadWrite = 3,
	}

	[Flags]
	internal enum MF_SOURCE_READER_FLAG
	{
		MF_SOURCE_READERF_ERROR = 0x00000001,
		MF_SOURCE_READERF_ENDOFSTREAM = 0x00000002,
		MF_SOURCE_READERF_NEWSTREAM = 0x00000004,
		MF_SOURCE_READERF_NATIVEMEDIATYPECHANGED = 0x00000010,
		MF_SOURCE_READERF_CURRENTMEDIATYPECHANGED = 0x00000020,
		MF_SOURCE_READERF_STREAMTICK = 0x00000100,
		MF_SOURCE_READERF_ALLEFFECTSREMOVED = 0x00000200,
	}
}

namespace Windows.Win32.Media.KernelStreaming
{
	[Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196")]
	internal partial struct KSCATEGORY_CAPTURE
	{
	}
}
