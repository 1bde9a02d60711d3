/*
 * Points an FFmpeg AVFrame at the planes of a RawImage by pinning each plane and writing its
 * address and stride into the frame. The pins come back as one disposable, which the caller must
 * keep alive until FFmpeg has finished reading the frame.
 */
using AudioVideoCore;
using FFmpeg.AutoGen;
using System;
using System.Collections.Generic;

namespace FFmpeg
{
    public static class RawImageExtensions
    {
        public static unsafe IDisposable FillAVFrame(this RawImage image, AVFrame* avFrame)
        {
            if (image == null)
                throw new ArgumentNullException(nameof(image));

            if (avFrame == null)
                throw new ArgumentNullException(nameof(avFrame));

            // Resets the frame first so that data pointers and buffer references left by an
            // earlier call do not carry over into this one.
            ffmpeg.av_frame_unref(avFrame);

            avFrame->width = image.Format.Width;
            avFrame->height = image.Format.Height;
            avFrame->format = (int)PixelFormatConversions.ToAVPixelFormat(image.Format.PixelFormat);

            var pinnedMemoryRegions = new List<System.Buffers.MemoryHandle>();

            // Only the first AV_NUM_DATA_POINTERS planes are used, because the frame has no more
            // data slots than that.
            for (int i = 0; i < Math.Min(image.Data.Count, ffmpeg.AV_NUM_DATA_POINTERS); i++)
            {
                var pinnedMemoryRegion = image.Data[i].Pin();
                pinnedMemoryRegions.Add(pinnedMemoryRegion);

                avFrame->data[(uint)i] = (byte*)pinnedMemoryRegion.Pointer;
                avFrame->linesize[(uint)i] = image.Stride[i];

                // Optionally add a reference to the original AVBufferRef.
                // This prevents the underlying buffer from being freed while FFmpeg is still using the AVFrame.
                if (image is FFmpegRawImage ffmpegImage &&
                    i < ffmpegImage.buffers.Count)
                {
                    avFrame->buf[(uint)i] = ffmpeg.av_buffer_ref(ffmpegImage.buffers[i].Ptr);
                }
            }

            return new Common.MemoryHandleCollection(pinnedMemoryRegions);
        }
    }
}
