/*
 * Passes each captured packet, with the same span and format, to several observers in array order
 * through one IAudioFrameObserver. An exception from one observer is logged, and the remaining
 * observers still receive the packet.
 */
using AudioVideoCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Linq;

namespace AudioCapture;

public sealed class CompositeAudioFrameObserver : IAudioFrameObserver
{
    private readonly IAudioFrameObserver[] observers;
    private readonly ILogger logger;

    /// <summary>
    /// Rejects a null array or any null element here, so OnFrameCaptured needs no null checks. The
    /// array is kept as given, not copied.
    /// </summary>
    public CompositeAudioFrameObserver(IAudioFrameObserver[] observers, ILogger<CompositeAudioFrameObserver>? logger = null)
    {
        if (observers == null)
        {
            throw new ArgumentNullException(nameof(observers));
        }
        if (observers.Any(x => x == null))
        {
            throw new ArgumentNullException(nameof(observers), "Observer must not be null.");
        }
        this.observers = observers;
        // With no logger, exceptions from observers are swallowed without any record.
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
    }

    public void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format)
    {
        foreach (var observer in observers)
        {
            try
            {
                observer.OnFrameCaptured(data, format);
            }
            catch (Exception ex)
            {
                // Isolate a faulty observer: one observer must not break the rest of the chain or the capture pipeline feeding it.
                logger.LogError(ex, "Audio frame observer {observerType} threw an exception", observer.GetType().Name);
            }
        }
    }
}
