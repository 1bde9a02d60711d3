/*
 * Returns the pixel width and height of a named display's current mode via EnumDisplaySettingsW,
 * and throws if the call fails.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;

namespace FFmpeg;

public static class DisplaySettings
{
    public static unsafe Size GetPhysicalResolution(string displayName)
    {
        var dm = new DEVMODEW();
        // The API reads dmSize to learn the structure's size, so it has to be set before the call.
        dm.dmSize = (ushort)Marshal.SizeOf(dm);

        if (!PInvoke.EnumDisplaySettings(displayName, ENUM_DISPLAY_SETTINGS_MODE.ENUM_CURRENT_SETTINGS, ref dm))
        {
            throw new Exception("EnumDisplaySettings() failed");
        }

        return new Size((int)dm.dmPelsWidth, (int)dm.dmPelsHeight);
    }
}
