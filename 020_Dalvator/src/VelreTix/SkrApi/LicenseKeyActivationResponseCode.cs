/*
 * License key activation outcomes; 0 means success and -1 means an unknown status.
 */
namespace VelreTix.SkrApi
{
    public enum LicenseKeyActivationResponseCode
    {
        LICENSE_KEY_STATUS_UNKNOWN = -1,
        LICENSE_KEY_ACTIVATED = 0,
        LICENSE_KEY_REVOKED = 1,
        LICENSE_KEY_INVALID = 2,
        LICENSE_KEY_EXPIRED = 3,
        LICENSE_KEY_TAKEN = 4
    }
}
