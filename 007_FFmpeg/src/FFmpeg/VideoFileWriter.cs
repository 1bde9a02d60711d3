/*
 * Muxes already-encoded packets into an output file through an AVFormatContext. The constructor
 * calls CreateContext with both encoders and allocates one AVPacket that every WriteFrame call
 * reuses. Each CodedFrame is loaded into that packet, rescaled from its own time base to the
 * target stream's, forced to strictly increasing timestamps per stream, and written. Dispose calls
 * CloseFile when fileOpened is set, then frees the context and the packet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using AudioVideoCore;

namespace FFmpeg
{
    /// <summary>
    /// Write compressed audio/video data to a video file.
    /// </summary>
    public partial class VideoFileWriter : BaseDisposable
    {
        private readonly ILogger logger;
        private readonly string filename;
        private unsafe AVFormatContext* context;
        /// <summary>
        /// Dispose calls CloseFile only when this is true.
        /// </summary>
        private bool fileOpened;
        /// <summary>
        /// Reused by every WriteFrame call; FillAVPacket unreferences its previous contents first,
        /// and Dispose frees it.
        /// </summary>
        private unsafe AVPacket* packet;

        /// <summary>
        /// Gets the total duration of the complete video.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Last dts written per stream, at index 0 and 1; long.MinValue lets the first packet of
        /// each stream through unchanged.
        /// </summary>
        private readonly List<long> lastTimestamp = new List<long>() { long.MinValue, long.MinValue };

        /// <summary>
        /// Creates a <see cref="VideoFileWriter"/> instance.
        /// </summary>
        /// <param name="filename">Filename of the output file.</param>
        /// <param name="videoEncoder">Video encoder.</param>
        /// <param name="audioEncoder">Audio encoder.</param>
        /// <param name="logger">Logger object.</param>
        /// <exception cref="ArgumentNullException">One of <paramref name="filename"/>, <paramref name="videoEncoder"/> is NULL.</exception>
        /// <exception cref="FFmpegException">FFmpeg API problems.</exception>
        public unsafe VideoFileWriter(string filename, VideoEncoder videoEncoder, AudioEncoder audioEncoder, ILogger<VideoFileWriter> logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            this.filename = filename ?? throw new ArgumentNullException(nameof(filename));

            if (videoEncoder is null)
                throw new ArgumentNullException(nameof(videoEncoder));

            try
            {
                CreateContext(videoEncoder, audioEncoder);

                packet = ffmpeg.av_packet_alloc();
                if ((IntPtr)packet == IntPtr.Zero)
                    throw new FFmpegException("av_packet_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }
            catch
            {
                // Releases the context and packet allocated so far before rethrowing.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Write one <see cref="CodedFrame"/> to file.
        /// </summary>
        /// <param name="frame">The frame to write.</param>
        /// <param name="streamIndex">Target stream index. 0 means video stream, 1 means audio stream.</param>
        /// <exception cref="ArgumentNullException"><paramref name="frame"/> is NULL.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Invalid <paramref name="streamIndex"/>.</exception>
        /// <exception cref="InvalidOperationException">Try to write audio frame when the file has no audio stream.</exception>
        /// <exception cref="FFmpegException">FFmpeg API problems.</exception>
        public unsafe void WriteFrame(CodedFrame frame, int streamIndex)
        {
            if (frame is null)
                throw new ArgumentNullException(nameof(frame));

            if (streamIndex < 0 || streamIndex > 1)
                throw new ArgumentOutOfRangeException(nameof(streamIndex));

            // A file without an audio stream has only one stream, so index 1 is rejected here
            // instead of being read from the streams array.
            if (streamIndex == 1 && (*context).nb_streams < 2)
                throw new InvalidOperationException("File has no audio stream.");

            // The handle returned by FillAVPacket is disposed only after av_write_frame has read
            // the packet data.
            using (frame.FillAVPacket(packet))
            {
                var stream = context->streams[streamIndex];

                var timestamp = Stopwatch.GetTimestamp();

                // Converted from the packet's own time base before rescaling: a pts of 90000 in
                // 1/90000 gives 1000 ms. It reflects the last frame written on either stream, not
                // the largest.
                Duration = TimeSpan.FromMilliseconds(ffmpeg.av_rescale_q(packet->pts, packet->time_base, new AVRational() { num = 1, den = 1000 }));

                // Rescales pts, dts and duration into the stream's time base; for example, pts
                // 1000 in 1/1000 becomes 90000 in 1/90000.
                ffmpeg.av_packet_rescale_ts(packet, packet->time_base, stream->time_base);
                packet->time_base = stream->time_base;
                packet->stream_index = streamIndex;

                // Each stream's dts must increase. With a last dts of 3000, an incoming 3000 or
                // 2990 becomes 3001, and pts is set to match because FillAVPacket made them equal.
                if (packet->dts <= lastTimestamp[streamIndex])
                {
                    packet->dts = lastTimestamp[streamIndex] + 1;
                    packet->pts = packet->dts;
                }

                // Recorded after any adjustment so the next packet is compared with the value
                // actually written.
                lastTimestamp[streamIndex] = packet->dts;

                // av_write_frame does no interleaving, so packets land in the file in call order
                // across both streams.
                var ret = ffmpeg.av_write_frame(context, packet);
                if (ret < 0)
                    throw new FFmpegException("av_write_frame()", ret);

                // The ts shown is after rescaling, in the stream's time base.
                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Wrote {streamType} frame to file: size={size}, key={key}, ts={ts} [time={time}ms]",
                        stream->codecpar->codec_type == AVMediaType.AVMEDIA_TYPE_VIDEO ? "video" : "audio",
                        frame.Data.Length,
                        frame.IsKey,
                        $"{packet->pts}/{packet->time_base.den}",
                        timestamp.GetDurationInWholeMillisecondsSince());
            }
        }

        private unsafe void AddVideoStream(VideoEncoder videoEncoder)
        {
            var videoStream = ffmpeg.avformat_new_stream(context, null);
            // avformat_new_stream gives no error code, so a null result is reported as ENOMEM.
            if ((IntPtr)videoStream == IntPtr.Zero)
                throw new FFmpegException("avformat_new_stream()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            // Copies the encoder's codec parameters into the new stream's codecpar; a negative
            // result is an FFmpeg error code.
            var ret = ffmpeg.avcodec_parameters_from_context(videoStream->codecpar, videoEncoder.Encoder);
            if (ret < 0)
                throw new FFmpegException("avcodec_parameters_from_context(video)", ret);
        }

        private unsafe void AddAudioStream(AudioEncoder audioEncoder)
        {
            var audioStream = ffmpeg.avformat_new_stream(context, null);
            if ((IntPtr)audioStream == IntPtr.Zero)
                throw new FFmpegException("avformat_new_stream()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            var ret = ffmpeg.avcodec_parameters_from_context(audioStream->codecpar, audioEncoder.Encoder);
            if (ret < 0)
                throw new FFmpegException("avcodec_parameters_from_context(audio)", ret);
        }

        /// <summary>
        /// Frees unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if explicitly disposing this instance.</param>
        protected override unsafe void Dispose(bool disposing)
        {
            if ((IntPtr)context != IntPtr.Zero)
            {
                if (fileOpened)
                {
                    // Errors from CloseFile are swallowed so that the context and packet are still
                    // freed.
                    try
                    {
                        CloseFile();
                    }
                    catch { }
                }

                ffmpeg.avformat_free_context(context);
                context = null;
            }

            // av_packet_free unreferences any buffer still held from the last written frame and
            // nulls the field.
            fixed (AVPacket** ptr = &packet)
                ffmpeg.av_packet_free(ptr);
            packet = null;
        }
    }
}
