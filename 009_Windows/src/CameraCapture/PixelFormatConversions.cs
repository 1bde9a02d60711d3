/*
 * Maps the program's PixelFormat values to Media Foundation video subtype GUIDs and back. The two
 * directions are not symmetric: None maps to MFVideoFormat_Base, yet that GUID, like any other
 * unlisted one, maps back to None, while a PixelFormat with no case makes ToGuid throw.
 */
using AudioVideoCore;
using System;
using Windows.Win32;

namespace CameraCapture
{
    public static class PixelFormatConversions
    {
        public static Guid ToGuid(this PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case PixelFormat.None: return PInvoke.MFVideoFormat_Base;
                // ARGB32 is stored little-endian, so its bytes in memory run B, G, R, A, which
                // matches BGRA.
                case PixelFormat.BGRA: return PInvoke.MFVideoFormat_ARGB32;
                // MFVideoFormat_RGB32 has four bytes per pixel in memory: BGR with an unused fourth
                // byte, not three-byte pixels.
                case PixelFormat.BGRX: return PInvoke.MFVideoFormat_RGB32;
                case PixelFormat.YUYV422: return PInvoke.MFVideoFormat_YUY2;
                case PixelFormat.NV12: return PInvoke.MFVideoFormat_NV12;

                default:
                    throw new InvalidOperationException($"Cannot convert {typeof(PixelFormat)}.{pixelFormat} to {typeof(Guid)}.");
            }
        }

        /// <summary>
        /// Any subtype not listed, MJPG included, becomes None.
        /// </summary>
        public static PixelFormat ToPixelFormat(this Guid pixelFormat)
        {
            if (pixelFormat == PInvoke.MFVideoFormat_ARGB32) return PixelFormat.BGRA;
            if (pixelFormat == PInvoke.MFVideoFormat_RGB32) return PixelFormat.BGRX;
            if (pixelFormat == PInvoke.MFVideoFormat_YUY2) return PixelFormat.YUYV422;
            if (pixelFormat == PInvoke.MFVideoFormat_NV12) return PixelFormat.NV12;

            return PixelFormat.None;
        }
    }
}
