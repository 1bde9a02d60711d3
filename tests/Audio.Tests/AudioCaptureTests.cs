using System;
using System.Collections.Generic;
using AudioCapture;
using AudioVideoCore;
using Windows.Win32.Media.Audio;
using Windows.Win32.Media.KernelStreaming;
using Windows.Win32.Media.Multimedia;
using Xunit;

namespace Audio.Tests;

public class AudioCaptureTests
{
    private sealed class RecordingObserver : IAudioFrameObserver
    {
        public List<(byte[] Data, AudioFormat Format)> Frames { get; } = new();

        public void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format) => Frames.Add((data.ToArray(), format));
    }

    private sealed class ThrowingObserver : IAudioFrameObserver
    {
        public void OnFrameCaptured(ReadOnlySpan<byte> data, AudioFormat format) => throw new InvalidOperationException();
    }

    [Fact]
    public void CompositeObserverPassesFrameToEveryObserverPastOneThatThrows()
    {
        var first = new RecordingObserver();
        var last = new RecordingObserver();
        var composite = new CompositeAudioFrameObserver(new IAudioFrameObserver[] { first, new ThrowingObserver(), last });
        var format = new AudioFormat(48000, 2, SampleFormat.S16);

        composite.OnFrameCaptured(new byte[] { 1, 2, 3, 4 }, format);

        foreach (var observer in new[] { first, last })
        {
            var frame = Assert.Single(observer.Frames);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, frame.Data);
            Assert.Same(format, frame.Format);
        }
    }

    // Tags: 1 = WAVE_FORMAT_PCM, 0xFFFE = WAVE_FORMAT_EXTENSIBLE.
    [Theory]
    [InlineData(false, "pcm", 16, 16, SampleFormat.S16)]
    [InlineData(true, "float", 32, 32, SampleFormat.Float)]
    [InlineData(true, "pcm", 32, 24, SampleFormat.S32)]
    public unsafe void WaveFormatConverterMapsMixFormats(bool extensible, string subFormat, ushort containerBits, ushort validBits, SampleFormat expected)
    {
        var wave = new WAVEFORMATEXTENSIBLE
        {
            Format = new WAVEFORMATEX { wFormatTag = extensible ? (ushort)0xFFFE : (ushort)1, nChannels = 2, nSamplesPerSec = 44100, wBitsPerSample = containerBits },
            SubFormat = subFormat == "pcm" ? typeof(KSDATAFORMAT_SUBTYPE_PCM).GUID : typeof(KSDATAFORMAT_SUBTYPE_IEEE_FLOAT).GUID,
        };
        wave.Samples.wValidBitsPerSample = validBits;

        Assert.Equal(new AudioFormat(44100, 2, expected), WaveFormatConverter.ToAudioFormat(&wave.Format));
    }

    [Fact]
    public unsafe void WaveFormatConverterRefusesUnknownSubFormat()
    {
        var wave = new WAVEFORMATEXTENSIBLE
        {
            Format = new WAVEFORMATEX { wFormatTag = 0xFFFE, nChannels = 2, nSamplesPerSec = 48000, wBitsPerSample = 16 },
            SubFormat = Guid.NewGuid(),
        };
        var format = &wave.Format;

        Assert.Throws<InvalidOperationException>(() => WaveFormatConverter.ToAudioFormat(format));
    }
}
