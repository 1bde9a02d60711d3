/*
 * Runs a single-consumer command loop that reads video-module commands from a channel, sends each
 * to a handler and writes a response or an error back to the same channel. Recording is done by a
 * Pipeline running on a background task. That task's continuation, not the start handler, sends
 * the StartResponse, resets the state to Stopped and deletes the output file after a cancel. An
 * audio-level session can exist only while no pipeline runs, and a persistent screen capturer
 * answers repeated frame requests into shared memory. Every handler and the continuation take one
 * lock, because the continuation runs outside the loop and touches the same fields.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Logging;
using AudioVideoCore;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;
using VideoModuleContract;
using ScreenCaptureDda;
using ScreenCaptureGdi;
using ScreenCaptureWgc;
using VideoModule.OutgoingMessages.Responses;

namespace VideoModule
{
    /// <summary>
    /// Owns the recording pipeline, the audio-level session and the frame capturer for one command
    /// channel. RunAsync handles commands one at a time, while PipelineStoppedAsync can fire at any
    /// moment from the pipeline task.
    /// </summary>
    internal class CommandExecutor
    {
        private readonly ILogger logger;
        private readonly ICommandConsumer messageChannel;
        private readonly ILoggerFactory loggerFactory;

        private Pipeline? pipeline;
        /// <summary>
        /// Read by EnsureValidPipelineState. It is set only by start (Running), by toggle-pause
        /// (Running or Paused) and by PipelineStoppedAsync (Stopped), each time under lockObject.
        /// </summary>
        private PipelineState pipelineState;
        private PipelineConfiguration? pipelineConfiguration;
        /// <summary>
        /// Holds the continuation task, not the pipeline's own task, so awaiting it waits until
        /// PipelineStoppedAsync has run. Nothing shown clears it.
        /// </summary>
        private Task? pipelineTask;
        /// <summary>
        /// Set by cancel and reset by each start; it decides whether PipelineStoppedAsync deletes
        /// the output file and what a non-faulted StartResponse reports.
        /// </summary>
        private bool isPipelineCanceled;
        private CancellationTokenSource? pipelineCts;

        private IScreenCapturer? screenCapturer;
        /// <summary>
        /// Kept for as long as the capturer exists, so each get-frame request can size its
        /// shared-memory image from the original capture area.
        /// </summary>
        private CaptureStartCommand? captureStartCommand;
        private AudioLevelSession? audioLevelSession;

        /// <summary>
        /// Guards every field above, because handlers run on the loop and PipelineStoppedAsync runs
        /// from the pipeline task's continuation.
        /// </summary>
        private readonly object lockObject = new();

        /// <summary>
        /// Both dependencies are required. The factory is kept because the pipeline, the capturers
        /// and the audio session each get a logger from it.
        /// </summary>
        public CommandExecutor(ICommandConsumer messageChannel, ILoggerFactory loggerFactory)
        {
            this.messageChannel = messageChannel ?? throw new ArgumentNullException(nameof(messageChannel));
            this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
            logger = loggerFactory.CreateLogger<CommandExecutor>();
        }

        public async Task RunAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                // If the token is canceled while waiting, this read throws
                // OperationCanceledException. The read sits outside the try, so that exception
                // leaves RunAsync directly.
                Command command = await messageChannel.Commands.ReadAsync(cancellationToken);

                // CanLogCommand keeps get-frame requests out of the information log; every other
                // command kind is logged.
                if (CanLogCommand(command.Kind))
                {
                    logger.LogInformation("Processing command \"{command}\"", command.Kind);
                }

                try
                {
                    switch (command.Kind)
                    {
                        case VideoModuleCommand.start:
                            await ProcessStartCommandAsync((StartCommand)command);
                            break;

                        case VideoModuleCommand.stop:
                            await ProcessStopCommandAsync();
                            break;

                        case VideoModuleCommand.cancel:
                            await ProcessCancelCommandAsync();
                            break;

                        case VideoModuleCommand.togglePause:
                            await ProcessTogglePauseCommandAsync();
                            break;

                        case VideoModuleCommand.setAudioDevice:
                            await ProcessSetAudioDeviceCommandAsync((SetAudioDeviceCommand)command);
                            break;

                        case VideoModuleCommand.audioLevelStart:
                            await ProcessAudioLevelStartCommandAsync((AudioLevelStartCommand)command);
                            break;

                        case VideoModuleCommand.audioLevelStop:
                            await ProcessAudioLevelStopCommandAsync();
                            break;

                        case VideoModuleCommand.screenshot:
                            await ProcessScreenshotCommandAsync((ScreenshotCommand)command);
                            break;

                        case VideoModuleCommand.captureStart:
                            await ProcessCaptureStartCommandAsync((CaptureStartCommand)command);
                            break;

                        case VideoModuleCommand.captureStop:
                            await ProcessCaptureStopCommandAsync();
                            break;

                        case VideoModuleCommand.captureGetFrame:
                            await ProcessCaptureGetFrameCommandAsync((CaptureGetFrameCommand)command);
                            break;

                        case VideoModuleCommand.terminate:
                            await ProcessTerminateCommandAsync();
                            break;

                        default:
                            throw new NotImplementedException("Not implemented command.");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation goes to the caller and ends the loop instead of being turned
                    // into an error response.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as an invalid state, a screenshot timeout or an
                    // unsupported capture API, is logged and answered with an error Response for
                    // the same command kind. The loop then keeps reading.
                    logger.LogError(ex, "Error processing command \"{command}\"", command.Kind);

                    await messageChannel.Responses.WriteAsync(new Response(command.Kind, ex));
                }
            }
        }

        /// <summary>
        /// Requires Stopped, so a second start while recording or paused throws. No response is
        /// written here; the StartResponse comes from PipelineStoppedAsync once the pipeline ends,
        /// fails or is stopped.
        /// </summary>
        private ValueTask ProcessStartCommandAsync(StartCommand command)
        {
            lock (lockObject)
            {
                EnsureValidPipelineState(PipelineState.Stopped);

                // An open audio-level session is closed first, because a session may exist only
                // while no pipeline runs.
                audioLevelSession?.Dispose();
                audioLevelSession = null;

                try
                {
                    pipelineConfiguration = new(command);
                    pipeline = new Pipeline(pipelineConfiguration, messageChannel, loggerFactory);

                    isPipelineCanceled = false;
                    pipelineCts = new CancellationTokenSource();

                    // The continuation also needs lockObject. Even if the pipeline ends at once,
                    // the continuation waits until this handler has set Running and released the
                    // lock, so its Stopped is not overwritten.
                    pipelineTask = Task.Run(() => pipeline.RunAsync(pipelineCts.Token))
                                       .ContinueWith(task => PipelineStoppedAsync(task));
                }
                catch
                {
                    // If setup throws, the partly built pipeline and token source are released and
                    // the state stays Stopped, so a later start is still allowed.
                    CleanupPipeline();
                    throw;
                }

                pipelineState = PipelineState.Running;

                return default;
            }
        }

        /// <summary>
        /// Cancels the pipeline token under the lock, then waits outside it. The continuation needs
        /// the lock to finish, and C# does not allow await inside a lock block.
        /// </summary>
        private async ValueTask ProcessStopCommandAsync()
        {
            lock (lockObject)
            {
                EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

                pipelineCts!.Cancel();
            }

            // WhenAny completes once the continuation has run and does not rethrow a faulted
            // pipeline. The pipeline's outcome goes to the caller separately through
            // StartResponse.
            await Task.WhenAny(pipelineTask!);

            // This response send not meaning that stopping was succeeded
            // ReSharper disable once MethodHasAsyncOverloadWithCancellation
            await messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.stop));
        }

        /// <summary>
        /// Works the same as stop, but first marks the run as canceled. PipelineStoppedAsync then
        /// deletes the output file and, unless the pipeline faulted, reports canceled in its
        /// StartResponse.
        /// </summary>
        private async ValueTask ProcessCancelCommandAsync()
        {
            lock (lockObject)
            {
                EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

                isPipelineCanceled = true;
                pipelineCts!.Cancel();
            }

            await Task.WhenAny(pipelineTask!);

            // This response send not meaning that stopping was succeeded
            // ReSharper disable once MethodHasAsyncOverloadWithCancellation
            await messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.cancel));
        }

        private ValueTask ProcessTogglePauseCommandAsync()
        {
            lock (lockObject)
            {
                EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

                // true means pause. From Running, it writes true, becomes Paused and answers true.
                // From Paused, it writes false, becomes Running and answers false.
                bool value = pipelineState == PipelineState.Running;
                pipeline!.PauseChannelWriter.TryWrite(value);

                // The state and the response flip whatever TryWrite returned.
                pipelineState = value ? PipelineState.Paused : PipelineState.Running;

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new TogglePauseResponse(value));
            }
        }

        private ValueTask ProcessSetAudioDeviceCommandAsync(SetAudioDeviceCommand command)
        {
            lock (lockObject)
            {
                // With an audio-level session open, the device change goes to the session and the
                // pipeline state is not checked. Otherwise it is forwarded to a running or paused
                // pipeline, and any other state throws.
                if (audioLevelSession is not null)
                {
                    audioLevelSession.SetDevice(command.DataFlow, command.DeviceId, command.IsMuted);
                }
                else
                {
                    EnsureValidPipelineState(PipelineState.Running, PipelineState.Paused);

                    pipeline!.AudioDeviceChannelWriter.TryWrite(command);
                }

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.setAudioDevice));
            }
        }

        private ValueTask ProcessAudioLevelStartCommandAsync(AudioLevelStartCommand command)
        {
            lock (lockObject)
            {
                // Allowed only while no pipeline runs, and only one session at a time. The session
                // receives messageChannel and the factory directly.
                EnsureValidPipelineState(PipelineState.Stopped);

                if (audioLevelSession is not null)
                {
                    throw new InvalidOperationException("Audio level session already started");
                }

                audioLevelSession = new AudioLevelSession(command.InputDeviceId, command.IsInputMuted,
                    command.OutputDeviceId, command.IsOutputMuted, messageChannel, loggerFactory);

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.audioLevelStart));
            }
        }

        /// <summary>
        /// Stopping when no session exists is not an error; the acknowledgement is sent either way.
        /// </summary>
        private ValueTask ProcessAudioLevelStopCommandAsync()
        {
            lock (lockObject)
            {
                audioLevelSession?.Dispose();
                audioLevelSession = null;

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.audioLevelStop));
            }
        }

        /// <summary>
        /// Takes a one-off screenshot with a capturer built for this request. The frame is written
        /// into the named shared-memory buffer, sized from the capture area in BGRA. Success sends
        /// ScreenshotResponse(null); any failure becomes RunAsync's error response.
        /// </summary>
        private ValueTask ProcessScreenshotCommandAsync(ScreenshotCommand command)
        {
            lock (lockObject)
            {
                // The time is taken before the buffer is created, so the logged duration covers
                // buffer setup, capture and release.
                var timestamp = Stopwatch.GetTimestamp();

                var image = new SharedMemoryRawImage(new ImageFormat(command.CaptureArea.Size, PixelFormat.BGRA),
                    command.SharedMemoryName);
                try
                {
                    switch (command.ScreenCaptureApi)
                    {
                        case ScreenCaptureApi.GDI:
                            var gdiCapturer = new ScreenCapturerGdi(command.CaptureArea, command.ShowMousePointer, loggerFactory);
                            gdiCapturer.TakeScreenshot(image);
                            break;

                        case ScreenCaptureApi.DDA:
                            // For DDA, a separate MousePointer object is built only when the
                            // pointer is requested. Both using blocks dispose it and the capturer
                            // after the single frame.
                            using (var mousePointer = command.ShowMousePointer
                                       ? new ScreenCaptureDda.MousePointer(command.MonitorName, true, false, false, command.CaptureArea.Location,
                                           null, loggerFactory)
                                       : null)
                            using (var ddaCapturer = new ScreenCapturerDda(command.MonitorName, command.CaptureArea, mousePointer,
                                       loggerFactory.CreateLogger<ScreenCapturerDda>()))
                            {
                                // A frame not ready within 500 ms becomes a TimeoutException, so
                                // the caller gets an error response instead of ScreenshotResponse.
                                bool result = ddaCapturer.GetFrame(image, TimeSpan.FromMilliseconds(500.0));
                                if (result == false)
                                {
                                    throw new TimeoutException();
                                }
                            }

                            break;

                        case ScreenCaptureApi.WGC:
                            using (var wgcCapturer = new ScreenCapturerWgc(command.MonitorName, command.CaptureArea, command.ShowMousePointer, loggerFactory.CreateLogger<ScreenCapturerWgc>()))
                            {
                                bool result = wgcCapturer.GetFrame(image, TimeSpan.FromMilliseconds(500.0));
                                if (result == false)
                                {
                                    throw new TimeoutException();
                                }
                            }

                            break;

                        default:
                            throw new InvalidOperationException($"Unsupported capture API for screenshots: {command.ScreenCaptureApi}.");
                    }
                }
                finally
                {
                    // The shared-memory image is released whether or not the capture succeeded.
                    image?.Dispose();
                }

                logger.LogInformation("Screenshot successfully taken through {api} [time={time}ms]", command.ScreenCaptureApi,
                    timestamp.GetDurationInWholeMillisecondsSince());

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new ScreenshotResponse(null));
            }
        }

        /// <summary>
        /// Creates the single persistent capturer used by later get-frame requests. Only DDA and
        /// WGC are accepted, both without a mouse pointer. A second start before stop throws.
        /// </summary>
        private ValueTask ProcessCaptureStartCommandAsync(CaptureStartCommand command)
        {
            lock (lockObject)
            {
                if (screenCapturer is not null)
                {
                    throw new InvalidOperationException("Screen capture already started");
                }

                switch (command.ScreenCaptureApi)
                {
                    case ScreenCaptureApi.DDA:
                        screenCapturer = new ScreenCapturerDda(command.MonitorName, command.CaptureArea, null, loggerFactory.CreateLogger<ScreenCapturerDda>());
                        break;

                    case ScreenCaptureApi.WGC:
                        screenCapturer = new ScreenCapturerWgc(command.MonitorName, command.CaptureArea, false, loggerFactory.CreateLogger<ScreenCapturerWgc>());
                        break;

                    default:
                        throw new InvalidOperationException($"Unsupported screen capture API: {command.ScreenCaptureApi}.");
                }

                // Stored only after the capturer was built, so a throwing constructor leaves both
                // fields null and a new start is allowed.
                captureStartCommand = command;

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.captureStart));
            }
        }

        /// <summary>
        /// Disposes the capturer and forgets its command. Stopping when nothing was started throws,
        /// which RunAsync turns into an error response.
        /// </summary>
        private ValueTask ProcessCaptureStopCommandAsync()
        {
            lock (lockObject)
            {
                if (screenCapturer is null)
                {
                    throw new InvalidOperationException("Screen capture not started");
                }

                screenCapturer.Dispose();
                screenCapturer = null;
                captureStartCommand = null;

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.captureStop));
            }
        }

        private ValueTask ProcessCaptureGetFrameCommandAsync(CaptureGetFrameCommand command)
        {
            lock (lockObject)
            {
                if (screenCapturer is null)
                {
                    throw new InvalidOperationException("Screen capture not started");
                }

                bool result;
                // The buffer size comes from the capture area given at capture start, not from
                // this request. captureStartCommand is set together with screenCapturer, so it is
                // present here.
                var image = new SharedMemoryRawImage(new ImageFormat(captureStartCommand!.CaptureArea.Size, PixelFormat.BGRA),
                    command.SharedMemoryName);
                try
                {
                    // A timeout is not an error on this path. GetFrame's false result is passed
                    // back in CaptureGetFrameResponse, unlike the screenshot path, which throws.
                    result = screenCapturer.GetFrame(image, command.Timeout);
                }
                finally
                {
                    image?.Dispose();
                }

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new CaptureGetFrameResponse(result));
            }
        }

        /// <summary>
        /// Only acknowledges termination, and only while no pipeline runs. RunAsync keeps reading
        /// until its token is canceled.
        /// </summary>
        private ValueTask ProcessTerminateCommandAsync()
        {
            lock (lockObject)
            {
                EnsureValidPipelineState(PipelineState.Stopped);

                // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                return messageChannel.Responses.WriteAsync(new Response(VideoModuleCommand.terminate));
            }
        }

        /// <summary>
        /// Runs as the pipeline task's continuation after the pipeline ends for any reason. It
        /// resets the state, deletes the output after a cancel, releases the pipeline and writes
        /// the StartResponse that ProcessStartCommandAsync left pending.
        /// </summary>
        private ValueTask PipelineStoppedAsync(Task completedTask)
        {
            lock (lockObject)
            {
                pipelineState = PipelineState.Stopped;

                if (isPipelineCanceled)
                {
                    try
                    {
                        // A failed delete is only logged, so the StartResponse is still sent.
                        File.Delete(pipelineConfiguration!.OutputFile);
                        logger.LogInformation("Deleted file \"{file}\"", pipelineConfiguration!.OutputFile);
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, "Error deleting file \"{file}\"", pipelineConfiguration!.OutputFile);
                    }
                }

                // The configuration is read above for the output path before this clears it.
                // isPipelineCanceled survives the cleanup and is still valid below.
                CleanupPipeline();

                // A faulted run answers StartResponse(false, exception) and logs the error, unless
                // the first inner exception is an ErrorCodeException with SourceNotFound, which is
                // still reported. Any other run answers with isPipelineCanceled: true after
                // cancel, false after stop or a normal end.
                if (completedTask.IsFaulted)
                {
                    if (completedTask.Exception!.Flatten().InnerException is not ErrorCodeException
                        {
                            ErrorCode: ErrorCode.SourceNotFound
                        })
                    {
                        logger.LogError(completedTask.Exception, "Error in pipeline");
                    }

                    // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                    return messageChannel.Responses.WriteAsync(new StartResponse(false, completedTask.Exception));
                }
                else
                {
                    // ReSharper disable once MethodHasAsyncOverloadWithCancellation
                    return messageChannel.Responses.WriteAsync(new StartResponse(isPipelineCanceled, null));
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException naming the current state when that state is not one of
        /// those given. For example, stop while Stopped throws "Invalid state: Stopped.".
        /// </summary>
        private void EnsureValidPipelineState(params PipelineState[] states)
        {
            if (!states.Contains(pipelineState))
            {
                throw new InvalidOperationException($"Invalid state: {pipelineState}.");
            }
        }

        /// <summary>
        /// Leaves pipelineTask, pipelineState and isPipelineCanceled untouched; callers set the
        /// state themselves.
        /// </summary>
        private void CleanupPipeline()
        {
            pipeline = null;
            pipelineConfiguration = null;
            pipelineCts?.Dispose();
            pipelineCts = null;
        }

        /// <summary>
        /// Every command kind except captureGetFrame is logged when processed.
        /// </summary>
        private static bool CanLogCommand(VideoModuleCommand commandKind) => commandKind != VideoModuleCommand.captureGetFrame;
    }
}
