using System;
using ScreenCaptureDda;
using Windows.Win32.Graphics.Dxgi.Common;
using Xunit;

namespace ScreenCapture.Tests;

public class DdaTests
{
    [Fact]
    public void DxgiRotationsMapToClockwiseQuarterTurns()
    {
        Assert.Equal(Rotation.None, DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_UNSPECIFIED.ToRotation());
        Assert.Equal(Rotation.None, DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_IDENTITY.ToRotation());
        Assert.Equal(Rotation.CW90, DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE90.ToRotation());
        Assert.Equal(Rotation.CW180, DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE180.ToRotation());
        Assert.Equal(Rotation.CW270, DXGI_MODE_ROTATION.DXGI_MODE_ROTATION_ROTATE270.ToRotation());
    }

    [Fact]
    public unsafe void UnmanagedBufferOnlyGrowsAndFrees()
    {
        using var buffer = new UnmanagedBuffer();

        buffer.Enlarge(16);
        var first = (nint)buffer.Ptr;
        Assert.NotEqual(0, first);
        Assert.Equal(16, buffer.Size);

        buffer.Enlarge(8);
        Assert.Equal(first, (nint)buffer.Ptr);
        Assert.Equal(16, buffer.Size);

        buffer.Enlarge(64);
        Assert.Equal(64, buffer.Size);
        new Span<byte>(buffer.Ptr, 64).Fill(1);

        buffer.Free();
        Assert.True(buffer.Ptr == null);
        Assert.Equal(0, buffer.Size);
    }
}
