using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// The source reader implements the IMFSourceReader interface. The interface supports two versions, <c>IMFSourceReader</c> and IMFSourceReaderEx.
    /// </summary>
    /// <remarks>
    /// <para>
    /// To create a source reader, call MFCreateSourceReaderFromURL, MFCreateSourceReaderFromByteStream,
    /// or MFCreateSourceReaderFromMediaSource.
    /// </para>
    /// <para>
    /// For an overview of the source reader, see Using the Source Reader to Process Media Data.
    /// </para>
    /// </remarks>
    [Guid("7B981CF0-560E-4116-9875-B099895F23D7")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
#pragma warning disable CS0169, CS0649
    internal unsafe partial struct IMFSourceReaderEx
    {
        private void** lpVtbl;

        /// <inheritdoc cref="IMFSourceReader.QueryInterface(in Guid, out void*)" />
        [OverloadResolutionPriority(1)]
        internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObjectLocal = &ppvObject)
            fixed (Guid* riidLocal = &riid)
                return this.QueryInterface(riidLocal, ppvObjectLocal);
        }
        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal HRESULT GetStreamSelection(uint dwStreamIndex, out BOOL pfSelected)
        {
            fixed (BOOL* pfSelectedLocal = &pfSelected)
                return this.GetStreamSelection(dwStreamIndex, pfSelectedLocal);
        }
        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        internal HRESULT SetCurrentMediaType(uint dwStreamIndex, IMFMediaType* pMediaType) =>
            this.SetCurrentMediaType(dwStreamIndex, null, pMediaType);

        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal HRESULT SetCurrentPosition(in Guid guidTimeFormat, in PROPVARIANT varPosition)
        {
            fixed (PROPVARIANT* varPositionLocal = &varPosition)
            fixed (Guid* guidTimeFormatLocal = &guidTimeFormat)
                return this.SetCurrentPosition(guidTimeFormatLocal, varPositionLocal);
        }
        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal HRESULT GetServiceForStream(uint dwStreamIndex, in Guid guidService, in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObjectLocal = &ppvObject)
            fixed (Guid* riidLocal = &riid)
            fixed (Guid* guidServiceLocal = &guidService)
                return this.GetServiceForStream(dwStreamIndex, guidServiceLocal, riidLocal, ppvObjectLocal);
        }
        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal HRESULT GetPresentationAttribute(uint dwStreamIndex, in Guid guidAttribute, out PROPVARIANT pvarAttribute)
        {
            fixed (PROPVARIANT* pvarAttributeLocal = &pvarAttribute)
            fixed (Guid* guidAttributeLocal = &guidAttribute)
                return this.GetPresentationAttribute(dwStreamIndex, guidAttributeLocal, pvarAttributeLocal);
        }
        /// <summary>
        /// <para>IMFSourceReaderEx</para>
        /// </summary>
        [OverloadResolutionPriority(1)]
        internal HRESULT SetNativeMediaType(uint dwStreamIndex, IMFMediaType* pMediaType, out uint pdwStreamFlags)
        {
            fixed (uint* pdwStreamFlagsLocal = &pdwStreamFlags)
                return this.SetNativeMediaType(dwStreamIndex, pMediaType, pdwStreamFlagsLocal);
        }
        /// <inheritdoc cref="QueryInterface(in Guid, out void*)" />
        internal HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            Guid local_riid = typeof(T).GUID;
            void* local_ppv;
            HRESULT retVal = QueryInterface(&local_riid, &local_ppv);
            if (retVal.Succeeded)
            {
                ppv = (T*)local_ppv;
            }
            else
            {
                ppv = null;
            }

            return retVal;
        }
        /// <summary>Interface Identifier</summary>
        internal static readonly Guid IID_Guid = new Guid(0x7B981CF0, 0x560E, 0x4116, 0x98, 0x75, 0xb0, 0x99, 0x89, 0x5f, 0x23, 0xd7);

        [ComImport]
        [Guid("7B981CF0-560E-4116-9875-B099895F23D7")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface : IMFSourceReader.Interface
        {

            [PreserveSig]
            unsafe HRESULT GetStreamSelection(uint dwStreamIndex, BOOL* pfSelected);

            [PreserveSig]
            HRESULT SetStreamSelection(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ BOOL fSelected);

            [PreserveSig]
            HRESULT GetNativeMediaType(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ uint dwMediaTypeIndex,
                /* [out] */ IMFMediaType** ppMediaType);

            [PreserveSig]
            HRESULT GetCurrentMediaType(
                /* [in] */ uint dwStreamIndex,
                /* [out] */ IMFMediaType** ppMediaType);

            [PreserveSig]
            HRESULT SetCurrentMediaType(
                /* [in] */ uint dwStreamIndex,
                /* [unique][in] */ [Optional] uint* pdwReserved,
                /* [in] */ IMFMediaType* pMediaType);

            [PreserveSig]
            HRESULT SetCurrentPosition(
                /* [in] */ Guid* guidTimeFormat,
                /* [in] */ PROPVARIANT* varPosition);

            [PreserveSig]
            HRESULT ReadSample(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ uint dwControlFlags,
                /* [unique][out] */ [Optional] uint* pdwActualStreamIndex,
                /* [unique][out] */ [Optional] uint* pdwStreamFlags,
                /* [unique][out] */ [Optional] long* pllTimestamp,
                /* [unique][out] */ [Optional] IMFSample** ppSample);

            [PreserveSig]
            HRESULT Flush(
                /* [in] */ uint dwStreamIndex);

            [PreserveSig]
            HRESULT GetServiceForStream(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ Guid* guidService,
                /* [in] */ Guid* riid,
                /* [iid_is][out] */ void** ppvObject);

            [PreserveSig]
            HRESULT GetPresentationAttribute(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ Guid* guidAttribute,
                /* [out] */ PROPVARIANT* pvarAttribute);

            [PreserveSig]
            HRESULT SetNativeMediaType(
                /* [in] */ uint dwStreamIndex,
                /* [unique][in] */ [Optional] IMFMediaType* pMediaType,
                /* [out] */ uint* pdwStreamFlags);

            [PreserveSig]
            HRESULT AddTransformForStream(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ IUnknown* pTransformOrActivate);

            [PreserveSig]
            HRESULT RemoveAllTransformsForStream(
                /* [in] */ uint dwStreamIndex);

            [PreserveSig]
            HRESULT GetTransformForStream(
                /* [in] */ uint dwStreamIndex,
                /* [in] */ uint dwTransformIndex,
                /* [unique][out] */ [Optional] Guid* pGuidCategory,
                /* [out] */ IMFTransform** ppTransform);

        }
        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, Guid*, void**, HRESULT> QueryInterface_1;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint> AddRef_2;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint> Release_3;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, BOOL*, HRESULT> GetStreamSelection_4;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, BOOL, HRESULT> SetStreamSelection_5;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, uint, IMFMediaType**, HRESULT> GetNativeMediaType_6;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, IMFMediaType**, HRESULT> GetCurrentMediaType_7;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, uint*, IMFMediaType*, HRESULT> SetCurrentMediaType_8;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, Guid*, PROPVARIANT*, HRESULT> SetCurrentPosition_9;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, uint, uint*, uint*, long*, IMFSample**, HRESULT> ReadSample_10;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, HRESULT> Flush_11;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, Guid*, Guid*, void**, HRESULT> GetServiceForStream_12;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, Guid*, PROPVARIANT*, HRESULT> GetPresentationAttribute_13;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, IMFMediaType*, uint*, HRESULT> SetNativeMediaType_14;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, IUnknown*, HRESULT> AddTransformForStream_15;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, HRESULT> RemoveAllTransformsForStream_16;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReaderEx*, uint, uint, Guid*, IMFTransform**, HRESULT> GetTransformForStream_17;
        }
    }
#pragma warning restore CS0169, CS0649
}
