using System;
using System.Drawing;
using AudioVideoCore;
using Microsoft.Extensions.Logging.Abstractions;
using ScreenCaptureGdi;
using Xunit;

namespace ScreenCapture.Tests;

// A Win32 call would fail here with DllNotFoundException, so these pass only if the
// arguments are checked first.
public class GdiTests
{
    private readonly ScreenCapturerGdi capturer = new(new Rectangle(10, 20, 64, 48), false, NullLoggerFactory.Instance);

    [Fact]
    public void RefusesNullImage() =>
        Assert.Throws<ArgumentNullException>(() => capturer.TakeScreenshot(null!));

    [Fact]
    public void RefusesImageOfOtherSize()
    {
        using var image = new UnmanagedRawImage(new ImageFormat(64, 47, PixelFormat.BGRA));
        Assert.Throws<ArgumentException>(() => capturer.TakeScreenshot(image));
    }

    [Fact]
    public void RefusesOtherPixelFormat()
    {
        using var image = new UnmanagedRawImage(new ImageFormat(64, 48, PixelFormat.BGRX));
        Assert.Throws<ArgumentException>(() => capturer.TakeScreenshot(image));
    }
}
