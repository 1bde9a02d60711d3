/*
 * Returns true when the running OS build number is 22000 or higher.
 */
namespace VelreTix;

public static class WindowCaptureExclusion
{
    public static bool CanHideWindowsFromCapture()
    {
        return Environment.OSVersion.Version.Build >= 22000;
    }
}
