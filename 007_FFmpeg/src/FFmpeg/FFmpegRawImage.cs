using System;
using System.Buffers;
using System.Collections.Generic;
using Common;
using FFmpeg.AutoGen;
using AudioVideoCore;

namespace FFmpeg
{
    /// <summary>
    /// Represents a raw image received from FFmpeg.
    /// </summary>
    public class FFmpegRawImage : RawImage
    {
        /// <summary>
        /// One extra reference per native buffer keeps the image data valid after the source frame
        /// is unreferenced, as ResizeAndConvert does right away.
        /// </summary>
        internal readonly List<UnmanagedPtr<AVBufferRef>> buffers = new List<UnmanagedPtr<AVBufferRef>>();

        /// <summary>
        /// Creates an <see cref="FFmpegRawImage"/> given an AVFrame object.
        /// </summary>
        /// <param name="frame">Source AVFrame object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="frame"/> is NULL.</exception>
        public unsafe FFmpegRawImage(AVFrame* frame) : base(GetImageFormat(frame), GetData(frame), GetStride(frame))
        {
            for (uint n = 0; n < ffmpeg.AV_NUM_DATA_POINTERS && frame->buf[n] != null; ++n)
                buffers.Add(new UnmanagedPtr<AVBufferRef>(ffmpeg.av_buffer_ref(frame->buf[n])));
        }

        /// <summary>
        /// Runs first among the base constructor arguments, so this null check also guards GetData
        /// and GetStride.
        /// </summary>
        private unsafe static ImageFormat GetImageFormat(AVFrame* frame)
        {
            if ((IntPtr)frame == IntPtr.Zero)
                throw new ArgumentNullException(nameof(frame));

            return new ImageFormat(
                width: frame->width,
                height: frame->height,
                pixelFormat: ((AVPixelFormat)frame->format).ToPixelFormat());
        }

        private unsafe static IReadOnlyList<Memory<byte>> GetData(AVFrame* frame)
        {
            var result = new List<Memory<byte>>();
            var desc = ffmpeg.av_pix_fmt_desc_get((AVPixelFormat)frame->format);
            int chromaHeight = desc == null ? frame->height : -((-frame->height) >> desc->log2_chroma_h);

            for (uint n = 0; n < ffmpeg.AV_NUM_DATA_POINTERS && frame->data[n] != null; ++n)
            {
                // Each plane is sized as rows * linesize; chroma planes (1 and 2) hold the
                // subsampled number of rows, other planes hold the full height.
                int rows = (n == 1 || n == 2) ? chromaHeight : frame->height;
                result.Add(new UnmanagedMemoryManager<byte>(frame->data[n], rows * frame->linesize[n]).Memory);
            }

            return result;
        }

        /// <summary>
        /// Uses the same stop condition as GetData so that strides and planes line up index for
        /// index.
        /// </summary>
        private unsafe static IReadOnlyList<int> GetStride(AVFrame* frame)
        {
            var result = new List<int>();

            for (uint n = 0; n < ffmpeg.AV_NUM_DATA_POINTERS && frame->data[n] != null; ++n)
            {
                result.Add(frame->linesize[n]);
            }

            return result;
        }

        /// <summary>
        /// Frees unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if explicitly disposing this instance.</param>
        protected override unsafe void Dispose(bool disposing)
        {
            foreach (var buffer in buffers)
            {
                var ptr = buffer.Ptr;
                ffmpeg.av_buffer_unref(&ptr);
            }

            buffers.Clear();

            base.Dispose(disposing);
        }
    }
}
