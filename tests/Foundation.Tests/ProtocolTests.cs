using System;
using System.Drawing;
using VideoModuleContract;
using Xunit;
using F = VideoModuleContract.VideoModuleProtocolFormatter;

namespace Foundation.Tests;

public class ProtocolTests
{
    [Fact]
    public void ValuesWrittenByFormatterAreReadBackInOrder()
    {
        var values = new[]
        {
            F.FormatEnum(ScreenCaptureApi.WGC), F.FormatInt32(-5), F.FormatSingle(0.25f),
            F.FormatTimeSpan(TimeSpan.FromSeconds(90.5)), F.FormatFlag(true), F.FormatRectangle(new Rectangle(-10, 20, 640, 480)),
        };

        var reader = new VideoModuleProtocolReader(values, 6);

        Assert.Equal(ScreenCaptureApi.WGC, reader.ReadEnum<ScreenCaptureApi>());
        Assert.Equal(-5, reader.ReadInt32("n", -10, 10));
        Assert.Equal(0.25f, reader.ReadSingle("f", 0, 1));
        Assert.Equal(TimeSpan.FromSeconds(90.5), reader.ReadTimeSpan("t"));
        Assert.True(reader.ReadFlag("flag"));
        Assert.Equal(new Rectangle(-10, 20, 640, 480), reader.ReadRectangle("area"));
    }

    [Fact]
    public void MalformedValuesAreRefused()
    {
        Assert.Throws<FormatException>(() => new VideoModuleProtocolReader(new[] { "1" }, 2));
        Assert.Throws<FormatException>(() => VideoModuleProtocolReader.EnsureNoValues(new[] { "x" }));
        Assert.Throws<FormatException>(() => Read("11").ReadInt32("n", 0, 10));
        Assert.Throws<FormatException>(() => Read("42").ReadEnum<ScreenCaptureApi>());
        Assert.Throws<FormatException>(() => Read(F.FormatEnum(ScreenCaptureApi.GDI)).ReadEnum(ScreenCaptureApi.WGC));
        Assert.Throws<FormatException>(() => Read("true").ReadFlag("flag"));
        Assert.Throws<FormatException>(() => Read("-00:00:01").ReadTimeSpan("t"));
        Assert.Throws<FormatException>(() => Read("0,0,0,10").ReadRectangle("area"));
        Assert.Throws<FormatException>(() => Read("").ReadNonEmptyString("name"));
    }

    private static VideoModuleProtocolReader Read(string value) => new(new[] { value }, 1);
}
