/*
 * Three capture API choices; WGC availability is checked separately by OS build number.
 */
namespace ScreenRecorderCommon
{
    public enum ScreenCaptureApi
    {
        GDI,
        DDA,
        WGC
    }
}
