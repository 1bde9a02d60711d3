using System;
using System.Runtime.InteropServices;
using AudioVideoCore;
using Xunit;

namespace Foundation.Tests;

public class AudioVideoCoreTests
{
    [Fact]
    public void RmsOfFullScaleSquareWaveIsOneAndOfSilenceZero()
    {
        short[] square = { short.MaxValue, short.MinValue, short.MaxValue, short.MinValue };
        var s16 = new AudioFormat(48000, 1, SampleFormat.S16);

        Assert.Equal(1.0f, AudioLevelMeter.ComputeRms(MemoryMarshal.AsBytes<short>(square), s16), 3);
        Assert.Equal(0.0f, AudioLevelMeter.ComputeRms(new byte[] { 128, 128 }, new AudioFormat(8000, 1, SampleFormat.U8)));
        Assert.Equal(0.5f, AudioLevelMeter.ComputeRms(MemoryMarshal.AsBytes<float>(new[] { 0.5f, -0.5f }), new AudioFormat(8000, 2, SampleFormat.Float)));
        Assert.Throws<ArgumentException>(() => AudioLevelMeter.ComputeRms(new byte[4], new AudioFormat(8000, 1, SampleFormat.FloatP)));
    }

    [Fact]
    public void TimestampsInOtherTimeBasesCompareAndRescale()
    {
        var oneSecondInMs = new FrameTimestamp(1000, 1000);
        var oneSecondIn90k = new FrameTimestamp(90000, 90000);

        Assert.Equal(oneSecondInMs, oneSecondIn90k);
        Assert.True(new FrameTimestamp(1001, 1000) > oneSecondIn90k);
        Assert.Equal(48000, oneSecondInMs.Rescale(48000));
        Assert.Equal(TimeSpan.FromMilliseconds(1500), new FrameTimestamp(3, 2).ToTimeSpan());
        Assert.Throws<ArgumentOutOfRangeException>(() => new FrameTimestamp(1, 0));
    }

    [Fact]
    public void FramePlanesAndSamplesFollowTheSampleFormat()
    {
        var planar = new AudioFrame(new AudioFormat(48000, 2, SampleFormat.FloatP), 480, default);
        Assert.Equal(2, planar.Data.Count);
        Assert.Equal(480 * 4, planar.Data[0].Length);

        var packed = new AudioFrame(new AudioFormat(48000, 2, SampleFormat.S16), new byte[480 * 2 * 2], default);
        Assert.Equal(480, packed.Samples);

        Assert.Throws<ArgumentException>(() => new AudioFrame(new AudioFormat(48000, 2, SampleFormat.S16), new byte[6], default));
        Assert.Throws<ArgumentException>(() => new AudioFrame(new AudioFormat(48000, 2, SampleFormat.S16P), new byte[8], default));
    }

    [Fact]
    public void SilenceOfUnsignedSamplesIsTheMidpoint()
    {
        var silence = new SilentAudioFrame(new AudioFormat(8000, 2, SampleFormat.U8P), 4, default);
        Assert.All(silence.Data, plane => Assert.All(plane.ToArray(), b => Assert.Equal(128, b)));
        Assert.All(new SilentAudioFrame(new AudioFormat(8000, 1, SampleFormat.S16), 4, default).Data[0].ToArray(), b => Assert.Equal(0, b));
    }

    [Fact]
    public void ChromaPlanesOf420ImagesHoldHalfTheRowsRoundedUp()
    {
        // As FFmpegRawImage wraps a converted 4x3 frame: luma 3 rows, chroma 2 rows.
        new RawImage(new ImageFormat(4, 3, PixelFormat.NV12), new Memory<byte>[] { new byte[12], new byte[8] }, new[] { 4, 4 });
        new RawImage(new ImageFormat(4, 4, PixelFormat.YUV420P), new Memory<byte>[] { new byte[16], new byte[4], new byte[4] }, new[] { 4, 2, 2 });

        Assert.Throws<ArgumentException>(() => new RawImage(new ImageFormat(4, 4, PixelFormat.NV12), new Memory<byte>[] { new byte[16], new byte[16] }, new[] { 4, 4 }));
    }
}
