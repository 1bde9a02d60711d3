using AudioCapture;
using AudioDevices;
using AudioVideoCore;
using Common;
using VideoModule.OutgoingMessages;
using VideoModule.OutgoingMessages.Events;

namespace VideoModule;

/// <summary>
/// Computes per-frame RMS loudness from captured PCM and writes a <see cref="AudioLevelEvent"/> to a
/// <see cref="IEventProducer"/> for one <see cref="AudioDataFlow"/>.
/// </summary>
internal sealed class AudioLevelReporter : IAudioFrameObserver
{
    private readonly AudioDataFlow dataFlow;
    private readonly IEventProducer eventProducer;

    /// <summary>
    /// Initializes a new instance of the <see cref="AudioLevelReporter"/> class.
    /// </summary>
    /// <param name="dataFlow">Capture direction this reporter is attached to—must be <see cref="AudioDataFlow.Render"/> or <see cref="AudioDataFlow.Capture"/>.</param>
    /// <param name="eventProducer">Destination for levels events; typically <see cref="MessageChannel"/> outbound channel.</param>
    public AudioLevelReporter(
        AudioDataFlow dataFlow,
        IEventProducer eventProducer)
    {
        if (!dataFlow.In(
            AudioDataFlow.Render,
            AudioDataFlow.Capture))
        {
            throw new ArgumentException($"Invalid value: {dataFlow}", nameof(dataFlow));
        }

        this.dataFlow = dataFlow;
        this.eventProducer = eventProducer ?? throw new ArgumentNullException(nameof(eventProducer));
    }

    /// <inheritdoc />
    public void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format)
    {
        // Runs on the capture callback for every frame, so it does no more than compute the level
        // and queue it.
        float rms = AudioLevelMeter.ComputeRms(
            data,
            format);

        // TryWrite does not block the capture thread; the unbounded channel accepts the write
        // while it is open.
        eventProducer.Events.TryWrite(
            new AudioLevelEvent(
                dataFlow,
                rms));
    }
}
