/*
 * Captures shared-mode audio from a Windows audio endpoint on its own high-priority thread and
 * publishes it as timestamped AudioFrame objects on the Frames channel. A capture endpoint is read
 * directly, and a render endpoint is read through loopback. Callers queue device and mute changes
 * with SetDevice, and every 5 ms the capture thread applies the latest request and then polls the
 * device, all under the dispose lock. nextFrameTimestamp counts samples in the current format and
 * is the start of the next frame, so the output stays gap-free: silence frames fill time that is
 * paused, muted, unbound, silent or lagging. A failed bind or read releases the COM objects and
 * raises DeviceFailed without waiting for its handlers.
 */
using AudioDevices;
using Common;
using AudioVideoCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using VideoModuleContract;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Media.Audio;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.Media.Multimedia;
using Windows.Win32.System.Com;

namespace AudioCapture;

public class AudioCapturer : SafeDisposable
{
    /// <summary>
    /// The buffer duration passed to IAudioClient.Initialize is in 100-ns units, the same as
    /// TimeSpan ticks, so 3 * 10,000,000 ticks asks for a 3-second device buffer.
    /// </summary>
    private const long CaptureBufferDuration = 3 * TimeSpan.TicksPerSecond;
    private const int PollIntervalMs = 5;
    /// <summary>
    /// At 48 kHz this limit is 2400 samples behind the stopwatch before silence is inserted.
    /// </summary>
    private const int MaxAllowedLagMs = 50;
    private readonly ILogger logger;
    private readonly AudioDataFlow dataFlow;
    private readonly string logPrefix;
    private readonly StoppableStopwatch stopwatch;
    private readonly IAudioFrameObserver? frameObserver;
    private readonly AudioDeviceEnumerator deviceEnumerator;
    private readonly ChannelWriter<AudioFrame> frameWriter;
    /// <summary>
    /// Written by SetDevice on any thread and read only by the capture thread, or by Dispose after
    /// the thread has been joined.
    /// </summary>
    private readonly Channel<DeviceRequest> deviceRequestChannel;
    private readonly Thread captureThread;
    private readonly AsyncEventInvoker<AudioDeviceFailedEventArgs> deviceFailedEventInvoker;

    // Capture session state (capture thread only).
    private ComPtr<IMMDevice> device;
    /// <summary>
    /// These three COM pointers are owned here and released together by UnbindDevice.
    /// </summary>
    private ComPtr<IAudioClient> audioClient;
    private ComPtr<IAudioCaptureClient> audioCaptureClient;
    private string? currentDeviceId;
    /// <summary>
    /// While muted, device packets are still read and released, but no samples are emitted.
    /// </summary>
    private bool isMuted;
    /// <summary>
    /// Comes from the SILENT flag of the most recent packet, and is forced to true on bind, unbind
    /// and loopback stall, so polls emit silence until a non-silent packet arrives.
    /// </summary>
    private bool isSilent;
    /// <summary>
    /// Holds the previous poll's running state, so a paused-to-running change is seen on exactly
    /// one poll.
    /// </summary>
    private bool wasStopwatchRunning;
    /// <summary>
    /// Each emitted frame, real or silent, starts here and advances it by its sample count, so
    /// frames never overlap or leave holes.
    /// </summary>
    private long nextFrameTimestamp;

    private sealed class DeviceRequest
    {
        public DeviceRequest(string? deviceId, bool isMuted, TaskCompletionSource<bool>? completion)
        {
            DeviceId = deviceId;
            IsMuted = isMuted;
            Completion = completion;
        }

        public string? DeviceId { get; }
        public bool IsMuted { get; }
        /// <summary>
        /// SetDevice always supplies one, and it completes true once the request has been applied
        /// or superseded, or false if it was never processed.
        /// </summary>
        public TaskCompletionSource<bool>? Completion { get; }
    }

    /// <summary>
    /// Replaced by the mix format of each newly bound device, and left unchanged by unbinding.
    /// </summary>
    public AudioFormat AudioFormat { get; private set; }
    public ChannelReader<AudioFrame> Frames { get; }

    public event EventHandler<AudioDeviceFailedEventArgs> DeviceFailed
    {
        add => deviceFailedEventInvoker.Subscribe(value);
        remove => deviceFailedEventInvoker.Unsubscribe(value);
    }

    /// <summary>
    /// Starts the capture thread unbound; SetDevice binds a device. Until then AudioFormat is
    /// 48 kHz stereo float, the usual shared-mode mix format.
    /// </summary>
    public AudioCapturer(AudioDataFlow dataFlow, StoppableStopwatch stopwatch, IAudioFrameObserver? observer, ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.CreateLogger<AudioCapturer>();
        this.dataFlow = dataFlow;
        logPrefix = $"[{dataFlow} audio] ";
        this.stopwatch = stopwatch ?? throw new ArgumentNullException(nameof(stopwatch));
        frameObserver = observer;
        AudioFormat = new AudioFormat(48000, 2, SampleFormat.Float);
        // Bounded so a capturer whose frames nobody reads (AudioLevelSession) drops its oldest
        // frames instead of growing; 1000 frames are several seconds of 5 ms polls.
        var frameChannel = Channel.CreateBounded<AudioFrame>(new BoundedChannelOptions(1000) { SingleWriter = true, FullMode = BoundedChannelFullMode.DropOldest });
        frameWriter = frameChannel.Writer;
        Frames = frameChannel.Reader;
        // Unbounded, so TryWrite fails only after Dispose has completed the writer.
        deviceRequestChannel = Channel.CreateUnbounded<DeviceRequest>(new UnboundedChannelOptions { SingleReader = true });
        deviceFailedEventInvoker = new AsyncEventInvoker<AudioDeviceFailedEventArgs>(logger, nameof(DeviceFailed));
        deviceEnumerator = new AudioDeviceEnumerator(false, loggerFactory);
        // As a background thread it does not keep the process alive, and its highest priority
        // keeps the 5 ms polls on time.
        captureThread = new Thread(CaptureThreadProc)
        {
            Name = $"{dataFlow} audio capture",
            Priority = ThreadPriority.Highest,
            IsBackground = true
        };
        captureThread.Start();
    }

    public Task SetDevice(string? deviceId, bool isMuted)
    {
        // Continuations run asynchronously, so code that awaits SetDevice does not run on the
        // capture thread while it holds the dispose lock.
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var request = new DeviceRequest(deviceId, isMuted, completion);
        if (!deviceRequestChannel.Writer.TryWrite(request))
        {
            // Capture thread is already gone.
            completion.TrySetResult(false);
        }
        return completion.Task;
    }

    private void CaptureThreadProc()
    {
        using var _ = logger.BeginScope("{logPrefix}", logPrefix);
        try
        {
            using var sleeper = new HighResolutionSleeper();
            while (!IsDisposed)
            {
                // The IsDisposed check is repeated inside the lock, so no request or poll starts
                // once disposal has been seen under the lock.
                lock (InternalDisposeLockObject)
                {
                    if (!IsDisposed)
                    {
                        DrainDeviceRequests();
                        PollAudioDevice();
                    }
                }
                // The sleep happens outside the lock, which leaves the lock free between polls.
                sleeper.Sleep(PollIntervalMs);
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Audio capture thread exited unexpectedly");
        }
        finally
        {
            // This runs on normal exit and after an exception. Completing the writer ends reader
            // loops over Frames, and UnbindDevice releases the COM objects on the thread that
            // created them.
            frameWriter.TryComplete(null);
            UnbindDevice();
        }
    }

    /// <summary>
    /// Only the newest queued request is applied; older ones are completed without being applied.
    /// For example, with A, B and C queued, C is bound and A and B complete true.
    /// </summary>
    private void DrainDeviceRequests()
    {
        DeviceRequest? bound = null;
        List<DeviceRequest>? pending = null;
        while (deviceRequestChannel.Reader.TryRead(out var request))
        {
            if (bound != null)
            {
                (pending ??= []).Add(bound);
            }
            bound = request;
        }
        if (bound == null)
        {
            return;
        }
        ApplyDeviceRequest(bound);
        bound.Completion?.TrySetResult(true);
        if (pending != null)
        {
            // Requests that were superseded must still be completed.
            foreach (var request in pending)
            {
                request.Completion?.TrySetResult(true);
            }
        }
    }

    /// <summary>
    /// Rebinding happens only when the id differs from the bound one, and mute is updated in either
    /// case. A failed bind leaves currentDeviceId null, so repeating the same id tries again.
    /// </summary>
    private void ApplyDeviceRequest(DeviceRequest request)
    {
        if (request.DeviceId != currentDeviceId)
        {
            UnbindDevice();
            BindDevice(request.DeviceId);
        }
        isMuted = request.IsMuted;
    }

    /// <summary>
    /// A null id leaves the capturer unbound. Any failure along the way undoes partial setup
    /// through UnbindDevice and reports the error through DeviceFailed instead of throwing.
    /// </summary>
    private void BindDevice(string? deviceId)
    {
        if (deviceId == null)
        {
            logger.LogInformation("No audio device bound");
            return;
        }
        try
        {
            var newDevice = deviceEnumerator.GetDevicePointer(deviceId);
            unsafe
            {
                // The device is stored in its field at once, so UnbindDevice releases it even if a
                // later step throws.
                device = (ComPtr<IMMDevice>)(IMMDevice*)newDevice;
            }

            var deviceInfo = AudioDeviceEnumerator.GetDeviceInfo(newDevice);
            logger.LogInformation("Audio device: {audioDevice}", deviceInfo?.FriendlyName ?? "<unknown>");

            unsafe
            {
                device.Ptr->Activate(typeof(IAudioClient).GUID, CLSCTX.CLSCTX_INPROC_SERVER, null, out var clientPtr).ThrowOnFailure("IMMDevice.Activate(IAudioClient)");
                audioClient = (ComPtr<IAudioClient>)(IAudioClient*)clientPtr;
            }

            AudioFormat audioFormat;
            unsafe
            {
                WAVEFORMATEX* deviceWaveFormat;
                // GetMixFormat returns memory from the COM task allocator, which the finally below
                // frees after the format is converted and the client initialized.
                audioClient.Ptr->GetMixFormat(out deviceWaveFormat).ThrowOnFailure("IAudioClient.GetMixFormat()");
                try
                {
                    audioFormat = WaveFormatConverter.ToAudioFormat(deviceWaveFormat);
                    logger.LogInformation("Audio format: {audioFormat}", audioFormat);
                    // For a render endpoint, the loopback flag captures what it plays; a capture
                    // endpoint is opened with no flags.
                    var streamFlags = dataFlow == AudioDataFlow.Render ? PInvoke.AUDCLNT_STREAMFLAGS_LOOPBACK : 0u;
                    try
                    {
                        // The stream uses shared mode, the 3-second buffer, periodicity 0 and the
                        // device's own mix format, so no format conversion is requested.
                        audioClient.Ptr->Initialize(AUDCLNT_SHAREMODE.AUDCLNT_SHAREMODE_SHARED, streamFlags, CaptureBufferDuration, 0, deviceWaveFormat, null).ThrowOnFailure("IAudioClient.Initialize()");
                    }
                    catch (WinApiException ex) when (dataFlow == AudioDataFlow.Capture && ex.InnerException!.HResult.In((int)HRESULT.E_ACCESSDENIED, (int)HRESULT.E_UNEXPECTED))
                    {
                        // Access-denied or unexpected errors from a capture endpoint are turned
                        // into MicrophoneAccessDenied. The outer catch then logs this exception
                        // and passes it to DeviceFailed.
                        throw new ErrorCodeException(ErrorCode.MicrophoneAccessDenied, ex);
                    }
                }
                finally
                {
                    PInvoke.CoTaskMemFree(deviceWaveFormat);
                }
            }

            unsafe
            {
                audioClient.Ptr->GetService(typeof(IAudioCaptureClient).GUID, out var captureClientPtr).ThrowOnFailure("IAudioClient.GetService(IAudioCaptureClient)");
                audioCaptureClient = (ComPtr<IAudioCaptureClient>)(IAudioCaptureClient*)captureClientPtr;
                // The client is started only after the capture client exists, so the first poll
                // can read packets.
                audioClient.Ptr->Start().ThrowOnFailure("IAudioClient.Start()");
            }

            // Convert next frame time to the new sample rate to preserve subsequent frame durations.
            if (audioFormat.SampleRate != AudioFormat.SampleRate)
            {
                // Rescaling keeps the same position in time. For example, 96000 at 48000 Hz
                // becomes 96000 * 44100 / 48000 = 88200 at 44100 Hz, which is 2 s in both.
                nextFrameTimestamp = (long)Math.Round(nextFrameTimestamp * (double)audioFormat.SampleRate / AudioFormat.SampleRate);
            }
            // This must come after the rescale above, which still needs the old sample rate.
            AudioFormat = audioFormat;
            currentDeviceId = deviceId;
            isSilent = true;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Failed to bind audio device");
            UnbindDevice();
            // The handlers are not awaited, so the capture thread keeps polling and emitting
            // silence.
            deviceFailedEventInvoker.InvokeAsync(this, new AudioDeviceFailedEventArgs(dataFlow, deviceId, ex));
        }
    }

    private void PollAudioDevice()
    {
        // Stopwatch time is converted into samples of the current format, the same unit as
        // nextFrameTimestamp.
        var rawTimestamp = stopwatch.GetTimestamp(out var isRunning);
        var currentTimestamp = ToSampleTimestamp(rawTimestamp);
        var stopwatchResumed = isRunning && !wasStopwatchRunning;
        wasStopwatchRunning = isRunning;

        var readTimestamp = 0L;
        if (currentDeviceId != null)
        {
            // maxTimestamp caps how far nextFrameTimestamp may advance during this read. When it
            // equals nextFrameTimestamp, every packet is released but contributes no samples.
            var maxTimestamp = 
                !isRunning ? currentTimestamp :     // Paused: take samples only up to the current time.
                isMuted || stopwatchResumed ? nextFrameTimestamp :                // Muted or just resumed: drain the device without emitting samples.
                long.MaxValue;                      // No limit.
            readTimestamp = ReadDevicePackets(currentTimestamp, maxTimestamp);
        }

        // In any of these states the stream is filled with silence up to the current time. After a
        // resume this covers the paused span, and the next poll reads normally.
        if (!isRunning || stopwatchResumed || currentDeviceId == null || isMuted || isSilent)
        {
            GenerateSilence(currentTimestamp);
            return;
        }

        // Capture: packets that arrived late leave a gap, which is filled with silence.
        // Loopback: no packets without the SILENT flag means the device stopped emitting, so switch to silence mode.
        if (dataFlow == AudioDataFlow.Capture && readTimestamp > 0)
        {
            CompensateLag(currentTimestamp);
            return;
        }
        // Loopback: zero emitted samples while not silent means packets stopped coming, so the
        // silence fallback is checked.
        if (dataFlow == AudioDataFlow.Render && readTimestamp == 0)
        {
            EnterSilenceModeOnLag(currentTimestamp);
        }
    }

    /// <summary>
    /// Reads packets until the device reports none left, and returns the number of samples emitted,
    /// not read. Silent, trimmed or dropped packets count only the samples actually written. A
    /// failure stops the loop, and the count so far is still returned.
    /// </summary>
    private unsafe long ReadDevicePackets(long currentTimestamp, long maxTimestamp)
    {
        var totalSamplesRead = 0L;
        try
        {
            while (true)
            {
                var getBufferTimestamp = Stopwatch.GetTimestamp();
                audioCaptureClient.Ptr->GetBuffer(out var dataPtr, out var framesAvailable, out var flagCode, null, null).ThrowOnFailure("IAudioCaptureClient.GetBuffer()");

                if (framesAvailable == 0)
                {
                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug("Captured 0 audio samples, lag={lag}ms [time={time}ms]", GetLagMs(currentTimestamp), getBufferTimestamp.GetDurationInWholeMillisecondsSince());
                    }
                    break;
                }

                try
                {
                    if (logger.IsEnabled(LogLevel.Debug))
                    {
                        logger.LogDebug("Captured {samples} audio samples, lag={lag}ms, flags={flags} [time={time}ms]", framesAvailable, GetLagMs(currentTimestamp), (BufferFlags)flagCode, getBufferTimestamp.GetDurationInWholeMillisecondsSince());
                    }

                    // Each packet overwrites the flag, so the last packet read decides the silence
                    // state for this poll.
                    isSilent = (flagCode & (uint)BufferFlags.SILENT) != 0;
                    if (!isSilent)
                    {
                        // The observer gets the whole packet before trimming, even when muted or
                        // just resumed.
                        NotifyFrameObserver(dataPtr, framesAvailable);

                        // Take no samples beyond maxTimestamp; the rest of the packet is dropped.
                        var samplesToTake = (int)MathEx.Clamp(maxTimestamp - nextFrameTimestamp, 0, framesAvailable);
                        if (samplesToTake > 0)
                        {
                            var bytesPerSample = AudioFormat.SampleFormat.GetBytesPerSample();
                            // The byte length is samples × bytes per sample × channels, copied
                            // from the start of the packet.
                            var frameData = new byte[samplesToTake * bytesPerSample * AudioFormat.Channels];
                            Marshal.Copy((nint)dataPtr, frameData, 0, frameData.Length);
                            var frame = new AudioFrame(AudioFormat, frameData, new FrameTimestamp(nextFrameTimestamp, AudioFormat.SampleRate));
                            nextFrameTimestamp += frame.Samples;
                            totalSamplesRead += frame.Samples;
                            // When the bounded channel is full, DropOldest discards the oldest
                            // queued frame, so this write is not refused.
                            frameWriter.TryWrite(frame);                        
                        }
                    }
                }
                finally
                {
                    // The full packet is always released, including silent or trimmed ones, so the
                    // device buffer moves on.
                    audioCaptureClient.Ptr->ReleaseBuffer(framesAvailable).ThrowOnFailure("IAudioCaptureClient.ReleaseBuffer()");
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure from GetBuffer or ReleaseBuffer unbinds the device and raises
            // DeviceFailed; later polls then emit silence.
            HandleDeviceFailure(ex);
        }
        return totalSamplesRead;
    }

    /// <summary>
    /// The span points into the device buffer, which is released right after this call. Observer
    /// exceptions are logged so they cannot stop the capture.
    /// </summary>
    private unsafe void NotifyFrameObserver(byte* dataPtr, uint sampleCount)
    {
        if (frameObserver == null)
        {
            return;
        }
        var frameLength = (int)sampleCount * AudioFormat.Channels * AudioFormat.SampleFormat.GetBytesPerSample();
        try
        {
            frameObserver.OnFrameCaptured(new ReadOnlySpan<byte>(dataPtr, frameLength), AudioFormat);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Audio frame observer threw an exception");
        }
    }

    /// <summary>
    /// Emits one silent frame that covers the gap from nextFrameTimestamp to the given time, or
    /// does nothing if output is not behind. For example, with next 48000 and current 48240, it
    /// emits 240 samples.
    /// </summary>
    private void GenerateSilence(long currentSampleTimestamp)
    {
        var samplesToAdd = (int)(currentSampleTimestamp - nextFrameTimestamp);
        if (samplesToAdd <= 0)
        {
            return;
        }
        var silence = new SilentAudioFrame(AudioFormat, samplesToAdd, new FrameTimestamp(nextFrameTimestamp, AudioFormat.SampleRate));
        nextFrameTimestamp += silence.Samples;
        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug("Generated {samples} audio samples of silence", samplesToAdd);
        }
        frameWriter.TryWrite(silence);
    }

    /// <summary>
    /// Only a lag above 50 ms is filled. Smaller gaps are left, since late packets still start at
    /// nextFrameTimestamp.
    /// </summary>
    private void CompensateLag(long currentTimestamp)
    {
        var lagMs = GetLagMs(currentTimestamp);
        if (lagMs > MaxAllowedLagMs)
        {
            logger.LogWarning("Audio lag {lag}ms exceeds {limit}ms limit, inserting {samples} samples of silence", lagMs, MaxAllowedLagMs, currentTimestamp - nextFrameTimestamp);
            GenerateSilence(currentTimestamp);
        }
    }

    private void EnterSilenceModeOnLag(long currentTimestamp)
    {
        var lagMs = GetLagMs(currentTimestamp);
        if (lagMs > MaxAllowedLagMs)
        {
            logger.LogWarning("No audio packets for {lag}ms without SILENT flag, switching to silence mode", lagMs);
            // Once set, following polls take the silence branch until a packet without the SILENT
            // flag clears it.
            isSilent = true;
            GenerateSilence(currentTimestamp);
        }
    }

    private long ToSampleTimestamp(long stopwatchTimestamp)
    {
        // Seconds are converted into samples. For example, a timestamp of 25,000,000 at frequency
        // 10,000,000 is 2.5 s, and at 48000 Hz that is 120000 samples.
        return (long)Math.Round((double)stopwatchTimestamp / stopwatch.Frequency * AudioFormat.SampleRate);
    }

    private long GetLagMs(long currentTimestamp)
    {
        // Integer division truncates. For example, 2400 samples behind at 48000 Hz gives exactly
        // 50 ms, which does not exceed MaxAllowedLagMs.
        return (currentTimestamp - nextFrameTimestamp) * 1000 / AudioFormat.SampleRate;
    }

    private void HandleDeviceFailure(Exception exception)
    {
        // The id is saved before UnbindDevice clears it, so the event names the device that
        // failed.
        var deviceId = currentDeviceId;
        logger.LogError(exception, "Audio device failure");
        UnbindDevice();
        deviceFailedEventInvoker.InvokeAsync(this, new AudioDeviceFailedEventArgs(dataFlow, deviceId, exception));
    }

    private unsafe void UnbindDevice()
    {
        if (audioClient.Ptr != null)
        {
            // The client is stopped before release, and only when one exists, because an unbound
            // or partly bound capturer may have none.
            audioClient.Ptr->Stop();
        }
        audioCaptureClient.Dispose();
        audioClient.Dispose();
        device.Dispose();
        currentDeviceId = null;
        // A null id and silence make later polls emit silence frames at the current format.
        isSilent = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Completing the writer makes later SetDevice calls resolve false at once.
            deviceRequestChannel.Writer.TryComplete();
            captureThread?.Join();
            // Complete any pending requests so external callers don't hang.
            while (deviceRequestChannel.Reader.TryRead(out var request))
            {
                // Requests the capture thread never processed are completed false, so their
                // awaiting callers are released.
                request.Completion?.TrySetResult(false);
            }
            deviceEnumerator?.Dispose();
        }
    }
}
