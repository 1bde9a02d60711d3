using System;
using System.Collections.Generic;
using System.Diagnostics;
using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace FFmpeg
{
    /// <summary>
    /// A video encoder implemented with FFmpeg.
    /// </summary>
    public class VideoEncoder : BaseDisposable
    {
        private readonly ILogger logger;
        private readonly ImageFormat imageFormat;

        private unsafe AVCodecContext* encoder;
        internal unsafe AVCodecContext* Encoder => encoder;

        private unsafe AVFrame* inputFrame;
        private unsafe AVPacket* outputPacket;

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoEncoder"/> class.
        /// </summary>
        /// <param name="imageFormat">The image format.</param>
        /// <param name="frameRate">The frame rate.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="FFmpegException"></exception>
        public unsafe VideoEncoder(
            ImageFormat imageFormat,
            int frameRate,
            ILogger<VideoEncoder>? logger = null)
        {
            // A null logger is replaced with a no-op one, so logging calls never need null checks.
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            this.imageFormat = imageFormat ?? throw new ArgumentNullException(nameof(imageFormat));

            // Zero or a negative rate would give an invalid time base of 1/0 or a negative key
            // frame interval.
            if (frameRate <= 0)
                throw new ArgumentOutOfRangeException(nameof(frameRate));

            // If any allocation fails, Dispose frees what was already created before the exception
            // is rethrown, because no object is handed back for the caller to dispose.
            try
            {
                CreateEncoder(frameRate);

                inputFrame = ffmpeg.av_frame_alloc();
                if (inputFrame == null)
                    throw new FFmpegException(nameof(ffmpeg.av_frame_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

                outputPacket = ffmpeg.av_packet_alloc();
                if (outputPacket == null)
                    throw new FFmpegException(nameof(ffmpeg.av_packet_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Encodes a video frame.
        /// </summary>
        /// <param name="frame">The video frame.</param>
        /// <returns>A coded frame list.</returns>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="FFmpegException"></exception>
        public List<CodedFrame> EncodeFrame(VideoFrame frame)
        {
            // Send precedes the drain loop; one input may yield zero or several packets, and an
            // empty list only means the encoder wants more input.
            Send(frame);

            List<CodedFrame> frameList = new();
            while (TryReceive(out CodedFrame? codedFrame))
            {
                // TryReceive sets the frame whenever it returns true, so the null-forgiving
                // operator here is sound.
                frameList.Add(codedFrame!);
            }

            return frameList;
        }

        /// <summary>
        /// Creates the encoder context, the encoder and opens the encoder.
        /// </summary>
        /// <exception cref="FFmpegException"><c>avcodec_find_encoder(H264)</c>, <c>avcodec_alloc_context3()</c>, <c>av_opt_set("tune")</c>, <c>av_opt_set("preset")</c> or <c>avcodec_open2()</c> fails.</exception>
        unsafe private void CreateEncoder(int frameRate)
        {
            var h264Codec = ffmpeg.avcodec_find_encoder(AVCodecID.AV_CODEC_ID_H264);
            if (h264Codec == null)
                throw new FFmpegException(nameof(ffmpeg.avcodec_find_encoder) + "(H264)", ffmpeg.AVERROR_ENCODER_NOT_FOUND);

            encoder = ffmpeg.avcodec_alloc_context3(h264Codec);
            if (encoder == null)
                throw new FFmpegException(nameof(ffmpeg.avcodec_alloc_context3) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            encoder->width = imageFormat.Width;
            encoder->height = imageFormat.Height;
            encoder->pix_fmt = PixelFormatConversions.ToAVPixelFormat(imageFormat.PixelFormat);
            // At 30 frames per second gop_size is 30, so every 30th frame is a key frame, which is
            // one per second.
            encoder->gop_size = frameRate;       // There is one keyframe per second.
            // One tick per frame; at 25 fps one tick is 40 ms.
            encoder->time_base = new AVRational { num = 1, den = frameRate };

            int ret;
            // The profile, tune and preset must be set before avcodec_open2, because the encoder
            // reads its options when it is opened.
            encoder->profile = ffmpeg.FF_PROFILE_H264_BASELINE;

            // These are private options of the H.264 encoder, so they go on priv_data; an encoder
            // that lacks them makes the call fail and the constructor throw.
            ret = ffmpeg.av_opt_set(encoder->priv_data, "tune", "zerolatency", 0);
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.av_opt_set) + "(tune)", ret);

            ret = ffmpeg.av_opt_set(encoder->priv_data, "preset", "superfast", 0);
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.av_opt_set) + "(preset)", ret);

            ret = ffmpeg.avcodec_open2(encoder, h264Codec, null);
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.avcodec_open2) + "(H264)", ret);
        }

        /// <summary>
        /// Sends a video frame to be encoded.
        /// </summary>
        /// <param name="frame">The video frame.</param>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="FFmpegException"></exception>
        unsafe private void Send(VideoFrame? frame)
        {
            long t0 = Stopwatch.GetTimestamp();

            if (frame == null)
            {
                int ret = ffmpeg.avcodec_send_frame(encoder, null);
                if (ret < 0)
                    throw new FFmpegException(nameof(ffmpeg.avcodec_send_frame) + "(null)", ret);

                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Sent EOF marker to video encoder [time={time}ms]", StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));

                return;
            }

            // The encoder context is fixed at construction, so a frame of any other size or layout
            // is refused rather than re-creating the encoder.
            if (frame.Image.Format != imageFormat)
                throw new InvalidOperationException($"Invalid image format, expected: {imageFormat}, actual: {frame.Image.Format}.");

            // The pinned planes are released at the end of the using block; the send call has to
            // complete inside it.
            using (frame.FillAVFrame(inputFrame))
            {
                int ret = ffmpeg.avcodec_send_frame(encoder, inputFrame);
                if (ret < 0)
                    throw new FFmpegException(nameof(ffmpeg.avcodec_send_frame) + "()", ret);
            }

            if (logger.IsEnabled(LogLevel.Debug))
                logger.LogDebug("Sent frame {width}x{height} to video encoder: ts={ts} [time={time}ms]", frame.Image.Format.Width, frame.Image.Format.Height, frame.Timestamp, StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));
        }

        /// <summary>
        /// Tries to receive the next coded frame.
        /// </summary>
        /// <param name="frame">The received coded frame.</param>
        /// <returns>Returns <b>false</b> if no frame can be received right now.</returns>
        /// <exception cref="ObjectDisposedException"></exception>
        /// <exception cref="FFmpegException"></exception>
        unsafe private bool TryReceive(out CodedFrame? frame)
        {
            frame = null;

            long t0 = Stopwatch.GetTimestamp();

            // The receive call only fills outputPacket; the FFmpegCodedFrame created from it must
            // not rely on the packet after the unref.
            int ret = ffmpeg.avcodec_receive_packet(encoder, outputPacket);

            // If we have a coded frame, return it.

            if (ret >= 0)
            {
                // Force the packet to have the time base of the stream.

                outputPacket->time_base = new AVRational { num = 1, den = 1000000 };

                frame = new FFmpegCodedFrame(outputPacket);

                // Unreferencing makes the packet reusable for the next receive; without it that
                // call would overwrite a packet that still holds data.
                ffmpeg.av_packet_unref(outputPacket);

                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Received coded frame from video encoder: size={size}, key={key}, ts={ts} [time={time}ms]", frame.Data.Length, frame.IsKey ? '1' : '0', frame.Timestamp, StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));

                return true;
            }

            // If the encoder needs more input frames, or if the end of the encoding stream has been reached, no coded frame is available.

            if (ret == ffmpeg.AVERROR(ffmpeg.EAGAIN) ||
                ret == ffmpeg.AVERROR_EOF)
            {
                // EAGAIN means more input is needed, and AVERROR_EOF means the stream has been
                // drained; neither is an error.
                return false;
            }

            // Any other error raises an exception.

            throw new FFmpegException(nameof(ffmpeg.avcodec_receive_packet) + "()", ret);
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether the method is called from <c>Dispose()</c> or from the finalizer.</param>
        unsafe protected override void Dispose(bool disposing)
        {
            // The free functions take the address of the pointer and set it to null, which is why
            // the pointer is pinned with fixed; they accept null, so a partly built object is
            // disposed without errors.
            fixed (AVCodecContext** encoder = &this.encoder)
            {
                ffmpeg.avcodec_free_context(encoder);
            }
            encoder = null;

            fixed (AVFrame** avFrame = &inputFrame)
            {
                ffmpeg.av_frame_free(avFrame);
            }
            inputFrame = null;

            fixed (AVPacket** avPacket = &outputPacket)
            {
                ffmpeg.av_packet_free(avPacket);
            }
            outputPacket = null;
        }
    }
}
