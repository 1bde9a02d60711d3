/*
 * Records a region of one monitor, and optionally system and microphone audio, into a single
 * output file. Each stage (capture, scale, encode, interleave, write) is its own block, and blocks
 * are linked through channel readers so frames flow from capturers to the file writer. Video and
 * audio encoded frames are tagged 0 and 1, merged in timestamp order and written by one consumer.
 * One linked cancellation source ends the run: cancelling it disposes the capturers, which lets
 * the downstream blocks finish. Pause requests arrive on a one-slot channel and stop or restart
 * the shared stopwatch and the audio capturers.
 */
using AudioCapture;
using AudioVideoCore;
using Common;
using Common.ChannelPipeline;
using FFmpeg;
using Microsoft.Extensions.Logging;
using MousePointer;
using MoreLinq;
using NAudio.CoreAudioApi;
using ScreenCaptureDda;
using ScreenCaptureWgc;
using ScreenRecorder.Events;
using ScreenRecorderCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace ScreenRecorder;

/// <summary>
/// Builds and runs one recording session from a configuration, reporting progress through the event
/// producer and accepting pause or resume requests through PauseChannelWriter.
/// </summary>
public class Pipeline
{
    private readonly ILogger logger;
    private readonly PipelineConfiguration configuration;
    private readonly IEventProducer eventProducer;
    private readonly ILoggerFactory loggerFactory;

    /// <summary>
    /// Read only by the pause handler block inside RunAsync, so requests written before RunAsync
    /// starts are held until it reads them.
    /// </summary>
    private readonly ChannelReader<bool> pauseChannelReader;
    public ChannelWriter<bool> PauseChannelWriter { get; }

    /// <summary>
    /// Media time at which the next progress event is due. It advances by one second per event, so
    /// progress is reported about once per second of recorded time.
    /// </summary>
    private TimeSpan nextRecordingProgressEventTimestamp = TimeSpan.Zero;

    /// <summary>
    /// All three dependencies are required, and a null argument throws ArgumentNullException before
    /// any state is created.
    /// </summary>
    public Pipeline(PipelineConfiguration configuration, IEventProducer eventProducer, ILoggerFactory loggerFactory)
    {
        this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        this.eventProducer = eventProducer ?? throw new ArgumentNullException(nameof(eventProducer));
        this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));

        logger = loggerFactory.CreateLogger<Pipeline>();

        // Capacity 1 with DropOldest keeps only the latest request. For example, if true and then
        // false are written before the handler reads, only false is seen and the recording stays
        // running.
        var pauseChannel = Channel.CreateBounded<bool>(new BoundedChannelOptions(1) { SingleReader = true, FullMode = BoundedChannelFullMode.DropOldest });
        pauseChannelReader = pauseChannel.Reader;
        PauseChannelWriter = pauseChannel.Writer;
    }

    /// <summary>
    /// Sets up every stage, runs them until the file writer finishes or cancellation is requested,
    /// then disposes everything that was created. It returns after the pipeline tasks have settled.
    /// </summary>
    public async Task RunAsync(CancellationToken stoppingToken)
    {
        logger.LogInformation("Monitor: {deviceName}", configuration.MonitorName);
        logger.LogInformation("Monitor resolution: {width}x{height}", configuration.MonitorResolution.Width, configuration.MonitorResolution.Height);
        logger.LogInformation("Input video resolution: {width}x{height}", configuration.RecordingArea.Width, configuration.RecordingArea.Height);
        logger.LogInformation("Output video resolution: {width}x{height}", configuration.OutputVideoResolution.Width, configuration.OutputVideoResolution.Height);

        // Declared outside the try so the outer finally can dispose whatever was created before a
        // failure; any stage never reached stays null and is skipped.
        ScreenCaptureDda.MousePointer? mousePointer = null;
        MousePipeline? mousePipeline = null;
        IVideoCapturer? videoCapturer = null;
        MMDevice? outputAudioDevice = null;
        OutputAudioCapturer? outputAudioCapturer = null;
        MMDevice? inputAudioDevice = null;
        InputAudioCapturer? inputAudioCapturer = null;
        VideoFilter? videoFilter = null;
        VideoEncoder? videoEncoder = null;
        AudioFilter? audioFilter = null;
        AudioEncoder? audioEncoder = null;
        VideoFileWriter? videoFileWriter = null;

        bool isPaused = false;

        try
        {
            // The same stopwatch instance is handed to the capturer and mouse components, and the
            // pause handler stops and restarts it.
            var stopwatch = new StoppableStopwatch();

            #region Set up video capturer

            if (configuration.ScreenCaptureApi == ScreenCaptureApi.DesktopDuplicationApi)
            {
                // With Desktop Duplication, the mouse component is created only when some mouse
                // option is on; otherwise null is passed to the capturer.
                if (configuration.ShowMousePointer || configuration.HighlightMousePointer || configuration.HighlightMouseClicks)
                {
                    mousePointer = new ScreenCaptureDda.MousePointer(
                        configuration.MonitorName,
                        configuration.ShowMousePointer,
                        configuration.HighlightMousePointer,
                        configuration.HighlightMouseClicks,
                        configuration.RecordingArea.Location,
                        stopwatch,
                        loggerFactory);
                }

                videoCapturer = new VideoCapturerDda(
                    configuration.MonitorName,
                    configuration.RecordingArea,
                    configuration.VideoFrameRate,
                    mousePointer,
                    stopwatch,
                    loggerFactory.CreateLogger<VideoCapturerDda>());
            }
            else if (configuration.ScreenCaptureApi == ScreenCaptureApi.WindowsGraphicsCaptureApi)
            {
                // With Windows Graphics Capture, the built-in cursor is kept only when no
                // highlighting is requested. Once highlighting is on, the native cursor is turned
                // off and the cursor is drawn by mouse pipeline stages instead.
                var windowsGraphicsCaptureApiShowMousePointer = configuration.ShowMousePointer;
                if (configuration.HighlightMousePointer || configuration.HighlightMouseClicks)
                {
                    windowsGraphicsCaptureApiShowMousePointer = false;

                    mousePipeline = new MousePipeline();
                    if (configuration.HighlightMousePointer)
                    {
                        mousePipeline.AddStage(new MousePointerHighlighter());
                    }
                    if (configuration.HighlightMouseClicks)
                    {
                        mousePipeline.AddStage(new MouseClickHighlighter(stopwatch, loggerFactory));
                    }

                    // The renderer stage is added only when the pointer should be shown and the
                    // support check for mouse hiding passes.
                    if (configuration.ShowMousePointer && WgcSupportChecker.IsMouseHidingSupported())
                    {
                        mousePipeline.AddStage(new MousePointerRenderer(loggerFactory.CreateLogger<MousePointerRenderer>()));
                    }
                }

                videoCapturer = new VideoCapturerWgc(
                    configuration.MonitorName,
                    configuration.RecordingArea,
                    configuration.VideoFrameRate,
                    windowsGraphicsCaptureApiShowMousePointer,
                    mousePipeline,
                    stopwatch,
                    loggerFactory);
            }
            else
            {
                // Any other capture API value stops setup here, and the outer finally still runs.
                throw new InvalidOperationException($"Unsupported capture API for video: {configuration.ScreenCaptureApi}.");
            }

            // Converts frames from the capturer's image format to the output resolution with the
            // configured scaling algorithm. The encoder is then built for that same output format.
            videoFilter = new VideoFilter(
                videoCapturer.ImageFormat,
                new ImageFormat(configuration.OutputVideoResolution),
                configuration.VideoScaleAlgorithm,
                loggerFactory.CreateLogger<VideoFilter>());

            videoEncoder = new VideoEncoder(
                new ImageFormat(configuration.OutputVideoResolution),
                configuration.VideoFrameRate,
                loggerFactory.CreateLogger<VideoEncoder>());

            #endregion

            #region Set up audio capturer

            // In capture-test mode no audio devices are looked up, so both audio capturers stay
            // null and the file gets video only.
            outputAudioDevice = configuration.CaptureTest
                ? null
                : AudioDeviceEnumerator.GetAudioDevice(DataFlow.Render, configuration.OutputAudioDeviceId);
            outputAudioCapturer = outputAudioDevice is null
                ? null
                : new OutputAudioCapturer(
                    outputAudioDevice,
                    loggerFactory.CreateLogger<OutputAudioCapturer>());

            inputAudioDevice = configuration.CaptureTest
                ? null
                : AudioDeviceEnumerator.GetAudioDevice(DataFlow.Capture, configuration.InputAudioDeviceId);
            inputAudioCapturer = inputAudioDevice is null
                ? null
                : new InputAudioCapturer(
                    inputAudioDevice,
                    loggerFactory.CreateLogger<InputAudioCapturer>());

            // The output (render) capturer's format is preferred, and the input capturer's format
            // is used only when there is no output capturer. If both are null, no audio encoder or
            // filter is created and the writer receives a null audio encoder.
            AudioFormat? outputAudioFormat = outputAudioCapturer?.AudioFormat ?? inputAudioCapturer?.AudioFormat;
            if (outputAudioFormat != null)
            {
                #endregion

                #region Set up audio encoder

                // Picks the supported encoder rate nearest to the capture rate, taking the first
                // one on a tie. For example, with supported rates 44100 and 48000 and a capture
                // rate of 47000, the differences are 2900 and 1000, so 48000 is chosen.
                var sampleRate = AudioEncoder.SupportedSampleRates
                    .Minima(sampleRate => Math.Abs(outputAudioFormat.SampleRate - sampleRate))
                    .First();

                var audioChannels = 2; // specified to be AAC encoder-compatible
                var audioFormat = SampleFormat.AacEncoder;
                var fileAudioFormat = new AudioFormat(sampleRate, audioChannels, audioFormat);
                logger.LogInformation("File audio format: {audioFormat}", fileAudioFormat);

                audioEncoder = new AudioEncoder(
                    fileAudioFormat,
                    loggerFactory.CreateLogger<AudioEncoder>());

                // The filter receives both source formats (either may be null), the file format,
                // and the encoder's frame size, so its output matches what the encoder consumes.
                audioFilter = new AudioFilter(
                    inputAudioCapturer?.AudioFormat,
                    outputAudioCapturer?.AudioFormat,
                    fileAudioFormat,
                    audioEncoder.InputFrameSize,
                    loggerFactory.CreateLogger<AudioFilter>());

                #endregion
            }

            #region Set up output file writer

            videoFileWriter = new VideoFileWriter(
                configuration.OutputFile,
                videoEncoder,
                audioEncoder,
                loggerFactory.CreateLogger<VideoFileWriter>());

            #endregion

            #region Set up and perform video capture pipeline

            // Collects every block's task so the finally can wait for all of them before the outer
            // finally disposes the resources they use.
            List<Task> tasks = [];

            using CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
            // Cancelling the linked source, whether from stoppingToken, the duration limit or the
            // explicit cancels below, disposes the capturers so their frame sources end and
            // downstream blocks can complete.
            using (cts.Token.Register(() =>
            {
                videoCapturer?.Dispose();
                outputAudioCapturer?.Dispose();
                inputAudioCapturer?.Dispose();
            }))
            {
                try
                {
                    // Capacity 1 keeps at most one filtered frame waiting for the encoder.
                    var videoCapturerBlock = TransformManyBlock.Create(
                        videoCapturer.Frames,
                        (VideoFrame inputFrame) =>
                        {
                            var timestamp = inputFrame.Timestamp.ToTimeSpan();
                            // If frames jump ahead, for example a frame at 3.5 s when the next
                            // event is due at 1 s, an event is sent and the due time moves only to
                            // 2 s. The following frames therefore keep sending events until the
                            // due time passes the frame time.
                            if (timestamp >= nextRecordingProgressEventTimestamp)
                            {
                                eventProducer.Events.TryWrite(new RecordingProgressEvent(timestamp, configuration.MaxRecordDuration));
                                nextRecordingProgressEventTimestamp += TimeSpan.FromSeconds(1);
                            }
                            // Reaching the limit cancels the run, which disposes the capturers
                            // through the registration above.
                            if (timestamp >= configuration.MaxRecordDuration)
                            {
                                cts.Cancel();
                            }

                            // The filter may return zero or more frames; the input frame is
                            // disposed once the filter has used it.
                            var videoFrames = videoFilter!.ProcessFrame(inputFrame);

                            inputFrame.Dispose();
                            return videoFrames;
                        },
                        ex =>
                        {
                            // dispose all sources so the downstream blocks can also stop
                            outputAudioCapturer?.Dispose();
                            inputAudioCapturer?.Dispose();
                            // Returning null adds no final frames to the video stream.
                            return null;
                        },
                        options => options.Capacity = 1);
                    tasks.Add(videoCapturerBlock.RunAsync());

                    var videoEncoderBlock = TransformManyBlock.Create(
                        videoCapturerBlock.Reader,
                        (VideoFrame videoFrame) =>
                        {
                            // The encoder block owns each filtered frame and disposes it after
                            // encoding.
                            var codedFrames = videoEncoder!.EncodeFrame(videoFrame);

                            videoFrame.Dispose();
                            return codedFrames;
                        },
                        (Exception ex) =>
                        {
                            // When the upstream ends with an exception, encoding a null frame
                            // supplies the last items this block emits.
                            return videoEncoder!.EncodeFrame(null);
                        });
                    tasks.Add(videoEncoderBlock.RunAsync());

                    // Tag 0 marks video frames; the tag is passed to the file writer along with
                    // each frame.
                    var embeddedVideoFramesBlock = TransformBlock.Create(
                        videoEncoderBlock.Reader,
                        frame => TaggedItem.Create(frame, 0));
                    tasks.Add(embeddedVideoFramesBlock.RunAsync());

                    TransformBlock<CodedFrame, TaggedItem<CodedFrame, int>>? embeddedAudioFramesBlock = null;
                    if (outputAudioFormat != null)
                    {
                        // Holds one tagged reader per active audio source, so there are one or two
                        // inputs to the join below.
                        var audioCapturers = new List<ChannelReader<TaggedItem<AudioFrame, AudioSourceType>>>();

                        if (outputAudioCapturer is not null)
                        {
                            var outputAudioFramesBlock = TransformBlock.Create(
                                outputAudioCapturer!.Frames,
                                (AudioFrame frame) => TaggedItem.Create(frame, AudioSourceType.Output),
                                (Exception ex) => new[] { TaggedItem.Create<AudioFrame, AudioSourceType>(null, AudioSourceType.Output) });
                            tasks.Add(outputAudioFramesBlock.RunAsync());

                            audioCapturers.Add(outputAudioFramesBlock.Reader);
                        }

                        if (inputAudioCapturer is not null)
                        {
                            var inputAudioFramesBlock = TransformBlock.Create(
                                inputAudioCapturer!.Frames,
                                (AudioFrame frame) => TaggedItem.Create(frame, AudioSourceType.Input),
                                (Exception ex) => new[] { TaggedItem.Create<AudioFrame, AudioSourceType>(null, AudioSourceType.Input) });
                            tasks.Add(inputAudioFramesBlock.RunAsync());

                            audioCapturers.Add(inputAudioFramesBlock.Reader);
                        }

                        // Merges the audio sources by timestamp. The null frames emitted on
                        // failure are keyed with the default timestamp.
                        var orderedAudioCapturersBlock = OrderedJoinBlock.Create(
                            audioCapturers.ToArray(),
                            x => x.Item?.Timestamp ?? default);
                        tasks.Add(orderedAudioCapturersBlock.RunAsync());

                        var audioResamplerBlock = TransformManyBlock.Create(
                            orderedAudioCapturersBlock.Reader,
                            (TaggedItem<AudioFrame, AudioSourceType> taggedFrame) =>
                            {
                                // The tag tells the filter which source the frame came from. A
                                // null frame is passed through as well, and the null-conditional
                                // Dispose skips it.
                                var audioFrames = audioFilter!.ProcessFrame(taggedFrame.Item, taggedFrame.Tag);

                                taggedFrame.Item?.Dispose();
                                return audioFrames;
                            });
                        tasks.Add(audioResamplerBlock.RunAsync());

                        // Encoded audio follows the same pattern as video: each frame is disposed
                        // after encoding, and a null frame is encoded when the upstream ends with
                        // an exception.
                        var audioEncoderBlock = TransformManyBlock.Create(
                            audioResamplerBlock.Reader,
                            (AudioFrame audioFrame) =>
                            {
                                var codedFrames = audioEncoder!.EncodeFrame(audioFrame);

                                audioFrame.Dispose();
                                return codedFrames;
                            },
                            _ => audioEncoder!.EncodeFrame(null));
                        tasks.Add(audioEncoderBlock.RunAsync());

                        // Tag 1 marks audio frames.
                        embeddedAudioFramesBlock = TransformBlock.Create(
                            audioEncoderBlock.Reader,
                            frame => TaggedItem.Create(frame, 1));
                        tasks.Add(embeddedAudioFramesBlock.RunAsync());
                    }

                    // With no audio, the join has only the video input; otherwise it merges video
                    // and audio by timestamp so the writer receives them interleaved.
                    var joinAVFramesBlock = outputAudioFormat is null
                        ? OrderedJoinBlock.Create(
                            new[] { embeddedVideoFramesBlock.Reader },
                            x => x.Item.Timestamp)
                        : OrderedJoinBlock.Create(
                            new[] { embeddedVideoFramesBlock.Reader, embeddedAudioFramesBlock!.Reader },
                            x => x.Item.Timestamp);
                    tasks.Add(joinAVFramesBlock.RunAsync());

                    // The single consumer that writes each frame under its tag and then disposes
                    // it. Its task marks the normal end of the recording.
                    var videoFileWriterBlock = ConsumeBlock.Create(
                        joinAVFramesBlock.Reader,
                        (TaggedItem<CodedFrame, int> taggedFrame) =>
                        {
                            videoFileWriter!.WriteFrame(taggedFrame.Item, taggedFrame.Tag);
                            taggedFrame.Item.Dispose();
                        });
                    var videoFileWriterBlockTask = videoFileWriterBlock.RunAsync();
                    tasks.Add(videoFileWriterBlockTask);

                    // The audio capturers and the stopwatch start only after every block is wired,
                    // so no frames arrive before a consumer exists.
                    outputAudioCapturer?.Start();
                    inputAudioCapturer?.Start();
                    stopwatch.Start();

                    // Acts only when the request differs from the current state, so repeated pause
                    // or resume requests do nothing. isPaused is touched only by this handler.
                    var pauseCommandHandlerBlock = ConsumeBlock.Create(pauseChannelReader, (bool pauseRequested) =>
                    {
                        if (isPaused != pauseRequested)
                        {
                            isPaused = pauseRequested;
                            if (isPaused)
                            {
                                stopwatch!.Stop();
                                outputAudioCapturer?.Stop();
                                inputAudioCapturer?.Stop();
                            }
                            else
                            {
                                stopwatch!.Start();
                                outputAudioCapturer?.Start();
                                inputAudioCapturer?.Start();
                            }
                        }
                    });
                    // This handler runs until cts is cancelled, so its task completes when the
                    // recording stops.
                    var pauseCommandHandlerBlockTask = pauseCommandHandlerBlock.RunAsync(cts.Token);
                    tasks.Add(pauseCommandHandlerBlockTask);

                    // Waits until either the writer has drained every stream or the pause handler
                    // ends.
                    await Task.WhenAny(videoFileWriterBlockTask, pauseCommandHandlerBlockTask);

                    // Cancelling here stops whichever side is still running, disposing the
                    // capturers so the writer can drain.
                    cts.Cancel();

                    // Any exception from the writer or the pause handler is rethrown from here.
                    await Task.WhenAll(videoFileWriterBlockTask, pauseCommandHandlerBlockTask);
                }
                finally
                {
                    // Repeated here so the capturers are also released when setup above throws.
                    cts.Cancel();

                    // Task.WhenAny only completes and never throws, so this waits for every block
                    // to finish without replacing an exception already leaving the try.
                    await Task.WhenAny(Task.WhenAll(tasks));
                }
            }

            #endregion
        }
        finally
        {
            // Disposes everything created in this run; stages that were never created are null and
            // skipped.
            videoCapturer?.Dispose();
            mousePipeline?.Dispose();
            mousePointer?.Dispose();
            videoFilter?.Dispose();
            videoEncoder?.Dispose();
            outputAudioDevice?.Dispose();
            outputAudioCapturer?.Dispose();
            inputAudioDevice?.Dispose();
            inputAudioCapturer?.Dispose();
            audioFilter?.Dispose();
            audioEncoder?.Dispose();
            videoFileWriter?.Dispose();
        }
    }
}
