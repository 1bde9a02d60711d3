/*
 * Reports WGC support by comparing the running OS build number with fixed minimums: build 18362 or
 * later for the API, and 19041 or later for mouse hiding.
 */
using System;


namespace VideoModuleContract
{
    public static class WgcSupportChecker
    {
        /// <summary>
        /// Undocumented clue: https://docs.microsoft.com/en-us/windows/win32/api/windows.graphics.capture.cross.device/nf-windows-graphics-capture-cross-device-createdirect3d11surfacefromdxgisurface#remarks
        /// </summary>
        public static bool IsApiSupported()
        {
            return (Environment.OSVersion.Version.Build >= 18362);
        }

        public static bool IsMouseHidingSupported()
        {
            return (Environment.OSVersion.Version.Build >= 19041);
        }
    }
}
