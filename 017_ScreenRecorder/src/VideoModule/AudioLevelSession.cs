using AudioCapture;
using AudioDevices;
using Common;
using Microsoft.Extensions.Logging;
using VideoModule.OutgoingMessages;
using VideoModule.OutgoingMessages.Events;

namespace VideoModule;

/// <summary>
/// Owns output and input <see cref="AudioCapturer"/> instances for audio level reporting through an <see cref="IEventProducer"/>.
/// </summary>
internal sealed class AudioLevelSession : BaseDisposable
{
    private readonly AudioCapturer outputAudioCapturer;
    private readonly AudioCapturer inputAudioCapturer;

    private readonly IEventProducer eventProducer;

    private readonly StoppableStopwatch stopwatch = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="AudioLevelSession"/> class.
    /// </summary>
    public AudioLevelSession(
        string? inputDeviceId,
        bool isInputMuted,
        string? outputDeviceId,
        bool isOutputMuted,
        IEventProducer eventProducer,
        ILoggerFactory loggerFactory)
    {
        this.eventProducer = eventProducer ?? throw new ArgumentNullException(nameof(eventProducer));

        try
        {
            // Both capturers share one stopwatch, so their timing uses the same clock.
            outputAudioCapturer = new AudioCapturer(
                dataFlow: AudioDataFlow.Render,
                stopwatch,
                observer: new AudioLevelReporter(AudioDataFlow.Render, eventProducer),
                loggerFactory);

            inputAudioCapturer = new AudioCapturer(
                dataFlow: AudioDataFlow.Capture,
                stopwatch,
                observer: new AudioLevelReporter(AudioDataFlow.Capture, eventProducer),
                loggerFactory);

            // Handlers are attached before SetDevice so a failure while opening a device is still
            // reported.
            outputAudioCapturer.DeviceFailed += AudioCapturer_DeviceFailed;
            inputAudioCapturer.DeviceFailed += AudioCapturer_DeviceFailed;

            outputAudioCapturer.SetDevice(outputDeviceId, isOutputMuted);
            inputAudioCapturer.SetDevice(inputDeviceId, isInputMuted);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>
    /// Switches capture for one data flow to the specified device.
    /// </summary>
    /// <param name="dataFlow">Endpoint kind (output/input) to reconfigure.</param>
    /// <param name="deviceId">Id of the device to capture from.</param>
    /// <param name="isMuted">Whether the device is muted.</param>
    public void SetDevice(AudioDataFlow dataFlow, string deviceId, bool isMuted)
    {
        // Any value other than Render selects the input capturer.
        AudioCapturer audioCapturer = dataFlow == AudioDataFlow.Render ? outputAudioCapturer : inputAudioCapturer;
        audioCapturer.SetDevice(deviceId, isMuted);
    }

    /// <summary>
    /// Reports the failure as an event and does not throw back into the capturer.
    /// </summary>
    private void AudioCapturer_DeviceFailed(object? sender, AudioDeviceFailedEventArgs e) => eventProducer.Events.TryWrite(new AudioDeviceFailedEvent(e.DataFlow, e.DeviceId, e.Exception));

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Null checks cover disposal from the constructor's catch, which can run before both
            // capturers exist.
            outputAudioCapturer?.Dispose();
            inputAudioCapturer?.Dispose();
        }
    }
}
