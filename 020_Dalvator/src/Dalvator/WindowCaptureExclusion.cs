using System;
using System.Configuration;

#nullable enable

namespace Dalvator
{
    public static class WindowCaptureExclusion
    {
        private const string DisableCaptureExclusionSettingName = "DisableCaptureExclusion";

        /// <summary>
        /// Read once from the app config. Only a case-insensitive "True" disables it, and a missing
        /// key leaves it enabled.
        /// </summary>
        public static bool IsDisabled { get; } = string.Equals(
            ConfigurationManager.AppSettings[DisableCaptureExclusionSettingName],
            bool.TrueString,
            StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Capability alone is not sufficient for capture exclusion to be applied to special Explorer windows.
        /// <br/>
        /// <see href="https://docs.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-setwindowdisplayaffinity#remarks">Remarks</see>
        /// </summary>
        public static bool CanHideWindowsFromCapture() => Environment.OSVersion.Version.Build >= 22000;
    }
}
