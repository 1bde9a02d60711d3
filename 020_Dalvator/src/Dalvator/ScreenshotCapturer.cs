/*
 * Takes a screenshot into a named shared-memory image through VideoModule. When an explicit API is
 * chosen it is used as given. Auto always captures with GDI, and then reads the captured pixels
 * back from the same shared memory to log a warning if the image is entirely black.
 * CaptureCoreAsync converts the capture area to monitor-relative coordinates for every API except
 * GDI.
 */
using Microsoft.Extensions.Logging;
using System.Buffers;
using System.Drawing;
using System.Threading.Tasks;
using VideoModuleContract;

namespace Dalvator
{
    [AnyThread]
    public class ScreenshotCapturer
    {
        private readonly VideoModule videoModule;
        private readonly ILogger logger;

        public ScreenshotCapturer(VideoModule videoModule, ILogger<ScreenshotCapturer> logger)
        {
            this.videoModule = videoModule;
            this.logger = logger;
        }

        public async Task CaptureAsync(string monitorName, Rectangle captureArea, string sharedMemoryName, bool showMousePointer, ScreenCaptureApi screenCaptureApi)
        {
            if (screenCaptureApi != ScreenCaptureApi.Auto)
            {
                await CaptureCoreAsync(screenCaptureApi, monitorName, captureArea, sharedMemoryName, showMousePointer);
                return;
            }

            // Auto resolves to GDI here. A black result only produces a warning; no other API is
            // tried.
            await CaptureCoreAsync(ScreenCaptureApi.GDI, monitorName, captureArea, sharedMemoryName, showMousePointer);

            // Runs after the awaited capture has finished, so the shared memory holds the new
            // image, read as BGRA at the capture area's size.
            if (IsEntireImageBlack(captureArea.Size, sharedMemoryName))
            {
                logger.LogWarning("Screenshot is completely black");
            }
        }

        private Task CaptureCoreAsync(ScreenCaptureApi api, string monitorName, Rectangle captureArea, string sharedMemoryName, bool showMousePointer)
        {
            // All APIs except GDI expect the capture area relative to the monitor
            if (api != ScreenCaptureApi.GDI)
            {
                var monitor = new global::Common.MonitorInfo(monitorName);
                var monitorArea = monitor.GetRectangle();
                // Rectangle is a struct passed by value, so only this call's copy moves. Example:
                // a monitor at (1920,0) turns an area at (2000,100) into (80,100).
                captureArea.Offset(-monitorArea.X, -monitorArea.Y);
            }

            return videoModule.TakeScreenshotAsync(api, monitorName, captureArea, sharedMemoryName, showMousePointer);
        }

        private static bool IsEntireImageBlack(System.Drawing.Size imageSize, string sharedMemoryName)
        {
            using var sharedMemoryImage = new AudioVideoCore.SharedMemoryRawImage(new AudioVideoCore.ImageFormat(imageSize, AudioVideoCore.PixelFormat.BGRA), sharedMemoryName);
            // Pinning keeps the buffer at a fixed address while it is read through the raw pointer
            // below.
            using var imageDataHandle = sharedMemoryImage.Data[0].Pin();
            var pixelsCount = sharedMemoryImage.Format.Width * sharedMemoryImage.Format.Height;
            unsafe
            {
                var pixels = (uint*)imageDataHandle.Pointer;

                // Two 32-bit pixels are tested per 64-bit read, which halves the number of loop
                // iterations.
                var pixelPairs = (ulong*)pixels;
                var pixelPairsCount = pixelsCount / 2;
                for (var i = 0; i < pixelPairsCount; i++)
                {
                    // The mask clears the top (alpha) byte of each little-endian BGRA pixel, so
                    // only blue, green and red are tested. Opaque black therefore counts as black.
                    if ((pixelPairs[i] & 0xFFFFFF00FFFFFFUL) != 0)
                    {
                        return false;
                    }
                }
                // With an odd pixel count, the pair loop leaves the last pixel unchecked. For
                // example, a 3x3 image has 9 pixels: 4 pairs cover indices 0–7, and index 8 is
                // tested here.
                if ((pixelsCount & 0b1) != 0 && (pixels[pixelsCount - 1] & 0x00FFFFFFU) != 0)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
