using System;
using Common;
using FFmpeg.AutoGen;
using AudioVideoCore;

namespace FFmpeg
{
    /// <summary>
    /// Represents a compressed audio/video frame received from FFmpeg.
    /// </summary>
    public class FFmpegCodedFrame : CodedFrame
    {
        internal unsafe AVBufferRef* buffer;

        /// <summary>
        /// Creates a <see cref="FFmpegCodedFrame"/> given an AVPacket object.
        /// </summary>
        /// <param name="packet">Source AVPacket object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="packet"/> is NULL.</exception>
        public unsafe FFmpegCodedFrame(AVPacket* packet) : base(GetData(packet), GetTimestamp(packet), GetKeyFlag(packet))
        {
            // Packets without a reference-counted buffer leave buffer null, and Dispose then has
            // nothing to release.
            if (packet->buf != null)
                buffer = ffmpeg.av_buffer_ref(packet->buf);
        }

        /// <summary>
        /// Runs first among the base constructor arguments, so this null check also guards
        /// GetTimestamp and GetKeyFlag.
        /// </summary>
        private unsafe static Memory<byte> GetData(AVPacket* packet)
        {
            if ((IntPtr)packet == IntPtr.Zero)
                throw new ArgumentNullException(nameof(packet));

            return new UnmanagedMemoryManager<byte>(packet->data, packet->size).Memory;
        }

        private unsafe static FrameTimestamp GetTimestamp(AVPacket* packet)
        {
            // Only the time base denominator is kept, so a numerator other than 1 is dropped.
            return new FrameTimestamp(packet->pts, packet->time_base.den);
        }

        private unsafe static bool GetKeyFlag(AVPacket* packet)
        {
            return (packet->flags & ffmpeg.AV_PKT_FLAG_KEY) != 0;
        }

        /// <summary>
        /// Frees unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if explicitly disposing this instance.</param>
        protected override unsafe void Dispose(bool disposing)
        {
            // av_buffer_unref also sets the field to null, so a second Dispose does nothing.
            fixed (AVBufferRef** ptr = &buffer)
                ffmpeg.av_buffer_unref(ptr);

            buffer = null;

            base.Dispose(disposing);
        }
    }
}
