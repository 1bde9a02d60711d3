using System;
using System.Drawing;
using System.IO;
using Windows.Win32;
using Xunit;

namespace Dalvator.Tests;

public class ScreenshotTests
{
    private static readonly Rectangle Screen = new(100, 50, 1000, 600);

    [Fact]
    public void MovedSelectionStopsAtTheScreenEdgeUntilThePointerComesBack()
    {
        var limiter = new MovingRectangleLimiter(new Point(900, 100), Screen);

        // Dragged 150 right and 100 up: pushed back to the right and top edges.
        Assert.Equal(new Rectangle(1000, 50, 100, 80), limiter.Limit(new Rectangle(1050, 0, 100, 80)));
        // The pointer comes 30 back of the 50 it overshot: the selection stays at the edge.
        Assert.Equal(new Rectangle(1000, 50, 100, 80), limiter.Limit(new Rectangle(970, 50, 100, 80)));
    }

    [Theory]
    [InlineData(PInvoke.WMSZ_LEFT)]
    [InlineData(PInvoke.WMSZ_RIGHT)]
    [InlineData(PInvoke.WMSZ_TOP)]
    [InlineData(PInvoke.WMSZ_BOTTOM)]
    [InlineData(PInvoke.WMSZ_TOPLEFT)]
    [InlineData(PInvoke.WMSZ_TOPRIGHT)]
    [InlineData(PInvoke.WMSZ_BOTTOMLEFT)]
    [InlineData(PInvoke.WMSZ_BOTTOMRIGHT)]
    public void SelectionResizedFarPastAnEdgeStaysOnTheScreenAndKeepsItsShape(uint edge)
    {
        var initial = new Rectangle(500, 300, 160, 90);
        var limiter = new ResizingRectangleLimiter(initial, 16.0 / 9, Screen, edge, 80);
        bool left = edge is PInvoke.WMSZ_LEFT or PInvoke.WMSZ_TOPLEFT or PInvoke.WMSZ_BOTTOMLEFT;
        bool right = edge is PInvoke.WMSZ_RIGHT or PInvoke.WMSZ_TOPRIGHT or PInvoke.WMSZ_BOTTOMRIGHT;
        bool top = edge is PInvoke.WMSZ_TOP or PInvoke.WMSZ_TOPLEFT or PInvoke.WMSZ_TOPRIGHT;
        bool bottom = edge is PInvoke.WMSZ_BOTTOM or PInvoke.WMSZ_BOTTOMLEFT or PInvoke.WMSZ_BOTTOMRIGHT;

        var result = limiter.Limit(Rectangle.FromLTRB(
            left ? -3000 : initial.Left, top ? -3000 : initial.Top,
            right ? 3000 : initial.Right, bottom ? 3000 : initial.Bottom));

        // Restoring the aspect ratio may round one pixel past the maximum, as the limiter says.
        Assert.True(Rectangle.Inflate(Screen, 1, 1).Contains(result), $"{result} is not inside {Screen}");
        Assert.True(result.Width > initial.Width, $"{result} did not grow");
        Assert.InRange(result.Width / (double)result.Height, 16.0 / 9 - 0.02, 16.0 / 9 + 0.02);
        // The edges opposite the dragged ones stay where they were.
        if (left) Assert.Equal(initial.Right, result.Right);
        if (right) Assert.Equal(initial.Left, result.Left);
        if (top) Assert.Equal(initial.Bottom, result.Bottom);
        if (bottom) Assert.Equal(initial.Top, result.Top);
    }

    [Fact]
    public void ScreenshotFileNameFollowsTheTemplateAndCountsOnWhenTaken()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        var template = new FileNameTemplate("Screenshot {YYYY}-{MM}-{DD} {hh}-{mm}-{ss}");
        var args = new FileNameTemplateArgs(new DateTime(2024, 3, 5, 14, 7, 9), "Notes");
        var resolver = new TemplateFileNameResolver();

        var first = resolver.Resolve(template, directory, ".png", args);
        Assert.Equal("Screenshot 2024-03-05 14-07-09.png", first);

        // The name is taken: a counter is added to the template's name.
        File.Create(Path.Combine(directory, first)).Dispose();
        Assert.Equal("Screenshot 2024-03-05 14-07-09_001.png", resolver.Resolve(template, directory, ".png", args));
    }

    [Fact]
    public void TemplateCounterTakesTheFirstFreeNumber()
    {
        var directory = Directory.CreateTempSubdirectory().FullName;
        File.Create(Path.Combine(directory, "Shot 01.jpg")).Dispose();
        File.Create(Path.Combine(directory, "Shot 02.jpg")).Dispose();

        var name = new TemplateFileNameResolver().Resolve(
            new FileNameTemplate("Shot {nn}"), directory, ".jpg", new FileNameTemplateArgs(DateTime.Now, ""));

        Assert.Equal("Shot 03.jpg", name);
    }

    [Fact]
    public void TemplateWithACharacterNoFileNameCanHoldIsRefused()
    {
        var exception = Assert.Throws<FileNameTemplateInvalidCharacterException>(() => new FileNameTemplate("Shots/{YYYY}"));

        Assert.Equal('/', exception.InvalidCharacter);
    }
}
