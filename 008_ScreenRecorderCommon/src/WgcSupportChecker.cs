/*
 * Decides Windows Graphics Capture support from the running OS build number alone.
 */
using System;

namespace ScreenRecorderCommon
{
    // https://docs.microsoft.com/en-us/uwp/api/windows.graphics.capture.graphicscaptureitem
    public static class WgcSupportChecker
    {
        public static bool IsApiSupported()
        {
            return Environment.OSVersion.Version.Build >= 18362; // Windows 10, version 1903
        }

        public static bool IsMouseHidingSupported()
        {
            // Any build passing this check also passes IsApiSupported, since 19041 exceeds 18362.
            return Environment.OSVersion.Version.Build >= 19041; // Windows 10, version 2004
        }
    }
}
