using System;
using System.IO;
using System.Runtime.InteropServices;
using AudioVideoCore;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Dalvator.Tests;

public class ScrollingCaptureTests
{
    // A window of Content scrolling rows between a fixed header and footer, over a taller page.
    private const int Width = 200, Header = 10, Content = 80, Footer = 6, Height = Header + Content + Footer;

    private readonly uint[] page = RandomRows(200, 1), header = RandomRows(Header, 2), footer = RandomRows(Footer, 3);
    private readonly ScrollingCaptureShiftDetector detector = new(Width, Height, NullLogger<ScrollingCaptureShiftDetector>.Instance);

    [Fact]
    public void FramesOverlappingByKnownRowsGiveTheShiftAndJoinIntoOneImage()
    {
        const int shift = 30;
        byte[] prev = Frame(0, Content), cur = Frame(shift, Content);

        Assert.Equal(shift, detector.FindVerticalShift(Preprocess(prev), Preprocess(cur), out int firstRowY1, 1));

        using var image = new ScrollingCaptureImage(Width);
        image.AddFragment(Raw(prev, Height), 0, Height);
        // Placed as ScrollingCaptureEngine.ProcessFramesLoop places a shifted frame.
        int offsetY = Math.Max(0, firstRowY1 - shift / 2);
        image.AddFragment(Raw(cur, Height), offsetY, Height - offsetY, Height - offsetY - shift);

        var joined = new byte[Width * 4 * (Height + shift)];
        image.CopyTo(Raw(joined, Height + shift));
        Assert.Equal(Frame(0, Content + shift), joined);
    }

    [Fact]
    public void FramesThatDoNotOverlapGiveNoShift()
    {
        Assert.Null(detector.FindVerticalShift(Preprocess(Frame(0, Content)), Preprocess(Frame(Content + 20, Content)), out _, 1));
    }

    [TrialStateFact]
    public void FreeUserIsRefusedAfterTwentySuccessfulCaptures()
    {
        var service = new ScrollingCaptureAvailabilityService(new License(false), NewTrialStateManager());
        for (int i = 0; i < ScrollingCaptureAvailabilityService.FreeScrollingCaptureLimit; ++i)
        {
            Assert.True(service.CanCreateScrollingCapture());
            service.OnScrollingCaptureSucceeded();
        }
        Assert.False(service.CanCreateScrollingCapture());
        // The count was saved: after a restart the limit still holds.
        Assert.False(new ScrollingCaptureAvailabilityService(new License(false), NewTrialStateManager()).CanCreateScrollingCapture());
    }

    [TrialStateFact]
    public void ProUserIsNeverRefused()
    {
        var trialStateManager = NewTrialStateManager();
        trialStateManager.State.ScrollingCaptureSuccessCount = 25;
        var service = new ScrollingCaptureAvailabilityService(new License(true), trialStateManager);
        service.OnScrollingCaptureSucceeded();
        Assert.True(service.CanCreateScrollingCapture());
    }

    private byte[] Frame(int pageRow, int contentRows)
    {
        var frame = new uint[Width * (Header + contentRows + Footer)];
        header.CopyTo(frame, 0);
        Array.Copy(page, pageRow * Width, frame, Header * Width, contentRows * Width);
        footer.CopyTo(frame, (Header + contentRows) * Width);
        return MemoryMarshal.AsBytes(frame.AsSpan()).ToArray();
    }

    private static uint[] RandomRows(int rows, int seed)
    {
        var random = new Random(seed);
        var pixels = new uint[Width * rows];
        for (int i = 0; i < pixels.Length; ++i) pixels[i] = 0xFF000000 | (uint)random.Next(0x1000000);
        return pixels;
    }

    private static unsafe PreprocessedFrame Preprocess(byte[] frame)
    {
        fixed (byte* pixels = frame) return ScrollingCaptureShiftDetector.Preprocess((nint)pixels, Width, frame.Length / (Width * 4));
    }

    private static RawImage Raw(byte[] pixels, int height) =>
        new(new ImageFormat(Width, height, PixelFormat.BGRA), new[] { new Memory<byte>(pixels) }, new[] { Width * 4 });

    // The program's own trial state storage; its AppData store lands in a per-user data folder of
    // the tests' own (the registry and credential stores are Windows-only and fail silently here).
    static ScrollingCaptureTests() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);

    private static TrialStateManager NewTrialStateManager() => new(new TrialStateStorage());

    /// <summary>
    /// Runs only on Linux, where XDG_DATA_HOME keeps the trial state apart; elsewhere the test would count down
    /// the real trial state of whoever runs it.
    /// </summary>
    private sealed class TrialStateFactAttribute : FactAttribute
    {
        public TrialStateFactAttribute()
        {
            if (!OperatingSystem.IsLinux()) Skip = "The trial state is kept apart only on Linux.";
        }
    }

    private sealed class License(bool isPro) : ILicenseStatusProvider
    {
        public bool IsPro => isPro;
        public string CurrentPlanId => "";
        public LicenseActivationType LicenseActivationType => default;
        public event EventHandler? IsProChanged { add { } remove { } }
        public event EventHandler? CurrentPlanIdChanged { add { } remove { } }
        public event EventHandler? LicenseActivationTypeChanged { add { } remove { } }
    }
}
