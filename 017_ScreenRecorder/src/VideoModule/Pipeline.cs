/*
 * Records a screen area, optionally with system and microphone audio, into an output file, wiring
 * capture, filter, encoder, ordered-join and file-writer stages together through channel blocks.
 * Video goes through DDA or WGC capture, is converted to the output resolution in YUV420P, is
 * encoded and is tagged 0. When audio is enabled, the two capturers' frames are tagged by source,
 * merged in timestamp order, filtered, encoded and tagged 1. Both coded streams are then joined by
 * timestamp and written. A shared StoppableStopwatch is handed to the capturers and mouse
 * components and is stopped and started by pause commands. One linked cancellation source ends the
 * run on host stop, on reaching MaxRecordDuration, or when the writer stage finishes.
 */
using AudioCapture;
using AudioDevices;
using AudioVideoCore;
using Common;
using Common.ChannelPipeline;
using FFmpeg;
using Microsoft.Extensions.Logging;
using MousePointer;
using ScreenCaptureDda;
using ScreenCaptureWgc;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using VideoModule.Commands;
using VideoModule.OutgoingMessages.Events;
using VideoModuleContract;
namespace VideoModule
{
    /// <summary>
    /// Owns one recording run; callers feed pause and audio-device commands through the two public
    /// channel writers while RunAsync is executing.
    /// </summary>
    internal class Pipeline
    {
        private readonly ILogger logger;
        private readonly PipelineConfiguration configuration;
        private readonly IEventProducer eventProducer;
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Read only by the pause handler block created in RunAsync.
        /// </summary>
        private readonly ChannelReader<bool> pauseChannelReader;
        /// <summary>
        /// Read only by the audio-device block in RunAsync; each command retargets one of the two
        /// audio capturers.
        /// </summary>
        private readonly ChannelReader<SetAudioDeviceCommand> audioDeviceChannelReader;
        /// <summary>
        /// Stream time at which the next RecordingProgressEvent is due; it starts at zero, so the
        /// first video frame always emits one, and it is kept on the instance rather than reset
        /// inside RunAsync.
        /// </summary>
        private TimeSpan nextRecordingProgressEventTimestamp = TimeSpan.Zero;
        public Pipeline(PipelineConfiguration configuration, IEventProducer eventProducer, ILoggerFactory loggerFactory)
        {
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.eventProducer = eventProducer ?? throw new ArgumentNullException(nameof(eventProducer));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));

            logger = loggerFactory.CreateLogger<Pipeline>();

            // Capacity 1 with DropOldest keeps only the latest pause state, and writes never wait:
            // if true and then false are posted before the handler reads, only false is seen.
            var pauseChannel = Channel.CreateBounded<bool>(new BoundedChannelOptions(capacity: 1) { SingleReader = true, FullMode = BoundedChannelFullMode.DropOldest });
            pauseChannelReader = pauseChannel.Reader;
            PauseChannelWriter = pauseChannel.Writer;

            // Unbounded, so every device command is kept in arrival order; SingleWriter means only
            // one writer may post at a time.
            var audioDeviceChannel = Channel.CreateUnbounded<SetAudioDeviceCommand>(new UnboundedChannelOptions { SingleReader = true, SingleWriter = true });
            audioDeviceChannelReader = audioDeviceChannel.Reader;
            AudioDeviceChannelWriter = audioDeviceChannel.Writer;
        }

        public ChannelWriter<bool> PauseChannelWriter { get; }

        public ChannelWriter<SetAudioDeviceCommand> AudioDeviceChannelWriter { get; }

        /// <summary>
        /// Builds all components, runs every stage concurrently and returns once the file writer or
        /// the pause handler has finished and the other stages have been waited on; every component
        /// that was created is disposed on exit.
        /// </summary>
        public async Task RunAsync(CancellationToken stoppingToken)
        {
            // Touched only inside the pause handler; it starts false because the stopwatch is
            // started just before that handler runs.
            bool isPaused = false;

            logger.LogInformation("Monitor: {deviceName}", configuration.MonitorName);
            logger.LogInformation("Monitor resolution: {width}x{height}", configuration.MonitorResolution.Width, configuration.MonitorResolution.Height);
            logger.LogInformation("Input video resolution: {width}x{height}", configuration.RecordingArea.Width, configuration.RecordingArea.Height);
            logger.LogInformation("Output video resolution: {width}x{height}", configuration.OutputVideoResolution.Width, configuration.OutputVideoResolution.Height);

            // Declared outside the try so the outer finally can dispose whatever was built, even
            // when construction throws partway through.
            ScreenCaptureDda.MousePointer? mousePointer = null;
            MousePipeline? mousePipeline = null;
            IVideoCapturer? videoCapturer = null;
            VideoFilter? videoFilter = null;
            VideoEncoder? videoEncoder = null;
            AudioCapturer? outputAudioCapturer = null;
            AudioCapturer? inputAudioCapturer = null;
            SpeechDetector? inputSpeechDetector = null;
            AudioFilter? audioFilter = null;
            AudioEncoder? audioEncoder = null;
            VideoFileWriter? videoFileWriter = null;

            try
            {
                // One clock shared by the capturers and the mouse components; it is not started
                // until the whole pipeline is wired.
                var stopwatch = new StoppableStopwatch();

                if (configuration.ScreenCaptureApi == ScreenCaptureApi.DDA)
                {
                    // The DDA pointer object exists only if at least one of the three mouse
                    // options is on; otherwise the capturer gets null.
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
                else if (configuration.ScreenCaptureApi == ScreenCaptureApi.WGC)
                {
                    // With WGC, any highlighting turns off the capturer's own cursor, and the
                    // cursor is drawn by the mouse pipeline stages instead, in this order: pointer
                    // highlight, click highlight, renderer.
                    bool showMousePointerForWgc = configuration.ShowMousePointer;
                    if (configuration.HighlightMousePointer || configuration.HighlightMouseClicks)
                    {
                        showMousePointerForWgc = false;

                        mousePipeline = new MousePipeline();

                        if (configuration.HighlightMousePointer)
                        {
                            mousePipeline.AddStage(new MousePointerHighlighter());
                        }

                        if (configuration.HighlightMouseClicks)
                        {
                            mousePipeline.AddStage(new MouseClickHighlighter(
                                stopwatch,
                                loggerFactory));
                        }

                        // The renderer stage is added only when the pointer is wanted and mouse
                        // hiding is supported. For example, Show and HighlightClicks on with
                        // hiding unsupported gives a pipeline with only the click highlighter and
                        // a capturer cursor flag of false.
                        if (configuration.ShowMousePointer && WgcSupportChecker.IsMouseHidingSupported())
                        {
                            mousePipeline.AddStage(new MousePointerRenderer(loggerFactory.CreateLogger<MousePointerRenderer>()));
                        }
                    }

                    videoCapturer = new VideoCapturerWgc(
                        configuration.MonitorName,
                        configuration.RecordingArea,
                        configuration.VideoFrameRate,
                        showMousePointerForWgc,
                        mousePipeline,
                        stopwatch,
                        loggerFactory);
                }
                else
                {
                    // Reached for any API value other than DDA or WGC, before any component
                    // needing disposal has been created.
                    throw new InvalidOperationException($"Unsupported capture API for video: {configuration.ScreenCaptureApi}.");
                }

                // Converts from whatever format the chosen capturer produces to the output
                // resolution in YUV420P; the encoder below is built for exactly this format, so
                // the two must stay in step.
                videoFilter = new VideoFilter(
                    videoCapturer.ImageFormat,
                    new ImageFormat(configuration.OutputVideoResolution, PixelFormat.YUV420P),
                    configuration.VideoScaleAlgorithm,
                    loggerFactory.CreateLogger<VideoFilter>());

                videoEncoder = new VideoEncoder(
                    new ImageFormat(configuration.OutputVideoResolution, PixelFormat.YUV420P),
                    configuration.VideoFrameRate,
                    loggerFactory.CreateLogger<VideoEncoder>());

                // Stays null in capture-test mode; that null later decides whether the audio
                // branch exists, and the writer then receives a null audio encoder.
                AudioFormat? audioFormat = null;
                if (!configuration.CaptureTest)
                {
                    // The speech detector watches only the microphone, receiving frames through
                    // the composite observer alongside that source's level reporter.
                    inputSpeechDetector = new SpeechDetector(AudioDataFlow.Capture, eventProducer, loggerFactory.CreateLogger<SpeechDetector>());

                    outputAudioCapturer = new AudioCapturer(
                        AudioDataFlow.Render,
                        stopwatch,
                        new AudioLevelReporter(AudioDataFlow.Render, eventProducer),
                        loggerFactory);

                    inputAudioCapturer = new AudioCapturer(
                        AudioDataFlow.Capture,
                        stopwatch,
                        new CompositeAudioFrameObserver(
                            new IAudioFrameObserver[]
                            {
                                new AudioLevelReporter(AudioDataFlow.Capture, eventProducer),
                                inputSpeechDetector
                            },
                            loggerFactory.CreateLogger<CompositeAudioFrameObserver>()),
                        loggerFactory);

                    // Both capturers report device failures through one handler, which forwards
                    // them as events.
                    outputAudioCapturer.DeviceFailed += AudioCapturer_DeviceFailed;
                    inputAudioCapturer.DeviceFailed += AudioCapturer_DeviceFailed;

                    // Devices are set before the filter is built, because AudioFilter reads each
                    // capturer's AudioFormat.
                    await outputAudioCapturer.SetDevice(configuration.OutputAudioDeviceId, configuration.IsOutputAudioDeviceMuted);
                    await inputAudioCapturer.SetDevice(configuration.InputAudioDeviceId, configuration.IsInputAudioDeviceMuted);

                    // Fixed file format of 48 kHz, two channels, planar float. The filter is given
                    // the encoder's InputFrameSize so that its output frames match what the
                    // encoder accepts.
                    audioFormat = new AudioFormat(48000, 2, SampleFormat.FloatP);
                    logger.LogInformation("File audio format: {audioFormat}", audioFormat);

                    audioEncoder = new AudioEncoder(audioFormat, loggerFactory.CreateLogger<AudioEncoder>());
                    audioFilter = new AudioFilter(inputAudioCapturer.AudioFormat, outputAudioCapturer.AudioFormat, audioFormat, audioEncoder.InputFrameSize, loggerFactory.CreateLogger<AudioFilter>());
                }

                videoFileWriter = new VideoFileWriter(
                    configuration.OutputFile,
                    videoEncoder,
                    audioEncoder,
                    loggerFactory.CreateLogger<VideoFileWriter>());

                // Collects every stage's task so the inner finally can wait for all of them.
                List<Task> tasks = new List<Task>();
                // Cancelled by the host token, by reaching the maximum duration, or by the
                // shutdown steps below.
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken);
                // The capture blocks are started without a token, so disposing the capturers in
                // this callback is the cancellation's only direct effect on capture.
                using var registration = cts.Token.Register(() =>
                {
                    videoCapturer?.Dispose();
                    outputAudioCapturer?.Dispose();
                    inputAudioCapturer?.Dispose();
                });

                try
                {
                    var videoCaptureBlock = TransformManyBlock.Create(
                        videoCapturer.Frames,
                        (inputFrame) =>
                        {
                            var timestamp = inputFrame.Timestamp.ToTimeSpan();
                            // Emits at most one progress event per frame and advances the target
                            // by one second: frames at 0.0 s and 1.0 s each emit one, and the next
                            // target becomes 2 s. TryWrite's result is ignored, so an event that
                            // cannot be written is dropped.
                            if (timestamp >= nextRecordingProgressEventTimestamp)
                            {
                                eventProducer.Events.TryWrite(new RecordingProgressEvent(timestamp, configuration.MaxRecordDuration));
                                nextRecordingProgressEventTimestamp += TimeSpan.FromSeconds(1);
                            }

                            // Reaching the limit cancels the run, but this frame is still filtered
                            // and passed on.
                            if (timestamp >= configuration.MaxRecordDuration)
                            {
                                cts.Cancel();
                            }

                            // The raw frame is released once the filter has produced its output.
                            var output = videoFilter.ProcessFrame(inputFrame);
                            inputFrame.Dispose();
                            return output;
                        },
                        (ex) =>
                        {
                            outputAudioCapturer?.Dispose();
                            inputAudioCapturer?.Dispose();
                            return null!;
                        },
                        options => options.Capacity = 1);
                    tasks.Add(videoCaptureBlock.RunAsync());

                    var videoEncodingBlock = TransformManyBlock.Create(
                        videoCaptureBlock.Reader,
                        (videoFrame) =>
                        {
                            var output = videoEncoder.EncodeFrame(videoFrame);
                            videoFrame.Dispose();
                            return output;
                        },
                        (ex) => videoEncoder.EncodeFrame(null));
                    tasks.Add(videoEncodingBlock.RunAsync());

                    // Tag 0 marks video for VideoFileWriter.WriteFrame; audio uses tag 1.
                    var taggedVideoEncodingBlock = TransformBlock.Create(
                        videoEncodingBlock.Reader,
                        (frame) => TaggedItem.Create(frame, 0));
                    tasks.Add(taggedVideoEncodingBlock.RunAsync());

                    TransformBlock<CodedFrame, TaggedItem<CodedFrame, int>>? taggedAudioEncodingBlock = null;
                    if (audioFormat is not null)
                    {
                        var audioCaptureBlocks = new List<ChannelReader<TaggedItem<AudioFrame, AudioSourceType>>>();

                        if (outputAudioCapturer is not null)
                        {
                            var audioCaptureBlock = TransformBlock.Create(
                                outputAudioCapturer.Frames,
                                (frame) => TaggedItem.Create(frame, AudioSourceType.System),
                                (ex) => new[] { TaggedItem.Create<AudioFrame, AudioSourceType>(null!, AudioSourceType.System) });
                            tasks.Add(audioCaptureBlock.RunAsync());

                            audioCaptureBlocks.Add(audioCaptureBlock.Reader);
                        }

                        if (inputAudioCapturer is not null)
                        {
                            var audioCaptureBlock = TransformBlock.Create(
                                inputAudioCapturer.Frames,
                                (frame) => TaggedItem.Create(frame, AudioSourceType.Microphone),
                                (ex) => new[] { TaggedItem.Create<AudioFrame, AudioSourceType>(null!, AudioSourceType.Microphone) });
                            tasks.Add(audioCaptureBlock.RunAsync());

                            audioCaptureBlocks.Add(audioCaptureBlock.Reader);
                        }

                        // Merges system and microphone frames in timestamp order; the null-frame
                        // items from the failure path are given a default key.
                        var orderedAudioJoinBlock = OrderedJoinBlock.Create(
                            audioCaptureBlocks,
                            (x) => x.Item?.Timestamp ?? default); // timestamp is not used when x.Item is null
                        tasks.Add(orderedAudioJoinBlock.RunAsync());

                        var audioFilterBlock = TransformManyBlock.Create(
                            orderedAudioJoinBlock.Reader,
                            (taggedFrame) =>
                            {
                                // Item can be null when it comes from a capture failure item,
                                // which is why the dispose below uses a null check.
                                var output = audioFilter.ProcessFrame(taggedFrame.Item!, taggedFrame.Tag);
                                taggedFrame.Item?.Dispose();
                                return output;
                            });
                        tasks.Add(audioFilterBlock.RunAsync());

                        var audioEncodingBlock = TransformManyBlock.Create(
                            audioFilterBlock.Reader,
                            (frame) =>
                            {
                                var output = audioEncoder.EncodeFrame(frame);
                                frame.Dispose();
                                return output;
                            },
                            (ex) => audioEncoder.EncodeFrame(null));
                        tasks.Add(audioEncodingBlock.RunAsync());

                        taggedAudioEncodingBlock = TransformBlock.Create(
                            audioEncodingBlock.Reader,
                            (frame) => TaggedItem.Create(frame, 1));
                        tasks.Add(taggedAudioEncodingBlock.RunAsync());
                    }

                    // The final join orders coded video and audio by timestamp; in capture-test
                    // mode it has only the video input.
                    var orderedJoinBlock = audioFormat is not null ?
                        OrderedJoinBlock.Create(
                            new[] { taggedVideoEncodingBlock.Reader, taggedAudioEncodingBlock!.Reader },
                            (x) => x.Item!.Timestamp) :
                        OrderedJoinBlock.Create(
                            new[] { taggedVideoEncodingBlock.Reader },
                            (x) => x.Item!.Timestamp);
                    tasks.Add(orderedJoinBlock.RunAsync());

                    // Writes each tagged frame in join order and then disposes it.
                    var videoFileWriterBlock = ConsumeBlock.Create(
                        orderedJoinBlock.Reader,
                        (taggedFrame) =>
                        {
                            videoFileWriter.WriteFrame(taggedFrame.Item!, taggedFrame.Tag);
                            taggedFrame.Item!.Dispose();
                        });
                    // Kept separately because the writer finishing is one of the two signals that
                    // end the run.
                    var videoFileWriterBlockTask = videoFileWriterBlock.RunAsync();
                    tasks.Add(videoFileWriterBlockTask);

                    // Started only after every stage is wired, so frames are timed from the moment
                    // the pipeline can consume them.
                    stopwatch.Start();

                    var pauseCommandHandlerBlock = ConsumeBlock.Create(
                        pauseChannelReader,
                        (pauseRequested) =>
                        {
                            // Acts only on a change of state, so repeated commands are ignored:
                            // true, true, false stops the stopwatch once and starts it once.
                            if (isPaused != pauseRequested)
                            {
                                isPaused = pauseRequested;
                                if (isPaused)
                                {
                                    stopwatch.Stop();
                                }
                                else
                                {
                                    stopwatch.Start();
                                }
                            }
                        });
                    // Unlike the capture and encode blocks, the two command blocks take cts.Token
                    // and end when it is cancelled.
                    var pauseCommandHandlerBlockTask = pauseCommandHandlerBlock.RunAsync(cts.Token);
                    tasks.Add(pauseCommandHandlerBlockTask);

                    var audioDeviceBlock = ConsumeBlock.Create(
                        audioDeviceChannelReader,
                        (command) =>
                        {
                            // Render selects the output capturer; any other flow selects the input
                            // capturer. The SetDevice task is not awaited, so the next command is
                            // handled without waiting for it.
                            var audioCapturer = command.DataFlow == AudioDataFlow.Render ? outputAudioCapturer : inputAudioCapturer;
                            audioCapturer?.SetDevice(command.DeviceId, command.IsMuted);
                        });
                    tasks.Add(audioDeviceBlock.RunAsync(cts.Token));

                    // A host stop or the duration limit cancels cts, which ends the pause handler
                    // and releases this wait; the writer finishing releases it too. Both tasks are
                    // then awaited after cancelling the rest.
                    await Task.WhenAny(videoFileWriterBlockTask, pauseCommandHandlerBlockTask);
                    cts.Cancel();
                    await Task.WhenAll(new[] { videoFileWriterBlockTask, pauseCommandHandlerBlockTask });
                }
                finally
                {
                    // Cancels again here because this path also runs after exceptions. Awaiting
                    // WhenAny of WhenAll waits for every stage to finish without rethrowing their
                    // faults.
                    cts.Cancel();
                    await Task.WhenAny(Task.WhenAll(tasks));
                }
            }
            finally
            {
                // Capturers may already have been disposed by the cancellation callback or by the
                // video error handler, so they can receive a second Dispose call here.
                videoCapturer?.Dispose();
                mousePipeline?.Dispose();
                mousePointer?.Dispose();
                videoFilter?.Dispose();
                videoEncoder?.Dispose();
                outputAudioCapturer?.Dispose();
                inputAudioCapturer?.Dispose();
                inputSpeechDetector?.Dispose();
                audioFilter?.Dispose();
                audioEncoder?.Dispose();
                videoFileWriter?.Dispose();
            }
        }

        /// <summary>
        /// Runs for both audio capturers; TryWrite's result is ignored, so a failure event that
        /// cannot be written is dropped.
        /// </summary>
        private void AudioCapturer_DeviceFailed(object? sender, AudioDeviceFailedEventArgs e)
        {
            eventProducer.Events.TryWrite(new AudioDeviceFailedEvent(e.DataFlow, e.DeviceId, e.Exception));
        }
    }
}
