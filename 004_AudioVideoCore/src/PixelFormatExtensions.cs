using System;

namespace AudioVideoCore
{
    public static class PixelFormatExtensions
    {
        /// <summary>
        /// Gets the number of planes required to store pixel data of given pixel format.
        /// </summary>
        public static int GetPlaneCount(this PixelFormat format)
        {
            // BGRA, BGRX, YUYV422 and UYVY are single packed planes. NV12 has luma plus interleaved
            // chroma, and YUV420P and YV12 have three separate planes.
            switch (format)
            {
                case PixelFormat.BGRA:
                case PixelFormat.BGRX:
                case PixelFormat.YUYV422:
                case PixelFormat.UYVY:
                    return 1;

                case PixelFormat.NV12:
                    return 2;

                case PixelFormat.YUV420P:
                case PixelFormat.YV12:
                    return 3;

                default:
                    // Any other value, Invalid included, throws. This makes the RawImage
                    // constructors reject it.
                    throw new InvalidOperationException($"Unknown pixel format {typeof(PixelFormat)}.{format}.");
            }
        }
    }
}
