/*
 * Copies a rectangle of the virtual screen into a top-down 32-bit DIB section through GDI and
 * returns it as a GdiRawImage. The request is first clipped to the virtual screen. A memory DC
 * with the DIB selected into it then receives a BitBlt from the screen DC. On success the bitmap
 * handle passes to the returned image; both DCs are freed in finally, and on failure the bitmap is
 * deleted as well.
 */
using AudioVideoCore;
using Common;
using System;
using System.ComponentModel;
using System.Drawing;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace ScreenCapture
{
    public class GdiScreenCapturer
    {
        public unsafe RawImage TakeScreenshot(Rectangle rect)
        {
            if (rect.Width == 0 || rect.Height == 0)
            {
                throw new ArgumentException("Rectangle is empty", nameof(rect));
            }
            Rectangle screenRect = VirtualScreen.GetRectangle();
            // Clipping keeps BitBlt inside the screen; for example, (-50,0,100,100) against
            // (0,0,1920,1080) becomes (0,0,50,100).
            rect.Intersect(screenRect);
            if (rect.Width == 0 || rect.Height == 0)
            {
                throw new ArgumentException("Rectangle is outside the virtual screen", nameof(rect));
            }

            HDC hdcScreen = HDC.Null;
            HDC hdcMem = HDC.Null;
            HBITMAP hBitmap = HBITMAP.Null;
            try
            {
                hdcScreen = PInvoke.GetDC(HWND.Null);
                if (hdcScreen == HDC.Null)
                {
                    throw new WinApiException("GetDC()");
                }

                hdcMem = PInvoke.CreateCompatibleDC(hdcScreen);
                if (hdcMem == HDC.Null)
                {
                    throw new WinApiException("CreateCompatibleDC()");
                }

                BITMAPINFO bi = default;
                bi.bmiHeader.biSize = (uint)sizeof(BITMAPINFOHEADER);
                bi.bmiHeader.biWidth = rect.Width;
                // A negative height makes the DIB top-down, so row 0 is the top screen row.
                bi.bmiHeader.biHeight = -rect.Height;
                bi.bmiHeader.biPlanes = 1;
                bi.bmiHeader.biBitCount = 32;
                bi.bmiHeader.biCompression = 0;
                void* data;
                // data receives the pixel buffer owned by hBitmap.
                hBitmap = PInvoke.CreateDIBSection(HDC.Null, &bi, DIB_USAGE.DIB_RGB_COLORS, &data, HANDLE.Null, 0);
                if (hBitmap == HBITMAP.Null)
                {
                    throw new WinApiException("CreateDIBSection()", new Win32Exception());
                }

                if (PInvoke.SelectObject(hdcMem, hBitmap) == HGDIOBJ.Null)
                {
                    throw new WinApiException("SelectObject()");
                }

                // The destination is the DIB origin, and the source starts at the clipped
                // rectangle's screen position.
                bool success = PInvoke.BitBlt(hdcMem, 0, 0, rect.Width, rect.Height, hdcScreen,
                    rect.Left, rect.Top, ROP_CODE.SRCCOPY);
                if (!success)
                {
                    throw new WinApiException("BitBlt()", new Win32Exception());
                }

                // hBitmap is not deleted below, so the image owns it from here on.
                return new GdiRawImage(new ImageFormat(rect.Width, rect.Height, PixelFormat.Bgra32), data, hBitmap);
            }
            catch
            {
                if (hBitmap != HBITMAP.Null)
                {
                    // The DC is deleted before the bitmap selected into it, and hdcMem is cleared
                    // so finally skips it.
                    if (hdcMem != HDC.Null)
                    {
                        PInvoke.DeleteDC(hdcMem);
                        hdcMem = HDC.Null;
                    }
                    PInvoke.DeleteObject(hBitmap);
                }
                throw;
            }
            finally
            {
                if (hdcMem != HDC.Null)
                {
                    PInvoke.DeleteDC(hdcMem);
                }
                if (hdcScreen != HDC.Null)
                {
                    _ = PInvoke.ReleaseDC(HWND.Null, hdcScreen);
                }
            }
        }
    }
}
