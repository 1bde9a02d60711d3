using System;
using System.Drawing;
using AudioVideoCore;
using CameraCapture;
using Xunit;

namespace CameraCapture.Tests;

public class CameraCaptureTests
{
    [Theory]
    [InlineData(PixelFormat.None)]
    [InlineData(PixelFormat.BGRA)]
    [InlineData(PixelFormat.BGRX)]
    [InlineData(PixelFormat.YUYV422)]
    [InlineData(PixelFormat.NV12)]
    public void SupportedPixelFormatsRoundTripThroughSubtypeGuids(PixelFormat format)
    {
        Assert.Equal(format, format.ToGuid().ToPixelFormat());
    }

    [Fact]
    public void UnknownPixelFormatsAndSubtypesAreRefused()
    {
        Assert.Throws<InvalidOperationException>(() => PixelFormat.YUV420P.ToGuid());
        Assert.Equal(PixelFormat.None, Guid.NewGuid().ToPixelFormat());
    }

    [Theory]
    [InlineData("camera", 0, 480, 30, "frameSize")]
    [InlineData("camera", 640, -1, 30, "frameSize")]
    [InlineData("camera", 640, 480, 0, "frameRate")]
    [InlineData(null, 640, 480, 30, "cameraDeviceId")]
    public void CapturerRefusesBadArgumentsBeforeTouchingTheCamera(string? id, int width, int height, int frameRate, string parameter)
    {
        var ex = Assert.ThrowsAny<ArgumentException>(() => new CameraCapturer(id!, new Size(width, height), frameRate, null, false));
        Assert.Equal(parameter, ex.ParamName);
    }
}
