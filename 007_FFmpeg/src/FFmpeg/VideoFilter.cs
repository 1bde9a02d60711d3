using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FFmpeg
{
    /// <summary>
    /// A video filter that performs scaling and pixel format conversion (like RGB to YUV).
    /// </summary>
    public class VideoFilter : BaseDisposable
    {
        // The FFmpeg filter graph works as follows:
        //
        // - The buffer source filter receives the input video frames, which are written in the initial input video format.
        //   If this format changes then the filter graph must be re-created.
        //
        // - Then, the scale filter changes the resolution,
        //   and the format filter changes the pixel format (by doing a scaling and colorspace conversion, for example).
        //
        // - The buffer sink filter outputs video frames in the output format.
        //
        // In summary, we have the following filter graph:
        // {initial input image format} -[buffer]-> [scale] -[format]-> {output image format} -[buffersink]->
        //
        // Please refer to this documentation page for more details: https://ffmpeg.org/ffmpeg-filters.html.

        private readonly ILogger logger;
        /// <summary>
        /// The initial format is kept apart from the current one, which follows format changes in
        /// incoming frames.
        /// </summary>
        private readonly ImageFormat initialInputImageFormat;
        private ImageFormat currentInputImageFormat;
        private readonly ImageFormat outputImageFormat;
        /// <summary>
        /// This holds the numeric value of an ffmpeg SWS_* constant that was looked up by name.
        /// </summary>
        private readonly int scaleFlag;

        private unsafe AVFilterGraph* graph;
        private unsafe AVFilterContext* graphInput;
        private unsafe AVFilterContext* graphOutput;

        private unsafe AVFrame* inputFrame;
        private unsafe AVFrame* outputFrame;

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoFilter"/> class.
        /// </summary>
        /// <param name="inputImageFormat">The input image format.</param>
        /// <param name="outputImageFormat">The output image format.</param>
        /// <param name="scaleAlgorithm">The name of the FFmpeg scaling algorithm.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="FFmpegException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentNullException" />
        unsafe public VideoFilter(
            ImageFormat inputImageFormat,
            ImageFormat outputImageFormat,
            string scaleAlgorithm,
            ILogger<VideoFilter>? logger = null)
        {
            this.logger = (ILogger?)logger ?? NullLogger.Instance;

            this.initialInputImageFormat = inputImageFormat ?? throw new ArgumentNullException(nameof(inputImageFormat));
            this.currentInputImageFormat = inputImageFormat;
            this.outputImageFormat = outputImageFormat ?? throw new ArgumentNullException(nameof(outputImageFormat));
            if (scaleAlgorithm == null)
                throw new ArgumentNullException(nameof(scaleAlgorithm));

            // The algorithm name is matched against an ffmpeg field by reflection, so it must name
            // a constant exactly, for example "SWS_BILINEAR"; any unmatched name throws
            // ArgumentException.
            var fieldInfo = typeof(ffmpeg).GetField(scaleAlgorithm);
            if (fieldInfo == null)
                throw new ArgumentException($"Unknown image scale algorithm: {scaleAlgorithm}.", nameof(scaleAlgorithm));
            else
                scaleFlag = (int)fieldInfo.GetValue(null)!;

            // Resources that were created before a failure are freed before the exception is
            // rethrown.
            try
            {
                CreateFilterGraph();

                inputFrame = ffmpeg.av_frame_alloc();
                if (inputFrame == null)
                    throw new FFmpegException(nameof(ffmpeg.av_frame_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

                outputFrame = ffmpeg.av_frame_alloc();
                if (outputFrame == null)
                    throw new FFmpegException(nameof(ffmpeg.av_frame_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Processes an input video frame and produces several output video frames.
        /// </summary>
        /// <param name="frame">The input video frame. Cannot be null.</param>
        /// <returns>The output video frame list.</returns>
        /// <exception cref="ObjectDisposedException" />
        /// <exception cref="InvalidOperationException" />
        /// <exception cref="FFmpegException" />
        public List<VideoFrame> ProcessFrame(VideoFrame frame)
        {
            // A single input frame can produce several output frames, or none at all.
            Send(frame);

            List<VideoFrame> frameList = new();
            while (TryReceive(out VideoFrame? receivedFrame))
            {
                frameList.Add(receivedFrame!);
            }

            return frameList;
        }

        /// <summary>
        /// Sends an input video frame.
        /// </summary>
        /// <param name="frame">The input video frame, or null to send end of stream marker.</param>
        /// <exception cref="ObjectDisposedException" />
        /// <exception cref="FFmpegException" />
        unsafe private void Send(VideoFrame? frame)
        {
            long t0 = Stopwatch.GetTimestamp();

            // Check for end of stream condition.

            if (frame == null)
            {
                // Null is the end-of-stream marker; after it is sent, the sink drains and then
                // reports AVERROR_EOF.
                int ret = ffmpeg.av_buffersrc_write_frame(graphInput, null);
                if (ret < 0)
                    throw new FFmpegException(nameof(ffmpeg.av_buffersrc_write_frame) + "(null)", ret);

                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Sent EOF marker to video filter [time={time}ms]", StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));

                return;
            }

            // Check the new input image format and reset the filter graph if necessary.

            if (frame.Image.Format != currentInputImageFormat)
            {
                logger.LogInformation("Input image format changed from {oldInputImageFormat} to {newInputImageFormat}", currentInputImageFormat, frame.Image.Format);

                // The current format is updated first because CreateInputFilter reads it to build
                // the new buffer source.
                currentInputImageFormat = frame.Image.Format;

                DisposeFilterGraph();
                CreateFilterGraph();
            }

            // Write a frame in the video source filter of the filter graph.

            using (frame.FillAVFrame(inputFrame))
            {
                int ret = ffmpeg.av_buffersrc_write_frame(graphInput, inputFrame);
                if (ret < 0)
                    throw new FFmpegException(nameof(ffmpeg.av_buffersrc_write_frame) + "()", ret);
            }

            if (logger.IsEnabled(LogLevel.Debug))
                logger.LogDebug("Sent frame to video filter: format={format}, ts={ts} [time={time}ms]", frame.Image.Format, frame.Timestamp, StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));
        }

        /// <summary>
        /// Tries to receive the next output video frame.
        /// </summary>
        /// <param name="frame">The received output video frame.</param>
        /// <returns>Returns <b>false</b> if no frame can be received right now.</returns>
        /// <exception cref="ObjectDisposedException" />
        /// <exception cref="FFmpegException" />
        unsafe private bool TryReceive(out VideoFrame? frame)
        {
            frame = null;

            long t0 = Stopwatch.GetTimestamp();

            // Read a frame from the video sink filter of the filter graph.

            int ret = ffmpeg.av_buffersink_get_frame(graphOutput, outputFrame);

            // If we have a frame, return it.

            if (ret >= 0)
            {
                // The frame is wrapped before the unref, because the unref clears outputFrame so
                // that the next receive call can use it.
                frame = new FFmpegVideoFrame(outputFrame);

                ffmpeg.av_frame_unref(outputFrame);

                if (logger.IsEnabled(LogLevel.Debug))
                    logger.LogDebug("Received frame from video filter: format={format}, ts={ts} [time={time}ms]", frame.Image.Format, frame.Timestamp, StopwatchHelper.GetDurationInWholeMillisecondsSince(t0));

                return true;
            }

            // If the input frames have not finished being sent, return false.

            if (ret == ffmpeg.AVERROR(ffmpeg.EAGAIN) ||
                ret == ffmpeg.AVERROR_EOF)
            {
                // EAGAIN means the graph wants more input, and AVERROR_EOF means it has been
                // drained after the end marker.
                return false;
            }

            // Any other error raises an exception.

            throw new FFmpegException(nameof(ffmpeg.av_buffersink_get_frame) + "()", ret);
        }

        /// <summary>
        /// Creates the filter graph.
        /// </summary>
        /// <exception cref="FFmpegException" />
        unsafe private void CreateFilterGraph()
        {
            // Create the filter graph.

            graph = ffmpeg.avfilter_graph_alloc();
            if (graph == null)
                throw new FFmpegException(nameof(ffmpeg.avfilter_graph_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            // Create the input and output filters.

            graphInput = CreateInputFilter();
            // Both end filters must exist before BuildFilterGraph, which connects the parsed chain
            // to them by their contexts.
            graphOutput = CreateOutputFilter();

            // Compute the filters descriptions.

            // See here for more details: https://ffmpeg.org/ffmpeg-filters.html#Filtergraph-description-syntax.

            var filters = new List<string>
            {
                $@"scale=w={outputImageFormat.Width}:h={outputImageFormat.Height}:flags={scaleFlag}",
                $@"format={(int)PixelFormatConversions.ToAVPixelFormat(outputImageFormat.PixelFormat)}"
            };

            // With a 1280x720 output and a flag value of 2 this gives
            // "scale=w=1280:h=720:flags=2,format=N", where N is the integer value of the
            // AVPixelFormat.
            var filtersDescription = string.Join(",", filters);

            // Build the filter graph.

            BuildFilterGraph(filtersDescription);

            // Configure the filter graph.

            int ret = ffmpeg.avfilter_graph_config(graph, null);
            // Configuration checks the links and negotiates formats; the graph cannot accept
            // frames until this succeeds.
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.avfilter_graph_config) + "()", ret);
        }

        /// <summary>
        /// Creates the source filter of the filter graph.
        /// </summary>
        /// <returns>The source filter of the filter graph.</returns>
        /// <exception cref="FFmpegException" />
        unsafe private AVFilterContext* CreateInputFilter()
        {
            // Find the buffer filter.

            var bufferFilter = ffmpeg.avfilter_get_by_name(@"buffer");
            if (bufferFilter == null)
                throw new FFmpegException(nameof(ffmpeg.avfilter_get_by_name) + "(buffer)", ffmpeg.AVERROR_FILTER_NOT_FOUND);

            // Allocate the buffer filter context.

            var bufferFilterContext = ffmpeg.avfilter_graph_alloc_filter(graph, bufferFilter, @"buffer");
            if (bufferFilterContext == null)
                throw new FFmpegException(nameof(ffmpeg.avfilter_graph_alloc_filter) + "(buffer)", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            // Initialize the buffer filter.

            string args = $@"width={currentInputImageFormat.Width}:height={currentInputImageFormat.Height}:pix_fmt={(int)PixelFormatConversions.ToAVPixelFormat(currentInputImageFormat.PixelFormat)}:time_base=1/{1000000}";
            // The buffer source is configured once, so its width, height and pixel format must
            // match every frame that is written until the graph is rebuilt.
            int ret = ffmpeg.avfilter_init_str(bufferFilterContext, args);
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.avfilter_init_str) + "(buffer)", ret);

            return bufferFilterContext;
        }

        /// <summary>
        /// Creates the sink filter of the filter graph.
        /// </summary>
        /// <returns>The sink filter of the filter graph.</returns>
        /// <exception cref="FFmpegException" />
        unsafe private AVFilterContext* CreateOutputFilter()
        {
            // Find the buffersink filter.

            var bufferSinkFilter = ffmpeg.avfilter_get_by_name(@"buffersink");
            if (bufferSinkFilter == null)
                throw new FFmpegException(nameof(ffmpeg.avfilter_get_by_name) + @"(buffersink)", ffmpeg.AVERROR_FILTER_NOT_FOUND);

            // Allocate the buffersink filter context.

            var bufferSinkFilterContext = ffmpeg.avfilter_graph_alloc_filter(graph, bufferSinkFilter, @"buffersink");
            if (bufferSinkFilterContext == null)
                throw new FFmpegException(nameof(ffmpeg.avfilter_graph_alloc_filter) + @"(buffersink)", ffmpeg.AVERROR(ffmpeg.ENOMEM));

            // Initialize the buffersink filter.

            int ret = ffmpeg.avfilter_init_str(bufferSinkFilterContext, null);
            if (ret < 0)
                throw new FFmpegException(nameof(ffmpeg.avfilter_init_str) + @"(buffersink)", ret);

            return bufferSinkFilterContext;
        }

        /// <summary>
        /// Creates a filter graph from a filter chain description.
        /// The description must connect the input graph filter to the output graph filter.
        /// </summary>
        /// <param name="filtersDescription">The filters description.</param>
        /// <exception cref="FFmpegException" />
        unsafe private void BuildFilterGraph(string filtersDescription)
        {
            // I don't understand what an AVFilterInOut is.
            // It doesn't seem to be really mentionned in the filter graph documentation,
            // and the avfilter_graph_parse2() helper sets the 'name' and 'filter_ctx' fields manually,
            // so it doesn't look that complex after all.

            var outputs = ffmpeg.avfilter_inout_alloc(); // Output of the main filter graph
            // The names are reversed on purpose: "outputs" points at the source, whose output pad
            // feeds the parsed chain, and "inputs" points at the sink.
            var inputs = ffmpeg.avfilter_inout_alloc(); // Input of the main filter graph
            try
            {
                if (outputs == null || inputs == null)
                    throw new FFmpegException(nameof(ffmpeg.avfilter_inout_alloc) + "()", ffmpeg.AVERROR(ffmpeg.ENOMEM));

                // Creates a simple filter chain connecting our source filter to our sink filter.

                inputs->name = ffmpeg.av_strdup(@"in");
                inputs->filter_ctx = graphInput;
                outputs->name = ffmpeg.av_strdup(@"out");
                outputs->filter_ctx = graphOutput;

                // Parse the filters descriptions.

                int ret = ffmpeg.avfilter_graph_parse_ptr(graph, filtersDescription, &outputs, &inputs, null);
                if (ret < 0)
                    throw new FFmpegException(nameof(ffmpeg.avfilter_graph_parse_ptr) + "()", ret);
            }
            finally
            {
                // Freeing also runs on failure and accepts null, so a partial allocation does not
                // leak.
                ffmpeg.avfilter_inout_free(&outputs);
                ffmpeg.avfilter_inout_free(&inputs);
            }
        }

        /// <summary>
        /// Disposes the filter graph resources.
        /// </summary>
        unsafe private void DisposeFilterGraph()
        {
            fixed (AVFilterGraph** graph = &this.graph)
            {
                // Freeing the graph also frees every filter context in it, so the input and output
                // pointers are cleared along with it.
                ffmpeg.avfilter_graph_free(graph);
            }
            graph = null;
            graphInput = null;
            graphOutput = null;
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether the method is called from <c>Dispose()</c> or from the finalizer.</param>
        unsafe protected override void Dispose(bool disposing)
        {
            // The graph is freed before the frames; nothing in this class reads one after the
            // other is gone.
            DisposeFilterGraph();

            fixed (AVFrame** inputFrame = &this.inputFrame)
            {
                ffmpeg.av_frame_free(inputFrame);
            }
            inputFrame = null;

            fixed (AVFrame** outputFrame = &this.outputFrame)
            {
                ffmpeg.av_frame_free(outputFrame);
            }
            outputFrame = null;
        }
    }
}
