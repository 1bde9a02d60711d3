/*
 * Controls an external capture process that talks back over a named pipe. It launches the
 * executable, waits for it to connect, and sends it commands to record, pause, screenshot, capture
 * frames and monitor audio. StartAsync must be called first: it starts a background accept loop
 * and then waits for the first connection. Every later call gets the connection through
 * GetConnectionAsync, which reuses a live connection, throws, or joins a single shared
 * ConnectAsync attempt that relaunches the process. Screen commands retry across GPU preferences
 * when the process reports a video adapter error. Shared fields are guarded by
 * InternalDisposeLockObject.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AudioDevices;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using VideoModuleContract;

namespace Dalvator
{
    [AnyThread]
    public sealed partial class VideoModule : SafeDisposable
    {
        /// <summary>
        /// Number of GPU preference values cycled through by ExecuteWithVideoAdapterRetriesAsync;
        /// attempt n uses n % 3, so retries go 1, 2, then 0.
        /// </summary>
        private const int GpuPreferenceCount = 3;
        /// <summary>
        /// Per-user DirectX GPU preference key; RestartOnVideoAdapterAsync writes one value here,
        /// named by the executable path.
        /// </summary>
        private const string GpuPreferencesRegistryKey = "HKEY_CURRENT_USER\\Software\\Microsoft\\DirectX\\UserGpuPreferences";

        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan ScreenshotResponseTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan CaptureStartResponseTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Added on top of the caller's own frame wait in GetCaptureFrameAsync, so the pipe does
        /// not time out while the process is still legitimately waiting for a frame.
        /// </summary>
        private static readonly TimeSpan GetFrameResponseTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan TerminateTimeout = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Pause between failed accept attempts, so a persistent pipe error does not spin the loop.
        /// </summary>
        private static readonly TimeSpan PipeRetryDelay = TimeSpan.FromSeconds(1);

        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger logger;
        private readonly Version appVersion;
        /// <summary>
        /// Current pipe connection; a disposed instance counts as disconnected in
        /// GetConnectionAsync.
        /// </summary>
        private VideoModuleConnection connection;
        /// <summary>
        /// Completion source for the connect attempt in progress, created before the process is
        /// launched and cleared in ConnectAsync's finally block.
        /// </summary>
        private TaskCompletionSource<VideoModuleConnection> connectedTcs;
        /// <summary>
        /// Shared connect attempt, so concurrent callers that need a connection start at most one
        /// process launch.
        /// </summary>
        private Task<VideoModuleConnection> connectTask;
        /// <summary>
        /// Last launched process; ConnectAsync and Dispose wait for it to exit or kill it.
        /// </summary>
        private VideoModuleProcess process;
        /// <summary>
        /// Set once by StartAsync and never cleared, so the module cannot be started twice, even
        /// after a failed start.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Guards RecordAsync so only one start command is outstanding at a time.
        /// </summary>
        private bool isRecordPending;

        private readonly AsyncEventInvoker<RecordingProgressEventArgs> recordingProgressEventInvoker;
        private readonly AsyncEventInvoker<AudioLevelEventArgs> audioLevelEventInvoker;
        private readonly AsyncEventInvoker<AudioDeviceFailedEventArgs> audioDeviceFailedEventInvoker;
        private readonly AsyncEventInvoker<SpeechActivityEventArgs> speechActivityEventInvoker;

        /// <summary>
        /// The helper must sit in a "scrrec" folder beside this assembly. The same string is the
        /// registry value name for the GPU preference, so both must refer to the same path.
        /// </summary>
        private readonly string executablePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "scrrec", "scrrec.exe");
        /// <summary>
        /// Pipe name derived from the product's invariant name, so the launched process and this
        /// listener agree on the endpoint.
        /// </summary>
        private readonly string pipeName = VideoModuleProtocol.GetPipeName(Properties.ProductResources.AppInvariantName);
        /// <summary>
        /// Cancelled on dispose, which ends the accept loop and aborts a pending ConnectAsync wait.
        /// </summary>
        private readonly CancellationTokenSource disposeCts = new CancellationTokenSource();

        public event EventHandler<RecordingProgressEventArgs> RecordingProgress
        {
            add { recordingProgressEventInvoker.Subscribe(value); }
            remove { recordingProgressEventInvoker.Unsubscribe(value); }
        }

        public event EventHandler<AudioLevelEventArgs> AudioLevel
        {
            add { audioLevelEventInvoker.Subscribe(value); }
            remove { audioLevelEventInvoker.Unsubscribe(value); }
        }

        public event EventHandler<AudioDeviceFailedEventArgs> AudioDeviceFailed
        {
            add { audioDeviceFailedEventInvoker.Subscribe(value); }
            remove { audioDeviceFailedEventInvoker.Unsubscribe(value); }
        }

        public event EventHandler<SpeechActivityEventArgs> SpeechActivity
        {
            add { speechActivityEventInvoker.Subscribe(value); }
            remove { speechActivityEventInvoker.Unsubscribe(value); }
        }

        public VideoModule(AppInfoProvider appInfoProvider, ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            appVersion = appInfoProvider.Version;
            logger = loggerFactory.CreateLogger<VideoModule>();
            // Progress and device-failure invokers pass a default TimeSpan, while the audio level
            // and speech activity invokers pass 10 seconds.
            recordingProgressEventInvoker = new AsyncEventInvoker<RecordingProgressEventArgs>(logger, "RecordingProgress", 30, default(TimeSpan));
            audioLevelEventInvoker = new AsyncEventInvoker<AudioLevelEventArgs>(logger, "AudioLevel", 30, TimeSpan.FromSeconds(10));
            audioDeviceFailedEventInvoker = new AsyncEventInvoker<AudioDeviceFailedEventArgs>(logger, "AudioDeviceFailed", 30, default(TimeSpan));
            speechActivityEventInvoker = new AsyncEventInvoker<SpeechActivityEventArgs>(logger, "SpeechActivity", 30, TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Throws if called twice. Returns only after the first connection is established, so a
        /// launch failure or a 10-second connect timeout surfaces here.
        /// </summary>
        public async Task StartAsync()
        {
            lock (InternalDisposeLockObject)
            {
                if (isStarted)
                {
                    throw new InvalidOperationException("Video module has already been started.");
                }
                isStarted = true;
            }

            // Fire-and-forget: the accept loop runs until disposeCts is cancelled, independent of
            // this call's outcome.
            _ = Task.Run(() => AcceptConnectionsAsync(disposeCts.Token));
            // Passing true launches the process and waits for it to connect.
            await GetConnectionAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true if the process answered "ready" and false for "canceled".
        /// </summary>
        public async Task<bool> RecordAsync(ScreenCaptureApi screenCaptureApi, string monitorName, Rectangle recordingArea, int maxOutputVideoHeight, int frameRate, string outputFile, string inputDeviceId, bool isInputMuted, string outputDeviceId, bool isOutputMuted, int maxDurationInMinutes, bool showMousePointer, bool highlightMousePointer, bool highlightMouseClicks)
        {
            lock (InternalDisposeLockObject)
            {
                if (isRecordPending)
                {
                    throw new InvalidOperationException("Video recording is already in progress.");
                }
                isRecordPending = true;
            }

            try
            {
                // Arguments are positional, so their order must match what the process parses.
                // Null device ids are sent as empty strings. An infinite response timeout means
                // the await lasts as long as the process takes to answer.
                VideoModuleResponse response = await ExecuteWithVideoAdapterRetriesAsync(
                    VideoModuleCommand.start,
                    [
                        VideoModuleProtocolFormatter.FormatEnum(screenCaptureApi),
                        monitorName,
                        VideoModuleProtocolFormatter.FormatRectangle(recordingArea),
                        VideoModuleProtocolFormatter.FormatInt32(maxOutputVideoHeight),
                        VideoModuleProtocolFormatter.FormatInt32(frameRate),
                        outputFile,
                        inputDeviceId ?? "",
                        VideoModuleProtocolFormatter.FormatFlag(isInputMuted),
                        outputDeviceId ?? "",
                        VideoModuleProtocolFormatter.FormatFlag(isOutputMuted),
                        VideoModuleProtocolFormatter.FormatInt32(maxDurationInMinutes),
                        VideoModuleProtocolFormatter.FormatFlag(showMousePointer),
                        VideoModuleProtocolFormatter.FormatFlag(highlightMousePointer),
                        VideoModuleProtocolFormatter.FormatFlag(highlightMouseClicks),
                    ],
                    Timeout.InfiniteTimeSpan).ConfigureAwait(false);
                // Statuses other than these two are handled by EnsureStatus before the result is
                // computed.
                response.EnsureStatus(new[] { "ready", "canceled" });
                return response.Status == "ready";
            }
            finally
            {
                // Cleared in finally, so a throwing or timed-out start still allows the next
                // recording.
                lock (InternalDisposeLockObject)
                {
                    isRecordPending = false;
                }
            }
        }

        /// <summary>
        /// Passes false, so with no live connection this throws VideoModuleDisconnectedException
        /// instead of launching a new process.
        /// </summary>
        public Task StopRecordingAsync()
        {
            return SendCommandWithoutResponseAsync(VideoModuleCommand.stop, [], false);
        }

        public Task CancelRecordingAsync()
        {
            return SendCommandWithoutResponseAsync(VideoModuleCommand.cancel, [], false);
        }

        public async Task<bool> TogglePauseAsync()
        {
            VideoModuleConnection currentConnection = await GetConnectionAsync(false).ConfigureAwait(false);
            VideoModuleResponse response = await currentConnection.SendCommandWithResponseAsync(VideoModuleCommand.togglePause, [], Timeout.InfiniteTimeSpan).ConfigureAwait(false);
            response.EnsureStatus(new[] { "ok" });
            // Reads the "paused" flag from the response values, starting at index 1, and returns
            // the new pause state.
            return new VideoModuleProtocolReader(response.Values, 1).ReadFlag("paused");
        }

        public Task SetAudioDeviceAsync(AudioDataFlow dataFlow, string deviceId, bool isMuted)
        {
            return SendCommandWithoutResponseAsync(
                VideoModuleCommand.setAudioDevice,
                [
                    VideoModuleProtocolFormatter.FormatEnum(dataFlow),
                    deviceId ?? "",
                    VideoModuleProtocolFormatter.FormatFlag(isMuted),
                ],
                false);
        }

        /// <summary>
        /// Unlike the stop commands, this passes true, so it will launch and connect the process if
        /// it is not running.
        /// </summary>
        public Task StartAudioLevelMonitoringAsync(string inputDeviceId, bool isInputMuted, string outputDeviceId, bool isOutputMuted)
        {
            return SendCommandWithoutResponseAsync(
                VideoModuleCommand.audioLevelStart,
                [
                    inputDeviceId ?? "",
                    VideoModuleProtocolFormatter.FormatFlag(isInputMuted),
                    outputDeviceId ?? "",
                    VideoModuleProtocolFormatter.FormatFlag(isOutputMuted),
                ],
                true);
        }

        public Task StopAudioLevelMonitoringAsync()
        {
            return SendCommandWithoutResponseAsync(VideoModuleCommand.audioLevelStop, [], false);
        }

        /// <summary>
        /// The image is exchanged through the named shared memory block; this method only checks
        /// for a "ready" status.
        /// </summary>
        public async Task TakeScreenshotAsync(ScreenCaptureApi screenCaptureApi, string monitorName, Rectangle captureArea, string sharedMemoryName, bool showMousePointer)
        {
            VideoModuleResponse response = await ExecuteWithVideoAdapterRetriesAsync(
                VideoModuleCommand.screenshot,
                [
                    VideoModuleProtocolFormatter.FormatEnum(screenCaptureApi),
                    monitorName,
                    VideoModuleProtocolFormatter.FormatRectangle(captureArea),
                    sharedMemoryName,
                    VideoModuleProtocolFormatter.FormatFlag(showMousePointer),
                ],
                ScreenshotResponseTimeout).ConfigureAwait(false);
            response.EnsureStatus(new[] { "ready" });
        }

        public async Task StartCaptureAsync(ScreenCaptureApi screenCaptureApi, string monitorName, Rectangle captureArea)
        {
            VideoModuleResponse response = await ExecuteWithVideoAdapterRetriesAsync(
                VideoModuleCommand.captureStart,
                [
                    VideoModuleProtocolFormatter.FormatEnum(screenCaptureApi),
                    monitorName,
                    VideoModuleProtocolFormatter.FormatRectangle(captureArea),
                ],
                CaptureStartResponseTimeout).ConfigureAwait(false);
            response.EnsureStatus(new[] { "ok" });
        }

        /// <summary>
        /// The process waits up to frameTimeout for a frame, and the pipe waits 5 s longer. For
        /// example, 2 s gives a 7 s response timeout. Fractional milliseconds are truncated by the
        /// int cast. Returns false on "timeout".
        /// </summary>
        public async Task<bool> GetCaptureFrameAsync(string sharedMemoryName, TimeSpan frameTimeout)
        {
            VideoModuleConnection currentConnection = await GetConnectionAsync(false).ConfigureAwait(false);
            VideoModuleResponse response = await currentConnection.SendCommandWithResponseAsync(
                VideoModuleCommand.captureGetFrame,
                [
                    sharedMemoryName,
                    VideoModuleProtocolFormatter.FormatInt32((int)frameTimeout.TotalMilliseconds),
                ],
                frameTimeout + GetFrameResponseTimeout).ConfigureAwait(false);
            response.EnsureStatus(new[] { "ready", "timeout" });
            return response.Status == "ready";
        }

        public Task StopCaptureAsync()
        {
            return SendCommandWithoutResponseAsync(VideoModuleCommand.captureStop, [], false);
        }

        /// <summary>
        /// Calls AcceptConnectionAsync repeatedly until disposed. Cancellation is swallowed, and
        /// the loop condition ends it.
        /// </summary>
        private async Task AcceptConnectionsAsync(CancellationToken cancellationToken)
        {
            int failureCount = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await AcceptConnectionAsync(cancellationToken).ConfigureAwait(false);
                    failureCount = 0;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Post-increment logs the 1st, 61st, 121st… consecutive failure, so with the 1
                    // s delay an ongoing error is logged about once a minute. The logged count is
                    // the incremented value, starting at 1.
                    if (failureCount++ % 60 == 0)
                    {
                        logger.LogError(e, "Failed to accept video module connection ({failureCount} failures in a row)", failureCount);
                    }

                    try
                    {
                        // Cancellation during the delay is swallowed so the while condition can
                        // end the loop cleanly.
                        await Task.Delay(PipeRetryDelay, cancellationToken).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// All checks run under the lock, so a caller never gets a connection after dispose has
        /// started. Concurrent callers with startIfDisconnected true receive the same connectTask.
        /// </summary>
        private Task<VideoModuleConnection> GetConnectionAsync(bool startIfDisconnected)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException("VideoModule");
                }
                if (!isStarted)
                {
                    throw new InvalidOperationException("Video module has not been started.");
                }
                if (connection != null && !connection.IsDisposed)
                {
                    return Task.FromResult(connection);
                }
                if (!startIfDisconnected)
                {
                    throw new VideoModuleDisconnectedException("Video module is not connected.", null);
                }
                // Reuses an in-flight attempt. ConnectAsync clears connectTask when it finishes,
                // so the next disconnect starts a fresh launch.
                return connectTask ?? (connectTask = Task.Run(() => ConnectAsync()));
            }
        }

        private async Task<VideoModuleConnection> ConnectAsync()
        {
            try
            {
                VideoModuleProcess currentProcess;
                lock (InternalDisposeLockObject)
                {
                    currentProcess = process;
                }

                // Waits up to 5 s for the previous process to exit; WhenAny absorbs the timeout.
                // The process is then killed regardless, so two instances never serve the pipe.
                if (currentProcess != null)
                {
                    await Task.WhenAny(currentProcess.Exited.WaitAsync(TerminateTimeout, CancellationToken.None)).ConfigureAwait(false);
                    currentProcess.Kill();
                    currentProcess.Dispose();
                }

                Task<VideoModuleConnection> connectedTask;
                // The completion source is created before the process starts, so a connection that
                // arrives immediately still has something to complete.
                lock (InternalDisposeLockObject)
                {
                    connectedTcs = new TaskCompletionSource<VideoModuleConnection>(TaskCreationOptions.RunContinuationsAsynchronously);
                    connectedTask = connectedTcs.Task;
                }

                currentProcess = new VideoModuleProcess(executablePath, appVersion, loggerFactory.CreateLogger<VideoModuleProcess>());
                lock (InternalDisposeLockObject)
                {
                    process = currentProcess;
                    // Checked after storing the process, so Dispose either sees it and cleans it
                    // up or this branch kills it. A process is not left running after dispose.
                    if (IsDisposed)
                    {
                        currentProcess.Kill();
                        currentProcess.Dispose();
                        throw new ObjectDisposedException("VideoModule");
                    }
                }

                Task completedTask;
                try
                {
                    // Ends on the first of three events: a connection, process exit, or 10 s
                    // timeout. Dispose cancels it with OperationCanceledException.
                    completedTask = await Task.WhenAny(connectedTask, currentProcess.Exited).WaitAsync(ConnectTimeout, disposeCts.Token).ConfigureAwait(false);
                }
                catch (TimeoutException)
                {
                    // A process that is alive but silent is killed so the next attempt starts
                    // clean.
                    currentProcess.Kill();
                    throw new TimeoutException($"Video module process {currentProcess.Id} is running but has not connected within {(long)ConnectTimeout.TotalMilliseconds} ms.");
                }

                if (completedTask == connectedTask)
                {
                    return connectedTask.Result;
                }

                // The process exited first; callers see this as a disconnect, not a timeout.
                throw new VideoModuleDisconnectedException($"Video module process {currentProcess.Id} exited without connecting.", null);
            }
            finally
            {
                lock (InternalDisposeLockObject)
                {
                    connectTask = null;
                    connectedTcs = null;
                }
            }
        }

        /// <summary>
        /// startIfDisconnected decides whether a missing connection launches the process or throws.
        /// </summary>
        private async Task SendCommandWithoutResponseAsync(VideoModuleCommand command, IReadOnlyList<string> args, bool startIfDisconnected)
        {
            VideoModuleConnection currentConnection = await GetConnectionAsync(startIfDisconnected).ConfigureAwait(false);
            await currentConnection.SendCommandWithoutResponseAsync(command, args).ConfigureAwait(false);
        }

        /// <summary>
        /// Attempt 0 uses the existing process. Each video adapter error sets the next GPU
        /// preference (1, 2, then 0) and restarts, giving four tries in total. Any other response,
        /// including other errors, is returned at once.
        /// </summary>
        private async Task<VideoModuleResponse> ExecuteWithVideoAdapterRetriesAsync(VideoModuleCommand command, IReadOnlyList<string> args, TimeSpan responseTimeout)
        {
            VideoModuleResponse response = null;
            for (int attempt = 0; attempt <= GpuPreferenceCount; attempt++)
            {
                if (attempt > 0)
                {
                    await RestartOnVideoAdapterAsync(attempt % GpuPreferenceCount).ConfigureAwait(false);
                }

                // After a restart the old connection is gone, so this call launches and connects a
                // new process.
                VideoModuleConnection currentConnection = await GetConnectionAsync(true).ConfigureAwait(false);
                response = await currentConnection.SendCommandWithResponseAsync(command, args, responseTimeout).ConfigureAwait(false);
                if (!response.IsError || response.ErrorCode != ErrorCode.VideoAdapterError)
                {
                    return response;
                }
            }

            // Returns the last adapter-error response, so the caller's EnsureStatus reports the
            // failure.
            logger.LogError("Command \"{command}\" failed on all video adapters", command);
            return response;
        }

        /// <summary>
        /// The registry is written before terminating, so the relaunched process starts with the
        /// new GPU preference. If there is no live connection, only the registry is changed.
        /// </summary>
        private async Task RestartOnVideoAdapterAsync(int gpuPreference)
        {
            Registry.SetValue(GpuPreferencesRegistryKey, executablePath, $"GpuPreference={gpuPreference};");
            logger.LogInformation("Set GpuPreference={gpuPreference} for \"{path}\", restarting video module", gpuPreference, executablePath);

            VideoModuleConnection currentConnection;
            lock (InternalDisposeLockObject)
            {
                currentConnection = connection;
            }

            if (currentConnection != null && !currentConnection.IsDisposed)
            {
                // Asks the process to exit itself, then waits up to 5 s for the pipe to close
                // before the caller reconnects.
                VideoModuleResponse response = await currentConnection.SendCommandWithResponseAsync(VideoModuleCommand.terminate, [], TerminateTimeout).ConfigureAwait(false);
                response.EnsureStatus(new[] { "ok" });
                await currentConnection.Closed.WaitAsync(TerminateTimeout, CancellationToken.None).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps each event kind to its invoker. Invocations are not awaited, so slow subscribers do
        /// not hold up the caller. Unknown kinds throw.
        /// </summary>
        private void ProcessEvent(VideoModuleEvent eventKind, IReadOnlyList<string> values)
        {
            switch (eventKind)
            {
                case VideoModuleEvent.recordingProgress:
                    recordingProgressEventInvoker.InvokeAsync(this, new RecordingProgressEventArgs(values));
                    return;
                case VideoModuleEvent.audioLevel:
                    audioLevelEventInvoker.InvokeAsync(this, new AudioLevelEventArgs(values));
                    return;
                case VideoModuleEvent.audioDeviceFailed:
                    audioDeviceFailedEventInvoker.InvokeAsync(this, new AudioDeviceFailedEventArgs(values));
                    return;
                case VideoModuleEvent.speechActivity:
                    speechActivityEventInvoker.InvokeAsync(this, new SpeechActivityEventArgs(values));
                    return;
                default:
                    throw new NotImplementedException("Not implemented event.");
            }
        }

        /// <summary>
        /// Cancelling first stops the accept loop and any pending connect. The process then gets up
        /// to 5 s to exit on its own before being killed. This blocks the disposing thread for that
        /// time.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposeCts.Cancel();
                if (process != null)
                {
                    if (!process.Exited.Wait(TerminateTimeout))
                    {
                        process.Kill();
                    }
                    process.Dispose();
                }
            }
        }
    }
}
