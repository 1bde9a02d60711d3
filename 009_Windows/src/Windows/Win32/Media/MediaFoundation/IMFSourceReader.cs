using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Windows.Win32.Foundation;
using Windows.Win32.Media.MediaFoundation;
using Windows.Win32.System.Com.StructuredStorage;

namespace Windows.Win32.Media.MediaFoundation
{
    /// <summary>
    /// Implemented by the Media Foundation source reader.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <c>IMFSourceReader</c> is used to read media data (audio or video) from a media source.
    /// </para>
    /// <para>
    /// To create a source reader, call MFCreateSourceReaderFromURL, MFCreateSourceReaderFromByteStream,
    /// or <c>MFCreateSourceReaderFromMediaSource</c>.
    /// </para>
    /// <para>
    /// For an overview of the source reader, see Using the Source Reader to Process Media Data.
    /// </para>
    /// </remarks>
    [Guid("70AE66F2-C809-4E4F-8915-BDCB406B7993")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
#pragma warning disable CS0169, CS0649
    internal unsafe partial struct IMFSourceReader
    {
        private void** lpVtbl;

        /// <summary>
        /// Queries the object for a pointer to one of the object's interfaces.
        /// </summary>
        /// <param name="riid">
        /// A pointer to the interface identifier (IID) of the requested interface.
        /// </param>
        /// <param name="ppvObject">
        /// Receives a pointer to the interface pointer requested in riid. If the object does not support
        /// the interface, ppvObject receives <see langword="null"/>.
        /// </param>
        /// <returns>
        /// Returns an <c>HRESULT</c> value The return value is one of the values listed in the HRESULT topic.
        /// </returns>
        [OverloadResolutionPriority(1)]
        internal HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObjectLocal = &ppvObject)
            fixed (Guid* riidLocal = &riid)
                return this.QueryInterface(riidLocal, ppvObjectLocal);
        }
        /// <summary>
        /// Queries a stream for information about whether it is active.
        /// </summary>
        /// <param name="dwStreamIndex">
        /// <para>Type: <c>DWORD</c></para>
        /// <para>
        /// Stream index. If the method succeeds, the object receives the current selection state for this stream.
        /// </para>
        /// </param>
        /// <param name="pfSelected">
        /// <para>Type: <c>BOOL*</c></para>
        /// <para>
        /// Receives a Boolean value. If the method succeeds, the value is <c>TRUE</c> if stream is selected or
        /// <c>FALSE</c> if the stream is deselected.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>Type: <c>HRESULT</c></para>
        /// <para>The method returns an <c>HRESULT</c> value that depends on the implementation of the source reader.</para>
        /// </returns>
        [OverloadResolutionPriority(1)]
        internal HRESULT GetStreamSelection(uint dwStreamIndex, out BOOL pfSelected)
        {
            fixed (BOOL* pfSelectedLocal = &pfSelected)
                return this.GetStreamSelection(dwStreamIndex, pfSelectedLocal);
        }
        /// <summary>
        /// <para>IMFSourceReader</para>
        /// </summary>
        /// <param name="dwStreamIndex">
        /// <para>Type: <c>DWORD</c></para>
        /// <para>
        /// The stream index, or <c>MF_SOURCE_READER_FIRST_VIDEO_STREAM</c>, or <c>MF_SOURCE_READER_FIRST_AUDIO_STREAM</c>.
        /// </para>
        /// </param>
        /// <param name="pMediaType">
        /// <para>Type: <c>IMFMediaType*</c></para>
        /// <para>The media type. Set to <c>NULL</c> to deselect a stream.</para>
        /// </param>
        /// <returns>
        /// <para>Type: <c>HRESULT</c></para>
        /// <para>
        /// If the method succeeds, it returns <c>S_OK</c>. If it fails, it returns an error code. The following error codes
        /// are defined specifically for this method.
        /// </para>
        /// <para><c>MF_E_INVALIDREQUEST</c></para>
        /// <para>
        /// The object has one or more pending asynchronous operations. The pending calls to <c>ReadSample</c> need to finish
        /// before you can set the current media type.
        /// </para>
        /// <para><c>MF_E_INVALIDSTREAMNUMBER</c></para>
        /// <para>Invalid stream index.</para>
        /// <para><c>MF_E_NOT_AVAILABLE</c></para>
        /// <para>This stream does not support dynamic format changes.</para>
        /// <para><c>MF_E_TOPO_CODEC_NOT_FOUND</c></para>
        /// <para>The source reader could not load any decoder for this media type.</para>
        /// <para><c>MF_E_UNSUPPORTED_D3D_TYPE</c></para>
        /// <para>The media type requires Direct3D, but the pSample parameter of ReadSample is <c>NULL</c>.</para>
        /// </returns>
        /// <remarks>
        /// <para>
        /// The <c>SetCurrentMediaType</c> method changes the data format the source reader loads for a given stream. On input,
        /// pass a partial media type to use as a format specification. The source reader will load the native media type that
        /// best matches the format specification, and then potentially complete and modify the specification, applying any
        /// conversions that it can.
        /// </para>
        /// <para>
        /// For more information about how to use <c>SetCurrentMediaType</c>, see Media Type and Image Dimensions Changes in Source Reader.
        /// </para>
        /// </remarks>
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
        internal static readonly Guid IID_Guid = new Guid(0x70AE66F2u, 0xC809, 0x4E4F, 0x89, 0x15, 0xbd, 0xcb, 0x40, 0x6b, 0x79, 0x93);

        [ComImport]
        [Guid("70AE66F2-C809-4E4F-8915-BDCB406B7993")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface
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

        }

        internal struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, Guid*, void**, HRESULT> QueryInterface_1;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint> AddRef_2;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint> Release_3;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, BOOL*, HRESULT> GetStreamSelection_4;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, BOOL, HRESULT> SetStreamSelection_5;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, uint, IMFMediaType**, HRESULT> GetNativeMediaType_6;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, IMFMediaType**, HRESULT> GetCurrentMediaType_7;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, uint*, IMFMediaType*, HRESULT> SetCurrentMediaType_8;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, Guid*, PROPVARIANT*, HRESULT> SetCurrentPosition_9;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, uint, uint*, uint*, long*, IMFSample**, HRESULT> ReadSample_10;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, HRESULT> Flush_11;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, Guid*, Guid*, void**, HRESULT> GetServiceForStream_12;

            internal unsafe delegate* unmanaged[Stdcall]<IMFSourceReader*, uint, Guid*, PROPVARIANT*, HRESULT> GetPresentationAttribute_13;

        }
    }
#pragma warning restore CS0169, CS0649
}
