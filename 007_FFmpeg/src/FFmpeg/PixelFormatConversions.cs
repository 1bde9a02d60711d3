using System;
using AudioVideoCore;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Provides conversion functions between <see cref="PixelFormat"/> and <see cref="AVPixelFormat"/>.
    /// </summary>
    public static class PixelFormatConversions
    {
        /// <summary>
        /// Converts this <see cref="PixelFormat"/> value to its corresponding <see cref="AVPixelFormat"/> value.
        /// </summary>
        /// <param name="pixelFormat">This <see cref="PixelFormat"/> value.</param>
        /// <returns>Corresponding <see cref="AVPixelFormat"/> value.</returns>
        /// <exception cref="InvalidOperationException">No corresponding <see cref="AVPixelFormat"/> value.</exception>
        public static AVPixelFormat ToAVPixelFormat(this PixelFormat pixelFormat)
        {
            // Only the formats listed are supported; any other value throws.
            switch (pixelFormat)
            {
                case PixelFormat.None: return AVPixelFormat.AV_PIX_FMT_NONE;
                case PixelFormat.BGRA: return AVPixelFormat.AV_PIX_FMT_BGRA;
                // BGRX is FFmpeg's BGR0 layout.
                case PixelFormat.BGRX: return AVPixelFormat.AV_PIX_FMT_BGR0;
                case PixelFormat.YUYV422: return AVPixelFormat.AV_PIX_FMT_YUYV422;
                case PixelFormat.NV12: return AVPixelFormat.AV_PIX_FMT_NV12;
                case PixelFormat.YUV420P: return AVPixelFormat.AV_PIX_FMT_YUV420P;
                default: throw new InvalidOperationException($"Cannot convert {typeof(PixelFormat)}.{pixelFormat} to {typeof(AVPixelFormat)}.");
            }
        }

        /// <summary>
        /// Converts this <see cref="AVPixelFormat"/> value to its corresponding <see cref="PixelFormat"/> value.
        /// </summary>
        /// <param name="pixelFormat">This <see cref="AVPixelFormat"/> value.</param>
        /// <returns>Corresponding <see cref="PixelFormat"/> value.</returns>
        /// <exception cref="InvalidOperationException">No corresponding <see cref="PixelFormat"/> value.</exception>
        public static PixelFormat ToPixelFormat(this AVPixelFormat pixelFormat)
        {
            // The reverse of ToAVPixelFormat; the two switches must be kept in step when formats
            // are added.
            switch (pixelFormat)
            {
                case AVPixelFormat.AV_PIX_FMT_NONE: return PixelFormat.None;
                case AVPixelFormat.AV_PIX_FMT_BGRA: return PixelFormat.BGRA;
                case AVPixelFormat.AV_PIX_FMT_BGR0: return PixelFormat.BGRX;
                case AVPixelFormat.AV_PIX_FMT_YUYV422: return PixelFormat.YUYV422;
                case AVPixelFormat.AV_PIX_FMT_NV12: return PixelFormat.NV12;
                case AVPixelFormat.AV_PIX_FMT_YUV420P: return PixelFormat.YUV420P;
                // Frames in a native format not listed here cannot be wrapped as FFmpegRawImage.
                default: throw new InvalidOperationException($"Cannot convert {typeof(AVPixelFormat)}.{pixelFormat} to {typeof(PixelFormat)}.");
            }
        }
    }
}
