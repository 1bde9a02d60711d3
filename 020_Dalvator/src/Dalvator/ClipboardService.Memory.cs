using AudioVideoCore;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.UI.Shell;

namespace Dalvator;

public partial class ClipboardService
{
    /// <summary>
    /// A CF_DIB block: a 32-bit BI_RGB header followed by the rows bottom-up, as a DIB stores them.
    /// </summary>
    private unsafe MoveableGlobalMemory CreateDibMemory(RawImage image)
    {
        int width = image.Format.Width, height = image.Format.Height, rowSize = width * 4, stride = image.Stride[0];
        var memory = new MoveableGlobalMemory(checked((nuint)(sizeof(BITMAPINFOHEADER) + (long)rowSize * height)));

        try
        {
            using var globalLock = memory.Lock();
            var header = (BITMAPINFOHEADER*)globalLock.Pointer;
            *header = new BITMAPINFOHEADER
            {
                biSize = (uint)sizeof(BITMAPINFOHEADER),
                biWidth = width,
                biHeight = height,
                biPlanes = 1,
                biBitCount = 32,
                biCompression = PInvoke.BI_RGB,
                biSizeImage = (uint)(rowSize * height),
            };

            var pixels = (byte*)(header + 1);
            var source = image.Data[0].Span;
            for (int y = 0; y < height; y++)
            {
                source.Slice(y * stride, rowSize).CopyTo(new Span<byte>(pixels + (long)(height - 1 - y) * rowSize, rowSize));
            }

            return memory;
        }
        catch
        {
            memory.Dispose();
            throw;
        }
    }

    /// <summary>
    /// A CF_HDROP block: the DROPFILES header followed by the path in UTF-16 and the two nulls that
    /// end the file list.
    /// </summary>
    private unsafe MoveableGlobalMemory CreateHDropMemory(string path)
    {
        var memory = new MoveableGlobalMemory(checked((nuint)(sizeof(DROPFILES) + (path.Length + 2) * sizeof(char))));

        try
        {
            using var globalLock = memory.Lock();
            var dropFiles = (DROPFILES*)globalLock.Pointer;
            *dropFiles = new DROPFILES { pFiles = (uint)sizeof(DROPFILES), fWide = true };

            var files = (char*)(dropFiles + 1);
            path.CopyTo(new Span<char>(files, path.Length));
            files[path.Length] = '\0';
            files[path.Length + 1] = '\0';

            return memory;
        }
        catch
        {
            memory.Dispose();
            throw;
        }
    }
}
