namespace Dalvator.SkrApi
{
    /// <summary>
    /// Result codes of a license key check
    /// </summary>
    public enum LicenseKeyStatusCode
    {
        Activated = 0,
        Revoked = 1,
        Invalid = 2,
        Expired = 3,
        Taken = 4,
        /// <summary>
        /// Values from 100 up are client-side failures; values below 100 are server answers.
        /// </summary>
        InvalidFormat = 100,
        NetworkError = 101,
        InvalidResponse = 102,
        UnknownError = 103
    }
}
