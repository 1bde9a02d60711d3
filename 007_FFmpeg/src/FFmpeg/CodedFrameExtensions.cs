using System;
using AudioVideoCore;
using FFmpeg.AutoGen;

namespace FFmpeg
{
    /// <summary>
    /// Extension methods for <see cref="CodedFrame"/> class.
    /// </summary>
    public static class CodedFrameExtensions
    {
        /// <summary>
        /// Fill AVPacket API data from <see cref="CodedFrame"/>.<br/>
        /// If no exception is thrown, the memory handle of the frame data is returned for caller to dispose when
        /// the data in the AVPacket is read.
        /// </summary>
        /// <param name="codedFrame">Coded frame to fill from.</param>
        /// <param name="avPacket">Target AVPacket.</param>
        /// <returns>An <see cref="IDisposable"/> for caller to dispose when the data in the AVPacket is read.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="codedFrame"/> or <paramref name="avPacket"/> is NULL.</exception>
        public unsafe static IDisposable FillAVPacket(this CodedFrame codedFrame, AVPacket* avPacket)
        {
            if (codedFrame is null)
                throw new ArgumentNullException(nameof(codedFrame));

            if ((IntPtr)avPacket == IntPtr.Zero)
                throw new ArgumentNullException(nameof(avPacket));

            // Drops any data and references from a previous fill so the packet can be reused.
            ffmpeg.av_packet_unref(avPacket);

            avPacket->pts = codedFrame.Timestamp.Value;
            // DTS is set equal to PTS, which only holds for streams without reordered frames.
            avPacket->dts = avPacket->pts;
            avPacket->time_base = new AVRational() { num = 1, den = (int)codedFrame.Timestamp.TimeBase };

            if (codedFrame.IsKey)
                avPacket->flags |= ffmpeg.AV_PKT_FLAG_KEY;

            // The pinned handle is the return value; the packet's data pointer is valid only until
            // the caller disposes it.
            var memoryHandle = codedFrame.Data.Pin();

            avPacket->data = (byte*)memoryHandle.Pointer;
            avPacket->size = codedFrame.Data.Length;

            // Packets from FFmpeg also carry a new buffer reference so the muxer sees
            // reference-counted data.
            if (codedFrame is FFmpegCodedFrame ffCodedFrame && ffCodedFrame.buffer != null)
                avPacket->buf = ffmpeg.av_buffer_ref(ffCodedFrame.buffer);

            return memoryHandle;
        }
    }
}
