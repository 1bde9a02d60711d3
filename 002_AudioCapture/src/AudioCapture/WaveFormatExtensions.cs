using System;
using AudioVideoCore;
using NAudio.Wave;

namespace AudioCapture;

public static class WaveFormatExtensions
{
    /// <summary>
    /// Converts NAudio's <see cref="WaveFormat"/> to this project's usual <see cref="AudioFormat"/> structure.
    /// </summary>
    /// <returns>Equivalent of this project's <see cref="AudioFormat"/> structure.</returns>
    public static AudioFormat ToAudioFormat(this WaveFormat waveFormat)
    {
        // This is what NAudio uses for parsing audio format from raw bytes.
        waveFormat = waveFormat.AsStandardWaveFormat();

        SampleFormat sampleFormat = SampleFormat.Unknown;

        // Any other encoding, or a bit depth not listed here, leaves the format Unknown, and the
        // method then throws. For example, 24-bit PCM is rejected.
        if (waveFormat.Encoding == WaveFormatEncoding.Pcm)
        {
            // Eight-bit PCM is unsigned, while the wider PCM sizes are signed.
            switch (waveFormat.BitsPerSample)
            {
                case 8: sampleFormat = SampleFormat.U8; break;
                case 16: sampleFormat = SampleFormat.S16; break;
                case 32: sampleFormat = SampleFormat.S32; break;
                case 64: sampleFormat = SampleFormat.S64; break;
            }
        }
        else if (waveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
        {
            switch (waveFormat.BitsPerSample)
            {
                case 32: sampleFormat = SampleFormat.F32; break;
                case 64: sampleFormat = SampleFormat.F64; break;
            }
        }

        if (sampleFormat == SampleFormat.Unknown)
        {
            throw new InvalidOperationException($"Cannot convert audio format \"{waveFormat}\" to {typeof(AudioFormat)}.");
        }

        // For example, 48000 Hz stereo IEEE float at 32 bits becomes (48000, 2, F32).
        return new AudioFormat(waveFormat.SampleRate, waveFormat.Channels, sampleFormat);
    }
}
