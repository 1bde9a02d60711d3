/*
 * Keeps the mouse pointer's latest position and shape from Desktop Duplication frames and paints
 * it, with optional highlights, onto each captured image. The capturer calls
 * UpdatePositionAndShape for each acquired frame. That call turns the DXGI pointer shape into a
 * BGRA draw image and, for shapes that invert the screen, a second XOR image; both are held in
 * unmanaged buffers that are reused from one shape to the next. Draw then paints the highlight
 * disc, the fading click rings and the pointer itself, in that order. Click rings come from a
 * mouse hook on another thread through a concurrent queue, and each is stamped with a time from
 * the shared stopwatch.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using MouseHook;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Dxgi;

namespace ScreenCaptureDda
{
    public unsafe class MousePointer : BaseDisposable
    {
        /// <summary>
        /// Base diameter in pixels at a scale factor of 1; DrawPointerHighlight multiplies it by
        /// the monitor scale, so a scale of 1.5 gives 84 pixels.
        /// </summary>
        private const int PointerHighlightDiameter = 56;

        /// <summary>
        /// Starting ring diameter at scale 1; each ring shrinks linearly from this size to zero
        /// over ClickHighlightDuration.
        /// </summary>
        private const int ClickHighlightMaxDiameter = 48;

        private static readonly TimeSpan ClickHighlightDuration = TimeSpan.FromMilliseconds(500);

        private readonly ILogger logger;

        private readonly MonitorInfo monitorInfo;

        private readonly bool showMousePointer;

        private readonly bool highlightMousePointer;

        private readonly bool highlightMouseClicks;

        /// <summary>
        /// Top-left of the capture area inside the monitor; it is subtracted from every position so
        /// that coordinates refer to the captured image and not to the monitor.
        /// </summary>
        private readonly Point captureAreaPosition;

        /// <summary>
        /// Shared time base for click expiry: clicks are recorded only while it runs, and its
        /// timestamps and Frequency turn durations into ticks.
        /// </summary>
        private readonly StoppableStopwatch stopwatch;

        /// <summary>
        /// Receives the shape exactly as GetFramePointerShape returns it; the buffer is reused and
        /// only grows.
        /// </summary>
        private readonly UnmanagedBuffer shapeRawBuffer = new UnmanagedBuffer();

        /// <summary>
        /// Holds BGRA pixels that are drawn normally over the image, either opaque or transparent;
        /// it backs shapeDrawImage.
        /// </summary>
        private readonly UnmanagedBuffer shapeDrawBuffer = new UnmanagedBuffer();

        /// <summary>
        /// Holds pixels that are combined with the image through XorImage; it backs shapeXorImage.
        /// </summary>
        private readonly UnmanagedBuffer shapeXorBuffer = new UnmanagedBuffer();

        private readonly MouseButtonMonitor? mouseButtonMonitor;

        /// <summary>
        /// The hook callback writes to this queue and the capture thread reads it while drawing.
        /// Entries are in expiry order, because each one is enqueued at the current time plus the
        /// same duration.
        /// </summary>
        private readonly ConcurrentQueue<ClickHighlight> activeClickHighlights = new ConcurrentQueue<ClickHighlight>();

        private bool mouseVisible;

        /// <summary>
        /// Top-left corner where the shape bitmap is drawn, in capture-area coordinates.
        /// </summary>
        private Point mouseShapePosition;

        /// <summary>
        /// Pointer tip taken from GetCursorPos, in capture-area coordinates; both kinds of
        /// highlight are centered on it.
        /// </summary>
        private Point mouseTipPosition;

        /// <summary>
        /// Null until a shape has been received.
        /// </summary>
        private RawImage? shapeDrawImage;

        /// <summary>
        /// Stays null for plain color shapes, which need no XOR layer.
        /// </summary>
        private RawImage? shapeXorImage;

        /// <summary>
        /// Cached translucent yellow disc, rebuilt only when the scaled diameter changes.
        /// </summary>
        private Bitmap? pointerHighlightBitmap;

        public MousePointer(
            string monitorName,
            bool showMousePointer,
            bool highlightMousePointer,
            bool highlightMouseClicks,
            Point captureAreaPosition,
            StoppableStopwatch stopwatch,
            ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.CreateLogger<MousePointer>();
            this.monitorInfo = new MonitorInfo(monitorName);
            this.showMousePointer = showMousePointer;
            this.highlightMousePointer = highlightMousePointer;
            this.highlightMouseClicks = highlightMouseClicks;
            this.captureAreaPosition = captureAreaPosition;
            this.stopwatch = stopwatch;

            // Without click highlighting no hook monitor is created and the field stays null,
            // which Dispose checks for.
            if (highlightMouseClicks)
            {
                this.mouseButtonMonitor = new MouseButtonMonitor(loggerFactory.CreateLogger<MouseButtonMonitor>());
                this.mouseButtonMonitor.MouseButtonEvent += this.MouseButtonEvent;
            }
        }

        /// <summary>
        /// Reads the pointer shape for the frame described by frameInfo, so it has to be called
        /// while that frame is still held.
        /// </summary>
        internal void UpdatePositionAndShape(ComPtr<IDXGIOutputDuplication> outputDuplication, in DXGI_OUTDUPL_FRAME_INFO frameInfo)
        {
            if (outputDuplication.Ptr == null)
            {
                throw new ArgumentNullException(nameof(outputDuplication));
            }

            // A LastMouseUpdateTime of zero means the frame carries no pointer change, so the
            // previous position and shape stay in use.
            if (frameInfo.LastMouseUpdateTime == 0)
            {
                return;
            }

            // Position is updated first because it also refreshes visibility, which Draw checks
            // before anything else.
            this.UpdatePosition(in frameInfo);
            this.UpdateShape(outputDuplication, in frameInfo);
        }

        internal void Draw(RawImage image)
        {
            // A hidden pointer suppresses every overlay, click rings included, until a frame
            // reports it visible again.
            if (!this.mouseVisible)
            {
                return;
            }

            // Highlights are painted before the shape so that the pointer stays on top of them.
            if (this.highlightMousePointer)
            {
                this.DrawPointerHighlight(image);
            }

            if (this.highlightMouseClicks)
            {
                this.DrawClickHighlights(image);
            }

            if (this.showMousePointer)
            {
                if (this.shapeDrawImage is not null)
                {
                    image.DrawImage(this.shapeDrawImage, this.mouseShapePosition);
                }

                if (this.shapeXorImage is not null)
                {
                    image.XorImage(this.shapeXorImage, this.mouseShapePosition);
                }
            }
        }

        private void MouseButtonEvent(object? sender, MouseButtonEventArgs e)
        {
            // Only presses create rings, and only while the stopwatch runs, so clicks made while
            // it is stopped leave nothing behind.
            if (e.ButtonState == MouseButtonState.Pressed && this.stopwatch.IsStarted)
            {
                var position = e.Position;

                var monitorBounds = this.monitorInfo.GetRectangle();
                // The hook reports screen coordinates, so the monitor origin and then the
                // capture-area offset are removed. For example, a click at (2100, 300) on a
                // monitor at (1920, 0), with the area at (100, 50), lands at (80, 250).
                position.Offset(-monitorBounds.X, -monitorBounds.Y);
                position.Offset(-this.captureAreaPosition.X, -this.captureAreaPosition.Y);

                // Expiry is the current time plus 0.5 s in stopwatch ticks; with a Frequency of
                // 10,000,000 this adds 5,000,000 ticks.
                this.activeClickHighlights.Enqueue(new ClickHighlight(
                    position: position,
                    expirationTimestamp: this.stopwatch.GetTimestamp() + (long)(ClickHighlightDuration.TotalSeconds * this.stopwatch.Frequency)));
            }
        }

        private void UpdatePosition(in DXGI_OUTDUPL_FRAME_INFO frameInfo)
        {
            // When the pointer is hidden, the stored positions are left as they were and Draw
            // skips everything.
            this.mouseVisible = frameInfo.PointerPosition.Visible;

            if (!this.mouseVisible)
            {
                return;
            }

            // DXGI gives the shape's top-left relative to this output, so only the capture-area
            // offset is removed here.
            this.mouseShapePosition = frameInfo.PointerPosition.Position;
            this.mouseShapePosition.Offset(-this.captureAreaPosition.X, -this.captureAreaPosition.Y);

            // The DXGI position is the shape's corner and not the tip, so the tip is read
            // separately. GetCursorPos returns virtual-screen coordinates, which is why both
            // offsets are removed below.
            var result = PInvoke.GetCursorPos(out this.mouseTipPosition);

            if (!result)
            {
                throw new WinApiException("GetCursorPos()", new Win32Exception());
            }

            var monitorBounds = this.monitorInfo.GetRectangle();

            this.mouseTipPosition.Offset(-monitorBounds.X, -monitorBounds.Y);
            this.mouseTipPosition.Offset(-this.captureAreaPosition.X, -this.captureAreaPosition.Y);

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug(
                    "Mouse position updated: ShapeX={shapeX}, ShapeY={shapeY}, TipX={tipX}, TipY={tipY}",
                    this.mouseShapePosition.X,
                    this.mouseShapePosition.Y,
                    this.mouseTipPosition.X,
                    this.mouseTipPosition.Y);
            }
        }

        private void UpdateShape(ComPtr<IDXGIOutputDuplication> outputDuplication, in DXGI_OUTDUPL_FRAME_INFO frameInfo)
        {
            // A size of zero means the shape has not changed, so the images already converted are
            // kept.
            if (frameInfo.PointerShapeBufferSize == 0)
            {
                return;
            }

            // The buffer is grown to the size DXGI announced before the call, and its actual size
            // is passed in so DXGI knows how much it may write.
            this.shapeRawBuffer.Enlarge((int)frameInfo.PointerShapeBufferSize);

            outputDuplication.Ptr->GetFramePointerShape(
                (uint)this.shapeRawBuffer.Size,
                this.shapeRawBuffer.Ptr,
                out uint requiredBufferSize,
                out var shapeInfo)
                .ThrowOnFailure("outputDuplication.GetFramePointerShape()");

            var shapeType = (DXGI_OUTDUPL_POINTER_SHAPE_TYPE)shapeInfo.Type;

            // Each branch replaces shapeDrawImage and either sets or clears shapeXorImage, so
            // nothing left over from an earlier shape of another type gets drawn.
            switch (shapeType)
            {
                case DXGI_OUTDUPL_POINTER_SHAPE_TYPE.DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MONOCHROME:
                    this.ProcessShapeTypeMonochrome((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
                    break;

                case DXGI_OUTDUPL_POINTER_SHAPE_TYPE.DXGI_OUTDUPL_POINTER_SHAPE_TYPE_COLOR:
                    this.ProcessShapeTypeColor((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
                    break;

                case DXGI_OUTDUPL_POINTER_SHAPE_TYPE.DXGI_OUTDUPL_POINTER_SHAPE_TYPE_MASKED_COLOR:
                    this.ProcessShapeTypeMaskedColor((int)shapeInfo.Width, (int)shapeInfo.Height, (int)shapeInfo.Pitch);
                    break;

                default:
                    throw new InvalidOperationException($"Unknown pointer shape type: {shapeType}.");
            }

            if (this.logger.IsEnabled(LogLevel.Debug))
            {
                this.logger.LogDebug(
                    "Mouse shape updated: BufferSize={bufferSize}, Width={width}, Height={height}, Stride={stride}, Type={type}",
                    requiredBufferSize,
                    shapeInfo.Width,
                    shapeInfo.Height,
                    shapeInfo.Pitch,
                    shapeType);
            }
        }

        /// <summary>
        /// Monochrome shapes are 1 bit per pixel, with an AND mask stacked above an XOR mask and
        /// each row stride bytes long. The reported height counts both masks, so it is halved here.
        /// For example, a 32×64 report gives a 32×32 pointer, 128-byte output rows and 4096 bytes
        /// per plane.
        /// </summary>
        private void ProcessShapeTypeMonochrome(int width, int height, int stride)
        {
            height /= 2;

            var pixelStride = width * 4;
            var bufferSize = height * pixelStride;

            this.shapeDrawBuffer.Enlarge(bufferSize);
            this.shapeXorBuffer.Enlarge(bufferSize);

            var srcAndPlane = this.shapeRawBuffer.Ptr;
            // The XOR mask begins right after the halved number of AND-mask rows.
            var srcXorPlane = this.shapeRawBuffer.Ptr + height * stride;

            var dstDrawPlane = this.shapeDrawBuffer.Ptr;
            var dstXorPlane = this.shapeXorBuffer.Ptr;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Bits are read most significant first: pixel 10 reads bit 5 of byte 1.
                    var iByte = x >> 3;
                    var iBit = 7 - (x & 7);
                    var andBit = (srcAndPlane[iByte] >> iBit) & 1;
                    var xorBit = (srcXorPlane[iByte] >> iBit) & 1;

                    // The four AND/XOR combinations become opaque black, transparent (screen
                    // unchanged), opaque white, and screen inversion. Inversion is stored as
                    // 0x00FFFFFF in the XOR plane so that all three color channels flip.
                    if (andBit == 0 && xorBit == 0)
                    {
                        ((int*)dstDrawPlane)[x] = unchecked((int)0xFF000000);
                        ((int*)dstXorPlane)[x] = 0x00000000;
                    }
                    else if (andBit != 0 && xorBit == 0)
                    {
                        ((int*)dstDrawPlane)[x] = 0x00000000;
                        ((int*)dstXorPlane)[x] = 0x00000000;
                    }
                    else if (andBit == 0 && xorBit != 0)
                    {
                        ((int*)dstDrawPlane)[x] = unchecked((int)0xFFFFFFFF);
                        ((int*)dstXorPlane)[x] = 0x00000000;
                    }
                    else if (andBit != 0 && xorBit != 0)
                    {
                        ((int*)dstDrawPlane)[x] = 0x00000000;
                        ((int*)dstXorPlane)[x] = 0x00FFFFFF;
                    }
                }

                // Source rows advance by the DXGI pitch, while destination rows advance by the
                // packed width of 4 bytes per pixel.
                srcAndPlane += stride;
                srcXorPlane += stride;
                dstDrawPlane += pixelStride;
                dstXorPlane += pixelStride;
            }

            this.shapeDrawImage = new RawImage(new ImageFormat(new Size(width, height), PixelFormat.BGRA), this.shapeDrawBuffer.Ptr, pixelStride);
            this.shapeXorImage = new RawImage(new ImageFormat(new Size(width, height), PixelFormat.BGRA), this.shapeXorBuffer.Ptr, pixelStride);
        }

        /// <summary>
        /// Color shapes are already BGRA with alpha for each pixel, so they are copied as they are,
        /// the DXGI pitch is kept as the stride and no XOR layer is used.
        /// </summary>
        private void ProcessShapeTypeColor(int width, int height, int stride)
        {
            var bufferSize = height * stride;
            this.shapeDrawBuffer.Enlarge(bufferSize);

            Buffer.MemoryCopy(this.shapeRawBuffer.Ptr, this.shapeDrawBuffer.Ptr, this.shapeDrawBuffer.Size, bufferSize);

            this.shapeDrawImage = new RawImage(new ImageFormat(new Size(width, height), PixelFormat.BGRA), this.shapeDrawBuffer.Ptr, stride);
            this.shapeXorImage = null;
        }

        /// <summary>
        /// In masked-color shapes the alpha byte works as a mask. Zero means the RGB value replaces
        /// the screen pixel; any other value means the RGB value is XOR-ed with the screen.
        /// </summary>
        private void ProcessShapeTypeMaskedColor(int width, int height, int stride)
        {
            var bufferSize = height * stride;

            this.shapeDrawBuffer.Enlarge(bufferSize);
            this.shapeXorBuffer.Enlarge(bufferSize);

            var srcImage = this.shapeRawBuffer.Ptr;
            var dstDrawImage = this.shapeDrawBuffer.Ptr;
            var dstXorImage = this.shapeXorBuffer.Ptr;

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    var pixel = *(uint*)((int*)srcImage + x);

                    // With alpha zero, the color is drawn fully opaque; otherwise the draw plane
                    // stays transparent and the bare RGB goes into the XOR plane, so 0xFF00FF00
                    // becomes an XOR of 0x0000FF00.
                    if ((pixel & 0xFF000000) == 0)
                    {
                        ((int*)dstDrawImage)[x] = (int)pixel | unchecked((int)0xFF000000);
                        ((int*)dstXorImage)[x] = 0x00000000;
                    }
                    else
                    {
                        ((int*)dstDrawImage)[x] = 0x00000000;
                        ((int*)dstXorImage)[x] = (int)pixel & 0x00FFFFFF;
                    }
                }

                // All three buffers step by the DXGI pitch, so the output images share its row
                // layout.
                srcImage += stride;
                dstDrawImage += stride;
                dstXorImage += stride;
            }

            this.shapeDrawImage = new RawImage(new ImageFormat(new Size(width, height), PixelFormat.BGRA), this.shapeDrawBuffer.Ptr, stride);
            this.shapeXorImage = new RawImage(new ImageFormat(new Size(width, height), PixelFormat.BGRA), this.shapeXorBuffer.Ptr, stride);
        }

        private void DrawPointerHighlight(RawImage image)
        {
            // The scale factor is read on every draw, so a scale change takes effect through a
            // rebuilt disc on the next frame.
            var monitorScaleFactor = this.monitorInfo.GetScaleFactor();
            var highlightDiameter = (int)Math.Round(PointerHighlightDiameter * monitorScaleFactor);

            // Only the width is compared, because the disc is always square.
            if (this.pointerHighlightBitmap is not null && this.pointerHighlightBitmap.Width != highlightDiameter)
            {
                this.pointerHighlightBitmap.Dispose();
                this.pointerHighlightBitmap = null;
            }

            if (this.pointerHighlightBitmap is null)
            {
                this.pointerHighlightBitmap = new Bitmap(highlightDiameter, highlightDiameter);

                using var graphics = Graphics.FromImage(this.pointerHighlightBitmap);
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                using var brush = new SolidBrush(color: Color.FromArgb(128, Color.Yellow));
                graphics.FillEllipse(brush, 0, 0, highlightDiameter, highlightDiameter);
            }

            // Centers the disc on the tip: an 84-pixel disc is drawn 42 pixels up and to the left
            // of the tip.
            image.DrawImage(
                this.pointerHighlightBitmap,
                new Point(
                    this.mouseTipPosition.X - this.pointerHighlightBitmap.Width / 2,
                    this.mouseTipPosition.Y - this.pointerHighlightBitmap.Height / 2));
        }

        private void DrawClickHighlights(RawImage image)
        {
            var now = this.stopwatch.GetTimestamp();

            // Expired entries are removed only from the head; since entries expire in queue order,
            // the first live entry ends the sweep.
            while (this.activeClickHighlights.TryPeek(out var highlight))
            {
                if (highlight.ExpirationTimestamp > now)
                {
                    break;
                }

                this.activeClickHighlights.TryDequeue(out _);
            }

            // GDI+ needs a Bitmap, so one is built over the pinned pixel memory of the image and
            // the rings are drawn straight into the frame. The using declarations release graphics
            // and bitmap before the pin.
            if (this.activeClickHighlights.Count > 0)
            {
                using var handle = image.Data[0].Pin();
                using var bitmap = new Bitmap(image.Format.Width, image.Format.Height, image.Stride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, (nint)handle.Pointer);
                using var graphics = Graphics.FromImage(bitmap);
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                var monitorScaleFactor = this.monitorInfo.GetScaleFactor();

                // Enumerating a ConcurrentQueue works on a snapshot, so clicks the hook adds in
                // the meantime are drawn on a later frame.
                foreach (var highlight in this.activeClickHighlights)
                {
                    var remainingTimestamp = highlight.ExpirationTimestamp - now;
                    var totalTimestamp = (long)(ClickHighlightDuration.TotalSeconds * this.stopwatch.Frequency);
                    // Fraction of life left, from 1 at the click down to 0 at expiry, clamped to
                    // that range.
                    var relativeRemainingTimestamp = MathEx.Clamp((double)remainingTimestamp / totalTimestamp, 0, 1);

                    // At scale 1, a ring halfway through its life is 24 pixels across.
                    var diameter = (float)(ClickHighlightMaxDiameter * monitorScaleFactor * relativeRemainingTimestamp);

                    // Rings smaller than about one scaled pixel are skipped.
                    if (diameter >= monitorScaleFactor)
                    {
                        var thickness = (float)(4 * monitorScaleFactor);
                        // This value is passed as the pen's alpha. It rises from 0 at the click to
                        // 192 once a quarter of the life has passed, then stays there; at 0.875
                        // remaining it is 96.
                        var redComponent = MathEx.Clamp((int)(192 * (1.0 - (relativeRemainingTimestamp < 0.75 ? 0.0 : (relativeRemainingTimestamp - 0.75) * 4.0))), 0, 255);

                        using var pen = new Pen(Color.FromArgb(redComponent, Color.Red), thickness);
                        var rectangle = new RectangleF(highlight.Position.X - diameter / 2, highlight.Position.Y - diameter / 2, diameter, diameter);
                        graphics.DrawEllipse(pen, rectangle);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.mouseButtonMonitor is not null)
                {
                    // Unsubscribing before disposing stops hook callbacks from enqueuing into this
                    // object.
                    this.mouseButtonMonitor.MouseButtonEvent -= this.MouseButtonEvent;
                    this.mouseButtonMonitor.Dispose();
                }

                this.pointerHighlightBitmap?.Dispose();

                this.shapeRawBuffer.Dispose();
                this.shapeDrawBuffer.Dispose();
                this.shapeXorBuffer.Dispose();

                // The images are dropped because they point into the buffers that were just freed.
                this.shapeDrawImage = null;
                this.shapeXorImage = null;
            }
        }

        /// <summary>
        /// Immutable record of one click: where it happened, in image coordinates, and the
        /// stopwatch tick at which it stops being drawn.
        /// </summary>
        private class ClickHighlight
        {
            public ClickHighlight(Point position, long expirationTimestamp)
            {
                this.Position = position;
                this.ExpirationTimestamp = expirationTimestamp;
            }

            public Point Position { get; }

            public long ExpirationTimestamp { get; }
        }
    }
}
