/*
 * Presents a decoded FFmpeg AVFrame as an AudioFrame. The base constructor receives a format,
 * Memory over the frame's sample planes and a timestamp. The constructor then takes its own
 * reference on each AVBufferRef, so that memory stays allocated after the caller releases its
 * AVFrame. The internal buffers list is also read by FillAVFrame, and Dispose releases the
 * references held here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Common;
using FFmpeg.AutoGen;
using AudioVideoCore;

namespace FFmpeg
{
    /// <summary>
    /// Represents uncompressed audio samples received from FFmpeg.
    /// </summary>
    public class FFmpegAudioFrame : AudioFrame
    {
        /// <summary>
        /// One entry per non-null buf[] of the source frame, each holding a reference that Dispose
        /// releases.
        /// </summary>
        internal readonly List<UnmanagedPtr<AVBufferRef>> buffers = new List<UnmanagedPtr<AVBufferRef>>();

        /// <summary>
        /// Creates an <see cref="FFmpegAudioFrame"/> given an AVFrame object.
        /// </summary>
        /// <param name="frame">Source AVFrame object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="frame"/> is NULL.</exception>
        public unsafe FFmpegAudioFrame(AVFrame* frame) : base(GetAudioFormat(frame), GetData(frame), GetTimestamp(frame))
        {
            for (uint n = 0; n < ffmpeg.AV_NUM_DATA_POINTERS && frame->buf[n] != null; ++n)
                buffers.Add(new UnmanagedPtr<AVBufferRef>(ffmpeg.av_buffer_ref(frame->buf[n])));
        }

        private unsafe static AudioFormat GetAudioFormat(AVFrame* frame)
        {
            // GetAudioFormat is the first base-constructor argument, so this null check runs
            // before GetData or GetTimestamp dereference the frame.
            if ((IntPtr)frame == IntPtr.Zero)
                throw new ArgumentNullException(nameof(frame));

            return new AudioFormat(
                sampleRate: frame->sample_rate,
                channels: frame->ch_layout.nb_channels,
                sampleFormat: ((AVSampleFormat)frame->format).ToSampleFormat());
        }

        private unsafe static IReadOnlyList<Memory<byte>> GetData(AVFrame* frame)
        {
            var result = new List<Memory<byte>>();
            var sampleSize = ffmpeg.av_get_bytes_per_sample((AVSampleFormat)frame->format);

            if (ffmpeg.av_sample_fmt_is_planar((AVSampleFormat)frame->format) == 0)
            {
                // Packed formats interleave all channels in plane 0: 1024 samples of stereo S16
                // give 1024 * 2 * 2 = 4096 bytes.
                result.Add(new UnmanagedMemoryManager<byte>(frame->data[0], frame->nb_samples * sampleSize * frame->ch_layout.nb_channels).Memory);
            }
            else
            {
                // Planar formats hold one channel per plane, each nb_samples * sampleSize bytes
                // (1024 S16 samples give 2048); the loop stops at the first null pointer or after
                // AV_NUM_DATA_POINTERS planes.
                for (uint n = 0; n < ffmpeg.AV_NUM_DATA_POINTERS && frame->data[n] != null; ++n)
                {
                    result.Add(new UnmanagedMemoryManager<byte>(frame->data[n], frame->nb_samples * sampleSize).Memory);
                }
            }

            return result;
        }

        private unsafe static FrameTimestamp GetTimestamp(AVFrame* frame)
        {
            // pts is taken in units of 1/sample_rate; the frame's own time_base is not read.
            return new FrameTimestamp(frame->pts, frame->sample_rate);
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
                // av_buffer_unref nulls only this local copy; clearing the list afterwards keeps a
                // second Dispose from unreferencing again.
                ffmpeg.av_buffer_unref(&ptr);
            }

            buffers.Clear();

            base.Dispose(disposing);
        }
    }
}
