/*
 * Converts a Windows wave format into an AudioFormat. The sample rate and channel count are copied
 * over, and the sample format is chosen from the encoding (integer PCM or IEEE float) and the bit
 * width. Any combination not handled throws, so a device with an unsupported mix format fails to
 * bind.
 */
using AudioVideoCore;
using System;
using Windows.Win32;
using Windows.Win32.Media.Audio;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.Media.Multimedia;

namespace AudioCapture;

internal static class WaveFormatConverter
{
    public static unsafe AudioFormat ToAudioFormat(WAVEFORMATEX* waveFormat)
    {
        if (waveFormat == null)
        {
            throw new ArgumentNullException(nameof(waveFormat));
        }

        var sampleRate = (int)waveFormat->nSamplesPerSec;
        var channels = waveFormat->nChannels;
        // Uses the container width, so 24-bit samples in a 32-bit container map to S32.
        var storedBits = waveFormat->wBitsPerSample;

        bool isPcm, isIeeeFloat;
        // For the extensible tag, the encoding is in the SubFormat GUID. The cast is valid because
        // WAVEFORMATEXTENSIBLE begins with a WAVEFORMATEX.
        if (waveFormat->wFormatTag == PInvoke.WAVE_FORMAT_EXTENSIBLE)
        {
            var extensible = (WAVEFORMATEXTENSIBLE*)waveFormat;
            var subFormat = extensible->SubFormat;
            isPcm = subFormat == typeof(KSDATAFORMAT_SUBTYPE_PCM).GUID;
            isIeeeFloat = subFormat == typeof(KSDATAFORMAT_SUBTYPE_IEEE_FLOAT).GUID;
        }
        else
        {
            isPcm = waveFormat->wFormatTag == PInvoke.WAVE_FORMAT_PCM;
            isIeeeFloat = waveFormat->wFormatTag == PInvoke.WAVE_FORMAT_IEEE_FLOAT;
        }

        var format = SampleFormat.None;
        if (isPcm)
        {
            // Only whole container widths are mapped; for example, 24-bit PCM in a 24-bit
            // container becomes None and throws below.
            format = storedBits switch
            {
                8 => SampleFormat.U8,
                16 => SampleFormat.S16,
                32 => SampleFormat.S32,
                64 => SampleFormat.S64,
                _ => SampleFormat.None,
            };
        }
        else if (isIeeeFloat)
        {
            format = storedBits switch
            {
                32 => SampleFormat.Float,
                64 => SampleFormat.Double,
                _ => SampleFormat.None,
            };
        }

        // None means an encoding that is neither PCM nor float, or an unlisted width.
        if (format == SampleFormat.None)
        {
            throw new InvalidOperationException($"Cannot convert wave format (tag={waveFormat->wFormatTag}, bits={storedBits}) to {typeof(AudioFormat)}.");
        }

        return new AudioFormat(sampleRate, channels, format);
    }
}
