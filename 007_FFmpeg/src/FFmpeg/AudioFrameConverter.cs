/*
 * Converts audio frames from one input format to one output format through a small FFmpeg filter
 * graph. The graph runs from a buffer source in the input format, through an aresample step to the
 * output rate, sample format and channel count, and an optional asetnsamples step that fixes the
 * frame length, to a buffer sink. ProcessFrame sends one frame, or null for end of stream, and
 * returns every converted frame the graph can yield at that point. InputFormat is fixed for the
 * life of the instance, so a caller whose source changes format must flush and replace the
 * converter.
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
    public partial class AudioFrameConverter : BaseDisposable
    {
        private readonly ILogger logger;
        /// <summary>
        /// Null means output frames keep whatever length the resampler produces. A value adds an
        /// asetnsamples step.
        /// </summary>
        private readonly int? outputFrameSize;

        private unsafe AVFilterGraph* graph;
        private unsafe AVFilterContext* graphInput;
        private unsafe AVFilterContext* graphOutput;

        private unsafe AVFrame* inputFrame;
        private unsafe AVFrame* outputFrame;

        public AudioFormat InputFormat { get; }
        public AudioFormat OutputFormat { get; }

        public unsafe AudioFrameConverter(
            AudioFormat inputFormat,
            AudioFormat outputFormat,
            ILogger? logger = null,
            int? outputFrameSize = null)
        {
            this.logger = logger ?? NullLogger.Instance;

            InputFormat = inputFormat ?? throw new ArgumentNullException(nameof(inputFormat));
            OutputFormat = outputFormat ?? throw new ArgumentNullException(nameof(outputFormat));

            // A null frame size compares as false here and is allowed, while zero or negative
            // sizes are rejected.
            if (outputFrameSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(outputFrameSize));
            }

            this.outputFrameSize = outputFrameSize;

            try
            {
                CreateFilterGraph();

                inputFrame = av_frame_alloc();
                if (inputFrame == null)
                {
                    throw new FFmpegException("av_frame_alloc()", AVERROR(ENOMEM));
                }

                outputFrame = av_frame_alloc();
                if (outputFrame == null)
                {
                    throw new FFmpegException("av_frame_alloc()", AVERROR(ENOMEM));
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// A single input can yield no frames while the resampler buffers, or several once it holds
        /// enough samples.
        /// </summary>
        public List<AudioFrame> ProcessFrame(AudioFrame? frame)
        {
            Send(frame);

            var outFrames = new List<AudioFrame>();

            while (TryReceive(out var outFrame))
            {
                outFrames.Add(outFrame);
            }

            return outFrames;
        }

        private unsafe void Send(AudioFrame? frame)
        {
            var preFilterTimestamp = Stopwatch.GetTimestamp();

            // Send EOF marker
            if (frame == null)
            {
                // After this marker, the following receive calls get the samples the graph still
                // holds.
                var ret = av_buffersrc_write_frame(graphInput, null);
                if (ret < 0)
                {
                    throw new FFmpegException("av_buffersrc_write_frame(null)", ret);
                }

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Sent EOF marker to audio frame converter [time={time}ms]",
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(preFilterTimestamp));
                }

                return;
            }

            // Frames must match the format the buffer source was declared with, and a mismatch
            // throws instead of converting.
            if (frame.Format != InputFormat)
            {
                throw new InvalidOperationException(
                    $"Invalid audio frame format, expected: {InputFormat}, actual: {frame.Format}.");
            }

            using (frame.FillAVFrame(inputFrame))
            {
                var ret = av_buffersrc_write_frame(graphInput, inputFrame);
                if (ret < 0)
                {
                    throw new FFmpegException("av_buffersrc_write_frame()", ret);
                }
            }

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Sent {samples} samples to audio frame converter: ts={ts} [time={time}ms]",
                    frame.Samples,
                    frame.Timestamp,
                    StopwatchHelper.GetDurationInWholeMillisecondsSince(preFilterTimestamp));
            }
        }

        private unsafe void CreateFilterGraph()
        {
            graph = avfilter_graph_alloc();
            if (graph == null)
            {
                throw new FFmpegException("avfilter_graph_alloc()", AVERROR(ENOMEM));
            }

            graphInput = AudioFilterGraphHelper.CreateInputFilter(graph, InputFormat);
            graphOutput = AudioFilterGraphHelper.CreateOutputFilter(graph);

            // For 48000 Hz two-channel output with a frame size of 1024, this yields
            // [in]aresample=48000:out_sample_fmt=F:out_chlayout=2c,asetnsamples=1024, with F the
            // numeric AVSampleFormat value. Without a frame size, the asetnsamples part is left
            // off.
            var filtersDescription = $"[in]" +
                                     $"aresample={OutputFormat.SampleRate}:" +
                                     $"out_sample_fmt={(int) OutputFormat.SampleFormat.ToAVSampleFormat()}:" +
                                     $"out_chlayout={OutputFormat.Channels}c";

            if (outputFrameSize.HasValue)
            {
                filtersDescription += $",asetnsamples={outputFrameSize}";
            }

            // The label in matches the one at the start of the description, which ties that
            // description to the buffer source.
            var graphInputs = new List<KeyValuePair<string, UnmanagedPtr<AVFilterContext>>>
            {
                new KeyValuePair<string, UnmanagedPtr<AVFilterContext>>("in", new UnmanagedPtr<AVFilterContext>(graphInput))
            };

            AudioFilterGraphHelper.BuildFilterGraph(graph, filtersDescription, graphInputs, graphOutput);

            var ret = avfilter_graph_config(graph, null);
            if (ret < 0)
            {
                throw new FFmpegException("avfilter_graph_config()", ret);
            }
        }

        /// <summary>
        /// Freeing the graph also frees the source and sink contexts it owns. The frames are freed
        /// separately, and nulling the pointers makes a repeated call free nothing.
        /// </summary>
        protected override unsafe void Dispose(bool disposing)
        {
            fixed (AVFilterGraph** p = &graph)
            {
                avfilter_graph_free(p);
            }

            graph = null;

            fixed (AVFrame** p = &inputFrame)
            {
                av_frame_free(p);
            }

            inputFrame = null;

            fixed (AVFrame** p = &outputFrame)
            {
                av_frame_free(p);
            }

            outputFrame = null;
        }
    }
}
