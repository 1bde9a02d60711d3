using Microsoft.Extensions.Logging;
using NAudio.CoreAudioApi;

namespace AudioCapture;

/// <summary>
/// Represents an audio device used for capturing audio, for example, a microphone.
/// </summary>
public class InputAudioCapturer : AudioCapturer
{
    /// <summary>
    /// Capture flow covers input endpoints such as microphones.
    /// </summary>
    protected override DataFlow DataFlow => DataFlow.Capture;

    /// <summary>
    /// The padding keeps this prefix as wide as the output prefix, so log lines align.
    /// </summary>
    protected override string LogPrefix => "[in]  ";

    public InputAudioCapturer(MMDevice audioDevice, ILogger<InputAudioCapturer> logger)
        : base(audioDevice, logger)
    {
    }
}
