/*
 * Captures a rectangle of one monitor as BGRA frames through an FFmpeg filter graph and publishes
 * them on a single-slot channel. The constructor allocates a reusable AVFrame and starts a
 * background thread that polls the graph's sink in a loop with short sleeps. Frames flow only
 * between Start, which builds the graph, and Stop, which frees it. Caller threads and the capture
 * thread share the graph pointers, flags and timestamps under InternalDisposeLockObject. Device
 * pts are shifted by a running base so output timestamps keep rising, in microseconds, across
 * Stop/Start and across rebuilds after AVERROR_EXTERNAL.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Channels;
using AudioVideoCore;
using Common;
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace FFmpeg;

public class VideoCapturer : SafeDisposable
{
    private readonly ILogger logger;
    private readonly string monitorName;
    private readonly Rectangle captureArea;
    private readonly int frameRate;
    private readonly bool showMouse;
    private unsafe AVFilterGraph* graph;
    private unsafe AVFilterContext* graphOutput;
    private unsafe AVFrame* outputFrame;
    /// <summary>
    /// Frames captured since the last per-second rate log; reset by Start and after each log.
    /// </summary>
    private int frameCounter;
    /// <summary>
    /// Stopwatch tick after which the next rate log is written.
    /// </summary>
    private long logStatisticsNextStopwatchTimestamp;
    /// <summary>
    /// Microsecond offset added to every device pts. It grows on Stop and Restart and is never
    /// reset, so timestamps from successive graphs do not overlap.
    /// </summary>
    private long baseTimestamp;
    /// <summary>
    /// Raw pts of the latest frame from the current graph. It is null until the first frame after
    /// Start or Restart, and then Stop and Restart add nothing for it.
    /// </summary>
    private long? lastFrameDeviceTimestamp;
    /// <summary>
    /// Stopwatch tick of the latest delivered frame; it survives Restart so the wall-clock gap of a
    /// rebuild can be measured.
    /// </summary>
    private long? lastFrameStopwatchTimestamp;
    private bool isStarted;
    /// <summary>
    /// Set by Restart and cleared by the next frame, which then adds the elapsed wall-clock gap to
    /// baseTimestamp.
    /// </summary>
    private bool isRestarted;
    /// <summary>
    /// True when the capture area starts outside the monitor; the graph then grabs a 1x1 area and
    /// that pixel is blacked out.
    /// </summary>
    private bool isBlankMode;
    private readonly ChannelWriter<VideoFrame> frameWriter;
    private Thread captureThread;
    private CancellationTokenSource cts = new CancellationTokenSource();

    public ImageFormat ImageFormat { get; }

    public ChannelReader<VideoFrame> Frames { get; }

    public unsafe VideoCapturer(string monitorName, Rectangle captureArea, int frameRate, bool showMouse, ILogger<VideoCapturer> logger = null)
    {
        this.logger = (ILogger)logger ?? NullLogger.Instance;

        if (captureArea.Width <= 0 || captureArea.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(captureArea));
        }

        if (frameRate <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(frameRate));
        }

        this.monitorName = monitorName ?? throw new ArgumentNullException(nameof(monitorName));
        this.captureArea = captureArea;
        this.frameRate = frameRate;
        this.showMouse = showMouse;
        ImageFormat = new ImageFormat(captureArea.Size, PixelFormat.BGRA);

        try
        {
            outputFrame = ffmpeg.av_frame_alloc();
            if (outputFrame == null)
            {
                throw new FFmpegException("av_frame_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }

            // Capacity 1 with the default wait mode: WriteAsync on the capture thread waits until
            // the reader has taken the previous frame, so at most one frame is buffered.
            var channel = Channel.CreateBounded<VideoFrame>(new BoundedChannelOptions(1) { SingleWriter = true });
            frameWriter = channel.Writer;
            Frames = channel.Reader;

            // The thread runs from construction, but TryCaptureFrame returns false until Start, so
            // before then it only idles.
            captureThread = new Thread(CaptureVideo)
            {
                Name = "video capture",
                Priority = ThreadPriority.Highest,
                IsBackground = true,
            };
            captureThread.Start();
        }
        catch
        {
            // Cancels and joins the thread if it was started, and frees the frame before
            // rethrowing; captureThread is still null if av_frame_alloc failed, which the ?. in
            // Dispose tolerates.
            Dispose(true);
            throw;
        }
    }

    public void Start()
    {
        lock (InternalDisposeLockObject)
        {
            // Repeated calls do nothing; the lock keeps the capture thread away from the graph
            // while it is built.
            if (IsDisposed || isStarted)
            {
                return;
            }

            CreateFilterGraph();

            logStatisticsNextStopwatchTimestamp = Stopwatch.GetTimestamp() + Stopwatch.Frequency;
            frameCounter = 0;
            lastFrameDeviceTimestamp = null;
            isStarted = true;
        }
    }

    public void Stop()
    {
        lock (InternalDisposeLockObject)
        {
            if (IsDisposed || !isStarted)
            {
                return;
            }

            isStarted = false;
            // Example: last pts 5,000,000 at 25 fps adds 5,000,000 + 40,000, which puts the next
            // session's pts past the last frame plus one frame duration. If no frame was captured,
            // the lifted sum is null and nothing is added.
            baseTimestamp += (lastFrameDeviceTimestamp + 1000000 / frameRate).GetValueOrDefault();

            DisposeFilterGraph();
        }
    }

    private void Restart()
    {
        lock (InternalDisposeLockObject)
        {
            if (IsDisposed || !isStarted)
            {
                return;
            }

            logger.LogInformation("Restarting video capturer");

            DisposeFilterGraph();
            // Rebuilt under the same lock the capture thread takes, so no frame is read from a
            // half-built graph.
            CreateFilterGraph();

            // Only the last pts is added here. The real-time gap until the new graph's first frame
            // is added in TryCaptureFrame through isRestarted.
            baseTimestamp += lastFrameDeviceTimestamp.GetValueOrDefault();
            lastFrameDeviceTimestamp = null;
            isRestarted = true;
        }
    }

    private unsafe void CreateFilterGraph()
    {
        // Looked up on every build, so Restart uses the monitor index and resolution current at
        // that moment.
        var monitorIndex = DxgiUtils.GetMonitorIndex(monitorName);
        var area = captureArea;
        var resolution = DisplaySettings.GetPhysicalResolution(monitorName);

        // Only the top-left corner is tested. On a 1920x1080 monitor an area at Left 1920 is
        // blank, while one at Left 1900 with width 100 is passed on as given.
        isBlankMode = area.Left >= resolution.Width || area.Top >= resolution.Height;
        if (isBlankMode)
        {
            area = new Rectangle(0, 0, 1, 1);
        }

        graph = ffmpeg.avfilter_graph_alloc();
        if (graph == null)
        {
            throw new FFmpegException("avfilter_graph_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
        }

        // The sink must exist before BuildFilterGraph, which connects the parsed chain's last
        // output to it under the label "out".
        graphOutput = CreateOutputFilter();

        // ddagrab captures on the GPU, hwdownload copies frames into system memory, and
        // format=bgra matches the BGRA ImageFormat.
        var filters = new List<string>
        {
            $"ddagrab=output_idx={monitorIndex}:framerate={frameRate}:draw_mouse={(showMouse ? 1 : 0)}:offset_x={area.Left}:offset_y={area.Top}:video_size={area.Width}x{area.Height}",
            "hwdownload",
            "format=bgra",
        };

        BuildFilterGraph(string.Join(",", filters));

        var result = ffmpeg.avfilter_graph_config(graph, null);
        if (result < 0)
        {
            throw new FFmpegException("avfilter_graph_config()", result);
        }
    }

    private unsafe AVFilterContext* CreateOutputFilter()
    {
        var filter = ffmpeg.avfilter_get_by_name("buffersink");
        if (filter == null)
        {
            throw new FFmpegException("avfilter_get_by_name(buffersink)", ffmpeg.AVERROR_FILTER_NOT_FOUND);
        }

        var context = ffmpeg.avfilter_graph_alloc_filter(graph, filter, "buffersink");
        if (context == null)
        {
            throw new FFmpegException("avfilter_graph_alloc_filter(buffersink)", ffmpeg.AVERROR(ffmpeg.ENOMEM));
        }

        var result = ffmpeg.avfilter_init_str(context, null);
        if (result < 0)
        {
            throw new FFmpegException("avfilter_init_str(buffersink)", result);
        }

        return context;
    }

    private unsafe void BuildFilterGraph(string filtersDescription)
    {
        // The list entry names the sink; av_strdup is used because avfilter_inout_free frees the
        // name along with the list.
        var inputs = ffmpeg.avfilter_inout_alloc();
        try
        {
            if (inputs == null)
            {
                throw new FFmpegException("avfilter_inout_alloc()", ffmpeg.AVERROR(ffmpeg.ENOMEM));
            }

            inputs->name = ffmpeg.av_strdup("out");
            inputs->filter_ctx = graphOutput;

            // On return, inputs holds any entries left unlinked, and the finally block frees them.
            var result = ffmpeg.avfilter_graph_parse_ptr(graph, filtersDescription, &inputs, null, null);
            if (result < 0)
            {
                throw new FFmpegException("avfilter_graph_parse_ptr()", result);
            }
        }
        finally
        {
            ffmpeg.avfilter_inout_free(&inputs);
        }
    }

    private unsafe void DisposeFilterGraph()
    {
        // avfilter_graph_free frees every filter, the sink included, and nulls the field through
        // its address; an already-null graph is ignored, so repeated calls do nothing.
        fixed (AVFilterGraph** pGraph = &graph)
        {
            ffmpeg.avfilter_graph_free(pGraph);
        }

        graph = null;
        // graphOutput pointed into the freed graph, so it is cleared as well.
        graphOutput = null;
    }

    private void CaptureVideo()
    {
        try
        {
            using (var sleeper = new HighResolutionSleeper())
            {
                while (!IsDisposed)
                {
                    try
                    {
                        if (TryCaptureFrame(out var frame))
                        {
                            // Blocks until the channel has room; cancellation from Dispose ends
                            // the wait with OperationCanceledException, which is caught below.
                            frameWriter.WriteAsync(frame, cts.Token).AsTask().GetAwaiter().GetResult();
                        }
                    }
                    catch (FFmpegException ex) when (ex.FFmpegErrorCode == ffmpeg.AVERROR_EXTERNAL)
                    {
                        // AVERROR_EXTERNAL rebuilds the graph and the loop continues. Any other
                        // exception, including one thrown by Restart, ends the thread and is
                        // logged.
                        Restart();
                    }

                    sleeper.Sleep(1);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Video capture thread exited unexpectedly");
        }
        finally
        {
            // Completing the writer lets readers of Frames see the end of the stream however the
            // thread exits.
            frameWriter.Complete();
        }
    }

    private unsafe bool TryCaptureFrame(out VideoFrame frame)
    {
        frame = null;

        // Holding the lock across av_buffersink_get_frame keeps Stop, Restart and Dispose from
        // freeing the graph during the call.
        lock (InternalDisposeLockObject)
        {
            if (IsDisposed || !isStarted)
            {
                return false;
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            var result = ffmpeg.av_buffersink_get_frame(graphOutput, outputFrame);
            var stopwatchTimestamp = Stopwatch.GetTimestamp();

            if (result >= 0)
            {
                if (logger.IsEnabled(LogLevel.Debug))
                {
                    logger.LogDebug(
                        "Captured video frame {width}x{height}, ts={ts}, tsDiff={tsDiff} [time={time}ms]",
                        outputFrame->width,
                        outputFrame->height,
                        outputFrame->pts,
                        outputFrame->pts - lastFrameDeviceTimestamp,
                        StopwatchHelper.GetDurationInWholeMillisecondsSince(startTimestamp));
                }

                lastFrameDeviceTimestamp = outputFrame->pts;

                // Example: if the first frame after a rebuild arrives 40 ms after the last one
                // before it, the base grows by 40,000 µs, on top of the old last pts that Restart
                // added.
                if (isRestarted)
                {
                    if (lastFrameStopwatchTimestamp.HasValue)
                    {
                        // At least 1 µs, so the offset always moves forward after a restart.
                        baseTimestamp += Math.Max(StopwatchHelper.GetDurationInWholeMicroseconds(lastFrameStopwatchTimestamp.Value, stopwatchTimestamp), 1L);
                    }

                    isRestarted = false;
                }

                lastFrameStopwatchTimestamp = stopwatchTimestamp;

                // After the base is added, pts are labelled as microseconds.
                outputFrame->time_base = new AVRational { num = 1, den = 1000000 };
                outputFrame->pts += baseTimestamp;

                frame = new FFmpegVideoFrame(outputFrame);
                // outputFrame is reused for every read, so its references are dropped once it has
                // been wrapped.
                ffmpeg.av_frame_unref(outputFrame);

                if (isBlankMode)
                {
                    // In blank mode the frame is 1x1, so these 4 bytes are its single BGRA pixel.
                    for (var i = 0; i < 4; i++)
                    {
                        frame.Image.Data[0].Span[i] = 0;
                    }
                }

                frameCounter++;
                if (Stopwatch.GetTimestamp() > logStatisticsNextStopwatchTimestamp)
                {
                    logger.LogInformation("Captured {capturedFrames}/{expectedFrames} video frames per second", frameCounter, frameRate);
                    // The deadline moves forward by exactly one second of ticks from its previous
                    // value, not from now.
                    logStatisticsNextStopwatchTimestamp += Stopwatch.Frequency;
                    frameCounter = 0;
                }

                return true;
            }

            // EAGAIN only means no frame is ready. Every other code, AVERROR_EXTERNAL included, is
            // thrown for CaptureVideo to handle.
            if (result != ffmpeg.AVERROR(ffmpeg.EAGAIN))
            {
                throw new FFmpegException("av_buffersink_get_frame()", result);
            }

            return false;
        }
    }

    protected override unsafe void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Cancelling releases a WriteAsync that is waiting for channel space, and Join waits
            // for the capture thread to end before the graph and frame below are freed.
            cts.Cancel();
            captureThread?.Join();
            captureThread = null;
            cts.Dispose();
            cts = null;
        }

        // The native graph and frame are freed whether or not disposing is true.
        DisposeFilterGraph();

        fixed (AVFrame** pFrame = &outputFrame)
        {
            ffmpeg.av_frame_free(pFrame);
        }

        outputFrame = null;
    }
}
