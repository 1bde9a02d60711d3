/*
 * Wraps an FFmpeg audio encoder context that takes planar float audio in one fixed AudioFormat and
 * turns it into coded frames. The constructor builds the context and allocates one reusable frame
 * and one reusable packet. EncodeFrame pushes a frame through Send and then drains every packet
 * the encoder has ready through TryReceive, so one call can return zero, one or several coded
 * frames. Passing null into Send signals end of stream so the encoder can release what it has
 * buffered. Dispose frees the context, the frame and the packet, and sets each pointer to null.
 */
using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using static FFmpeg.AutoGen.ffmpeg;

namespace FFmpeg
{
    public partial class AudioEncoder : BaseDisposable
    {
        /// <summary>
        /// Fixed list of sample rates in hertz, in ascending order, published read-only for callers
        /// choosing an input format.
        /// </summary>
        public static readonly IReadOnlyList<int> SupportedSampleRates = new List<int>
        {
            7350, 8000, 11025, 12000, 16000, 22050, 24000, 32000, 44100, 48000, 64000, 88200, 96000
        };

        private readonly ILogger logger;
        /// <summary>
        /// Every frame given to EncodeFrame must match this format, because Send compares against
        /// it.
        /// </summary>
        private readonly AudioFormat audioFormat;

        /// <summary>
        /// These are native objects owned by this instance: the codec context, a frame reused as
        /// the staging area for each input, and a packet reused for each output. Dispose frees all
        /// three.
        /// </summary>
        private unsafe AVCodecContext* encoder;
        private unsafe AVFrame* inputFrame;
        private unsafe AVPacket* outputPacket;

        /// <summary>
        /// The buffer size (in samples) required for the frame passed into <see cref="EncodeFrame(AudioFrame)"/>.
        /// A value of 0 means any number of samples can be passed in at a time.
        /// </summary>
        public unsafe int InputFrameSize => encoder->frame_size;

        /// <summary>
        /// Raw context pointer for code in this assembly. It stays owned by this instance and is
        /// null once the instance is disposed.
        /// </summary>
        internal unsafe AVCodecContext* Encoder => encoder;

        public unsafe AudioEncoder(AudioFormat audioFormat, ILogger<AudioEncoder>? logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            this.audioFormat = audioFormat ?? throw new ArgumentNullException(nameof(audioFormat));

            // Only planar float input is accepted, and any other sample format fails before any
            // native allocation happens.
            if (audioFormat.SampleFormat != SampleFormat.FloatP)
            {
                throw new NotSupportedException(
                    $"AAC encoder only supports {SampleFormat.FloatP} sample format.");
            }

            // If building the context or either allocation fails, Dispose frees whatever was
            // already allocated before the exception continues. The FFmpeg free calls accept
            // pointers that are still null.
            try
            {
                CreateEncoder();

                inputFrame = av_frame_alloc();
                if (inputFrame == null)
                {
                    throw new FFmpegException("av_frame_alloc()", AVERROR(ENOMEM));
                }

                outputPacket = av_packet_alloc();
                if (outputPacket == null)
                {
                    throw new FFmpegException("av_packet_alloc()", AVERROR(ENOMEM));
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Each call sends exactly one frame and then returns every packet the encoder has ready.
        /// An empty list means the encoder needs more input before it emits a packet.
        /// </summary>
        public List<CodedFrame> EncodeFrame(AudioFrame frame)
        {
            Send(frame);

            var codedFrames = new List<CodedFrame>();

            while (TryReceive(out var codedFrame))
            {
                codedFrames.Add(codedFrame);
            }

            return codedFrames;
        }

        /// <summary>
        /// A null frame sends the end-of-stream marker. After it, receive calls drain the buffered
        /// packets until the encoder reports end of file.
        /// </summary>
        private unsafe void Send(AudioFrame? frame)
        {
            var preSendTimestamp = Stopwatch.GetTimestamp();

            // Send EOF marker
            if (frame == null)
            {
                var ret = avcodec_send_frame(encoder, null);
                if (ret < 0)
                {
                    throw new FFmpegException("avcodec_send_frame(null)", ret);
                }

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Sent EOF marker to audio encoder [time={time}ms]",
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(preSendTimestamp));
                }

                return;
            }

            // A format mismatch is an error here, not a conversion, so callers must convert
            // beforehand.
            if (frame.Format != audioFormat)
            {
                throw new InvalidOperationException(
                    $"Invalid audio frame format, expected: {audioFormat}, actual: {frame.Format}.");
            }

            // The reusable frame is filled from the managed frame only for the length of the send.
            // The returned disposable is released once avcodec_send_frame has returned.
            using (frame.FillAVFrame(inputFrame))
            {
                var ret = avcodec_send_frame(encoder, inputFrame);
                if (ret < 0)
                {
                    throw new FFmpegException("avcodec_send_frame()", ret);
                }
            }

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Sent {samples} samples to audio encoder: ts={ts} [time={time}ms]",
                    frame.Samples,
                    frame.Timestamp,
                    StopwatchHelper.GetDurationInWholeMillisecondsSince(preSendTimestamp));
            }
        }

        /// <summary>
        /// Returns true only for a packet with a usable timestamp. EAGAIN (more input needed) and
        /// EOF (fully drained) return false without error, and any other negative code throws.
        /// </summary>
        private unsafe bool TryReceive(out CodedFrame? codedFrame)
        {
            codedFrame = null;
            var preReceiveTimestamp = Stopwatch.GetTimestamp();

            var ret = avcodec_receive_packet(encoder, outputPacket);
            if (ret >= 0)
            {
                // Copies the encoder time base onto the packet so that its timestamps carry their
                // unit when the packet is wrapped.
                outputPacket->time_base = encoder->time_base;

                codedFrame = new FFmpegCodedFrame(outputPacket);

                // Unreferencing leaves the shared packet empty for the next receive call.
                av_packet_unref(outputPacket);

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Received coded frame from audio encoder: size={size}, ts={ts} [time={time}ms]",
                        codedFrame.Data.Length,
                        codedFrame.Timestamp,
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(preReceiveTimestamp));
                }

                // A packet without a timestamp is dropped and reported as false, which also ends
                // the EncodeFrame loop for that call. Any further packets still queued in the
                // encoder are picked up on the next call.
                if (codedFrame.Timestamp.Value == AV_NOPTS_VALUE)
                {
                    logger.LogWarning(
                        "Ignoring coded frame without timestamp from audio encoder: size={size}",
                        codedFrame.Data.Length);

                    codedFrame.Dispose();
                    codedFrame = null;

                    return false;
                }

                return true;
            }
            else if (ret != AVERROR(EAGAIN) && ret != AVERROR_EOF)
            {
                throw new FFmpegException("avcodec_receive_packet()", ret);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Frees only native resources and ignores the disposing flag. Nulling each pointer makes a
        /// repeated call free nothing.
        /// </summary>
        protected override unsafe void Dispose(bool disposing)
        {
            fixed (AVCodecContext** p = &encoder)
            {
                avcodec_free_context(p);
            }

            encoder = null;

            fixed (AVFrame** p = &inputFrame)
            {
                av_frame_free(p);
            }

            inputFrame = null;

            fixed (AVPacket** p = &outputPacket)
            {
                av_packet_free(p);
            }

            outputPacket = null;
        }
    }
}
