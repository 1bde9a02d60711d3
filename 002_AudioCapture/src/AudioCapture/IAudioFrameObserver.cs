/*
 * Receives each raw captured packet with its format; AudioCapturer's span points into the device
 * buffer.
 */
using AudioVideoCore;
using System;

namespace AudioCapture;

public interface IAudioFrameObserver
{
    void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format);
}
