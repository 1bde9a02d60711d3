/*
 * Exposes one Media Foundation video sample as RawImage objects. The constructor keeps the
 * IMF2DBuffer2 interface of the sample's first buffer. Each GetImage call locks that buffer and
 * wraps the scan-line pointer and pitch in a MediaFoundationRawImage, which unlocks it when
 * disposed. Dispose then releases the interface.
 */
using AudioVideoCore;
using Common;
using System;
using Windows.Win32.Media.MediaFoundation;
using static Windows.Win32.PInvoke;

namespace CameraCapture
{
    internal class MediaFoundationRawImageAccessor : BaseDisposable, IRawImageAccessor
    {
        private readonly ImageFormat imageFormat;
        private readonly ComPtr<IMF2DBuffer2> buffer;

        public unsafe MediaFoundationRawImageAccessor(ImageFormat imageFormat, ComPtr<IMFSample> sample)
        {
            this.imageFormat = imageFormat ?? throw new ArgumentNullException(nameof(imageFormat));
            if (sample.Ptr == null)
            {
                throw new ArgumentNullException(nameof(sample));
            }

            IMFMediaBuffer* pBuffer;
            sample.Ptr->GetBufferByIndex(0, &pBuffer).ThrowOnFailure("IMFSample.GetBufferByIndex(0)");
            // The intermediate IMFMediaBuffer reference is released here. The one obtained through
            // QueryInterface is counted separately and kept.
            using (var mediaBuffer = (ComPtr<IMFMediaBuffer>)pBuffer)
            {
                mediaBuffer.Ptr->QueryInterface(typeof(IMF2DBuffer2).GUID, out var buffer).ThrowOnFailure("IMFMediaBuffer.QueryInterface(IMF2DBuffer2)");
                this.buffer = (ComPtr<IMF2DBuffer2>)(IMF2DBuffer2*)buffer;
            }
        }

        public unsafe RawImage GetImage()
        {
            return ThreadEx.RunInMTA(() =>
            {
                // Pitch is the byte step between rows and can be negative for a bottom-up layout.
                // pbScanline0 points at the top row either way.
                buffer.Ptr->Lock2DSize(MF2DBuffer_LockFlags.MF2DBuffer_LockFlags_ReadWrite, out var pbScanline0, out var pitch, out var _, out var _)
                    .ThrowOnFailure("IMF2DBuffer2.Lock2DSize()");

                return new MediaFoundationRawImage(imageFormat, pbScanline0, pitch, buffer);
            });
        }

        /// <summary>
        /// Releases this accessor's reference to the buffer; images taken from it must be disposed
        /// first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ThreadEx.RunInMTA(() => buffer.Dispose());
        }
    }
}
