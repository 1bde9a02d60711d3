/*
 * Produces a frosted-glass copy of an overlay's background image on a worker thread, caching one
 * task per view-model so that repeated requests share the same work. The pipeline shrinks the
 * image by a factor tied to the monitor scale, applies a separable Gaussian blur, and enlarges it
 * back. It then marks pixels that differ from their 9×9 local mean, cleans that mask with a
 * one-pixel erode followed by a dilate, blurs lightly again, and adds grain to the marked pixels.
 * The helpers work in place on the bitmap's packed 32-bit pixels and split rows, columns or pixels
 * across Parallel.For.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Dalvator;

public class BlurredImageProvider
{
    /// <summary>
    /// Maps each view-model instance to the task that computes its blur; storing the task rather
    /// than the bitmap lets callers arriving while the blur still runs await the same work.
    /// </summary>
    private readonly Dictionary<OverlayWindowVM, Task<BitmapSource>>
        cache = new();

    /// <summary>
    ///     Returns asynchronously blurred image based on the given overlay window view-model.
    /// </summary>
    /// <param name="overlayWindowVM"> Overlay window VM with background image. monitor scale factor needs to be set to the
    /// main monitor's scale factor.</param>
    /// <returns> A task that resolves to the blurred image. </returns>
    public Task<BitmapSource> GetBlurredImageAsync(OverlayWindowVM overlayWindowVM)
    {
        // The lock covers only lookup and insertion; the blur itself runs outside it on the thread
        // pool.
        lock (cache)
        {
            if (cache.TryGetValue(overlayWindowVM, out var blurredImage)) return blurredImage;

            // An unfrozen WPF bitmap can only be used on the thread that owns it, so it is frozen
            // here on the caller's thread before the worker reads it.
            if (!overlayWindowVM.BackgroundImage.IsFrozen)
                overlayWindowVM.BackgroundImage.Freeze();
            blurredImage = Task.Run(() =>
            {
                var frozen = CreateBlurredImage(overlayWindowVM.BackgroundImage, overlayWindowVM.MonitorScaleFactor);
                // Freezing the result lets the UI thread use a bitmap created on a pool thread.
                frozen.Freeze();
                return (BitmapSource)frozen;
            });

            // The task is stored before it completes, and it stays cached whatever its outcome, so
            // later callers get the same task.
            cache[overlayWindowVM] = blurredImage;
            return blurredImage;
        }
    }

    /// <summary>
    /// At scale 1.5 the image is shrunk 6 times (round 6.0), blurred with radius ceil(30/6)=5,
    /// enlarged back, blurred again with radius ceil(4/1.5)=3, and grained with σ 37.5 on marked
    /// pixels; at scale 1 these are 4, 5, 4 and 25.
    /// </summary>
    private static WriteableBitmap CreateBlurredImage(BitmapSource src, double monitorScaleFactor)
    {
        if (src is null) throw new ArgumentNullException(nameof(src));

        // 1. blur + downSample
        var downSampleFactor = Math.Max(1, (int)Math.Round(4 * monitorScaleFactor)); // How many times smaller the image should be relative to the original
        // Dividing by the shrink factor keeps the blur roughly the same size in original pixels,
        // since it runs on the smaller image.
        var blurStrength = Math.Max(1, (int)Math.Ceiling(20 * monitorScaleFactor / downSampleFactor));

        // The new WriteableBitmap leaves src unchanged, and src still supplies the original size
        // for the enlargement.
        var wb = new WriteableBitmap(src);
        // Integer division truncates: 1920×1080 with factor 6 becomes 320×180.
        if (downSampleFactor > 1)
            wb = wb.Resize(wb.PixelWidth / downSampleFactor,
                wb.PixelHeight / downSampleFactor,
                WriteableBitmapExtensions.Interpolation.Bilinear);

        GaussianBlur(wb, blurStrength);
        // Enlarging to src's exact pixel size makes the output the same size as the input, and the
        // mask and noise passes work at full resolution.
        if (downSampleFactor > 1)
            wb = wb.Resize(src.PixelWidth, src.PixelHeight, // scale back up to original size
                WriteableBitmapExtensions.Interpolation.Bilinear);

        // 2. make mask & erode
        var mask = BuildMaskAdapt(wb, 14);
        // The mask is taken from the blurred image with threshold 14; eroding then dilating by one
        // pixel drops marked spots too small to hold a 3×3 square, while larger regions keep
        // roughly their shape.
        MaskErode(mask, wb.PixelWidth, wb.PixelHeight, 1);
        MaskDilate(mask, wb.PixelWidth, wb.PixelHeight, 1);

        // 3. Additional blur
        var blurStrengthAfterMask = Math.Max(1, (int)Math.Ceiling(4D / monitorScaleFactor));
        // This second blur covers the whole image; the mask only decides where noise goes.
        GaussianBlur(wb, blurStrengthAfterMask);

        // 4. add white noise
        var noiseOnAllPixels = 25 * monitorScaleFactor; // Foreground pixels get this noise
        // With this value at 0, unmarked pixels get no grain; AddWhiteNoise still runs because the
        // foreground sigma is positive.
        var noiseOnDarkPixels = 0 * monitorScaleFactor; // Background pixels get this noise
        AddWhiteNoise(wb, mask, noiseOnAllPixels, noiseOnDarkPixels);


        return wb;
    }

    #region Helper Code

    /// <summary>
    /// Blurs in place with two passes, horizontal from the pixels into tmp and then vertical from
    /// tmp back into the pixels, clamping coordinates past an edge to the edge pixel. Parallel.For
    /// returns only after all iterations finish, so the vertical pass never reads a half-written
    /// tmp. A radius below 1 leaves the image unchanged.
    /// </summary>
    private static unsafe void GaussianBlur(WriteableBitmap wb, int r)
    {
        if (r < 1)
            return;

        var w = wb.PixelWidth;
        var h = wb.PixelHeight;
        var pxCount = w * h;

        var kernel = BuildKernel(r);

        using var ctx = wb.GetBitmapContext();
        var src = ctx.Pixels;
        var tmp = new int[pxCount];

        // horizontal
        Parallel.For(0, h, y =>
        {
            var row = y * w;
            for (var x = 0; x < w; x++)
            {
                float b = 0;
                float g = 0;
                float rR = 0;
                float a = 0;
                for (var k = -r; k <= r; k++)
                {
                    var xi = Clamp(x + k, 0, w - 1);
                    var p = src[row + xi];
                    var wgt = kernel[k + r];
                    // Each byte of the packed pixel (blue lowest, alpha highest) is weighted
                    // separately; because the kernel sums to 1, a flat area keeps its value.
                    b += (p & 0xff) * wgt;
                    g += ((p >> 8) & 0xff) * wgt;
                    rR += ((p >> 16) & 0xff) * wgt;
                    a += ((p >> 24) & 0xff) * wgt;
                }

                // ClampByte truncates after clamping to 0–255, so the sums round down.
                tmp[row + x] = ClampByte(a) << 24 | ClampByte(rR) << 16 | ClampByte(g) << 8 | ClampByte(b);
            }
        });

        // vertical
        Parallel.For(0, w, x =>
        {
            for (var y = 0; y < h; y++)
            {
                float b = 0;
                float g = 0;
                float rR = 0;
                float a = 0;
                for (var k = -r; k <= r; k++)
                {
                    var yi = Clamp(y + k, 0, h - 1);
                    var p = tmp[yi * w + x];
                    var wgt = kernel[k + r];
                    b += (p & 0xff) * wgt;
                    g += ((p >> 8) & 0xff) * wgt;
                    rR += ((p >> 16) & 0xff) * wgt;
                    a += ((p >> 24) & 0xff) * wgt;
                }

                src[y * w + x] = ClampByte(a) << 24 | ClampByte(rR) << 16 | ClampByte(g) << 8 | ClampByte(b);
            }
        });
    }

    /// <summary>
    /// Builds a normalized 1-D Gaussian with sigma = r/3, so the kernel ends at three sigma. For
    /// r=3, sigma is 1 and len is 7, with weights proportional to exp(-x²/2) for x from -3 to 3,
    /// divided by their sum so that they total 1.
    /// </summary>
    private static float[] BuildKernel(int r)
    {
        var sigma = r / 3f;
        float sum = 0;
        var len = r * 2 + 1;
        var k = new float[len];
        for (var i = 0; i < len; i++)
        {
            var x = i - r;
            k[i] = (float)Math.Exp(-(x * x) / (2f * sigma * sigma));
            sum += k[i];
        }

        for (var i = 0; i < len; i++) k[i] /= sum;

        return k;
    }

    /// <summary>
    /// Uses a 9×9 box mean, computed separably with clamped edges, as each pixel's local
    /// background. A pixel is set to 255 when its largest red, green or blue difference from that
    /// mean exceeds thr, and to 0 otherwise; alpha is ignored. Example: red 200 against a mean red
    /// of 180 differs by 20 &gt; 14, so the pixel is marked.
    /// </summary>
    private static unsafe byte[] BuildMaskAdapt(WriteableBitmap wb, byte thr)
    {
        var w = wb.PixelWidth;
        var h = wb.PixelHeight;
        var px = w * h;
        var mask = new byte[px];
        var win = 9; // 9×9
        const int rad = 4;

        using var ctx = wb.GetBitmapContext(ReadWriteMode.ReadOnly);
        var src = ctx.Pixels;
        var tmp = new int[px];
        var bg = new int[px];

        // horizontal mean
        Parallel.For(0, h, y =>
        {
            var row = y * w;
            for (var x = 0; x < w; x++)
            {
                long b = 0;
                long g = 0;
                long rR = 0;
                for (var k = -rad; k <= rad; k++)
                {
                    var xi = Clamp(x + k, 0, w - 1);
                    var p = src[row + xi];
                    b += p & 0xff;
                    g += (p >> 8) & 0xff;
                    rR += (p >> 16) & 0xff;
                }

                // Division by 9 truncates the mean, and alpha is dropped, so the high byte stays
                // zero.
                tmp[row + x] = (int)(rR / win) << 16 | (int)(g / win) << 8 | (int)(b / win);
            }
        });

        // vertical mean
        Parallel.For(0, w, x =>
        {
            for (var y = 0; y < h; y++)
            {
                long b = 0;
                long g = 0;
                long rR = 0;
                for (var k = -rad; k <= rad; k++)
                {
                    var yi = Clamp(y + k, 0, h - 1);
                    var p = tmp[yi * w + x];
                    b += p & 0xff;
                    g += (p >> 8) & 0xff;
                    rR += (p >> 16) & 0xff;
                }

                bg[y * w + x] = (int)(rR / win) << 16 | (int)(g / win) << 8 | (int)(b / win);
            }
        });

        // contrast
        Parallel.For(0, px, idx =>
        {
            var p = src[idx];
            var b = bg[idx];
            var dr = Math.Abs(((p >> 16) & 0xff) - ((b >> 16) & 0xff));
            var dg = Math.Abs(((p >> 8) & 0xff) - ((b >> 8) & 0xff));
            var db = Math.Abs((p & 0xff) - (b & 0xff));
            var diff = Math.Max(Math.Max(dr, dg), db);
            mask[idx] = diff > thr ? (byte)255 : (byte)0;
        });

        return mask;
    }

    /// <summary>
    /// A pixel becomes 255 only if every pixel in its (2r+1)² square was nonzero in the copy taken
    /// before the pass; reading from the copy makes the result independent of processing order.
    /// Pixels within r of the border are not visited and keep their value.
    /// </summary>
    private static void MaskErode(byte[] m, int w, int h, int r)
    {
        if (r < 1) return;

        var src = (byte[])m.Clone();

        Parallel.For(r, h - r, y =>
        {
            var row = y * w;
            for (var x = r; x < w - r; x++)
            {
                var on = true;
                // The "&& on" test stops scanning further rows once a zero is found.
                for (var dy = -r; dy <= r && on; dy++)
                    for (var dx = -r; dx <= r; dx++)
                        on &= src[(y + dy) * w + x + dx] != 0;

                m[row + x] = on ? (byte)255 : (byte)0;
            }
        });
    }

    /// <summary>
    /// Counterpart of MaskErode: a pixel becomes 255 if any pixel in its square was nonzero, with
    /// the same copy and border rules.
    /// </summary>
    private static void MaskDilate(byte[] m, int w, int h, int r)
    {
        if (r < 1) return;

        var src = (byte[])m.Clone();

        Parallel.For(r, h - r, y =>
        {
            var row = y * w;
            for (var x = r; x < w - r; x++)
            {
                var on = false;
                for (var dy = -r; dy <= r && !on; dy++)
                    for (var dx = -r; dx <= r; dx++)
                        on |= src[(y + dy) * w + x + dx] != 0;

                m[row + x] = on ? (byte)255 : (byte)0;
            }
        });
    }

    /// <summary>
    /// Random is not safe for concurrent use, so each worker thread gets its own instance, seeded
    /// from the hash of a new GUID.
    /// </summary>
    private static readonly ThreadLocal<Random> _rng =
        new(() => new Random(Guid.NewGuid().GetHashCode()), false);

    /// <summary>
    ///     Adds per‑channel normally distributed white noise to a BGRA bitmap.
    /// </summary>
    /// <param name="wb">WriteableBitmap containing the image (Pbgra32 format).</param>
    /// <param name="mask">Byte array same size as bitmap. 255 marks foreground pixels, 0 marks background.</param>
    /// <param name="sigmaFg">Noise σ for foreground pixels (0 disables noise there).</param>
    /// <param name="sigmaBg">Noise σ for background pixels (0 disables noise there).</param>
    private static unsafe void AddWhiteNoise(
        WriteableBitmap wb,
        byte[] mask,
        double sigmaFg,
        double sigmaBg)
    {
        var w = wb.PixelWidth;
        var h = wb.PixelHeight;
        var count = w * h;

        if (sigmaFg <= 0 && sigmaBg <= 0)
            return; // nothing to do

        using var ctx = wb.GetBitmapContext();
        var px = ctx.Pixels;

        Parallel.For(0, count, i =>
        {
            // Marked pixels use sigmaFg and the others sigmaBg; a sigma of zero or less leaves the
            // pixel untouched, alpha included.
            var sigma = mask[i] != 0 ? sigmaFg : sigmaBg;
            if (sigma <= 0) return;

            // unpack
            var v = px[i];
            var b = v & 0xFF;
            var g = (v >> 8) & 0xFF;
            var r = (v >> 16) & 0xFF;

            // The same offset is added to red, green and blue, so the grain changes brightness
            // without tinting; a sample of 0.4 with sigma 25 gives n = 10.
            var n = (int)Math.Round(GaussRand(_rng.Value!) * sigma);

            // Alpha is forced to 255 on every pixel that receives noise.
            px[i] = unchecked((int)0xFF000000)
                    | (ClampByte(r + n) << 16)
                    | (ClampByte(g + n) << 8)
                    | ClampByte(b + n);
        });
    }

    private static int Clamp(int v, int min, int max)
    {
        return v < min ? min : v > max ? max : v;
    }

    /// <summary>
    /// Values between 0 and 255 are truncated, so 12.9 gives 12.
    /// </summary>
    private static int ClampByte(double v)
    {
        return v < 0 ? 0 : v > 255 ? 255 : (int)v;
    }

    /// <summary>
    /// Box–Muller transform giving a standard normal sample; u1 is 1 minus NextDouble, so it lies
    /// in (0,1] and Math.Log never receives 0.
    /// </summary>
    private static double GaussRand(Random rnd)
    {
        var u1 = 1 - rnd.NextDouble();
        var u2 = rnd.NextDouble();
        return Math.Sqrt(-2 * Math.Log(u1)) * Math.Cos(2 * Math.PI * u2);
    }

    #endregion
}

/// <summary>
/// Carries a single scale factor through an event; it is fixed at construction.
/// </summary>
public sealed class CoordinatesRescaledEventArgs : EventArgs
{
    public double Factor { get; }

    public CoordinatesRescaledEventArgs(double factor)
    {
        Factor = factor;
    }
}
