/*
 * Draws the scrolling-capture preview into a WPF bitmap sized to the panel. RenderPreview turns
 * panel size and DPI into a pixel target and asks the builder for a surface.
 * TryPrepareBackingBitmapAndBitmapSource reallocates the WriteableBitmap only when the surface or
 * DPI changes. After a reallocation every row is copied, otherwise only dirty rows, and
 * UpdateCroppedBitmapSource exposes just the filled region through PreviewBitmap.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Common;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using static Dalvator.ScrollingCapturePreviewBuilder;

#endregion

namespace Dalvator;

public partial class ScrollingCapturePreviewWindowVM : LocalizableObservableObject
{
    private readonly ILogger logger;

    public ScrollingCapturePreviewWindowVM(ILogger<ScrollingCapturePreviewWindowVM>? logger)
    {
        // The cast gives both operands of ?? a common type; with no logger supplied, calls go to a
        // no-op logger, so later code never checks for null.
        this.logger = (ILogger?)logger ?? NullLogger.Instance;
    }

    [ObservableProperty] private BitmapSource? previewBitmap;

    /// <summary>
    /// Pixel store reused across renders; the fields below record the width, capacity height,
    /// surface version and DPI it was built for.
    /// </summary>
    private WriteableBitmap? backingBitmap;
    private int backingWidth;
    private int backingHeight;
    private int lastSurfaceVersion;
    private double lastDpiScale;
    /// <summary>
    /// Height of the last published crop; reset to 0 on reallocation so the next update builds a
    /// crop over the new bitmap.
    /// </summary>
    private int lastCroppedHeight;

    public unsafe bool RenderPreview(ScrollingCapturePreviewBuilder builder, Size panelSize, double dpiScale)
    {
        if (builder is null)
            return false;

        // Size is a value type, so trimming 6 units here leaves the caller's value untouched.
        panelSize.Width -= 6;
        panelSize.Height -= 6;

        if (panelSize.Width <= 0 || panelSize.Height <= 0 || dpiScale <= 0)
            return false;

        // Device pixels from DIPs: a 406x306 panel at scale 1.5 becomes 400x300, then 600x450.
        var targetWidth = (int)Math.Round(panelSize.Width * dpiScale);
        var targetHeight = (int)Math.Round(panelSize.Height * dpiScale);

        // Rounding can still yield zero, e.g. a 6.4-wide panel trims to 0.4, which at scale 1.0
        // rounds to 0.
        if (targetWidth == 0 || targetHeight == 0)
            return false;

        var start = Stopwatch.GetTimestamp();

        var surfaceInfo = builder.EnsureSurfaceForTarget(targetWidth, targetHeight);

        if (surfaceInfo.Width <= 0 || surfaceInfo.CapacityHeight <= 0)
            return false;

        // Runs before Lock so the buffer written below belongs to the current allocation; true
        // means the fresh bitmap has no content yet, forcing the full copy.
        var recreated = TryPrepareBackingBitmapAndBitmapSource(surfaceInfo, dpiScale);

        if (backingBitmap is null)
            return false;

        // BackBuffer writes and AddDirtyRect are valid only while locked; the finally block
        // unlocks even if a copy throws.
        backingBitmap.Lock();

        try
        {
            var bufferPixels = (byte*)backingBitmap.BackBuffer;
            var stride = backingBitmap.BackBufferStride;

            int startY;
            int height;

            int contentHeight, contentWidth;

            if (recreated)
            {
                // Full copy when the WriteableBitmap has been recreated.
                builder.TryCopyAllRows(bufferPixels, stride, backingHeight, out contentHeight, out contentWidth);

                startY = 0;
                height = contentHeight;
            }
            else
            {
                builder.TryCopyDirtyRows(
                    bufferPixels,
                    stride,
                    backingHeight,
                    out startY,
                    out height,
                    out contentHeight,
                    out contentWidth);
            }

            // Update the cropped view to match the current content size.
            UpdateCroppedBitmapSource(contentWidth, contentHeight);

            // A zero height means the builder reported no changed rows, so no region is
            // invalidated.
            if (height > 0)
            {
                // Report only the freshly updated region as dirty.
                backingBitmap.AddDirtyRect(new Int32Rect(0, startY, contentWidth, height));
            }
        }
        finally
        {
            backingBitmap.Unlock();
        }

        if (logger.IsEnabled(LogLevel.Debug))
        {
            logger.LogDebug(
                "Rendered scrolling capture preview: target={targetWidth}x{targetHeight}, surfaceLevel={level}, surfaceSize={surfaceWidth}x{surfaceHeight}, surfaceVersion={version}, dpiScale={dpiScale} [time={time}ms]",
                targetWidth,
                targetHeight,
                surfaceInfo.Level,
                surfaceInfo.Width,
                surfaceInfo.ContentHeight,
                surfaceInfo.Version,
                dpiScale,
                start.GetDurationInWholeMillisecondsSince());
        }

        return true;
    }

    private bool TryPrepareBackingBitmapAndBitmapSource(
        PreviewSurfaceInfo surfaceInfo,
        double dpiScale)
    {
        // Reallocate only when surface size, version or DPI changes
        if (surfaceInfo.Width <= 0 || surfaceInfo.CapacityHeight <= 0 || dpiScale <= 0)
            return false;

        // DPI is compared with a small tolerance so floating-point noise does not force a
        // reallocation.
        if (backingBitmap is not null
            && backingWidth == surfaceInfo.Width
            && backingHeight == surfaceInfo.CapacityHeight
            && lastSurfaceVersion == surfaceInfo.Version
            && Math.Abs(lastDpiScale - dpiScale) < 0.0001)
        {
            return false;
        }

        backingWidth = surfaceInfo.Width;
        backingHeight = surfaceInfo.CapacityHeight;
        lastSurfaceVersion = surfaceInfo.Version;
        lastDpiScale = dpiScale;
        lastCroppedHeight = 0;

        backingBitmap = new WriteableBitmap(
            backingWidth,
            backingHeight,
            96 * dpiScale,
            96 * dpiScale,
            System.Windows.Media.PixelFormats.Bgra32,
            null);

        // Start with a minimal cropped view; we will update it to match
        // the true content height as the surface grows.
        PreviewBitmap = new CroppedBitmap(
            backingBitmap,
            new Int32Rect(0, 0, backingWidth, 1));

        return true;
    }

    private void UpdateCroppedBitmapSource(int contentWidth, int contentHeight)
    {
        if (contentWidth <= 0)
            return;

        // Height is clamped to 1..backingHeight; e.g. content 5000 rows high against a capacity of
        // 4096 is cropped at 4096.
        if (contentHeight <= 0)
            contentHeight = 1;

        if (contentHeight > backingHeight)
            contentHeight = backingHeight;

        // A new CroppedBitmap is published only when the clamped height differs from the last one.
        if (PreviewBitmap is not null && lastCroppedHeight == contentHeight)
            return;

        lastCroppedHeight = contentHeight;
        PreviewBitmap = new CroppedBitmap(
            backingBitmap!,
            new Int32Rect(0, 0, contentWidth, contentHeight));
    }
}
