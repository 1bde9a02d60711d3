/*
 * Returns the title of the current foreground window, or an empty string when no window is in the
 * foreground.
 */
using System;
using Windows.Win32;

namespace VelreTix.Common;

public static class WindowHelpers
{
    public static string GetActiveWindowTitle()
    {
        var handle = PInvoke.GetForegroundWindow();
        if (handle == default)
        {
            return string.Empty;
        }

        // Longer titles come back cut short to fit this buffer.
        const int nChars = 256;
        char[] buffer = new char[nChars];

        Span<char> buff = buffer.AsSpan();
        var length = PInvoke.GetWindowText(handle, buff);
        return buff.Slice(0, length).ToString();
    }
}
