/*
 * Copies a fixed rectangle of the virtual screen into a caller-supplied BGRA image through GDI.
 * TakeScreenshot first validates the image and the area. It then BitBlts the screen into a bitmap
 * held in a memory DC and deselects that bitmap. Next it reads the bitmap's pixels into the pinned
 * image buffer with GetDIBits, and can then draw the mouse pointer on top. All GDI objects are
 * created and released within each call.
 */
using System.Buffers;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using AudioVideoCore;

using Common;

using Microsoft.Extensions.Logging;

using MousePointer;

using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace ScreenCaptureGdi;

/// <summary>
/// Captures one fixed rectangle of the virtual screen per call into a BGRA frame of exactly that
/// size.
/// </summary>
public class ScreenCapturerGdi
{
    /// <summary>
    /// In virtual-screen coordinates and used directly as BitBlt's source offset, so its left or
    /// top can be negative when a monitor sits left of or above the primary one.
    /// </summary>
    private readonly Rectangle captureArea;
    private readonly bool showMousePointer;

    private readonly ILoggerFactory loggerFactory;

    public ScreenCapturerGdi(Rectangle captureArea, bool showMousePointer, ILoggerFactory loggerFactory)
    {
        if (captureArea.Width <= 0 || captureArea.Height <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(captureArea));
        }

        this.captureArea = captureArea;
        this.showMousePointer = showMousePointer;
        this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    public void TakeScreenshot(RawImage image)
    {
        if (image == null)
        {
            throw new ArgumentNullException(nameof(image));
        }

        // Sizes must match exactly: a 1920×1080 area needs a 1920×1080 image, which is 7,680 bytes
        // per row and 8,294,400 bytes in all.
        if (image.Format.Width != captureArea.Width || image.Format.Height != captureArea.Height)
        {
            throw new ArgumentException("Image size does not match capture area size.", nameof(image));
        }

        if (image.Format.PixelFormat != PixelFormat.BGRA)
        {
            throw new ArgumentException($"Unsupported pixel format: {image.Format.PixelFormat}.", nameof(image));
        }

        // Checked on each call because monitors can change after construction; for example, area
        // (0,0,1920,1080) lies inside a virtual screen of (-1920,0,3840,1080) and passes.
        Rectangle virtualScreenRectangle = VirtualScreen.GetRectangle();

        if (!virtualScreenRectangle.Contains(captureArea))
        {
            throw new InvalidOperationException("Screenshot capture area extends beyond virtual screen.");
        }

        // These stay null until obtained, so the outer finally frees only what was actually
        // created.
        HDC sourceDC = HDC.Null;
        HDC targetDC = HDC.Null;

        HBITMAP bitmap = HBITMAP.Null;

        unsafe
        {
            try
            {
                sourceDC = PInvoke.GetDC(HWND.Null);

                if (sourceDC == HDC.Null)
                {
                    throw new WinApiException("GetDC()");
                }

                targetDC = PInvoke.CreateCompatibleDC(sourceDC);

                if (targetDC == HDC.Null)
                {
                    throw new WinApiException("CreateCompatibleDC()");
                }

                // Created from the screen DC rather than the memory DC, because a fresh memory DC
                // holds a 1×1 monochrome bitmap and a bitmap compatible with it would be
                // monochrome.
                bitmap = PInvoke.CreateCompatibleBitmap(sourceDC, captureArea.Width, captureArea.Height);

                if (bitmap == HBITMAP.Null)
                {
                    throw new WinApiException("CreateCompatibleBitmap()");
                }

                // The returned previous object must be put back before the new bitmap can be read
                // by GetDIBits or freed by DeleteObject.
                HGDIOBJ oldObj = PInvoke.SelectObject(targetDC, bitmap);

                if (oldObj == HGDIOBJ.Null)
                {
                    throw new WinApiException("SelectObject()");
                }

                try
                {
                    if (!PInvoke.BitBlt(targetDC, 0, 0, captureArea.Width, captureArea.Height, sourceDC, captureArea.Left, captureArea.Top, ROP_CODE.SRCCOPY))
                    {
                        throw new WinApiException("BitBlt()", new Win32Exception());
                    }
                }
                finally
                {
                    // Restores the selection even when BitBlt throws, so the bitmap is no longer
                    // selected when GetDIBits reads it and DeleteObject frees it.
                    PInvoke.SelectObject(targetDC, oldObj);
                }

                // Pinning keeps the managed buffer from moving while GDI writes through its raw
                // pointer.
                MemoryHandle imageDataPinned = image.Data[0].Pin();

                try
                {
                    BITMAPINFO bmi = new();
                    bmi.bmiHeader.biSize = (uint)sizeof(BITMAPINFOHEADER);
                    bmi.bmiHeader.biWidth = captureArea.Width;
                    bmi.bmiHeader.biHeight = -captureArea.Height; // top-down
                    bmi.bmiHeader.biPlanes = 1;
                    // This gives 32 bits per pixel, matching BGRA. Each row is width × 4 bytes,
                    // so no row padding is needed.
                    bmi.bmiHeader.biBitCount = sizeof(uint) * 8;
                    bmi.bmiHeader.biCompression = 0u; // BI_RGB

                    int copied = PInvoke.GetDIBits(targetDC, bitmap, 0, (uint)captureArea.Height, imageDataPinned.Pointer, &bmi, DIB_USAGE.DIB_RGB_COLORS);

                    if (copied == 0)
                    {
                        throw new WinApiException("GetDIBits()");
                    }

                    // Drawn after the pixels are copied, so the pointer overlays the captured
                    // screen.
                    if (showMousePointer)
                    {
                        using MousePointerRenderer mousePointerRenderer = new(loggerFactory.CreateLogger<MousePointerRenderer>());

                        using MousePointerInfo mousePointerInfo = new(loggerFactory.CreateLogger<MousePointerInfo>());

                        mousePointerRenderer.Draw(image, captureArea.Location, mousePointerInfo);
                    }
                }
                finally
                {
                    imageDataPinned.Dispose();
                }
            }
            finally
            {
                // Freed in reverse order of creation; the screen DC goes back through ReleaseDC
                // because it came from GetDC.
                if (bitmap != HBITMAP.Null)
                {
                    PInvoke.DeleteObject(bitmap);
                }

                if (targetDC != HDC.Null)
                {
                    _ = PInvoke.DeleteDC(targetDC);
                }

                if (sourceDC != HDC.Null)
                {
                    _ = PInvoke.ReleaseDC(HWND.Null, sourceDC);
                }
            }
        }
    }
}
