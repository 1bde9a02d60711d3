/*
 * Mixes audio from up to two sources, a microphone and the system, into one stream of fixed-size
 * frames in a single output format. Each configured source gets its own AudioFrameConverter, which
 * brings its frames to the output format. Each source also gets its own abuffer input in one
 * shared FFmpeg filter graph; the graph mixes the sources, raises the volume, resamples and cuts
 * the result into frames of outputFrameSize samples. ProcessFrame takes a frame from one source,
 * runs it through that source's converter, writes the converted frames into the graph and collects
 * whatever mixed frames the graph yields. The converters dictionary decides which graph inputs
 * exist, so it must be filled before the graph is built.
 */
using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static FFmpeg.AutoGen.ffmpeg;

namespace FFmpeg
{
    public partial class AudioFilter : BaseDisposable
    {
        private readonly ILogger logger;
        private readonly AudioFormat outputAudioFormat;

        /// <summary>
        /// One converter per configured source. Its keys define which sources this filter accepts
        /// and which graph inputs are built.
        /// </summary>
        private readonly Dictionary<AudioSourceType, AudioFrameConverter> converters =
            new Dictionary<AudioSourceType, AudioFrameConverter>();

        private unsafe AVFilterGraph* graph;
        /// <summary>
        /// Buffer-source contexts keyed by source. The contexts belong to the graph and are
        /// released with it.
        /// </summary>
        private readonly Dictionary<AudioSourceType, UnmanagedPtr<AVFilterContext>> graphInputs =
            new Dictionary<AudioSourceType, UnmanagedPtr<AVFilterContext>>();
        private unsafe AVFilterContext* graphOutput;

        /// <summary>
        /// Reused staging frame that is filled for each write into the graph.
        /// </summary>
        private unsafe AVFrame* inputFrame;
        private unsafe AVFrame* outputFrame;

        public unsafe AudioFilter(
            AudioFormat? microphoneInputAudioFormat,
            AudioFormat? systemInputAudioFormat,
            AudioFormat outputAudioFormat,
            int outputFrameSize,
            ILogger<AudioFilter>? logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            // At least one source is required, and a null format means that source is absent.
            if (microphoneInputAudioFormat == null && systemInputAudioFormat == null)
            {
                throw new ArgumentException("Both input audio formats are null.");
            }

            this.outputAudioFormat = outputAudioFormat ?? throw new ArgumentNullException(nameof(outputAudioFormat));

            // Must be positive because it becomes the asetnsamples frame length at the end of the
            // graph.
            if (outputFrameSize <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(outputFrameSize));
            }

            try
            {
                // Converters are created without a frame size, so they pass on whatever sample
                // counts the resampler produces. Fixed framing happens only at the end of the
                // mixing graph.
                if (microphoneInputAudioFormat != null)
                {
                    converters[AudioSourceType.Microphone] =
                        new AudioFrameConverter(microphoneInputAudioFormat, outputAudioFormat, this.logger);
                }

                if (systemInputAudioFormat != null)
                {
                    converters[AudioSourceType.System] =
                        new AudioFrameConverter(systemInputAudioFormat, outputAudioFormat, this.logger);
                }

                // Built after the converters because the set of converter keys decides the graph
                // inputs and the amix input count.
                CreateFilterGraph(outputFrameSize);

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
        /// Takes frames from one source per call. The returned list holds mixed output and may be
        /// empty when the graph needs more input.
        /// </summary>
        public List<AudioFrame> ProcessFrame(AudioFrame? frame, AudioSourceType audioSourceType)
        {
            Send(frame, audioSourceType);

            var outFrames = new List<AudioFrame>();

            while (TryReceive(out var outFrame))
            {
                outFrames.Add(outFrame);
            }

            return outFrames;
        }

        private unsafe void Send(AudioFrame? frame, AudioSourceType audioSourceType)
        {
            // A source that was not configured in the constructor is rejected, even for the
            // end-of-stream marker.
            if (!converters.ContainsKey(audioSourceType))
            {
                throw new ArgumentOutOfRangeException(nameof(audioSourceType));
            }

            var preFilterTimestamp = Stopwatch.GetTimestamp();

            // Send EOF marker
            if (frame == null)
            {
                // Samples still buffered in the converter are pushed into the graph before that
                // graph input is closed, so they are not lost.
                FlushConverter(audioSourceType);

                var graphInput = graphInputs[audioSourceType];
                var ret = av_buffersrc_write_frame(graphInput.Ptr, null);
                if (ret < 0)
                {
                    throw new FFmpegException("av_buffersrc_write_frame(null)", ret);
                }

                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Sent EOF marker to audio filter: source={source} [time={time}ms]",
                        audioSourceType,
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(preFilterTimestamp));
                }

                return;
            }

            // A format change on a source replaces its converter. The old one is flushed into the
            // graph first so its buffered samples keep their place, and then it is disposed. A new
            // converter is built for the new input format, while the graph input stays as it was
            // because converters deliver outputAudioFormat.
            if (frame.Format != converters[audioSourceType].InputFormat)
            {
                logger.LogInformation(
                    "Audio format changed: source={source}, old={oldFormat}, new={newFormat}",
                    audioSourceType,
                    converters[audioSourceType].InputFormat,
                    frame.Format);

                FlushConverter(audioSourceType);
                converters[audioSourceType].Dispose();
                converters[audioSourceType] = new AudioFrameConverter(frame.Format, outputAudioFormat, logger);
            }

            // The converter may return several frames or none for one input. Every returned frame
            // is disposed in the finally block, whether or not writing it to the graph succeeded.
            var outFrames = converters[audioSourceType].ProcessFrame(frame);
            try
            {
                foreach (var outFrame in outFrames)
                {
                    WriteFrameToGraph(outFrame, audioSourceType);
                }
            }
            finally
            {
                foreach (var outFrame in outFrames)
                {
                    outFrame.Dispose();
                }
            }

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Sent {samples} samples to audio filter: source={source}, ts={ts} [time={time}ms]",
                    frame.Samples,
                    audioSourceType,
                    frame.Timestamp,
                    StopwatchHelper.GetDurationInWholeMillisecondsSince(preFilterTimestamp));
            }
        }

        /// <summary>
        /// Sends the end-of-stream marker to the converter and writes the frames it drains into the
        /// graph. It does not close the graph input itself.
        /// </summary>
        private void FlushConverter(AudioSourceType audioSourceType)
        {
            var outFrames = converters[audioSourceType].ProcessFrame(null);
            try
            {
                foreach (var outFrame in outFrames)
                {
                    WriteFrameToGraph(outFrame, audioSourceType);
                }
            }
            finally
            {
                foreach (var outFrame in outFrames)
                {
                    outFrame.Dispose();
                }
            }

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Flushed audio frame converter: source={source}, frames={frames}",
                    audioSourceType,
                    outFrames.Count);
            }
        }

        /// <summary>
        /// Each frame is staged in the shared inputFrame only while av_buffersrc_write_frame runs.
        /// </summary>
        private unsafe void WriteFrameToGraph(AudioFrame frame, AudioSourceType audioSourceType)
        {
            using (frame.FillAVFrame(inputFrame))
            {
                var graphInput = graphInputs[audioSourceType];
                var ret = av_buffersrc_write_frame(graphInput.Ptr, inputFrame);
                if (ret < 0)
                {
                    throw new FFmpegException("av_buffersrc_write_frame()", ret);
                }
            }
        }

        /// <summary>
        /// Builds the mixing chain as text. With both sources, a 48000 Hz two-channel output and a
        /// frame size of 1024, the description reads
        /// [mic][sys]amix=inputs=2,volume=10dB,aresample=48000:out_sample_fmt=F:out_chlayout=2c,asetnsamples=1024,
        /// where F is the numeric AVSampleFormat value. With one source it starts with
        /// [mic]amix=inputs=1 or [sys]amix=inputs=1.
        /// </summary>
        private unsafe void CreateFilterGraph(int outputFrameSize)
        {
            graph = avfilter_graph_alloc();
            if (graph == null)
            {
                throw new FFmpegException("avfilter_graph_alloc()", AVERROR(ENOMEM));
            }

            // Each input buffer is declared in the output format, because the converters have
            // already converted every source to it.
            foreach (var audioSourceType in converters.Keys)
            {
                graphInputs[audioSourceType] =
                    new UnmanagedPtr<AVFilterContext>(AudioFilterGraphHelper.CreateInputFilter(graph, outputAudioFormat));
            }

            graphOutput = AudioFilterGraphHelper.CreateOutputFilter(graph);

            var filtersDescription = new List<string>();

            var mixer = $"amix=inputs={converters.Count}";
            // With two converters both keys are present, since only the Microphone and System
            // sources are ever added.
            if (converters.Count > 1)
            {
                filtersDescription.Add("[mic][sys]" + mixer);
            }
            else if (converters.ContainsKey(AudioSourceType.Microphone))
            {
                filtersDescription.Add("[mic]" + mixer);
            }
            else
            {
                filtersDescription.Add("[sys]" + mixer);
            }

            filtersDescription.Add("volume=10dB");
            filtersDescription.Add(
                $"aresample={outputAudioFormat.SampleRate}:" +
                $"out_sample_fmt={(int) outputAudioFormat.SampleFormat.ToAVSampleFormat()}:" +
                $"out_chlayout={outputAudioFormat.Channels}c"
            );
            filtersDescription.Add($"asetnsamples={outputFrameSize}");

            var filtersDescriptionString = string.Join(",", filtersDescription);
            // The labels mic and sys here must match the labels in the description text, so that
            // each buffer source feeds the right amix input.
            var graphInputsMapping = new List<KeyValuePair<string, UnmanagedPtr<AVFilterContext>>>();
            if (graphInputs.ContainsKey(AudioSourceType.Microphone))
            {
                graphInputsMapping.Add(
                    new KeyValuePair<string, UnmanagedPtr<AVFilterContext>>("mic",
                        graphInputs[AudioSourceType.Microphone])
                );
            }

            if (graphInputs.ContainsKey(AudioSourceType.System))
            {
                graphInputsMapping.Add(
                    new KeyValuePair<string, UnmanagedPtr<AVFilterContext>>("sys",
                        graphInputs[AudioSourceType.System])
                );
            }

            AudioFilterGraphHelper.BuildFilterGraph(graph, filtersDescriptionString, graphInputsMapping, graphOutput);

            // Configuration checks the links and negotiates formats across the whole graph. It
            // must run after parsing and before any frame is written.
            var ret = avfilter_graph_config(graph, null);
            if (ret < 0)
            {
                throw new FFmpegException("avfilter_graph_config()", ret);
            }
        }

        /// <summary>
        /// Converters are disposed before the graph. Freeing the graph also releases every filter
        /// context in it, including those referenced by graphInputs and graphOutput.
        /// </summary>
        protected override unsafe void Dispose(bool disposing)
        {
            foreach (var converter in converters.Values)
            {
                converter.Dispose();
            }

            converters.Clear();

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
