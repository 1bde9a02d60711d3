/*
 * Screen capture choices; Auto is zero, so it is the default.
 */
namespace VideoModuleContract
{
    public enum ScreenCaptureApi
    {
        Auto,
        GDI,
        DDA,
        WGC,
    }
}
