using System;

namespace AudioCapture;

/// <summary>
/// Bit values of the flags returned by IAudioCaptureClient.GetBuffer.
/// </summary>
[Flags]
internal enum BufferFlags
{
    /// <summary>
    /// The current packet has a glitch or data discontinuity and might make a brief
    /// sound glitch or pop if played.
    /// </summary>
    DATA_DISCONTINUITY = 1,

    /// <summary>
    /// The stream silent flag. If set, then the data in the current buffer is a forced digital-silence buffer
    /// that is exclusively made up of samples containing zero PCM values.
    /// </summary>
    SILENT = 2,
    
    /// <summary>
    /// The frame-position counter is not reliable at this time.
    /// </summary>
    TIMESTAMP_ERROR = 4,
}
