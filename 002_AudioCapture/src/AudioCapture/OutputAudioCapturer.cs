using Microsoft.Extensions.Logging;
using NAudio.CoreAudioApi;

namespace AudioCapture;

/// <summary>
/// Represents an audio device that is used for loopback-recording audio that comes out of audio output devices such as speakers.
/// </summary>
public class OutputAudioCapturer : AudioCapturer
{
    /// <summary>
    /// Render flow lets loopback capture record what plays through this endpoint.
    /// </summary>
    protected override DataFlow DataFlow => DataFlow.Render;

    /// <summary>
    /// Same width as the input prefix, so log columns stay aligned.
    /// </summary>
    protected override string LogPrefix => "[out] ";

    public OutputAudioCapturer(MMDevice audioDevice, ILogger<OutputAudioCapturer>? logger = null)
        : base(audioDevice, logger: logger)
    {
    }
}
