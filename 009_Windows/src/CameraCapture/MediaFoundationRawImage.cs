/*
 * An image whose pixels live in a locked Media Foundation 2D buffer. Disposing it calls Unlock2D
 * on an MTA thread to end the lock. It does not release the buffer reference itself, which stays
 * with whoever passed it in.
 */
using AudioVideoCore;
using Common;
using System;
using Windows.Win32.Media.MediaFoundation;

namespace CameraCapture
{
    internal class MediaFoundationRawImage : RawImage
    {
        private readonly ComPtr<IMF2DBuffer2> buffer;

        public unsafe MediaFoundationRawImage(ImageFormat format, void* data, int stride, ComPtr<IMF2DBuffer2> buffer)
            : base(format, data, stride)
        {
            if (buffer.Ptr == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            this.buffer = buffer;
        }

        protected override unsafe void Dispose(bool disposing)
        {
            ThreadEx.RunInMTA(() => buffer.Ptr->Unlock2D());
        }
    }
}
