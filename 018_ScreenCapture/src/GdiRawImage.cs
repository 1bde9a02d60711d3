/*
 * Wraps a screen capture held in a GDI DIB section as a RawImage. It keeps the bitmap handle so
 * the pixel memory stays valid until disposal.
 */
using AudioVideoCore;
using Common;
using System;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace ScreenCapture
{
    class GdiRawImage : RawImage
    {
        private readonly HBITMAP hBitmap;

        /// <summary>
        /// The stride is Width * 4 because only the 32-bit Bgra32 and Argb32 formats are accepted.
        /// </summary>
        public unsafe GdiRawImage(ImageFormat format, void* data, HBITMAP hBitmap) : base(format, data, format.Width * 4)
        {
            if (hBitmap == HBITMAP.Null)
            {
                throw new ArgumentNullException(nameof(hBitmap));
            }
            if (!format.PixelFormat.In(PixelFormat.Bgra32, PixelFormat.Argb32))
            {
                throw new ArgumentException($"Unsupported pixel format: {format.PixelFormat}.", nameof(format));
            }
            this.hBitmap = hBitmap;
        }

        protected override void Dispose(bool disposing)
        {
            // Deleting the DIB section also frees the memory that data points into.
            PInvoke.DeleteObject(hBitmap);
        }
    }
}
