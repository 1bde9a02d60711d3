// Stand-in for the WriteableBitmapEx package (WriteableBitmapEx.Wpf, not served): only the bilinear Resize and
// GetBitmapContext that Dalvator's BlurredImageProvider calls, for 32-bit pixel formats (Pbgra32/Bgra32).
// The context copies the pixels out on creation and, unless read-only, writes them back on Dispose.
using System;
using System.Windows;

namespace System.Windows.Media.Imaging;

public enum ReadWriteMode
{
    ReadOnly,
    ReadWrite
}

public sealed class BitmapContext : IDisposable
{
    private readonly WriteableBitmap bitmap;
    private readonly ReadWriteMode mode;

    internal int Width { get; }
    internal int Height { get; }
    public int[] Pixels { get; }

    internal BitmapContext(WriteableBitmap bitmap, ReadWriteMode mode)
    {
        this.bitmap = bitmap;
        this.mode = mode;
        Width = bitmap.PixelWidth;
        Height = bitmap.PixelHeight;
        Pixels = new int[Width * Height];
        bitmap.CopyPixels(Pixels, Width * 4, 0);
    }

    public void Dispose()
    {
        if (mode == ReadWriteMode.ReadWrite)
            bitmap.WritePixels(new Int32Rect(0, 0, Width, Height), Pixels, Width * 4, 0);
    }
}

public static class WriteableBitmapExtensions
{
    public enum Interpolation
    {
        Bilinear
    }

    public static BitmapContext GetBitmapContext(this WriteableBitmap bmp, ReadWriteMode mode = ReadWriteMode.ReadWrite)
    {
        return new BitmapContext(bmp, mode);
    }

    /// <summary>
    /// Returns a new bitmap of the given size in the source's format and DPI; pixel centres are aligned, so
    /// the corners map onto the corners.
    /// </summary>
    public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
    {
        using var srcContext = bmp.GetBitmapContext(ReadWriteMode.ReadOnly);
        int[] src = srcContext.Pixels;
        int sw = srcContext.Width, sh = srcContext.Height;
        var dst = new int[width * height];
        double fx = (double)sw / width, fy = (double)sh / height;

        for (int y = 0; y < height; y++)
        {
            double sy = Math.Clamp((y + 0.5) * fy - 0.5, 0, sh - 1);
            int y0 = (int)sy, y1 = Math.Min(y0 + 1, sh - 1);
            double wy = sy - y0;
            for (int x = 0; x < width; x++)
            {
                double sx = Math.Clamp((x + 0.5) * fx - 0.5, 0, sw - 1);
                int x0 = (int)sx, x1 = Math.Min(x0 + 1, sw - 1);
                double wx = sx - x0;
                int p00 = src[y0 * sw + x0], p01 = src[y0 * sw + x1], p10 = src[y1 * sw + x0], p11 = src[y1 * sw + x1];
                int result = 0;
                for (int shift = 0; shift < 32; shift += 8)
                {
                    double top = ((p00 >> shift) & 0xff) * (1 - wx) + ((p01 >> shift) & 0xff) * wx;
                    double bottom = ((p10 >> shift) & 0xff) * (1 - wx) + ((p11 >> shift) & 0xff) * wx;
                    result |= (int)Math.Round(top * (1 - wy) + bottom * wy) << shift;
                }
                dst[y * width + x] = result;
            }
        }

        var resized = new WriteableBitmap(width, height, bmp.DpiX, bmp.DpiY, bmp.Format, bmp.Palette);
        resized.WritePixels(new Int32Rect(0, 0, width, height), dst, width * 4, 0);
        return resized;
    }
}
