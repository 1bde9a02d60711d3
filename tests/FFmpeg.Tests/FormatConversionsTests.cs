using System;
using System.Collections.Generic;
using AudioVideoCore;
using FFmpeg.AutoGen;
using Xunit;

namespace FFmpeg.Tests
{
    // Only the enum mappings run here: no native FFmpeg library is loaded.
    public class PixelFormatConversionsTests
    {
        private static readonly Dictionary<PixelFormat, AVPixelFormat> Pairs = new()
        {
            [PixelFormat.None] = AVPixelFormat.AV_PIX_FMT_NONE,
            [PixelFormat.BGRA] = AVPixelFormat.AV_PIX_FMT_BGRA,
            [PixelFormat.BGRX] = AVPixelFormat.AV_PIX_FMT_BGR0,
            [PixelFormat.YUYV422] = AVPixelFormat.AV_PIX_FMT_YUYV422,
            [PixelFormat.NV12] = AVPixelFormat.AV_PIX_FMT_NV12,
            [PixelFormat.YUV420P] = AVPixelFormat.AV_PIX_FMT_YUV420P,
        };

        [Fact]
        public void EveryFormatMapsToItsCounterpartAndBack()
        {
            foreach (var (format, avFormat) in Pairs)
            {
                Assert.Equal(avFormat, format.ToAVPixelFormat());
                Assert.Equal(format, avFormat.ToPixelFormat());
            }
        }

        [Fact]
        public void FormatWithoutCounterpartIsRefused()
        {
            Assert.Throws<InvalidOperationException>(() => ((PixelFormat)99).ToAVPixelFormat());
            Assert.Throws<InvalidOperationException>(() => AVPixelFormat.AV_PIX_FMT_RGB24.ToPixelFormat());
        }
    }

    public class SampleFormatConversionsTests
    {
        private static readonly Dictionary<SampleFormat, AVSampleFormat> Pairs = new()
        {
            [SampleFormat.None] = AVSampleFormat.AV_SAMPLE_FMT_NONE,
            [SampleFormat.U8] = AVSampleFormat.AV_SAMPLE_FMT_U8,
            [SampleFormat.S16] = AVSampleFormat.AV_SAMPLE_FMT_S16,
            [SampleFormat.S32] = AVSampleFormat.AV_SAMPLE_FMT_S32,
            [SampleFormat.S64] = AVSampleFormat.AV_SAMPLE_FMT_S64,
            [SampleFormat.Float] = AVSampleFormat.AV_SAMPLE_FMT_FLT,
            [SampleFormat.Double] = AVSampleFormat.AV_SAMPLE_FMT_DBL,
            [SampleFormat.U8P] = AVSampleFormat.AV_SAMPLE_FMT_U8P,
            [SampleFormat.S16P] = AVSampleFormat.AV_SAMPLE_FMT_S16P,
            [SampleFormat.S32P] = AVSampleFormat.AV_SAMPLE_FMT_S32P,
            [SampleFormat.S64P] = AVSampleFormat.AV_SAMPLE_FMT_S64P,
            [SampleFormat.FloatP] = AVSampleFormat.AV_SAMPLE_FMT_FLTP,
            [SampleFormat.DoubleP] = AVSampleFormat.AV_SAMPLE_FMT_DBLP,
        };

        [Fact]
        public void EveryFormatMapsToItsCounterpartAndBack()
        {
            Assert.Equal(Enum.GetValues<SampleFormat>().Length, Pairs.Count);
            foreach (var (format, avFormat) in Pairs)
            {
                Assert.Equal(avFormat, format.ToAVSampleFormat());
                Assert.Equal(format, avFormat.ToSampleFormat());
            }
        }

        [Fact]
        public void FormatWithoutCounterpartIsRefused()
        {
            Assert.Throws<InvalidOperationException>(() => ((SampleFormat)99).ToAVSampleFormat());
            Assert.Throws<InvalidOperationException>(() => AVSampleFormat.AV_SAMPLE_FMT_NB.ToSampleFormat());
        }
    }
}
